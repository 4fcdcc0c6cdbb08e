/*
 * Owns every chat channel the client shows and the queues that feed incoming messages. Setup
 * builds ten global channels, the team channel list, the one-to-one list from team members,
 * friends and saved data, and the recent list; it must run before any other call because all lists
 * and queues are created there. Team, friend and recent lists are views rebuilt from the
 * one-to-one list, so membership changes call UpdateTeamGroupChatList or UpdateOneToOneChatList
 * and new activity calls UpdateCurrentChatList. Chat, announce and promotion messages wait in
 * separate queues that drop anything older than a cutoff, and SaveCurrentChannelDatas writes
 * channel times back to local storage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Machikoro;
using Machikoro.Model;
using Machikoro.LocalModel;

namespace Machikoro {
	public class ChatViewModel {
		public List<ChatChannelViewModel> GlobalChatList { get; private set; }
		private List<ChatChannelViewModel> teamGroupChatList;
		/// <summary>
		/// The current team's channel is the last entry, because UpdateTeamGroupChatList moves or
		/// appends the joined team's channel at the end; earlier entries are not read through this
		/// property.
		/// </summary>
		private ChatChannelViewModel teamChat { get { return teamGroupChatList.LastOrDefault(); } }
		private List<ChatChannelViewModel> oneToOneChatList;
		public List<ChatChannelViewModel> TeamChatList { get; private set; }
		public List<ChatChannelViewModel> FriendChatList { get; private set; }
		public List<ChatChannelViewModel> CurrentChatList { get; private set; }
		public ChatChannelViewModel PromotionChat { get; private set; }
		private Queue<ChatMessageViewModel> currentGlobalChatMessageQueue;
		private Queue<ChatMessageViewModel> promotionChatMessageQueue;
		private Queue<ChatMessageViewModel> globalAnnounceQueue;
		/// <summary>
		/// Queue cutoffs: startedTime is fixed in Setup for announcements and promotions, while
		/// currentGlobalChatSelectedTime moves each time a different global channel is selected.
		/// </summary>
		private long startedTime;
		private long currentGlobalChatSelectedTime;

		public ChatChannelViewModel CurrentChannel { get; private set; }
		/// <summary>
		/// Read from and written to the local chat model; valid values are 1 to 10 to match
		/// GlobalChatList.
		/// </summary>
		public int CurrentGlobalChatChannelId {
			get { return MachikoroClient.ViewModel.LocalChatModel.CurrentGlobalChatRoomId; }
			private set { MachikoroClient.ViewModel.LocalChatModel.CurrentGlobalChatRoomId = value; }
		}
		/// <summary>
		/// Ids start at 1, so id 3 maps to index 2.
		/// </summary>
		private ChatChannelViewModel currentGlobalChatChannel { get { return GlobalChatList[CurrentGlobalChatChannelId - 1]; } }

		public ChatViewModel() {

		}

		/// <summary>
		/// Order matters: TeamChatList and FriendChatList must exist before the update calls clear
		/// them, and team group channels are built while oneToOneChatList is still null, which
		/// UpdateTeamChatList tolerates. Saved times are loaded right after each list is filled.
		/// </summary>
		public void Setup(){
			MachikoroViewModel model = MachikoroClient.ViewModel;

			TeamChatList = new List<ChatChannelViewModel> ();
			FriendChatList = new List<ChatChannelViewModel> ();
			GlobalChatList = new List<ChatChannelViewModel> ();
			for (int i = 1; i <= 10; i++) {
				GlobalChatList.Add (new ChatChannelViewModel (i));
			}
			teamGroupChatList = new List<ChatChannelViewModel>();
			UpdateTeamGroupChatList ();
			for (int i = 0; i < teamGroupChatList.Count; i++) {
				teamGroupChatList [i].LoadTimeData ();
			}
			oneToOneChatList = new List<ChatChannelViewModel>();
			UpdateOneToOneChatList (true);
			for (int i = 0; i < oneToOneChatList.Count; i++) {
				oneToOneChatList [i].LoadTimeData ();
			}
			CurrentChatList = new List<ChatChannelViewModel> ();
			UpdateCurrentChatList ();

			PromotionChat = new ChatChannelViewModel (ChatChannelType.Promotion, 0, "Promotion", 1);

			promotionChatMessageQueue = new Queue<ChatMessageViewModel> ();
			globalAnnounceQueue = new Queue<ChatMessageViewModel> ();
			currentGlobalChatMessageQueue = new Queue<ChatMessageViewModel> ();
			// Announcements and promotions stamped before this moment are rejected by their
			// enqueue methods.
			startedTime = MachikoroClient.ServerUnixTime;
			currentGlobalChatSelectedTime = MachikoroClient.ServerUnixTime;
		}

		/// <summary>
		/// Without a team nothing is removed, so a former team's channel stays in the list. With a
		/// team, the matching channel is moved to the end or a new one is appended, and
		/// TeamChatList is rebuilt either way.
		/// </summary>
		public void UpdateTeamGroupChatList(){
			MachikoroViewModel model = MachikoroClient.ViewModel;

			// チーム非参加
			if (!model.IsJoinedTeam) {
				// teamGroupChatListのクリアは不要

			// チーム参加中
			} else {
				// 自分のチームが含まれる場合はリストの最後尾に移動
				for (int i = 0; i < teamGroupChatList.Count; i++) {
					if (teamGroupChatList [i].Id == model.MyTeamId) {
						ChatChannelViewModel currentTeamViewModel = teamGroupChatList [i];
						teamGroupChatList.RemoveAt (i);
						teamGroupChatList.Add (currentTeamViewModel);
						
						UpdateTeamChatList();
						return;
					}
				}
				// 自分のチームが存在しない場合は新規追加
				teamGroupChatList.Add(new ChatChannelViewModel(model.MyTeam));
			}

			UpdateTeamChatList();
		}
			
		/// <summary>
		/// Refreshes flags of existing channels, then appends channels for team members other than
		/// oneself and for friends not yet listed, so no player gets two channels. With initialize
		/// set, saved channels are restored too, skipping the team entry with id 0 and ids already
		/// present. The friend and team views are rebuilt at the end.
		/// </summary>
		public void UpdateOneToOneChatList(bool initialize){
			MachikoroViewModel model = MachikoroClient.ViewModel;

			for (int i = 0; i < oneToOneChatList.Count; i++) {
				oneToOneChatList [i].UpdateFriendAndTeamFlg ();
			}

			// チームメンバーの追加
			if (model.IsJoinedTeam) {
				for (int i = 0; i < model.MyTeam.Members.Count; i++) {
					PlayerListItemViewModel item = model.MyTeam.Members [i];
					if (!item.IsMyData && !IsExistOneToOneChannel (item.Id)) {
						// チーム非参加中にチームメンバーとの個人チャンネルをメモリ上に保持していた場合は無視(通知を流してAdd時に追加)
						oneToOneChatList.Add (new ChatChannelViewModel(item));
					}
				}
			}
				
			// フレンドの追加
			for (int i = 0; i < model.FriendList.SafeCount (); i++) {
				PlayerListItemViewModel item = model.FriendList [i];
				if (!IsExistOneToOneChannel (item.Id)) {
					// フレンド非参加中にフレンドとの個人チャンネルをメモリ上に保持していた場合は無視(通知を流してAdd時に追加)
					oneToOneChatList.Add (new ChatChannelViewModel(item));
				}
			}

			// ゲスト時はデータを持たない
			// ログイン直後のみ
			if (initialize) {
				List<ChatChannelSaveData> list = MachikoroClient.ViewModel.LocalChatModel.ChatChannelSaveDataList;
				if (list != null) {
					for (int i = 0; i < list.Count; i++) {
						ulong id = list[i].ChannelId;
						if (id == 0) {
							continue;
						}
						ChatChannelViewModel pmViewModel = oneToOneChatList.FirstOrDefault (a => a.Id == id);
						// 存在すれば追加しない
						if (pmViewModel != null) {
							continue;
						}
						// 追加
						pmViewModel = new ChatChannelViewModel(ChatChannelType.OneToOne, id, list[i].Name, list[i].AvatorId);
						oneToOneChatList.Add (pmViewModel);
					}
				}
			}
		
			UpdateFriendChatList ();
			UpdateTeamChatList ();
		}


		/// <summary>
		/// Empty when not in a team; otherwise the team channel first, then one-to-one channels of
		/// team members. The null check matters because Setup reaches this before oneToOneChatList
		/// is created.
		/// </summary>
		private void UpdateTeamChatList(){
			TeamChatList.Clear ();

			if (!MachikoroClient.ViewModel.IsJoinedTeam) {
				return;
			}
			if (teamChat != null) {
				TeamChatList.Add (teamChat);
			}
			if (oneToOneChatList != null) {
				TeamChatList.AddRange (oneToOneChatList.Where (a => a.TeamMember));
			}
		}
		private void UpdateFriendChatList(){
			FriendChatList.Clear ();
			FriendChatList.AddRange (oneToOneChatList.Where(a => a.Friend));
		}

		/// <summary>
		/// Each channel takes the first player data with its id; channels without a match keep
		/// their data.
		/// </summary>
		public void UpdateOneToOneChatPlayerData (PlayerDataModel[] playerDatas){
			for (int i = 0; i < oneToOneChatList.Count; i++) {
				ChatChannelViewModel channelViewModel = oneToOneChatList [i];
				for (int j = 0; j < playerDatas.Length; j++) {
					if (channelViewModel.Id == playerDatas[j].id) {
						channelViewModel.UpdatePlayerData (playerDatas[j]);
						break;
					}
				}
			}
		}

		private bool IsExistOneToOneChannel(ulong playerId){
			for (int i = 0; i < oneToOneChatList.Count; i++) {
				if (oneToOneChatList [i].Id == playerId) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Builds the recent list newest first by insertion. The team channel, if active, seeds it;
		/// each active one-to-one channel goes before the first entry it is newer than. Example:
		/// team 100, A 150, B 120 gives A, B, team. An entry older than everything listed is
		/// appended only while fewer than 20 are listed.
		/// </summary>
		public void UpdateCurrentChatList(){
			CurrentChatList.Clear ();

			// チーム
			if (MachikoroClient.ViewModel.IsJoinedTeam && teamChat != null && teamChat.LastActionTime > 0) {
				CurrentChatList.Add (teamChat);
			}
			// チームメンバー
			// フレンド
			for (int i = 0; i < oneToOneChatList.Count; i++) {
				if (oneToOneChatList [i].LastActionTime <= 0) {
					continue;
				}
				bool isAdded = false;
				for (int j = 0; j < CurrentChatList.Count; j++) {
					if (oneToOneChatList [i].LastActionTime > CurrentChatList [j].LastActionTime) {
						CurrentChatList.Insert (j, oneToOneChatList[i]);
						isAdded = true;
						break;
					}
				}
				if (!isAdded && CurrentChatList.Count < 20) {
					CurrentChatList.Add (oneToOneChatList[i]);
				}
			}
		}

		/// <summary>
		/// Counts the team channel and every one-to-one channel, whether friend, team member or
		/// neither.
		/// </summary>
		public bool IsExistUpdatedChannel(){
			if (teamChat != null && teamChat.Updated) {
				return true;
			}
			if (oneToOneChatList != null) {
				for (int i = 0; i < oneToOneChatList.Count; i++) {
					if (oneToOneChatList [i].Updated) {
						return true;
					}
				}
			}
			return false;
		}
		public bool IsExistUpdatedChannelOfTeam(){
			if (!MachikoroClient.ViewModel.IsJoinedTeam) {
				return false;
			}
			if (TeamChatList != null) {
				for (int i = 0; i < TeamChatList.Count; i++) {
					if (TeamChatList [i].Updated) {
						return true;
					}
				}
			}
			return false;
		}
		public bool IsExistUpdatedChannelOfFriend(){
			if (FriendChatList != null) {
				for (int i = 0; i < FriendChatList.Count; i++) {
					if (FriendChatList [i].Updated) {
						return true;
					}
				}
			}
			return false;
		}
		public bool IsExistUpdatedChannelOfCurrent(){
			if (CurrentChatList != null) {
				for (int i = 0; i < CurrentChatList.Count; i++) {
					if (CurrentChatList [i].Updated) {
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Global ids must lie in 1 to 10; the team case ignores id; a one-to-one lookup gives null
		/// when no channel exists.
		/// </summary>
		public ChatChannelViewModel GetChannel(ChatChannelType type, ulong id){
			switch (type) {
			case ChatChannelType.Global: return GlobalChatList [(int)id - 1];
			case ChatChannelType.Team: return teamChat;
			case ChatChannelType.OneToOne: return oneToOneChatList.FirstOrDefault (a => a.Id == id);
			case ChatChannelType.Promotion: return PromotionChat;
			default: return null;
			}
		}
		/// <summary>
		/// Selecting a different global channel moves the cutoff to now and drops queued messages
		/// from the old one. The channel must exist, since it is marked read at the current server
		/// time straight away.
		/// </summary>
		public void SetCurrentChannel(ChatChannelType type, ulong id){
			if (type == ChatChannelType.Global) {
				if (CurrentGlobalChatChannelId != (int)id) {
					currentGlobalChatSelectedTime = MachikoroClient.ServerUnixTime;
					currentGlobalChatMessageQueue.Clear ();
					CurrentGlobalChatChannelId = (int)id;
				}
			}
			CurrentChannel = GetChannel (type, id);
			CurrentChannel.UpdateLastReadTime ();
		}

        /// <summary>
        /// Reuses an existing channel; a new one first loads saved times. A time of 0 or below
        /// means the current server time. The recent list is rebuilt afterwards.
        /// </summary>
        public void CreateOneToOneChatChannel(ulong playerId, string name, int avatarId, int time = 0)
        {
            ChatChannelViewModel channelViewModel = oneToOneChatList.FirstOrDefault(a => a.Id == playerId);
            if( channelViewModel == null)
            {
                channelViewModel = new ChatChannelViewModel(ChatChannelType.OneToOne, playerId, name, avatarId);
                oneToOneChatList.Add(channelViewModel);
                channelViewModel.LoadTimeData();
            }
            if( time <= 0)
            {
                channelViewModel.UpdateLastActionTime();
            }else
            {
                channelViewModel.UpdateLastActionTime(time);
            }
            
            UpdateCurrentChatList();
        }

		/// <summary>
		/// If no channel exists for the sender, one is created with the notification's time, and
		/// the recursive call then finds it and applies the notification.
		/// </summary>
		public void OnGetNotification(ChatClient.Notification notification){
			for (int i = 0; i < oneToOneChatList.Count; i++) {
				if (oneToOneChatList [i].Id == notification.playerId) {
					oneToOneChatList [i].OnGetNotification (notification);
					UpdateCurrentChatList ();
					return;
				}
			}
			CreateOneToOneChatChannel (notification.playerId, notification.playerName, notification.avatarId, notification.timestamp);
			OnGetNotification (notification);
		}

		/// <summary>
		/// Replaces the whole saved list with the team channel and all one-to-one channels, then
		/// asks the client to persist the chat model.
		/// </summary>
		public void SaveCurrentChannelDatas(){
			List<ChatChannelSaveData> list = MachikoroClient.ViewModel.LocalChatModel.ChatChannelSaveDataList;
			list.Clear ();
			if (teamChat != null) {
				list.Add (teamChat.GetTimeData ());
			}
			for (int i = 0; i < oneToOneChatList.Count; i++) {
				list.Add (oneToOneChatList [i].GetTimeData ());
			}
			EngineSingleton<MachikoroClient>.Instance.SaveChatModel ();
		}

		// 自分のグループチャットメッセージのみ
		public void EnqueueGlobalChatMessage(ChatMessageViewModel message){
			// サーバー時刻で現在のグローバルチャットメッセージよりも古い場合は破棄
			if (message.TimeStamp < currentGlobalChatSelectedTime) {
				return;
			}
			// Void対策
			if (string.IsNullOrEmpty (message.Body)) {
				return;
			}
			currentGlobalChatMessageQueue.Enqueue (message);
		}
		public bool IsEmptyGlobalChatMessageQueue(){
			return 0 >= currentGlobalChatMessageQueue.Count;
		}
		/// <summary>
		/// Queue.Dequeue throws on an empty queue, so callers check IsEmptyGlobalChatMessageQueue
		/// first; the same holds for the announce and promotion queues.
		/// </summary>
		public ChatMessageViewModel DequeueGlobalChatMessage(){
			return currentGlobalChatMessageQueue.Dequeue ();
		}

		// 運営お知らせ
		public void EnqueueGlobalAnnounce(ChatMessageViewModel message){
			// サーバー時刻で現在のメッセージよりも古い場合は破棄
			if (message.TimeStamp < startedTime) {
				return;
			}
			globalAnnounceQueue.Enqueue (message);
		}
		public bool IsEmptyGlobalAnnounceQueue(){
			return 0 >= globalAnnounceQueue.Count;
		}
		public ChatMessageViewModel DequeueGlobalAnnounce(){
			return globalAnnounceQueue.Dequeue ();
		}

		// 現在のグローバルチャットメッセージから、期限切れで表示をスキップする要素を削除
		public void RefreshGlobalAnnounce(){
			// Drops expired entries only from the front and stops at the first live one; ExpireAt
			// -1 never expires. Example: expiries 50, -1, 40 at time 100 remove only the first.
			while (0 < globalAnnounceQueue.Count) {
				ChatMessageViewModel announce = globalAnnounceQueue.Peek ();
				if (announce.ExpireAt != -1 && announce.ExpireAt < MachikoroClient.ServerUnixTime) {
					globalAnnounceQueue.Dequeue ();
				}else {
					break;
				}
			}
		}

		// プロモーションメッセージ
		public void EnqueuePromotionMessage(ChatMessageViewModel message){
			// サーバー時刻で現在のメッセージよりも古い場合は破棄
			if (message.TimeStamp < startedTime) {
				return;
			}
			promotionChatMessageQueue.Enqueue (message);
		}
		public bool IsEmptyPromotionMessageQueue(){
			return 0 >= promotionChatMessageQueue.Count;
		}
		public ChatMessageViewModel DequeuePromotionMessage(){
			return promotionChatMessageQueue.Dequeue ();
		}
	}
}
