// Stand-in for the Photon LoadBalancing client (ExitGames.Client.Photon.LoadBalancing.LoadBalancingClient,
// LoadBalancingPeer, ClientState, traffic stats). Operations are queued and sent by the peer's
// SendOutgoingCommands; Service() sends them, polls the room server for events and room changes, and
// hands the results to the client on the calling thread, as Photon's Service does.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json.Nodes;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace ExitGames.Client.Photon.LoadBalancing
{
    /// <summary>
    /// Imitates Photon's LoadBalancing client over HTTP. Each operation becomes a queued closure
    /// that posts JSON to the room server when the peer sends. That closure returns an action,
    /// which Service later runs to fire the callbacks and change State. State goes from connecting
    /// to JoinedLobby, Joining, Joined and Leaving, and returns to the lobby through a new lobby
    /// join. A null answer from any post counts as a lost connection and resets the client to
    /// Disconnected.
    /// </summary>
    public enum ClientState
    {
        Uninitialized,
        ConnectingToMasterserver,
        ConnectedToMaster,
        JoinedLobby,
        Joining,
        Joined,
        Leaving,
        Disconnecting,
        Disconnected,
    }

    public static class ErrorCode
    {
        public const short Ok = 0;
        public const short GameDoesNotExist = 32758;
        public const short NoRandomMatchFound = 32760;
        public const short GameClosed = 32764;
        public const short GameFull = 32765;
        public const short GameIdAlreadyExists = 32766;
    }

    public static class OperationCode
    {
        public const byte Leave = 254;
        public const byte RaiseEvent = 253;
        public const byte SetProperties = 252;
        public const byte JoinLobby = 229;
        public const byte CreateGame = 227;
        public const byte JoinGame = 226;
        public const byte JoinRandomGame = 225;
    }

    public class TrafficStats
    {
        public long TotalPacketBytes;
        public int TotalPacketCount;

        public override string ToString()
        {
            return "TotalPacketBytes: " + TotalPacketBytes + " TotalPacketCount: " + TotalPacketCount;
        }
    }

    public class TrafficStatsGameLevel
    {
        public int OperationCount;
        public int ResultCount;
        public int EventCount;

        public override string ToString()
        {
            return "Operations: " + OperationCount + " Results: " + ResultCount + " Events: " + EventCount;
        }
    }

    /// <summary>The connection: queued operations out, their results and polled events in.</summary>
    public class LoadBalancingPeer
    {
        private readonly object sync = new object();
        private readonly Queue<Func<Action>> outgoing = new Queue<Func<Action>>();
        private readonly Queue<Action> incoming = new Queue<Action>();
        private bool stopped;

        internal RoomServerLink Link;

        public bool TrafficStatsEnabled { get; set; }
        public TrafficStatsGameLevel TrafficStatsGameLevel { get; private set; }
        public TrafficStats TrafficStatsIncoming { get; private set; }
        public TrafficStats TrafficStatsOutgoing { get; private set; }

        public LoadBalancingPeer()
        {
            TrafficStatsReset();
        }

        public void TrafficStatsReset()
        {
            TrafficStatsGameLevel = new TrafficStatsGameLevel();
            TrafficStatsIncoming = new TrafficStats();
            TrafficStatsOutgoing = new TrafficStats();
        }

        internal void Enqueue(Func<Action> operation)
        {
            lock (sync) {
                outgoing.Enqueue(operation);
                if (TrafficStatsEnabled) TrafficStatsGameLevel.OperationCount++;
            }
        }

        internal void Clear()
        {
            lock (sync) {
                outgoing.Clear();
                incoming.Clear();
            }
        }

        /// <summary>Sends what is queued; each answer waits in the incoming queue for Service. Returns
        /// whether anything is still queued.</summary>
        public bool SendOutgoingCommands()
        {
            lock (sync) {
                while (outgoing.Count > 0 && !stopped) {
                    var operation = outgoing.Dequeue();
                    long sentBefore = Link == null ? 0 : Link.BytesOut;
                    long receivedBefore = Link == null ? 0 : Link.BytesIn;
                    // Each operation makes its HTTP post right here and blocks until the room
                    // server answers, all while holding the lock, so Service waits on the network,
                    // whereas Photon's SendOutgoingCommands only hands data to the socket.
                    Action result = operation();
                    // Counts one outgoing and one incoming packet per operation, with bytes taken
                    // from the link's counters, rather than the real network packets Photon
                    // counts.
                    if (TrafficStatsEnabled && Link != null) {
                        TrafficStatsOutgoing.TotalPacketBytes += Link.BytesOut - sentBefore;
                        TrafficStatsOutgoing.TotalPacketCount++;
                        TrafficStatsIncoming.TotalPacketBytes += Link.BytesIn - receivedBefore;
                        TrafficStatsIncoming.TotalPacketCount++;
                    }
                    if (result != null) {
                        incoming.Enqueue(result);
                    }
                }
                return outgoing.Count > 0;
            }
        }

        /// <summary>Runs the received answers and events; returns whether there was any.</summary>
        public bool DispatchIncomingCommands()
        {
            Action[] results;
            lock (sync) {
                results = incoming.ToArray();
                incoming.Clear();
            }
            foreach (var result in results) {
                result();
            }
            return results.Length > 0;
        }

        internal void CountResult(bool isEvent)
        {
            if (!TrafficStatsEnabled) return;
            if (isEvent) TrafficStatsGameLevel.EventCount++;
            else TrafficStatsGameLevel.ResultCount++;
        }

        /// <summary>Stops sending; queued operations stay unsent.</summary>
        public void StopThread()
        {
            lock (sync) {
                stopped = true;
            }
        }
    }

    public class LoadBalancingClient
    {
        private int lastEventSeq;
        private bool pollPending;

        public LoadBalancingPeer loadBalancingPeer { get; private set; }
        public ClientState State { get; protected set; }
        public string AppId { get; set; }
        public string AppVersion { get; set; }
        public string MasterServerAddress { get; set; }
        public string CloudRegion { get; protected set; }
        public string UserId { get; set; }
        public TypedLobby CurrentLobby { get; set; }
        public Player LocalPlayer { get; private set; }
        public Room CurrentRoom { get; private set; }
        public Dictionary<string, RoomInfo> RoomInfoList { get; private set; }

        /// <summary>
        /// The protocol argument is ignored here, while Photon picks its transport from it.
        /// </summary>
        public LoadBalancingClient(ConnectionProtocol protocol = ConnectionProtocol.Udp)
        {
            loadBalancingPeer = new LoadBalancingPeer();
            LocalPlayer = new Player(this, string.Empty, -1, true);
            RoomInfoList = new Dictionary<string, RoomInfo>();
            CurrentLobby = TypedLobby.Default;
            State = ClientState.Uninitialized;
        }

        public string NickName
        {
            get { return LocalPlayer.NickName; }
            set { LocalPlayer.NickName = value; }
        }

        public bool IsConnected
        {
            get { return State != ClientState.Uninitialized && State != ClientState.Disconnected; }
        }

        /// <summary>Connects to the room server and joins CurrentLobby (its room list comes with it).</summary>
        public virtual bool Connect()
        {
            if (IsConnected) {
                return false;
            }
            // MasterServerAddress, AppId and AppVersion are never read in this stub; the address
            // comes only from RoomServerLink.ResolveBaseUrl, whereas Photon connects to
            // MasterServerAddress using the AppId.
            string baseUrl = RoomServerLink.ResolveBaseUrl();
            if (baseUrl == null) {
                DebugReturn(DebugLevel.ERROR, "Connect: no room server address (GAMESERVER_URL or hostap)");
                State = ClientState.Disconnected;
                return false;
            }
            loadBalancingPeer.Clear();
            loadBalancingPeer.Link = new RoomServerLink(baseUrl);
            // CloudRegion receives the room server's host name, not a Photon region code.
            CloudRegion = new Uri(baseUrl).Host;
            State = ClientState.ConnectingToMasterserver;
            EnqueueLobbyJoin();
            return true;
        }

        /// <summary>Leaves the room if in one and drops the connection.</summary>
        public void Disconnect()
        {
            if (CurrentRoom != null && loadBalancingPeer.Link != null && State == ClientState.Joined) {
                // a lost player keeps his actor slot in the room, so he can come back
                string room = CurrentRoom.Name;
                int actor = LocalPlayer.ID;
                loadBalancingPeer.Enqueue(() => { TryPost("/photon/leave", new JsonObject { ["room"] = room, ["actor"] = actor, ["inactive"] = true }); return null; });
            }
            loadBalancingPeer.SendOutgoingCommands();
            loadBalancingPeer.Clear();
            LeftRoom();
            State = ClientState.Disconnected;
        }

        /// <summary>Sends queued operations, asks the server for new events while in a room and runs all
        /// that came back.</summary>
        public void Service()
        {
            // Events are pulled rather than pushed by the server as in Photon: at most one poll is
            // outstanding, and it is queued, posted and answered within this same Service call.
            if (State == ClientState.Joined && !pollPending) {
                EnqueuePoll();
            }
            loadBalancingPeer.SendOutgoingCommands();
            loadBalancingPeer.DispatchIncomingCommands();
        }

        public virtual bool OpCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby lobby)
        {
            if (State != ClientState.JoinedLobby && State != ClientState.ConnectedToMaster) {
                return false;
            }
            roomOptions = roomOptions ?? new RoomOptions();
            lobby = lobby ?? CurrentLobby ?? TypedLobby.Default;
            var body = new JsonObject {
                ["room"] = roomName,
                ["lobby"] = LobbyNode(lobby),
                ["max"] = (int)roomOptions.MaxPlayers,
                ["open"] = roomOptions.IsOpen,
                ["visible"] = roomOptions.IsVisible,
                ["props"] = Protocol.EncodeProperties(roomOptions.CustomRoomProperties),
                ["lobbyProps"] = new JsonArray(Array.ConvertAll(roomOptions.CustomRoomPropertiesForLobby ?? new string[0], p => (JsonNode)JsonValue.Create(p))),
            };
            return EnqueueJoin(OperationCode.CreateGame, "/photon/create", body);
        }

        public virtual bool OpJoinRoom(string roomName)
        {
            if (State != ClientState.JoinedLobby && State != ClientState.ConnectedToMaster) {
                return false;
            }
            return EnqueueJoin(OperationCode.JoinGame, "/photon/join", new JsonObject { ["room"] = roomName });
        }

        /// <summary>Joins a random open room of the lobby whose properties equal the expected ones, whose
        /// max player count equals expectedMaxPlayers (0: any), and that matches the SQL lobby filter.</summary>
        public virtual bool OpJoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers, MatchmakingMode matchingType, TypedLobby typedLobby, string sqlLobbyFilter)
        {
            if (State != ClientState.JoinedLobby && State != ClientState.ConnectedToMaster) {
                return false;
            }
            var body = new JsonObject {
                ["lobby"] = LobbyNode(typedLobby ?? CurrentLobby ?? TypedLobby.Default),
                ["expected"] = Protocol.EncodeProperties(expectedCustomRoomProperties),
                ["max"] = (int)expectedMaxPlayers,
                ["mode"] = (int)matchingType,
                ["sql"] = sqlLobbyFilter ?? string.Empty,
            };
            return EnqueueJoin(OperationCode.JoinRandomGame, "/photon/joinrandom", body);
        }

        public virtual bool OpLeaveRoom()
        {
            if (State != ClientState.Joined || CurrentRoom == null) {
                return false;
            }
            string room = CurrentRoom.Name;
            int actor = LocalPlayer.ID;
            State = ClientState.Leaving;
            loadBalancingPeer.Enqueue(() => {
                TryPost("/photon/leave", new JsonObject { ["room"] = room, ["actor"] = actor });
                return () => {
                    if (State != ClientState.Leaving) return;
                    LeftRoom();
                    State = ClientState.ConnectedToMaster;
                    EnqueueLobbyJoin();
                };
            });
            return true;
        }

        /// <summary>Sends an event to the players of the room chosen by the options' Receivers.</summary>
        public virtual bool OpRaiseEvent(byte eventCode, object customEventContent, bool sendReliable, RaiseEventOptions raiseEventOptions)
        {
            if (State != ClientState.Joined || CurrentRoom == null) {
                return false;
            }
            // sendReliable is ignored, and of the options only Receivers and TargetActors are
            // sent, whereas Photon also honours reliability, caching and interest groups.
            raiseEventOptions = raiseEventOptions ?? RaiseEventOptions.Default;
            var body = new JsonObject {
                ["room"] = CurrentRoom.Name,
                ["actor"] = LocalPlayer.ID,
                ["code"] = (int)eventCode,
                ["content"] = Protocol.Encode(customEventContent),
                ["receivers"] = (int)raiseEventOptions.Receivers,
                ["targets"] = raiseEventOptions.TargetActors == null ? null : new JsonArray(Array.ConvertAll(raiseEventOptions.TargetActors, a => (JsonNode)JsonValue.Create(a))),
            };
            loadBalancingPeer.Enqueue(() => OperationResult(OperationCode.RaiseEvent, TryPost("/photon/raise", body), null));
            return true;
        }

        public virtual void OnEvent(EventData photonEvent)
        {
            loadBalancingPeer.CountResult(true);
        }

        public virtual void OnOperationResponse(OperationResponse operationResponse)
        {
            loadBalancingPeer.CountResult(false);
            if (operationResponse.ReturnCode != 0) {
                DebugReturn(DebugLevel.ERROR, "operation " + operationResponse.OperationCode + " failed: " + operationResponse.ReturnCode + " " + operationResponse.DebugMessage);
            }
        }

        public virtual void DebugReturn(DebugLevel level, string message)
        {
            if (level <= DebugLevel.WARNING) {
                Console.Error.WriteLine("[photon] " + level + ": " + message);
            }
        }

        // ---- called by Room and Player ----

        internal bool SendRoomState(JsonObject body)
        {
            if (State != ClientState.Joined || CurrentRoom == null) {
                return false;
            }
            body["room"] = CurrentRoom.Name;
            body["actor"] = LocalPlayer.ID;
            loadBalancingPeer.Enqueue(() => OperationResult(OperationCode.SetProperties, TryPost("/photon/roomprops", body), ApplySnapshot));
            return true;
        }

        internal bool SendPlayerProperties(int actor, Hashtable properties)
        {
            if (State != ClientState.Joined || CurrentRoom == null) {
                return false;
            }
            var body = new JsonObject {
                ["room"] = CurrentRoom.Name,
                ["actor"] = LocalPlayer.ID,
                ["target"] = actor,
                ["props"] = Protocol.EncodeProperties(properties),
            };
            loadBalancingPeer.Enqueue(() => OperationResult(OperationCode.SetProperties, TryPost("/photon/playerprops", body), ApplySnapshot));
            return true;
        }

        // ---- internals ----

        private static JsonObject LobbyNode(TypedLobby lobby)
        {
            return new JsonObject { ["name"] = lobby.Name, ["type"] = (int)lobby.Type };
        }

        /// <summary>Posts; a lost server comes back as null.</summary>
        private JsonNode TryPost(string path, JsonNode body)
        {
            var link = loadBalancingPeer.Link;
            if (link == null) {
                return null;
            }
            try {
                return link.Post(path, body);
            } catch (HttpRequestException e) {
                DebugReturn(DebugLevel.ERROR, e.Message);
            } catch (System.Threading.Tasks.TaskCanceledException) {
                DebugReturn(DebugLevel.ERROR, "room server timed out on " + path);
            }
            return null;
        }

        /// <summary>Turns an answer into the work Service runs: the response callback, then onSuccess.</summary>
        private Action OperationResult(byte operationCode, JsonNode answer, Action<JsonNode> onSuccess)
        {
            return () => {
                if (answer == null) {
                    ConnectionLost();
                    return;
                }
                var response = new OperationResponse {
                    OperationCode = operationCode,
                    ReturnCode = (short)(int)(answer["error"] ?? 0),
                    DebugMessage = (string)answer["message"],
                };
                OnOperationResponse(response);
                if (response.ReturnCode == 0 && onSuccess != null) {
                    onSuccess(answer);
                }
            };
        }

        private void ConnectionLost()
        {
            if (State == ClientState.Disconnected) return;
            loadBalancingPeer.Clear();
            LeftRoom();
            State = ClientState.Disconnected;
            DebugReturn(DebugLevel.WARNING, "disconnected: room server unreachable");
        }

        private void EnqueueLobbyJoin()
        {
            var lobby = CurrentLobby ?? TypedLobby.Default;
            var body = new JsonObject { ["lobby"] = LobbyNode(lobby) };
            loadBalancingPeer.Enqueue(() => OperationResult(OperationCode.JoinLobby, TryPost("/photon/lobby", body), answer => {
                if (State != ClientState.ConnectingToMasterserver && State != ClientState.ConnectedToMaster) return;
                var list = new Dictionary<string, RoomInfo>();
                foreach (var node in answer["rooms"].AsArray()) {
                    var info = RoomInfo.FromListing(node);
                    list[info.Name] = info;
                }
                RoomInfoList = list;
                State = ClientState.JoinedLobby;
            }));
        }

        private bool EnqueueJoin(byte operationCode, string path, JsonObject body)
        {
            body["user"] = new JsonObject {
                ["id"] = UserId,
                ["nick"] = NickName,
                ["props"] = Protocol.EncodeProperties(LocalPlayer.CustomProperties),
            };
            State = ClientState.Joining;
            loadBalancingPeer.Enqueue(() => {
                var answer = TryPost(path, body);
                var result = OperationResult(operationCode, answer, snapshot => {
                    LocalPlayer.ID = (int)snapshot["actor"];
                    lastEventSeq = (int)snapshot["seq"];
                    CurrentRoom = new Room(this, (string)snapshot["name"]);
                    CurrentRoom.Apply(snapshot);
                    State = ClientState.Joined;
                });
                return () => {
                    result();
                    if (State == ClientState.Joining) {
                        // refused: back in the lobby, as Photon returns to the master server
                        State = ClientState.ConnectedToMaster;
                        EnqueueLobbyJoin();
                    }
                };
            });
            return true;
        }

        private void EnqueuePoll()
        {
            string room = CurrentRoom.Name;
            int actor = LocalPlayer.ID;
            int after = lastEventSeq;
            pollPending = true;
            loadBalancingPeer.Enqueue(() => {
                var answer = TryPost("/photon/poll", new JsonObject { ["room"] = room, ["actor"] = actor, ["after"] = after });
                return () => {
                    pollPending = false;
                    if (answer == null) { ConnectionLost(); return; }
                    if (State != ClientState.Joined || CurrentRoom == null || CurrentRoom.Name != room) return;
                    if (answer["error"] != null) { ConnectionLost(); return; }
                    ApplySnapshot(answer);
                    foreach (var node in answer["events"].AsArray()) {
                        lastEventSeq = Math.Max(lastEventSeq, (int)node["seq"]);
                        var data = new EventData { Code = (byte)(int)node["code"] };
                        data.Parameters[0xF5] = Protocol.Decode(node["content"]);
                        data.Parameters[0xFE] = (int)node["sender"];
                        OnEvent(data);
                    }
                };
            });
        }

        private void ApplySnapshot(JsonNode answer)
        {
            if (CurrentRoom != null && answer["players"] != null && (string)answer["name"] == CurrentRoom.Name) {
                CurrentRoom.Apply(answer);
            }
        }

        private void LeftRoom()
        {
            if (CurrentRoom != null) {
                CurrentRoom = null;
            }
            LocalPlayer.RoomReference = null;
            LocalPlayer.ID = -1;
            pollPending = false;
        }
    }
}
