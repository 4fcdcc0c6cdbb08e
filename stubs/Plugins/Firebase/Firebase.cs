// Stand-in for the legacy Firebase REST client plug-in the chat uses (Firebase.CreateNew, IFirebase,
// IDataSnapshot, ChangedEventArgs, AuthData, FirebaseError). The tree lives in the chat part of the
// server stand-in (stubs/GameServer/Rooms/ChatEndpoints.cs); the server address is a setting
// (GAMESERVER_URL or the hostap asset); the database URL given names the server's chat endpoints (/chat/), whose
// tree is the root.
// ChildAdded/ChildChanged/ChildRemoved are raised on the main thread from a polling listener.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using ExitGames.Client.Photon;
using UnityEngine;

/// <summary>
/// Stands in for the plug-in by posting each call to the server's chat endpoints through one
/// FirebaseConnection, which creates its RoomServerLink on first use and sends the auth token with
/// every call. A FirebaseRef is only a path on that connection; Child and Push derive new refs from
/// it. Adding a handler to a child event registers the ref once with the FirebaseListener
/// singleton. Every 0.25 seconds that listener asks the server for each path's children and
/// compares them with the last copy it kept, to tell added, changed and removed children apart.
/// </summary>
public class AuthData
{
    public string Uid { get; private set; }
    public string Token { get; private set; }
    public long Expiration { get; private set; }

    public AuthData(string uid, string token, long expiration)
    {
        Uid = uid;
        Token = token;
        Expiration = expiration;
    }
}

public class FirebaseError
{
    public string Code { get; private set; }
    public string Message { get; private set; }

    public FirebaseError(string code, string message)
    {
        Code = code;
        Message = message;
    }

    public override string ToString() { return Code + ": " + Message; }
}

public interface IDataSnapshot
{
    string Key { get; }
    bool Exists { get; }
    string StringValue { get; }
    IDataSnapshot Child(string path);
}

public class ChangedEventArgs : EventArgs
{
    public IDataSnapshot DataSnapshot { get; private set; }

    public ChangedEventArgs(IDataSnapshot snapshot) { DataSnapshot = snapshot; }
}

public interface IFirebase
{
    string Key { get; }
    IFirebase Child(string path);
    IFirebase Push();
    void SetValue(object value);
    void AuthWithCustomToken(string token, Action<AuthData> onSuccess, Action<FirebaseError> onError);
    void UnAuth();
    event EventHandler<ChangedEventArgs> ChildAdded;
    event EventHandler<ChangedEventArgs> ChildChanged;
    event EventHandler<ChangedEventArgs> ChildRemoved;
}

public static class Firebase
{
    /// <summary>
    /// The url argument is ignored, and every reference starts at the root of the one server tree,
    /// whereas the plug-in connects to the database the url names.
    /// </summary>
    public static IFirebase CreateNew(string url)
    {
        return new FirebaseRef(new FirebaseConnection(), string.Empty);
    }
}

/// <summary>One connection to the tree: its auth token and the server link.</summary>
internal class FirebaseConnection
{
    private RoomServerLink link;

    public string Token { get; set; }

    public JsonNode Call(string path, JsonObject body)
    {
        if (link == null) {
            string baseUrl = RoomServerLink.ResolveBaseUrl();
            if (baseUrl == null) {
                UnityEngine.Debug.LogError("Firebase: no server address (GAMESERVER_URL or hostap)");
                return null;
            }
            link = new RoomServerLink(baseUrl);
        }
        body["auth"] = Token;
        try {
            return link.Post(path, body);
        } catch (Exception e) {
            UnityEngine.Debug.LogError("Firebase: " + path + " failed: " + e.Message);
            return null;
        }
    }
}

internal class FirebaseRef : IFirebase
{
    private static readonly JsonSerializerOptions jsonOptions = new JsonSerializerOptions { Converters = { new JsonStringEnumConverter() } };

    private readonly FirebaseConnection connection;
    private readonly string path;
    private EventHandler<ChangedEventArgs> childAdded;
    private EventHandler<ChangedEventArgs> childChanged;
    private EventHandler<ChangedEventArgs> childRemoved;

    public FirebaseRef(FirebaseConnection connection, string path)
    {
        this.connection = connection;
        this.path = path;
    }

    public string Key { get { return path.Split('/').Last(); } }
    internal FirebaseConnection Connection { get { return connection; } }
    internal string Path { get { return path; } }

    public IFirebase Child(string childPath)
    {
        string joined = string.Join("/", (path + "/" + childPath).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries));
        return new FirebaseRef(connection, joined);
    }

    /// <summary>A child under a new key made by the server; keys sort in the order they were made.</summary>
    public IFirebase Push()
    {
        var answer = connection.Call("/chat/push", new JsonObject { ["path"] = path });
        string key = answer == null ? null : (string)answer["name"];
        if (key == null) {
            key = "-" + DateTime.UtcNow.Ticks.ToString("x16") + Guid.NewGuid().ToString("N").Substring(0, 6);
        }
        return Child(key);
    }

    /// <summary>Writes the value (null deletes); enums are written by name.</summary>
    public void SetValue(object value)
    {
        JsonNode node = value == null ? null : JsonSerializer.SerializeToNode(value, value.GetType(), jsonOptions);
        var answer = connection.Call("/chat/set", new JsonObject { ["path"] = path, ["value"] = node });
        if (answer != null && answer["error"] != null) {
            UnityEngine.Debug.LogError("Firebase: write to " + path + " refused: " + answer["message"]);
        }
    }

    public void AuthWithCustomToken(string token, Action<AuthData> onSuccess, Action<FirebaseError> onError)
    {
        var answer = connection.Call("/chat/auth", new JsonObject { ["token"] = token });
        if (answer == null || answer["error"] != null) {
            var error = answer == null
                ? new FirebaseError("NETWORK_ERROR", "server unreachable")
                : new FirebaseError((string)answer["error"], (string)answer["message"]);
            if (onError != null) onError(error);
            return;
        }
        connection.Token = token;
        if (onSuccess != null) onSuccess(new AuthData((string)answer["uid"], token, (long)answer["expires"]));
    }

    /// <summary>Drops the auth; the listeners of this connection stop.</summary>
    public void UnAuth()
    {
        connection.Token = null;
        FirebaseListener.StopAll(connection);
    }

    public event EventHandler<ChangedEventArgs> ChildAdded { add { childAdded += value; Listen(); } remove { childAdded -= value; } }
    public event EventHandler<ChangedEventArgs> ChildChanged { add { childChanged += value; Listen(); } remove { childChanged -= value; } }
    public event EventHandler<ChangedEventArgs> ChildRemoved { add { childRemoved += value; Listen(); } remove { childRemoved -= value; } }

    private void Listen()
    {
        FirebaseListener.Add(this);
    }

    internal void Raise(string kind, DataSnapshot snapshot)
    {
        var handler = kind == "added" ? childAdded : kind == "changed" ? childChanged : childRemoved;
        if (handler == null) {
            return;
        }
        // a handler that throws on one child does not keep the others from being reported
        try {
            handler(this, new ChangedEventArgs(snapshot));
        } catch (Exception e) {
            UnityEngine.Debug.LogException(e);
        }
    }
}

internal class DataSnapshot : IDataSnapshot
{
    private readonly JsonNode value;

    public DataSnapshot(string key, JsonNode value)
    {
        Key = key;
        this.value = value;
    }

    public string Key { get; private set; }
    public bool Exists { get { return value != null; } }

    public string StringValue
    {
        get {
            if (value == null) return null;
            if (value is JsonValue v && v.GetValueKind() == JsonValueKind.String) return (string)v;
            return value.ToJsonString();
        }
    }

    public IDataSnapshot Child(string path)
    {
        JsonNode node = value;
        string key = Key;
        foreach (var part in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)) {
            key = part;
            node = node is JsonObject obj && obj.TryGetPropertyValue(part, out var next) ? next : null;
        }
        return new DataSnapshot(key, node);
    }
}

/// <summary>Polls the listened paths from the frame loop and raises the child events by comparing each
/// path's children with the last ones seen (the first poll reports every child as added).</summary>
internal class FirebaseListener : MonoBehaviour
{
    private const float PollInterval = 0.25f;

    private class Entry
    {
        public FirebaseRef Ref;
        public long Version = -1;
        public JsonObject Children;
    }

    private static FirebaseListener instance;
    private readonly List<Entry> entries = new List<Entry>();
    private float lastPoll = -PollInterval;

    public static void Add(FirebaseRef reference)
    {
        if (instance == null) {
            var go = new GameObject("FirebaseListener");
            DontDestroyOnLoad(go);
            instance = go.AddComponent<FirebaseListener>();
        }
        if (!instance.entries.Any(e => e.Ref == reference)) {
            instance.entries.Add(new Entry { Ref = reference });
        }
    }

    public static void StopAll(FirebaseConnection connection)
    {
        if (instance != null) {
            instance.entries.RemoveAll(e => e.Ref.Connection == connection);
        }
    }

    void Update()
    {
        if (Time.realtimeSinceStartup - lastPoll < PollInterval) {
            return;
        }
        lastPoll = Time.realtimeSinceStartup;
        foreach (var entry in entries.ToArray()) {
            Poll(entry);
        }
    }

    private static void Poll(Entry entry)
    {
        var answer = entry.Ref.Connection.Call("/chat/listen", new JsonObject { ["path"] = entry.Ref.Path, ["since"] = entry.Version });
        if (answer == null || answer["error"] != null || answer["unchanged"] != null) {
            return;
        }
        entry.Version = (long)answer["version"];
        var now = answer["value"] as JsonObject ?? new JsonObject();
        var before = entry.Children ?? new JsonObject();
        entry.Children = (JsonObject)now.DeepClone();
        foreach (var pair in now.OrderBy(p => p.Key, StringComparer.Ordinal)) {
            JsonNode old;
            if (!before.TryGetPropertyValue(pair.Key, out old)) {
                entry.Ref.Raise("added", new DataSnapshot(pair.Key, pair.Value));
            } else if (!JsonNode.DeepEquals(old, pair.Value)) {
                entry.Ref.Raise("changed", new DataSnapshot(pair.Key, pair.Value));
            }
        }
        foreach (var pair in before.Where(p => !now.ContainsKey(p.Key)).ToList()) {
            entry.Ref.Raise("removed", new DataSnapshot(pair.Key, pair.Value));
        }
    }
}
