// Stand-in for the Photon client library's protocol layer (ExitGames.Client.Photon): Hashtable, EventData,
// OperationResponse, DebugLevel, ConnectionProtocol, and the wire the stand-in uses instead of Photon's
// UDP protocol: typed JSON over HTTP to the room server in stubs/GameServer/Rooms on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;

namespace ExitGames.Client.Photon
{
    public enum ConnectionProtocol : byte { Udp = 0, Tcp = 1 }

    public enum DebugLevel : byte { OFF = 0, ERROR = 1, WARNING = 2, INFO = 3, ALL = 5 }

    /// <summary>Photon's Hashtable: a Dictionary whose indexer answers null for a missing key.</summary>
    public class Hashtable : Dictionary<object, object>
    {
        public Hashtable() { }
        public Hashtable(int capacity) : base(capacity) { }

        public new object this[object key]
        {
            get { object value; return TryGetValue(key, out value) ? value : null; }
            set { base[key] = value; }
        }

        public override string ToString()
        {
            var sb = new StringBuilder("{");
            foreach (var pair in this) {
                if (sb.Length > 1) sb.Append(", ");
                sb.Append(pair.Key).Append('=').Append(pair.Value);
            }
            return sb.Append('}').ToString();
        }
    }

    /// <summary>An event received from the room: Code, and Parameters keyed by Photon's parameter bytes
    /// (0xF5 custom content, 0xFE sender actor number).</summary>
    public class EventData
    {
        public byte Code;
        public Dictionary<byte, object> Parameters = new Dictionary<byte, object>();

        public object this[byte key]
        {
            get { object value; return Parameters.TryGetValue(key, out value) ? value : null; }
            set { Parameters[key] = value; }
        }
    }

    /// <summary>The answer to an operation: 0 is success, anything else an error code.</summary>
    public class OperationResponse
    {
        public byte OperationCode;
        public short ReturnCode;
        public string DebugMessage;
        public Dictionary<byte, object> Parameters = new Dictionary<byte, object>();
    }

    /// <summary>
    /// Typed JSON for the values the game puts in properties and events: each value is a two-item array
    /// [tag, payload], so an int comes back an int and a long a long, as Photon's protocol keeps them.
    /// Further types join through Register (see CustomTypes).
    /// </summary>
    public static class Protocol
    {
        private class CustomType
        {
            public Type Type;
            public string Tag;
            public Func<object, JsonNode> Serialize;
            public Func<JsonNode, object> Deserialize;
        }

        private static readonly List<CustomType> customTypes = new List<CustomType>();

        public static bool TryRegisterType(Type type, byte code, Func<object, JsonNode> serialize, Func<JsonNode, object> deserialize)
        {
            lock (customTypes) {
                string tag = "c" + code;
                if (customTypes.Exists(c => c.Type == type || c.Tag == tag)) {
                    return false;
                }
                customTypes.Add(new CustomType { Type = type, Tag = tag, Serialize = serialize, Deserialize = deserialize });
                return true;
            }
        }

        public static JsonNode Encode(object value)
        {
            if (value == null) return null;
            string tag;
            JsonNode payload;
            switch (value) {
            case string s: tag = "s"; payload = JsonValue.Create(s); break;
            case bool b: tag = "o"; payload = JsonValue.Create(b); break;
            case byte b: tag = "b"; payload = JsonValue.Create(b); break;
            case short h: tag = "h"; payload = JsonValue.Create(h); break;
            case int i: tag = "i"; payload = JsonValue.Create(i); break;
            case long l: tag = "l"; payload = JsonValue.Create(l); break;
            case float f: tag = "f"; payload = JsonValue.Create(f); break;
            case double d: tag = "d"; payload = JsonValue.Create(d); break;
            case int[] ia: tag = "ia"; payload = new JsonArray(Array.ConvertAll(ia, x => (JsonNode)JsonValue.Create(x))); break;
            case string[] sa: tag = "sa"; payload = new JsonArray(Array.ConvertAll(sa, x => (JsonNode)JsonValue.Create(x))); break;
            case byte[] ba: tag = "ba"; payload = JsonValue.Create(Convert.ToBase64String(ba)); break;
            case IDictionary<object, object> table:
                tag = "t";
                var pairs = new JsonArray();
                foreach (var pair in table) {
                    pairs.Add(new JsonArray(Encode(pair.Key), Encode(pair.Value)));
                }
                payload = pairs;
                break;
            case object[] oa: tag = "a"; payload = new JsonArray(Array.ConvertAll(oa, x => Encode(x))); break;
            default:
                CustomType custom;
                lock (customTypes) {
                    custom = customTypes.Find(c => c.Type == value.GetType());
                }
                if (custom == null) {
                    throw new ArgumentException("cannot serialize type " + value.GetType());
                }
                tag = custom.Tag;
                payload = custom.Serialize(value);
                break;
            }
            return new JsonArray(JsonValue.Create(tag), payload);
        }

        public static object Decode(JsonNode node)
        {
            if (node == null) return null;
            var pair = node.AsArray();
            string tag = (string)pair[0];
            JsonNode payload = pair[1];
            switch (tag) {
            case "s": return (string)payload;
            case "o": return (bool)payload;
            case "b": return (byte)payload;
            case "h": return (short)payload;
            case "i": return (int)payload;
            case "l": return (long)payload;
            case "f": return (float)payload;
            case "d": return (double)payload;
            case "ia": { var a = payload.AsArray(); var r = new int[a.Count]; for (int i = 0; i < r.Length; i++) r[i] = (int)a[i]; return r; }
            case "sa": { var a = payload.AsArray(); var r = new string[a.Count]; for (int i = 0; i < r.Length; i++) r[i] = (string)a[i]; return r; }
            case "ba": return Convert.FromBase64String((string)payload);
            case "t": return DecodeTable(payload);
            case "a": { var a = payload.AsArray(); var r = new object[a.Count]; for (int i = 0; i < r.Length; i++) r[i] = Decode(a[i]); return r; }
            }
            CustomType custom;
            lock (customTypes) {
                custom = customTypes.Find(c => c.Tag == tag);
            }
            if (custom == null) {
                throw new ArgumentException("unknown type tag " + tag);
            }
            return custom.Deserialize(payload);
        }

        public static Hashtable DecodeTable(JsonNode payload)
        {
            var table = new Hashtable();
            if (payload == null) return table;
            foreach (var item in payload.AsArray()) {
                var kv = item.AsArray();
                table[Decode(kv[0])] = Decode(kv[1]);
            }
            return table;
        }

        /// <summary>A string-keyed table as the server keeps properties: { key: [tag, payload] }.</summary>
        public static JsonObject EncodeProperties(IDictionary<object, object> table)
        {
            var obj = new JsonObject();
            if (table == null) return obj;
            foreach (var pair in table) {
                obj[pair.Key.ToString()] = Encode(pair.Value);
            }
            return obj;
        }

        public static Hashtable DecodeProperties(JsonNode node)
        {
            var table = new Hashtable();
            if (node == null) return table;
            foreach (var pair in node.AsObject()) {
                table[pair.Key] = Decode(pair.Value);
            }
            return table;
        }
    }

    /// <summary>
    /// The link to the room server. Its address is a setting: the GAMESERVER_URL environment variable,
    /// else the host of the "hostap" text asset (the web API address); the server listens on 127.0.0.1.
    /// </summary>
    public class RoomServerLink
    {
        private static readonly HttpClient http = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };

        public static string ResolveBaseUrl()
        {
            string url = Environment.GetEnvironmentVariable("GAMESERVER_URL");
            if (string.IsNullOrEmpty(url)) {
                var asset = UnityEngine.Resources.Load<UnityEngine.TextAsset>("hostap");
                url = asset != null ? asset.text.Trim() : null;
            }
            if (string.IsNullOrEmpty(url)) {
                return null;
            }
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri)) {
                return null;
            }
            return uri.GetLeftPart(UriPartial.Authority);
        }

        public string BaseUrl { get; private set; }
        public long BytesOut { get; private set; }
        public long BytesIn { get; private set; }
        public int Requests { get; private set; }

        public RoomServerLink(string baseUrl)
        {
            BaseUrl = baseUrl.TrimEnd('/');
        }

        /// <summary>Posts a JSON body and returns the JSON answer; throws HttpRequestException when the
        /// server can't be reached or answers with a failure status.</summary>
        public JsonNode Post(string path, JsonNode body)
        {
            string text = body == null ? "{}" : body.ToJsonString();
            var content = new StringContent(text, Encoding.UTF8, "application/json");
            var response = http.PostAsync(BaseUrl + path, content).GetAwaiter().GetResult();
            string answer = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
            BytesOut += text.Length;
            BytesIn += answer.Length;
            Requests++;
            if (!response.IsSuccessStatusCode) {
                throw new HttpRequestException("room server answered " + (int)response.StatusCode + " for " + path);
            }
            return string.IsNullOrEmpty(answer) ? null : JsonNode.Parse(answer);
        }
    }
}
