/*
 * Keeps the state of one chat channel, whether global, team, one-to-one or promotion: its
 * messages, display name, avatar, team emblem, friend and team-member flags, and three timestamps.
 * LastActionTime and LastReadTime only move forward, and a channel counts as unread while the
 * first is newer than the second. Name and avatar come first from the constructor, then from the
 * friend list or own team, then from newer peer messages, notifications or player data, each
 * guarded by LastPlayerDataUpdateTime. Time data round-trips through the saved channel list, where
 * the team channel is keyed by 0 and one-to-one channels by player id.
 */
using System;
using System.Collections.Generic;
using Machikoro;
using Machikoro.Model;
using Machikoro.LocalModel;
using System.Linq;

namespace Machikoro {
	public class ChatChannelViewModel {
		public List<ChatMessageViewModel> MessageList { get; private set; }
		public ulong Id { get; private set; }
		public string Name { get; private set; }
		public int AvatarId { get; private set; }
		public int TeamEmblemIconId { get; private set; }
		public int TeamEmblemBGId { get; private set; }
		public int TeamEmblemFrameId { get; private set; }
		public ChatChannelType ChannelType { get; private set; }
		public bool Friend { get; private set; }
		public bool TeamMember { get; private set; }
		public int LastActionTime { get; private set; }
		public int LastReadTime { get; private set; }
		public int LastPlayerDataUpdateTime { get; private set; }
		/// <summary>
		/// Example: action 200 and read 150 gives true; once UpdateLastReadTime(200) runs it gives
		/// false, and another action at 200 would not change that.
		/// </summary>
		public bool Updated { get { return LastActionTime > LastReadTime; } }
		public IFirebase RefRoom { get; private set; }

		//コンストラクタ: グローバルチャット
		public ChatChannelViewModel(int globalChatId) : this(ChatChannelType.Global, (ulong)globalChatId, ResourceManager.CommonTextTable.GetFormatText ("ChatChannelGlobalNameFormat", globalChatId), MachikoroClient.GameConfig.GlobalChatIconAvatarId) {}

		//コンストラクタ: チーム
		public ChatChannelViewModel(TeamViewModel team) : this (ChatChannelType.Team, team.TeamId, team.Name, team.Leader.AvatarImageId) {
			// Without an emblem the three emblem ids stay at their default 0.
			if (team.Emblem != null) {
				TeamEmblemIconId = team.Emblem.IconId;
				TeamEmblemBGId = team.Emblem.BgId;
				TeamEmblemFrameId = team.Emblem.FrameId;
			}
		}
		public ChatChannelViewModel(PlayerListItemViewModel friend) : this (ChatChannelType.OneToOne, friend.Id, friend.Name, friend.AvatarId) {}
		public ChatChannelViewModel(ChatMessageViewModel message) : this (ChatChannelType.OneToOne, message.PlayerId, message.PlayerName, message.AvatarId) {}


		/// <summary>
		/// Every other constructor chains here. Both times start at 0, so a new channel is not
		/// unread until an action time is set, and the flags are computed at once, which for
		/// one-to-one channels reads the client's global view model.
		/// </summary>
		public ChatChannelViewModel(ChatChannelType type, ulong id, string name, int avatorId){
			MessageList = new List<ChatMessageViewModel> ();
			Id = id;
			Name = name;
			AvatarId = avatorId;
			ChannelType = type;
			LastActionTime = 0;
			LastReadTime = 0;
			RefRoom = null;
			UpdateFriendAndTeamFlg();
		}

		/// <summary>
		/// Only one-to-one channels can be friend or team-member channels. Friend data takes
		/// priority: the team roster supplies name and avatar only for a non-friend member, and a
		/// player outside any team is never a team member.
		/// </summary>
		public void UpdateFriendAndTeamFlg(){
			if (ChannelType != ChatChannelType.OneToOne) {
				Friend = false;
				TeamMember = false;
				return;
			}

			MachikoroViewModel model = MachikoroClient.ViewModel;

			// フレンドの場合は、フレンド情報を参照

			Friend = model.IsFriendPlayer (Id);
			if (Friend) {
				PlayerListItemViewModel player = model.FriendList.First (a => a.Id == Id);
				Name = player.Name;
				AvatarId = player.AvatarId;
			}

			// チーム入っていない場合はfalse
			TeamMember = model.IsJoinedTeam ? model.MyTeam.IsMember (Id) : false;

			// チームメンバーの場合はチーム情報を参照
			if (!Friend && TeamMember) {
				PlayerListItemViewModel player = model.MyTeam.GetMemberById (Id);
				Name = player.Name;
				AvatarId = player.AvatarId;
			}
		}

		/// <summary>
		/// The message is always appended; only a message from the peer of a one-to-one channel
		/// refreshes its name and avatar, and only if its timestamp is newer than the last player
		/// data applied.
		/// </summary>
		public void AddMessage(ChatMessageViewModel message){
			MessageList.Add(message);
			UpdateLastActionTime (message.TimeStamp);

			// 個別の場合、相手からの会話だった場合は最新情報に更新
			if (ChannelType == ChatChannelType.OneToOne && message.PlayerId == Id) {
				UpdatePlayerData (message.PlayerName, message.AvatarId, message.TimeStamp);
			}
		}
		/// <summary>
		/// Removes just the first message with that id; an unknown id leaves the list unchanged.
		/// </summary>
		public void DeleteMessage(string messageId){
			for (int i = 0; i < MessageList.Count; i++) {
				if (string.Equals (MessageList [i].MessageId, messageId)) {
					MessageList.RemoveAt (i);
					return;
				}
			}
		}
		public void OnGetNotification(ChatClient.Notification notification) {
			UpdateLastActionTime (notification.timestamp);

			// 個別の場合、相手からの会話だった場合は最新情報に更新
			if (ChannelType == ChatChannelType.OneToOne && notification.playerId == Id) {
				UpdatePlayerData (notification.playerName, notification.avatarId, notification.timestamp);
			}
		}
		public void UpdateLastActionTime(){
			UpdateLastActionTime((int)MachikoroClient.ServerUnixTime);
		}
		/// <summary>
		/// Returns true only when the time moves forward; an equal or older time is ignored and
		/// returns false.
		/// </summary>
		public bool UpdateLastActionTime(int time){
			if (LastActionTime < time) {
				LastActionTime = time;
				return true;
			}
			return false;
		}
		public void UpdateLastReadTime(){
			UpdateLastReadTime ((int)MachikoroClient.ServerUnixTime);
		}
		public void UpdateLastReadTime(int time){
			if (LastReadTime < time) {
				LastReadTime = time;
			}
		}
		public void UpdatePlayerData(PlayerDataModel playerData){
			UpdatePlayerData (playerData.name, ResourceManager.CardDatabase.GetAvatarId(playerData.avatar_id), (int)MachikoroClient.ServerUnixTime);
		}
		/// <summary>
		/// Stale data is dropped: after an update stamped 300, data stamped 250 or 300 changes
		/// nothing.
		/// </summary>
		private void UpdatePlayerData(string name, int avatarId, int timeStamp){
			if (LastPlayerDataUpdateTime < timeStamp) {
				Name = name;
				AvatarId = avatarId;
				LastPlayerDataUpdateTime = timeStamp;
			}
		}

		/// <summary>
		/// Global and promotion channels never match a saved entry. If several entries match, the
		/// last one wins.
		/// </summary>
		public void LoadTimeData(){
			List<ChatChannelSaveData> list = MachikoroClient.ViewModel.LocalChatModel.ChatChannelSaveDataList;
			for (int i = 0; i < list.Count; i++) {
				// チームの場合、チャンネルID(0)で比較する
				if ((ChannelType == ChatChannelType.Team && list [i].ChannelId == 0) ||
					(ChannelType == ChatChannelType.OneToOne && list [i].ChannelId == Id)) {
					LastActionTime = list [i].LastActionTime;
					LastReadTime = list [i].LastReadTime;
				}
			}
		}
		/// <summary>
		/// Counterpart of LoadTimeData: the team channel is written under id 0, which LoadTimeData
		/// matches for any team channel.
		/// </summary>
		public ChatChannelSaveData GetTimeData(){
			return new ChatChannelSaveData {
				// チームの場合、チャンネルID(0)で保存する
				ChannelId = (ChannelType == ChatChannelType.Team) ? 0 : Id,
				Name = Name,
				AvatorId = AvatarId,
				LastActionTime = LastActionTime,
				LastReadTime = LastReadTime
			};
		}

		public void ResetMessageList(){
			MessageList.Clear ();
		}

		/// <summary>
		/// Constructors leave this null; it stays so until a room is assigned here.
		/// </summary>
		public void SetRoomRef(IFirebase room){
			RefRoom = room;
		}
	}
}
