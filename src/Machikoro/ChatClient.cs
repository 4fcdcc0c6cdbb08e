/*
 * Wraps a Firebase connection for chat. Init must succeed first, because authentication sets
 * queueRef and messages are sent through it. Sending pushes a record onto queue/tasks and does not
 * write to a room. Rooms are read by listening on data/<category>/<id>/messages, and each added
 * child is parsed into a ChatMessage for the caller's delegate. Deletion is soft: Remove writes
 * deleted_at, and the ChildChanged listener reports it as a removal. A separate listener on the
 * player's talking_players node turns updates into Notification objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Machikoro.Model;
using UnityEngine;

namespace Machikoro {
    public class ChatClient {
        static DateTime dtUnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// This is set by the auth failure callback and can also be set from outside by
        /// ChatManager.SaveError.
        /// </summary>
        public bool IsError = false;
        public string ErrMsg;

        IFirebase refRoot;
        bool isAuthed;
        public bool IsAuthed { get { return isAuthed; } }
        string firebaseToken;
        IFirebase myTalkInfo;
        IFirebase queueRef;

        /// <summary>
        /// The outcome arrives through the callbacks. Until SuccessCallback runs, isAuthed is false
        /// and queueRef is null, so Send cannot be used yet.
        /// </summary>
        public void Init(string hostFirebase, string firebaseToken
            , Action SuccessCallback = null, Action FailCallback = null) {
            Log("Init");
            this.firebaseToken = firebaseToken;
            refRoot = Firebase.CreateNew(hostFirebase);

            refRoot.AuthWithCustomToken(firebaseToken, (AuthData auth) => {
                Log("Firebase の認証に成功しました。");
                queueRef = refRoot.Child("queue/tasks");
                isAuthed = true;
                if (SuccessCallback != null) {
                    SuccessCallback();
                }
            }, (FirebaseError e) => {
                IsError = true;
                if (FailCallback != null) {
                    FailCallback();
                }
            });
        }

        public IFirebase OpenGlobalChat(ulong channel, ChildAddedDelegate ChildAddedFunc, ChildRemovedDelegate ChildRemovedFunc, ChildAddFailedDelegate ChildAddFailedFunc) {
            return OpenNewRoom("global", channel.ToString(), ChildAddedFunc, ChildRemovedFunc, ChildAddFailedFunc);
        }

        public IFirebase OpenTeamChat(ulong teamId, ChildAddedDelegate ChildAddedFunc, ChildRemovedDelegate ChildRemovedFunc, ChildAddFailedDelegate ChildAddFailedFunc) {
            return OpenNewRoom("team", teamId.ToString(), ChildAddedFunc, ChildRemovedFunc, ChildAddFailedFunc);
        }

        public IFirebase OpenOneToOneChat(ulong targetPlayerId, ChildAddedDelegate ChildAddedFunc, ChildRemovedDelegate ChildRemovedFunc, ChildAddFailedDelegate ChildAddFailedFunc) {
            var id = MachikoroClient.ViewModel.ServerModel.player.id;
            // The smaller ID goes first, so both players build the same channel. For example,
            // players 42 and 7 both get "7-42" and open the same room path.
            var channelId = Math.Min(id, targetPlayerId).ToString() + "-" + Math.Max(id, targetPlayerId).ToString();
            return OpenNewRoom("one_to_one", channelId, ChildAddedFunc, ChildRemovedFunc, ChildAddFailedFunc);
        }

        Action<Notification> NotificationReceivedFunc;

        /// <summary>
        /// The handlers are attached only on the first call. A later call still points myTalkInfo
        /// at the new path and returns it, but the first callback and its listeners stay in place.
        /// </summary>
        public IFirebase SetNotificationReceiver(Action<Notification> NotificationReceivedFunc) {
            var id = MachikoroClient.ViewModel.ServerModel.player.id;
            var path = "players/" + id + "/talking_players";
            myTalkInfo = refRoot.Child(path);

            Log(path + "の受信待ちを開始します。");
            if (this.NotificationReceivedFunc == null) {
                this.NotificationReceivedFunc = NotificationReceivedFunc;
                myTalkInfo.ChildAdded += ReceiveNotification;
                // ChildChanged is handled the same way as ChildAdded, so an update to an existing
                // entry, such as a higher count, is reported again as a notification.
                myTalkInfo.ChildChanged += ReceiveNotification;
            }
            return myTalkInfo;
        }

        void ReceiveNotification(object sender, ChangedEventArgs e) {
            var snapshot = e.DataSnapshot;
            Log("Notification Received");
            Notification notification = new Notification {
                playerId = UInt64.Parse(snapshot.Key),
                avatarId = Int32.Parse(snapshot.Child("avatar_id").StringValue),
                count = Int32.Parse(snapshot.Child("count").StringValue),
                playerName = snapshot.Child("player_name").StringValue,
                timestamp = Int32.Parse(snapshot.Child("timestamp").StringValue),
            };
            NotificationReceivedFunc(notification);
        }

        /// <summary>
        /// channelId is the plain channel or team ID; for one-to-one it is the other player's ID,
        /// which is turned into the same min-max key that OpenOneToOneChat uses.
        /// </summary>
        public void Send(ChatChannelType channelType, ulong channelId, string body, int stampId) {
            Log("メッセージ送信を開始します。 channelType: " + channelType + " / channelId: " + channelId + " / body:" + body + " / stampId: " + stampId);
            var data = new Dictionary<string, object>();
            var model = MachikoroClient.ViewModel.ServerModel;
            var channel_id = channelId.ToString();
            if (channelType == ChatChannelType.OneToOne) {
                var id = MachikoroClient.ViewModel.ServerModel.player.id;
                channel_id = Math.Min(id, channelId).ToString() + "-" + Math.Max(id, channelId).ToString();
            }

            data.Add("channel_type", channelType);
            data.Add("channel_id", channel_id);
            data.Add("player_id", model.player.id);
            data.Add("s_id", model.player.s_id);
            data.Add("player_name", model.player.name);
            data.Add("avatar_id", MachikoroClient.ViewModel.PlayerInfo.AvatarImageId);
            data.Add("body", body);
            data.Add("stamp_id", stampId);
            // Players without a team send team_id 0, so the field is always present.
            if (model.my_team.team != null) {
                data.Add("team_id", model.my_team.team.id);
            } else {
                data.Add("team_id", 0);
            }

            // This writes a new child under queue/tasks and not into the room directly, so a
            // message appears in a room only once its ChildAdded event fires there.
            queueRef.Push().SetValue(data);
            Log(channelType + "/" + channel_id + "にメッセージを送信しました。");
        }

        /// <summary>
        /// This is a soft delete: the message node stays, its body is blanked and deleted_at is
        /// set. Listeners therefore see ChildChanged, not ChildRemoved.
        /// </summary>
        public void Remove(IFirebase room, string messageId) {
            Log(messageId + "を削除します。");
            room.Child(messageId).Child("deleted_at").SetValue(MachikoroClient.ServerUnixTime);
            room.Child(messageId).Child("body").SetValue(string.Empty);
        }

        public void CloseConnection() {
            Log("接続を終了します。");
            refRoot.UnAuth();
        }

        public delegate void AuthCallbackDelegate(string status);
        public delegate void ChildAddedDelegate(ChatMessage message);
        public delegate void ChildRemovedDelegate(string messageId);
        public delegate void ChildAddFailedDelegate(string messageId);

        IFirebase OpenNewRoom(string roomCategory, string roomId, ChildAddedDelegate ChildAddedFunc, ChildRemovedDelegate ChildRemovedFunc, ChildAddFailedDelegate ChildAddFailedFunc) {
            var messageDataPath = "data/" + roomCategory + "/" + roomId + "/messages";
            Log("Roomに接続しています path: " + messageDataPath);
            var room = refRoot.Child(messageDataPath);

            room.ChildAdded += (object sender, ChangedEventArgs e) => {
                Log(messageDataPath + " の新しいメッセージを受信しました:");
                var snapshot = e.DataSnapshot;
                bool isAdmin = false;
                // is_admin is optional: if it is missing or is not "true" or "false", the message
                // counts as non-admin.
                if (snapshot.Child("is_admin").Exists) {
                    if (!Boolean.TryParse(snapshot.Child("is_admin").StringValue, out isAdmin)) {
                        isAdmin = false;
                    }
                }
                // s_id, type and expire_at are optional and default to -1, empty and -1. The other
                // fields are parsed with Parse and throw on a malformed value.
                var message = new ChatMessage {
                    id = snapshot.Key,
                    playerId = UInt64.Parse(snapshot.Child("player_id").StringValue),
                    sId = snapshot.Child("s_id").Exists ? Int64.Parse(snapshot.Child("s_id").StringValue) : -1,
                    playerName = snapshot.Child("player_name").StringValue,
                    teamId = UInt64.Parse(snapshot.Child("team_id").StringValue),
                    avatarId = Int32.Parse(snapshot.Child("avatar_id").StringValue),
                    body = snapshot.Child("body").StringValue,
                    stampId = Int32.Parse(snapshot.Child("stamp_id").StringValue),
                    timestamp = Int32.Parse(snapshot.Child("timestamp").StringValue),
                    deleted = snapshot.Child("deleted_at").Exists
                        || (snapshot.Child("expire_at").Exists && Int64.Parse(snapshot.Child("expire_at").StringValue) < MachikoroClient.ServerUnixTime),
                    isAdmin = isAdmin,
                    type = snapshot.Child("type").Exists ? snapshot.Child("type").StringValue : string.Empty,
                    expireAt = snapshot.Child("expire_at").Exists ? Int32.Parse(snapshot.Child("expire_at").StringValue) : -1
                };
                ChildAddedFunc(message);
            };
            room.ChildRemoved += (object sender, ChangedEventArgs e) => {
            };
            room.ChildChanged += (object sender, ChangedEventArgs e) => {
                // Only changes that carry deleted_at are reported, which matches the soft delete
                // written by Remove.
                if (e.DataSnapshot.Child("deleted_at").Exists) {
                    ChildRemovedFunc(e.DataSnapshot.Key);
                }
            };
            return room;
        }

        void Log(string message) {
        }

        /// <summary>
        /// This holds one entry from the talking_players node.
        /// </summary>
        public class Notification {
            public ulong playerId;
            public int avatarId;
            public int count;
            public string playerName;
            public int timestamp;

            public override string ToString() {
                return
                    "playerId: " + playerId + ", avatarId: " + avatarId + ", count:" + count + ", playerName:" + playerName + ", timestamp:" + timestamp
                    ;
            }
        }

        /// <summary>
        /// This holds one parsed room message; sId and expireAt are -1 when the server record lacks
        /// them.
        /// </summary>
        public class ChatMessage {
            public string id;
            public ulong playerId;
            public long sId;
            public string playerName;
            public ulong teamId;
            public int avatarId;
            public string body;
            public int stampId;
            public int timestamp;
            public bool deleted;
            public bool isAdmin;
            public string type;
            public int expireAt;

            public override string ToString() {
                return
                    "id: " + id + ", playerId: " + playerId + ", sId: " + sId + ", playerName:" + playerName + ", teamId:" + teamId + ", avatarId:" + avatarId + ", body:" + body + ", stampId:" + stampId + ", timestamp:" + timestamp + ", deleted:" + deleted + ", expireAt:" + expireAt
                    ;
            }
        }
    }
}
