/*
 * Sends a friend request to one player, then updates local lists from the friend state the server
 * reports for that player. If they are now friends, any incoming request from them is removed and
 * they are appended to the friends list. If the state is requesting, they are appended to the
 * outgoing list. Any other state changes no list, but friend state and the one-to-one chat list
 * are refreshed in every case.
 */
using System.Linq;
using Machikoro;
using Machikoro.Model;
using LitJson;

namespace WebApi
{
	public class FriendsRequest : AppWebApi
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public FriendsRequest(ulong targetId) : base(ApiId.FriendsRequest, false)
		{ TargetId = targetId; }

		public PlayerListItemViewModel ResultTargetData { get; private set; }

	public ulong TargetId { get; private set; }

		//==========================================================================================
		
		public override void AddPostParam(ref JsonData param)
		{
			param["target_id"] = TargetId;
		}
		
		protected override WebApiErrorCode ProcResponseBody(string bodyJson)
		{
			MachikoroViewModel viewModel = MachikoroClient.ViewModel;
			var response = JsonMapper.ToObject<Response>(bodyJson);
			ResultTargetData = new PlayerListItemViewModel(response.target_player);
			// The branch follows the state read from the reply's target_player rather than
			// assuming the request is still pending.
			switch (ResultTargetData.FriendState) {
			case FriendState.friends:
				// 自分に対する申請がなくなる
				viewModel.ServerModel.friends_requested = viewModel.ServerModel.friends_requested.Where( a => a.id != TargetId ).ToArray();
				viewModel.UpdateFriendRequestedList();

				// 自分の友達一覧へ追加
				var playerDataModelListFriend = viewModel.ServerModel.friends_friends.ToList();
				playerDataModelListFriend.Add(response.target_player);
				viewModel.ServerModel.friends_friends = playerDataModelListFriend.ToArray();
				viewModel.UpdateFriendList();
				break;
			case FriendState.requesting:
				var playerDataModelListRequesting = viewModel.ServerModel.friends_requesting.ToList();
				playerDataModelListRequesting.Add(response.target_player);
				viewModel.ServerModel.friends_requesting = playerDataModelListRequesting.ToArray();
				viewModel.UpdateFriendRequestingList();
				break;
			}

			viewModel.UpdateFriendState();

			// WillChatの更新を待たず
			// チャットリスト更新
			ChatManager.Instance.UpdateOneToOneChatList();

			return WebApiErrorCode.OK;
		}

		//==========================================================================================
		
		/// <summary>応答JSONに相当するクラスです。</summary>
		public class Response
		{
			public PlayerDataModel target_player;
		}
	}
	
}
