/*
 * Keeps the single chat session: one ChatClient for the Firebase traffic and one ChatViewModel for
 * channel lists, messages and display queues. Init creates both once, and the notification
 * listener starts only after authentication succeeds. OpenChat attaches a room listener at most
 * once per channel. Its delegates add or delete messages in the channel model, raise OnUpdated
 * with whether that channel is current, and feed the global, promotion and announcement queues.
 * The UI drains those queues through the Dequeue methods. A send failure is stored in lastError
 * and shown as a popup from Update.
 */
using System;
using System.Collections.Generic;
using Machikoro.Model;
using UI;

namespace Machikoro {
    public class ChatManager : EngineSingleton<ChatManager> {
        ChatClient client;
        ChatViewModel chatViewModel;
        IFirebase QueueRef;

        /// <summary>
        /// This is 0 until a team chat is opened, and it lets OpenTeamChat skip reopening the same
        /// team.
        /// </summary>
        ulong openedTeamId;

        public ChatChannelViewModel CurrentChannel { get { return chatViewModel.CurrentChannel; } }
        /// <summary>
        /// The bool argument is true only when the update concerns the current channel.
        /// </summary>
        public Action<bool> OnUpdated;
        public bool IsAuthed { get { return client.IsAuthed; } }
        public bool IsError { get { return client.IsError; } }

        /// <summary>
        /// Most public methods check this first and return early, because client and chatViewModel
        /// are null until Init.
        /// </summary>
        public bool initialized { get { return client != null && chatViewModel != null; } }

        ChatError lastError {
            get;
            set;
        }
        /// <summary>
        /// This writes straight into the client's error fields and throws if Init has not run.
        /// </summary>
        public void SaveError(string msg = null) {
            client.IsError = true;
            client.ErrMsg = msg;
        }

        public void Init(string hostFirebase, string firebaseToken) {
            // Calling this again after the first time does nothing, even with a different host or
            // token.
            if (initialized) {
                return;
            }
            lastError = ChatError.None;
            chatViewModel = new ChatViewModel();
            chatViewModel.Setup();

            client = new ChatClient();
            client.Init(hostFirebase, firebaseToken, () => {
                // Notifications are subscribed only after authentication succeeds, because that
                // path needs the authenticated root.
                client.SetNotificationReceiver(OnGetNotification);
            }, () => {
            });
        }

        void Update() {
            if (lastError != ChatError.None) {
                switch (lastError) {
                    case ChatError.SendFailed:
                        // The error stays pending while a normal popup is open, and it is cleared
                        // only once its own popup has been shown.
                        if (!EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(PopUpWindowType.Normal)) {
                            var info = new PopUpInfo(EPopUpLayout.Button1, ResourceManager.CommonTextTable.GetText("ChatSendFailedMessage"));
                            EngineSingleton<UIManager>.Instance.ShowPopUpWindow(info, false, false);
                            lastError = ChatError.None;
                        }
                        break;
                }

            }
        }

        public void UpdateTeamGroupChatList() {
            if (initialized) {
                chatViewModel.UpdateTeamGroupChatList();
            }
            // OnUpdated is raised even when nothing was initialized.
            if (OnUpdated != null) {
                OnUpdated(false);
            }
        }

        /// <summary>
        /// 現在までに送られたメッセージ(今まで受信したもの)のプレイヤー情報をリストに更新する
        /// </summary>
        public void UpdateOneToOneChatList() {
            if (initialized) {
                chatViewModel.UpdateOneToOneChatList(false);
            }
            if (OnUpdated != null) {
                OnUpdated(false);
            }
        }

        /// <summary>
        /// 各メッセージのプレイヤー情報を更新する
        /// </summary>
        public void UpdateOneToOneChatPlayerDatas(PlayerDataModel[] datas) {
            if (initialized) {
                chatViewModel.UpdateOneToOneChatPlayerData(datas);
            }
            if (OnUpdated != null) {
                OnUpdated(false);
            }
        }

        /// <summary>
        /// 最近チャット中のリストのメッセージ更新
        /// </summary>
        public void UpdateCurrentChatList() {
            // Unlike its neighbours, this has no initialized check and throws before Init.
            chatViewModel.UpdateCurrentChatList();
        }

        public List<ChatChannelViewModel> GetChatChannelList(ChatRoot.ChannelGroupKind group) {
            if (!initialized)
                return null;

            switch (group) {
                case ChatRoot.ChannelGroupKind.Global:
                    return chatViewModel.GlobalChatList;
                case ChatRoot.ChannelGroupKind.Team:
                    return chatViewModel.TeamChatList;
                case ChatRoot.ChannelGroupKind.Friend:
                    return chatViewModel.FriendChatList;
                case ChatRoot.ChannelGroupKind.Recently:
                    return chatViewModel.CurrentChatList;
                default: return null;
            }
        }

        public bool IsExistUpdatedChannel() {
            if (!initialized)
                return false;
            return chatViewModel.IsExistUpdatedChannel();
        }

        public bool IsExistUpdatedChannel(ChatRoot.ChannelGroupKind group) {
            if (!initialized)
                return false;

            switch (group) {
                case ChatRoot.ChannelGroupKind.Global:
                    // Global channels never report updates.
                    return false;
                case ChatRoot.ChannelGroupKind.Team:
                    return chatViewModel.IsExistUpdatedChannelOfTeam();
                case ChatRoot.ChannelGroupKind.Friend:
                    return chatViewModel.IsExistUpdatedChannelOfFriend();
                case ChatRoot.ChannelGroupKind.Recently:
                    return chatViewModel.IsExistUpdatedChannelOfCurrent();
                default: return false;
            }
        }

        public void SetCurrentChannel(ChatChannelType type, ulong id) {
            chatViewModel.SetCurrentChannel(type, id);
            // The view model's current channel is changed before the room is opened, so listeners
            // that compare with CurrentChannel already see the new channel.
            OpenChat(type, id);
        }

        public void BeginOneToOneChat(ulong playerId, string name, int avatarId) {
            if (!initialized)
                return;

            // The channel is created before it is selected, so GetChannel inside OpenChat can find
            // it.
            chatViewModel.CreateOneToOneChatChannel(playerId, name, avatarId, 0);
            SetCurrentChannel(ChatChannelType.OneToOne, playerId);
            EngineSingleton<UIManager>.Instance.GetGlobalMenuUi().Chat.ShowChatWindow(ChatRoot.ChannelGroupKind.Recently);
        }

        public void OpenGlobalChat() {
            SetCurrentChannel(ChatChannelType.Global, (ulong)chatViewModel.CurrentGlobalChatChannelId);
        }

        /// <summary>
        /// バトル中に強制で指定チャンネルへ遷移
        /// </summary>
        public void OpenGlobalChat(int roomId) {
            // This opens the room without changing the current channel.
            OpenChat(ChatChannelType.Global, (ulong)roomId);
        }

        public void OpenTeamChat() {
            // For example, after joining team 5 the first call opens the team chat and stores 5;
            // later calls return until the team ID changes.
            if (!MachikoroClient.ViewModel.IsJoinedTeam || openedTeamId == MachikoroClient.ViewModel.MyTeamId) {
                return;
            }
            openedTeamId = MachikoroClient.ViewModel.MyTeamId;
            // The Team channel is looked up with ID 0.
            OpenChat(ChatChannelType.Team, 0);
        }

        public void OpenOneToOneChat(ulong playerId) {
            OpenChat(ChatChannelType.OneToOne, playerId);
        }

        public void OpenPromotionChat() {
            OpenChat(ChatChannelType.Promotion, 0);
        }

        void OpenChat(ChatChannelType type, ulong id) {
            if (!initialized) {
                return;
            }
            var channel = chatViewModel.GetChannel(type, id);
            // Each channel's room is opened only once; later calls for a channel that already has
            // a RefRoom do nothing, so listeners are never attached twice.
            if (channel.RefRoom == null) {
                ChatClient.ChildAddedDelegate ChildAddedFunc = message => {
                    // Deleted or expired messages are not stored, but they are still logged.
                    if (!message.deleted) {
                        var data = new ChatMessageViewModel(message);
                        channel.AddMessage(data);
                        var isCurrnetChannel = CurrentChannel == channel;
                        if (OnUpdated != null) {
                            OnUpdated(isCurrnetChannel);
                        }

                        // Only messages for the global channel currently chosen in the view model
                        // go into the global ticker queue.
                        if (type == ChatChannelType.Global && chatViewModel.CurrentGlobalChatChannelId == (long)id) {
                            chatViewModel.EnqueueGlobalChatMessage(data);
                        } else if (type == ChatChannelType.Promotion) {
                            // On the promotion channel, messages of type "announcement" go to the
                            // announce queue and all others to the promotion queue.
                            if (string.Compare(message.type, "announcement") == 0) {
                                chatViewModel.EnqueueGlobalAnnounce(data);
                            } else {
                                chatViewModel.EnqueuePromotionMessage(data);
                            }
                        }
                    }
                    Log(message.ToString());
                };
                ChatClient.ChildRemovedDelegate ChildRemovedFunc = messageId => {
                    channel.DeleteMessage(messageId);
                    if (OnUpdated != null) {
                        OnUpdated(CurrentChannel == channel);
                    }
                    Log(messageId + "が削除されました。");
                };

                ChatClient.ChildAddFailedDelegate ChildAddFailedFunc = messageId => {
                    channel.DeleteMessage(messageId);
                    if (OnUpdated != null) {
                        OnUpdated(CurrentChannel == channel);
                    }
                    // This runs outside Update, so the popup is left to Update, which reads
                    // lastError.
                    lastError = ChatError.SendFailed;
                    Log(messageId + "の投稿が拒否されました。");
                };

                IFirebase room = null;
                switch (type) {
                    case ChatChannelType.Global:
                    case ChatChannelType.Promotion:
                        // Promotion has no room type of its own and opens under the global
                        // category using its channel ID.
                        room = client.OpenGlobalChat(channel.Id, ChildAddedFunc, ChildRemovedFunc, ChildAddFailedFunc);
                        break;
                    case ChatChannelType.Team:
                        room = client.OpenTeamChat(channel.Id, ChildAddedFunc, ChildRemovedFunc, ChildAddFailedFunc);
                        break;
                    case ChatChannelType.OneToOne:
                        room = client.OpenOneToOneChat(channel.Id, ChildAddedFunc, ChildRemovedFunc, ChildAddFailedFunc);
                        break;
                }
                // Storing the room reference is what stops a later OpenChat from opening the room
                // again; a type with no case here stores null.
                channel.SetRoomRef(room);
            }
        }

        public void SendChatMessage(string body) {
            var channel = chatViewModel.CurrentChannel;
            // A text message always sends stamp 0, and a stamp always sends an empty body.
            client.Send(channel.ChannelType, channel.Id, body, 0);
        }

        public void SendChatStamp(int stampId) {
            var channel = chatViewModel.CurrentChannel;
            client.Send(channel.ChannelType, channel.Id, string.Empty, stampId);
        }

        public void RemoveChatMessage(string messageId) {
            var channel = chatViewModel.CurrentChannel;
            // Deletion always targets the current channel's room, so the message ID must belong to
            // that channel.
            client.Remove(channel.RefRoom, messageId);
        }

        public void SendPromotionChatMessage(int cardId) {
            if (!initialized) {
                return;
            }
            // The card ID travels as the message body, and DequeuePromotionMessage parses it back.
            client.Send(ChatChannelType.Promotion, 0, cardId.ToString(), 0);
        }

        void OnGetNotification(ChatClient.Notification notification) {
            // Notifications from muted players are dropped before they reach the view model or
            // OnUpdated.
            if (MachikoroClient.ViewModel.IsMutedPlayer(notification.playerId)) {
                return;
            }

            chatViewModel.OnGetNotification(notification);

            if (OnUpdated != null) {
                OnUpdated(false);
            }
            Log("通知を受信:" + notification);
        }

        #region グローバルチャット
        public bool IsEmptyGlobalChatMessageQueue() {
            if (chatViewModel == null) {
                return true;
            }
            return chatViewModel.IsEmptyGlobalChatMessageQueue();
        }

        public string DequeueGlobalChatMessage() {
            var message = string.Empty;
            if (IsEmptyGlobalChatMessageQueue())
                return message;

            var queueMessage = chatViewModel.DequeueGlobalChatMessage();
            // The player name and body are placed into the "ChatGlobalMessage" text format.
            message = ResourceManager.CommonTextTable.GetFormatText("ChatGlobalMessage", queueMessage.PlayerName, queueMessage.Body);

            return message;
        }

        #endregion

        #region プロモーションチャット
        public bool IsEmptyPromotionMessageQueue() {
            if (chatViewModel == null) {
                return true;
            }
            return chatViewModel.IsEmptyPromotionMessageQueue();
        }

        public string DequeuePromotionMessage() {
            var message = string.Empty;
            if (IsEmptyPromotionMessageQueue())
                return message;

            var queueMessage = chatViewModel.DequeuePromotionMessage();

            int cardId = 0;
            // A body that is not a number, or a card ID not found in the database, gives an empty
            // string, and the queued entry is still used up. For example, body "123" looks up card
            // 123.
            if (!int.TryParse(queueMessage.Body, out cardId))
                return message;
            var card = ResourceManager.CardDatabase.GetCardData(cardId);
            if (card == null)
                return message;

            message = ResourceManager.CommonTextTable.GetFormatText(
                "ChatPromotionMessage",
                queueMessage.PlayerName,
                card.Rarity.ToString(),
                card.FullName
            );

            return message;
        }
        #endregion

        #region グローバルアナウンス

        public void RefreshGlobalAnnounceQueue() {
            if (chatViewModel == null) {
                return;
            }
            chatViewModel.RefreshGlobalAnnounce();
        }

        public bool IsEmptyGlobalAnnounceQueue() {
            if (chatViewModel == null) {
                return true;
            }
            return chatViewModel.IsEmptyGlobalAnnounceQueue();
        }

        /// <summary>
        /// Announcements are returned as their raw body, with no text formatting.
        /// </summary>
        public string DequeueGlobalAnnounce() {
            var message = string.Empty;
            if (IsEmptyGlobalAnnounceQueue())
                return message;

            var queueMessage = chatViewModel.DequeueGlobalAnnounce();

            message = queueMessage.Body;

            return message;
        }
        #endregion

        /// <summary>
        /// The connection is closed first; channel data is saved only if the view model also
        /// exists.
        /// </summary>
        void OnApplicationQuit() {
            if (client != null) {
                client.CloseConnection();
				if (initialized) {
                	chatViewModel.SaveCurrentChannelDatas();
				}
            }
        }

        void Log(string message) {
        }
    }
}
