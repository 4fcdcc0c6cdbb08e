// Stand-in for the realtime database behind the chat (the legacy Firebase REST service) and its message
// queue worker: one JSON tree with get, set, push and listen (by polling a version number), and the
// worker that moves the messages pushed to queue/tasks into data/<category>/<channel>/messages and
// tells the other player of a one-to-one chat under players/<id>/talking_players.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

public static class ChatEndpoints
{
    const string QueuePath = "queue/tasks";

    static readonly object sync = new object();
    static JsonObject root = new JsonObject();
    static long version;
    static long pushCounter;

    public static void Map(WebApplication app)
    {
        Post(app, "/chat/auth", Auth);
        Post(app, "/chat/get", Get);
        Post(app, "/chat/set", Set);
        Post(app, "/chat/push", Push);
        Post(app, "/chat/listen", Listen);
    }

    static void Post(WebApplication app, string path, Func<JsonObject, JsonObject> handler)
    {
        app.MapPost(path, async (HttpRequest request) => {
            var body = (await JsonNode.ParseAsync(request.Body)) as JsonObject ?? new JsonObject();
            JsonObject answer;
            lock (sync) {
                // only the auth call goes without the token it hands out
                answer = path == "/chat/auth" || issuedTokens.ContainsKey((string)body["auth"] ?? string.Empty)
                    ? handler(body)
                    : new JsonObject { ["error"] = "PERMISSION_DENIED", ["message"] = "not authenticated" };
            }
            return Results.Text(answer.ToJsonString(), "application/json");
        });
    }

    static readonly Dictionary<string, ulong> issuedTokens = new Dictionary<string, ulong>();

    /// <summary>The custom token the web API (firebase/token) hands a logged-in player.</summary>
    public static string IssueToken(ulong playerId)
    {
        string token = Convert.ToHexString(System.Security.Cryptography.RandomNumberGenerator.GetBytes(16));
        lock (sync) {
            issuedTokens[token] = playerId;
        }
        return token;
    }

    /// <summary>A custom token handed out by the web API opens the tree; any other is refused.</summary>
    public static JsonObject Auth(JsonObject body)
    {
        string token = (string)body["token"];
        ulong playerId;
        if (string.IsNullOrEmpty(token) || !issuedTokens.TryGetValue(token, out playerId)) {
            return new JsonObject { ["error"] = "INVALID_TOKEN", ["message"] = "not a custom token of this server" };
        }
        return new JsonObject { ["uid"] = playerId.ToString(), ["token"] = token, ["expires"] = NowSeconds() + 24 * 3600 };
    }

    public static JsonObject Get(JsonObject body)
    {
        return new JsonObject { ["value"] = Find((string)body["path"])?.DeepClone(), ["version"] = version };
    }

    public static JsonObject Set(JsonObject body)
    {
        string path = (string)body["path"];
        Write(path, body["value"]?.DeepClone());
        RunQueue();
        return new JsonObject { ["version"] = version };
    }

    /// <summary>Adds a child under a new key; keys sort in the order they were made.</summary>
    public static JsonObject Push(JsonObject body)
    {
        string key = NewKey();
        string path = Join((string)body["path"], key);
        if (body["value"] != null) {
            Write(path, body["value"].DeepClone());
            RunQueue();
        }
        return new JsonObject { ["name"] = key, ["version"] = version };
    }

    /// <summary>The value at the path, unless nothing changed since the version the listener has.</summary>
    public static JsonObject Listen(JsonObject body)
    {
        long since = (long)(body["since"] ?? -1L);
        if (since == version) {
            return new JsonObject { ["version"] = version, ["unchanged"] = true };
        }
        return new JsonObject { ["version"] = version, ["value"] = Find((string)body["path"])?.DeepClone() };
    }

    static string NewKey()
    {
        return "-" + DateTime.UtcNow.Ticks.ToString("x16") + (++pushCounter).ToString("x6");
    }

    static long NowSeconds()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }

    static string[] Split(string path)
    {
        return (path ?? string.Empty).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
    }

    static string Join(string path, string key)
    {
        return string.Join("/", Split(path).Concat(new[] { key }));
    }

    static JsonNode Find(string path)
    {
        JsonNode node = root;
        foreach (var part in Split(path)) {
            var obj = node as JsonObject;
            if (obj == null || !obj.TryGetPropertyValue(part, out node) || node == null) {
                return null;
            }
        }
        return node;
    }

    /// <summary>Sets the value at the path, making the parents; null deletes it and empty parents.</summary>
    static void Write(string path, JsonNode value)
    {
        var parts = Split(path);
        if (parts.Length == 0) {
            root = value as JsonObject ?? new JsonObject();
            version++;
            return;
        }
        var chain = new List<JsonObject> { root };
        JsonObject node = root;
        for (int i = 0; i < parts.Length - 1; i++) {
            var next = node[parts[i]] as JsonObject;
            if (next == null) {
                if (value == null) return;
                next = new JsonObject();
                node[parts[i]] = next;
            }
            node = next;
            chain.Add(node);
        }
        if (value == null) {
            node.Remove(parts[parts.Length - 1]);
            for (int i = chain.Count - 1; i > 0 && chain[i].Count == 0; i--) {
                chain[i - 1].Remove(parts[i - 1]);
            }
        } else {
            node[parts[parts.Length - 1]] = value;
        }
        version++;
    }

    static readonly Dictionary<string, string> categories = new Dictionary<string, string> {
        { "Global", "global" }, { "0", "global" },
        { "Team", "team" }, { "1", "team" },
        { "OneToOne", "one_to_one" }, { "2", "one_to_one" },
        // the promotion channel is the global room 0 (the global channels are 1 to 10), where the clients listen
        { "Promotion", "global" }, { "3", "global" },
    };

    /// <summary>A message task that the server itself posts (an announcement), moved as a player's is.</summary>
    public static void Enqueue(JsonObject task)
    {
        lock (sync) {
            Write(QueuePath + "/" + NewKey(), task);
            RunQueue();
        }
    }

    /// <summary>The queue worker: each task becomes a message of its channel, stamped with the server
    /// time; a one-to-one message also counts up the receiver's notice of the sender.</summary>
    static void RunQueue()
    {
        var tasks = Find(QueuePath) as JsonObject;
        if (tasks == null) return;
        foreach (var pair in tasks.ToList()) {
            Write(QueuePath + "/" + pair.Key, null);
            var task = pair.Value as JsonObject;
            string category;
            if (task == null || !categories.TryGetValue(task["channel_type"]?.ToString() ?? string.Empty, out category)) {
                continue;
            }
            string channel = task["channel_id"]?.ToString();
            if (string.IsNullOrEmpty(channel) || channel.Contains("/")) {
                continue;
            }
            var message = (JsonObject)task.DeepClone();
            message.Remove("channel_type");
            message.Remove("channel_id");
            message["timestamp"] = NowSeconds();
            Write("data/" + category + "/" + channel + "/messages/" + pair.Key, message);

            if (category == "one_to_one") {
                string sender = task["player_id"]?.ToString();
                string receiver = channel.Split('-').FirstOrDefault(id => id != sender);
                if (string.IsNullOrEmpty(sender) || string.IsNullOrEmpty(receiver)) continue;
                string noticePath = "players/" + receiver + "/talking_players/" + sender;
                var previous = Find(noticePath) as JsonObject;
                int count = previous != null && previous["count"] != null ? (int)previous["count"] : 0;
                Write(noticePath, new JsonObject {
                    ["avatar_id"] = task["avatar_id"]?.DeepClone(),
                    ["player_name"] = task["player_name"]?.DeepClone(),
                    ["timestamp"] = NowSeconds(),
                    ["count"] = count + 1,
                });
            }
        }
    }
}
