// Stand-in for the Photon LoadBalancing client's room model (ExitGames.Client.Photon.LoadBalancing):
// TypedLobby, RoomOptions, RaiseEventOptions, EventCaching, RoomInfo, Room and Player. A room's state
// lives in the room server (stubs/GameServer/Rooms); these objects are the client's copy of it.
using System.Collections.Generic;
using System.Text.Json.Nodes;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using Protocol = ExitGames.Client.Photon.Protocol;

namespace ExitGames.Client.Photon.LoadBalancing
{
    /// <summary>
    /// Only three of the library's caching options exist here. The library's others, such as
    /// replacing or slicing the room cache, are absent.
    /// </summary>
    public enum EventCaching : byte
    {
        DoNotCache = 0,
        AddToRoomCache = 4,
        RemoveFromRoomCache = 6,
    }

    public class TypedLobby
    {
        public string Name;
        public LobbyType Type;

        public static readonly TypedLobby Default = new TypedLobby();

        public TypedLobby() { Name = string.Empty; Type = LobbyType.Default; }
        public TypedLobby(string name, LobbyType type) { Name = name ?? string.Empty; Type = type; }

        public override string ToString() { return "lobby '" + Name + "'[" + Type + "]"; }
    }

    public class RoomOptions
    {
        public bool IsVisible = true;
        public bool IsOpen = true;
        public byte MaxPlayers;
        public bool CheckUserOnJoin;
        public bool CleanupCacheOnLeave = true;
        public Hashtable CustomRoomProperties;
        public string[] CustomRoomPropertiesForLobby = new string[0];
    }

    public class RaiseEventOptions
    {
        public static readonly RaiseEventOptions Default = new RaiseEventOptions();

        public EventCaching CachingOption;
        public ReceiverGroup Receivers;
        public int[] TargetActors;
    }

    /// <summary>A room as the lobby lists it.</summary>
    public class RoomInfo
    {
        protected bool isOpen = true;
        protected bool isVisible = true;
        protected byte maxPlayers;

        public string Name { get; protected set; }
        public Hashtable CustomProperties { get; protected set; }
        public int PlayerCount { get; protected set; }

        public RoomInfo(string name, Hashtable properties)
        {
            Name = name;
            CustomProperties = properties ?? new Hashtable();
        }

        public virtual bool IsOpen { get { return isOpen; } set { isOpen = value; } }
        public virtual bool IsVisible { get { return isVisible; } set { isVisible = value; } }
        public virtual byte MaxPlayers { get { return maxPlayers; } set { maxPlayers = value; } }

        internal static RoomInfo FromListing(JsonNode node)
        {
            var info = new RoomInfo((string)node["name"], Protocol.DecodeProperties(node["props"]));
            info.isOpen = (bool)node["open"];
            info.isVisible = (bool)node["visible"];
            info.maxPlayers = (byte)(int)node["max"];
            info.PlayerCount = (int)node["players"];
            return info;
        }

        public override string ToString() { return "Room: '" + Name + "' " + PlayerCount + "/" + maxPlayers; }
    }

    /// <summary>The room the client is in. Setting IsOpen, IsVisible, MaxPlayers or properties goes to the server.</summary>
    public class Room : RoomInfo
    {
        private readonly LoadBalancingClient client;

        public Dictionary<int, Player> Players { get; private set; }
        public int MasterClientId { get; private set; }

        internal Room(LoadBalancingClient client, string name) : base(name, null)
        {
            this.client = client;
            Players = new Dictionary<int, Player>();
        }

        public override bool IsOpen
        {
            get { return isOpen; }
            set {
                if (isOpen != value) {
                    isOpen = value;
                    client.SendRoomState(new JsonObject { ["open"] = value });
                }
            }
        }

        public override bool IsVisible
        {
            get { return isVisible; }
            set {
                if (isVisible != value) {
                    isVisible = value;
                    client.SendRoomState(new JsonObject { ["visible"] = value });
                }
            }
        }

        public override byte MaxPlayers
        {
            get { return maxPlayers; }
            set {
                if (maxPlayers != value) {
                    maxPlayers = value;
                    client.SendRoomState(new JsonObject { ["max"] = (int)value });
                }
            }
        }

        /// <summary>Sets properties for all in the room. Without expected values the local copy changes at
        /// once; with them, the server writes only if its values still equal the expected ones, and the
        /// local copy follows the server's answer.</summary>
        public bool SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null)
        {
            if (propertiesToSet == null || propertiesToSet.Count == 0) {
                return false;
            }
            if (expectedValues == null || expectedValues.Count == 0) {
                Merge(CustomProperties, propertiesToSet);
                expectedValues = null;
            }
            var body = new JsonObject {
                ["props"] = Protocol.EncodeProperties(propertiesToSet),
                ["expected"] = expectedValues == null ? null : Protocol.EncodeProperties(expectedValues),
            };
            return client.SendRoomState(body);
        }

        /// <summary>Writes the values into the table; a null value removes its key.</summary>
        internal static void Merge(Hashtable target, Hashtable values)
        {
            foreach (var pair in values) {
                if (pair.Value == null) {
                    target.Remove(pair.Key);
                } else {
                    target[pair.Key] = pair.Value;
                }
            }
        }

        public Player GetPlayer(int id)
        {
            Player player;
            return Players.TryGetValue(id, out player) ? player : null;
        }

        /// <summary>Takes the server's view of the room; Player objects are kept by actor number.</summary>
        internal void Apply(JsonNode snapshot)
        {
            isOpen = (bool)snapshot["open"];
            isVisible = (bool)snapshot["visible"];
            maxPlayers = (byte)(int)snapshot["max"];
            MasterClientId = (int)snapshot["master"];
            CustomProperties = Protocol.DecodeProperties(snapshot["props"]);
            var players = new Dictionary<int, Player>();
            foreach (var node in snapshot["players"].AsArray()) {
                int id = (int)node["nr"];
                Player player;
                if (id == client.LocalPlayer.ID) {
                    player = client.LocalPlayer;
                } else if (!Players.TryGetValue(id, out player)) {
                    player = new Player(client, (string)node["nick"], id, false);
                }
                player.NickName = (string)node["nick"];
                player.UserId = (string)node["user"];
                player.CustomProperties = Protocol.DecodeProperties(node["props"]);
                player.RoomReference = this;
                players[id] = player;
            }
            Players = players;
            PlayerCount = players.Count;
        }
    }

    /// <summary>A player in a room (actor). The local player's properties are kept before joining and
    /// sent with the join.</summary>
    public class Player
    {
        private readonly LoadBalancingClient client;

        public int ID { get; internal set; }
        public string NickName { get; set; }
        public string UserId { get; internal set; }
        public bool IsLocal { get; private set; }
        public Hashtable CustomProperties { get; internal set; }
        public Room RoomReference { get; internal set; }

        internal Player(LoadBalancingClient client, string nickName, int actorId, bool isLocal)
        {
            this.client = client;
            NickName = nickName;
            ID = actorId;
            IsLocal = isLocal;
            CustomProperties = new Hashtable();
        }

        public bool IsMasterClient
        {
            get { return RoomReference != null && RoomReference.MasterClientId == ID; }
        }

        /// <summary>Merges the properties locally and, in a room, sends them to the others.</summary>
        public bool SetCustomProperties(Hashtable propertiesToSet)
        {
            if (propertiesToSet == null) {
                return false;
            }
            // The merge happens without any check. The library's player also takes expected values
            // for a compare-and-set write, but this one takes only the values to set.
            Room.Merge(CustomProperties, propertiesToSet);
            if (RoomReference == null || ID < 0) {
                return IsLocal;
            }
            return client.SendPlayerProperties(ID, propertiesToSet);
        }

        public override string ToString() { return "#" + ID + " '" + NickName + "'"; }
    }
}
