/*
 * Keeps the board shown in the detail view as an index into the client's TeamBbs data and builds
 * chat entries from its current messages. Setup stores the index and title and builds the list,
 * and ResetChatList rebuilds it after a post or delete.
 */
using Machikoro;
using Machikoro.Model;
using System.Collections.Generic;
using UiScene;
using UnityEngine;

namespace UiScene
{
	// =============================================================
	// クラス：チーム掲示板詳細ビューモデル
	// =============================================================
	public class TeamBoardDetailViewModel : UiSceneViewModel {
		private List<TeamChatData> commentList;
		/// <summary>
		/// Index into commentList; -1 or any out-of-range value means none, and GetChatData returns
		/// null for it.
		/// </summary>
		public int selectChatItemIndex;
		public int boardIndex { get; private set; }
		public ulong GetBoardId() {
			// Looked up from the index on every call, so it follows the client's current TeamBbs
			// data.
			return Machikoro.MachikoroClient.ViewModel.TeamBbs.Id(boardIndex);
		}
		public string boardTitle { get; private set; }

		public void Setup(int index) {
			boardIndex = index;
			boardTitle = Machikoro.MachikoroClient.ViewModel.TeamBbs.Name(boardIndex);
			this.ResetChatList();
		}

		public List<TeamChatData> GetChatData() {
			return commentList;
		}
		public TeamChatData GetChatData(int index) {
			if (commentList != null && index >= 0 && commentList.Count > index) {
				return commentList[index];
			}
			return null;
		}

		public void ResetChatList() {
			// Messages come from TeamBbs.Item rather than from the entry at boardIndex.
			var item = Machikoro.MachikoroClient.ViewModel.TeamBbs.Item;
			var length = item.messages.Length;
			commentList = new List<TeamChatData>(length);
			for (int i = 0; i < length; i++) {
				var msg = item.messages[i];
				var member = Machikoro.MachikoroClient.ViewModel.MyTeam.GetMemberById(msg.player.id);
				// Authors not found among the team's members get TeamMemberStatus.None; index
				// records the entry's position in commentList.
				var myStatus = member != null ? member.TeamMemberStatus : Machikoro.TeamMemberStatus.None;
				var commentData = new TeamChatData() {
					id = msg.id,
					index = i,
					playerId = msg.player.id,
					name = msg.player.name,
					avatarId = msg.player.avatar,
					message = msg.message,
					time = Machikoro.MachikoroClient.IsoTimeToUnixTime(msg.send_at),
					MemberStatus = myStatus,
				};
				commentList.Add(commentData);
			}
		}
	}
}
