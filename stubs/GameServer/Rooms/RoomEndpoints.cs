// Stand-in for the Photon cloud's master and game servers: holds lobbies and rooms for the Photon client
// stand-in (stubs/Plugins/Photon). Rooms: create, join, join random by expected properties and SQL lobby
// filter, leave, room and player properties (with compare-and-set), and events raised to the others,
// fetched by polling; a client silent past the disconnect timeout leaves its room.
// Values stay in the client's typed JSON form ([tag, payload]).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

public static class RoomEndpoints
{
    const int GameDoesNotExist = 32758;
    const int NoRandomMatchFound = 32760;
    const int GameClosed = 32764;
    const int GameFull = 32765;
    const int GameIdAlreadyExists = 32766;
    const int JoinFailedFoundActiveJoiner = 32750;
    const int OperationInvalid = -2;
    const int MaxKeptEvents = 2000;
    // A client that sends nothing for this long has lost its connection: it leaves its room.
    static readonly TimeSpan DisconnectTimeout = TimeSpan.FromSeconds(10);

    class Actor
    {
        public int Nr;
        public string UserId;
        public string Nick;
        public JsonObject Props = new JsonObject();
        public bool Inactive;
        public DateTime LastSeen = DateTime.UtcNow;
    }

    class RoomEvent
    {
        public int Seq;
        public int Sender;
        public int Code;
        public JsonNode Content;
        public HashSet<int> Targets;
    }

    class GameRoom
    {
        public string Name;
        public string Lobby;
        public int LobbyType;
        public int Max;
        public bool Open = true;
        public bool Visible = true;
        public JsonObject Props = new JsonObject();
        public string[] LobbyProps = new string[0];
        public List<Actor> Actors = new List<Actor>();
        public int NextActor = 1;
        public List<RoomEvent> Events = new List<RoomEvent>();
        public int Seq;
        public long Created;

        public IEnumerable<Actor> Active { get { return Actors.Where(a => !a.Inactive); } }
        int master;
        /// <summary>The master client stays while it is in the room; when it leaves, the lowest active actor takes
        /// over, and one who comes back is not master again (as on Photon).</summary>
        public int Master { get { if (!Active.Any(a => a.Nr == master)) master = Active.Select(a => a.Nr).DefaultIfEmpty(0).Min(); return master; } }
        public bool IsFull { get { return Max > 0 && Active.Count() >= Max; } }
    }

    static readonly object sync = new object();
    static readonly Dictionary<string, GameRoom> rooms = new Dictionary<string, GameRoom>();
    static long created;

    public static void Map(WebApplication app)
    {
        Post(app, "/photon/lobby", Lobby);
        Post(app, "/photon/create", Create);
        Post(app, "/photon/join", Join);
        Post(app, "/photon/joinrandom", JoinRandom);
        Post(app, "/photon/leave", Leave);
        Post(app, "/photon/roomprops", RoomProps);
        Post(app, "/photon/playerprops", PlayerProps);
        Post(app, "/photon/raise", Raise);
        Post(app, "/photon/poll", Poll);
    }

    static void Post(WebApplication app, string path, Func<JsonObject, JsonObject> handler)
    {
        app.MapPost(path, async (HttpRequest request) => {
            var body = (await JsonNode.ParseAsync(request.Body)) as JsonObject ?? new JsonObject();
            JsonObject answer;
            lock (sync) {
                DropSilentActors();
                answer = handler(body);
            }
            return Results.Text(answer.ToJsonString(), "application/json");
        });
    }

    static void DropSilentActors()
    {
        foreach (var room in rooms.Values.ToList()) {
            room.Actors.RemoveAll(a => !a.Inactive && DateTime.UtcNow - a.LastSeen > DisconnectTimeout);
            if (!room.Active.Any()) rooms.Remove(room.Name);
        }
    }

    static JsonObject Error(int code, string message)
    {
        return new JsonObject { ["error"] = code, ["message"] = message };
    }

    static string LobbyKey(JsonNode lobby, out int type)
    {
        type = lobby == null ? 0 : (int)lobby["type"];
        return lobby == null ? string.Empty : ((string)lobby["name"] ?? string.Empty);
    }

    /// <summary>The lobby's room list: visible rooms with the properties listed for the lobby.</summary>
    public static JsonObject Lobby(JsonObject body)
    {
        int type;
        string lobby = LobbyKey(body["lobby"], out type);
        var list = new JsonArray();
        foreach (var room in rooms.Values.Where(r => r.Lobby == lobby && r.LobbyType == type && r.Visible).OrderBy(r => r.Created)) {
            var props = new JsonObject();
            foreach (var key in room.LobbyProps) {
                if (room.Props[key] != null) props[key] = room.Props[key].DeepClone();
            }
            list.Add(new JsonObject {
                ["name"] = room.Name, ["open"] = room.Open, ["visible"] = room.Visible,
                ["max"] = room.Max, ["players"] = room.Active.Count(), ["props"] = props,
            });
        }
        return new JsonObject { ["rooms"] = list };
    }

    public static JsonObject Create(JsonObject body)
    {
        string name = (string)body["room"];
        if (string.IsNullOrEmpty(name)) {
            name = Guid.NewGuid().ToString("N");
        }
        if (rooms.ContainsKey(name)) {
            return Error(GameIdAlreadyExists, "room " + name + " exists");
        }
        int type;
        var room = new GameRoom {
            Name = name,
            Lobby = LobbyKey(body["lobby"], out type),
            Max = (int)(body["max"] ?? 0),
            Open = (bool)(body["open"] ?? true),
            Visible = (bool)(body["visible"] ?? true),
            Created = ++created,
        };
        room.LobbyType = type;
        Merge(room.Props, body["props"] as JsonObject);
        room.LobbyProps = (body["lobbyProps"] as JsonArray ?? new JsonArray()).Select(n => (string)n).ToArray();
        rooms[name] = room;
        return Enter(room, body["user"]);
    }

    public static JsonObject Join(JsonObject body)
    {
        GameRoom room;
        if (!rooms.TryGetValue((string)body["room"] ?? string.Empty, out room)) {
            return Error(GameDoesNotExist, "no room " + body["room"]);
        }
        // a player who lost the connection comes back into the actor slot he held, closed room or not
        string userId = (string)body["user"]?["id"];
        bool rejoin = room.Actors.Any(a => a.Inactive && a.UserId == userId && !string.IsNullOrEmpty(userId));
        if (!rejoin) {
            if (!room.Open) return Error(GameClosed, "room closed");
            if (room.IsFull) return Error(GameFull, "room full");
        }
        return Enter(room, body["user"]);
    }

    /// <summary>Picks the first open, visible, not full room of the lobby (the oldest, filling rooms)
    /// whose properties equal the expected ones, whose max players equals the asked one (0: any)
    /// and that the SQL filter accepts.</summary>
    public static JsonObject JoinRandom(JsonObject body)
    {
        int type;
        string lobby = LobbyKey(body["lobby"], out type);
        int max = (int)(body["max"] ?? 0);
        var expected = body["expected"] as JsonObject ?? new JsonObject();
        string sql = (string)body["sql"] ?? string.Empty;
        var candidates = rooms.Values
            .Where(r => r.Lobby == lobby && r.LobbyType == type && r.Open && r.Visible && !r.IsFull)
            .Where(r => max == 0 || r.Max == max)
            .Where(r => expected.All(p => JsonNode.DeepEquals(r.Props[p.Key], p.Value)))
            .Where(r => string.IsNullOrWhiteSpace(sql) || SqlFilter.Matches(sql, r.Props))
            .OrderBy(r => r.Created)
            .ToList();
        if (candidates.Count == 0) {
            return Error(NoRandomMatchFound, "no match found");
        }
        var room = (int)(body["mode"] ?? 0) == 2 ? candidates[new Random().Next(candidates.Count)] : candidates[0];
        return Enter(room, body["user"]);
    }

    static JsonObject Enter(GameRoom room, JsonNode user)
    {
        string userId = (string)user?["id"];
        var actor = room.Actors.FirstOrDefault(a => a.UserId == userId && !string.IsNullOrEmpty(userId));
        if (actor != null && !actor.Inactive) {
            return Error(JoinFailedFoundActiveJoiner, "user " + userId + " is already in the room");
        }
        if (actor == null) {
            actor = new Actor { Nr = room.NextActor++, UserId = userId };
            room.Actors.Add(actor);
        }
        actor.Inactive = false;
        actor.LastSeen = DateTime.UtcNow;
        actor.Nick = (string)user?["nick"] ?? string.Empty;
        Merge(actor.Props, user?["props"] as JsonObject);
        var answer = Snapshot(room);
        answer["actor"] = actor.Nr;
        return answer;
    }

    /// <summary>Leaves the room; a player who leaves by losing the connection keeps his slot for a rejoin
    /// while others stay. An empty room is dropped.</summary>
    public static JsonObject Leave(JsonObject body)
    {
        GameRoom room;
        if (!rooms.TryGetValue((string)body["room"] ?? string.Empty, out room)) {
            return Error(GameDoesNotExist, "no room");
        }
        int nr = (int)body["actor"];
        var actor = room.Actors.FirstOrDefault(a => a.Nr == nr);
        if (actor != null) {
            if ((bool)(body["inactive"] ?? false)) actor.Inactive = true;
            else room.Actors.Remove(actor);
        }
        if (!room.Active.Any()) {
            rooms.Remove(room.Name);
        }
        return new JsonObject();
    }

    /// <summary>Sets room properties, IsOpen, IsVisible. With expected values, nothing is written unless
    /// every expected key holds its expected value now.</summary>
    public static JsonObject RoomProps(JsonObject body)
    {
        GameRoom room;
        var error = Find(body, out room);
        if (error != null) return error;
        var expected = body["expected"] as JsonObject;
        if (expected != null && !expected.All(p => JsonNode.DeepEquals(room.Props[p.Key], p.Value))) {
            var refused = Snapshot(room);
            refused["error"] = OperationInvalid;
            refused["message"] = "expected properties do not match";
            return refused;
        }
        Merge(room.Props, body["props"] as JsonObject);
        if (body["open"] != null) room.Open = (bool)body["open"];
        if (body["visible"] != null) room.Visible = (bool)body["visible"];
        if (body["max"] != null) room.Max = (int)body["max"];
        return Snapshot(room);
    }

    public static JsonObject PlayerProps(JsonObject body)
    {
        GameRoom room;
        var error = Find(body, out room);
        if (error != null) return error;
        int target = (int)body["target"];
        var actor = room.Actors.FirstOrDefault(a => a.Nr == target);
        if (actor == null) return Error(OperationInvalid, "no actor " + target);
        Merge(actor.Props, body["props"] as JsonObject);
        return Snapshot(room);
    }

    /// <summary>Receivers: 0 the others, 1 all (the sender too), 2 the master client; target actors,
    /// when given, choose instead.</summary>
    public static JsonObject Raise(JsonObject body)
    {
        GameRoom room;
        var error = Find(body, out room);
        if (error != null) return error;
        int sender = (int)body["actor"];
        int receivers = (int)(body["receivers"] ?? 0);
        HashSet<int> targets;
        if (body["targets"] is JsonArray list) {
            targets = new HashSet<int>(list.Select(n => (int)n));
        } else if (receivers == 2) {
            targets = new HashSet<int> { room.Master };
        } else {
            targets = new HashSet<int>(room.Active.Select(a => a.Nr).Where(nr => receivers == 1 || nr != sender));
        }
        room.Events.Add(new RoomEvent { Seq = ++room.Seq, Sender = sender, Code = (int)body["code"], Content = body["content"]?.DeepClone(), Targets = targets });
        if (room.Events.Count > MaxKeptEvents) {
            room.Events.RemoveRange(0, room.Events.Count - MaxKeptEvents);
        }
        return new JsonObject();
    }

    /// <summary>The events for this actor after the given sequence number, and the room as it is.</summary>
    public static JsonObject Poll(JsonObject body)
    {
        GameRoom room;
        var error = Find(body, out room);
        if (error != null) return error;
        int nr = (int)body["actor"];
        int after = (int)(body["after"] ?? 0);
        var events = new JsonArray();
        foreach (var e in room.Events.Where(e => e.Seq > after && e.Targets.Contains(nr))) {
            events.Add(new JsonObject { ["seq"] = e.Seq, ["sender"] = e.Sender, ["code"] = e.Code, ["content"] = e.Content?.DeepClone() });
        }
        var answer = Snapshot(room);
        answer["events"] = events;
        return answer;
    }

    static JsonObject Find(JsonObject body, out GameRoom room)
    {
        if (!rooms.TryGetValue((string)body["room"] ?? string.Empty, out room)) {
            return Error(GameDoesNotExist, "no room " + body["room"]);
        }
        int nr = (int)(body["actor"] ?? 0);
        var actor = room.Actors.FirstOrDefault(a => a.Nr == nr && !a.Inactive);
        if (actor == null) {
            return Error(OperationInvalid, "actor " + nr + " is not in room " + room.Name);
        }
        actor.LastSeen = DateTime.UtcNow;
        return null;
    }

    static JsonObject Snapshot(GameRoom room)
    {
        var players = new JsonArray();
        foreach (var a in room.Active.OrderBy(a => a.Nr)) {
            players.Add(new JsonObject { ["nr"] = a.Nr, ["user"] = a.UserId, ["nick"] = a.Nick, ["props"] = a.Props.DeepClone() });
        }
        return new JsonObject {
            ["name"] = room.Name, ["open"] = room.Open, ["visible"] = room.Visible, ["max"] = room.Max,
            ["master"] = room.Master, ["seq"] = room.Seq, ["props"] = room.Props.DeepClone(), ["players"] = players,
        };
    }

    /// <summary>Writes the values in; a null value removes its key.</summary>
    static void Merge(JsonObject target, JsonObject values)
    {
        if (values == null) return;
        foreach (var pair in values) {
            if (pair.Value == null) target.Remove(pair.Key);
            else target[pair.Key] = pair.Value.DeepClone();
        }
    }
}
