/*
 * Removes a relationship with one player once the reply arrives. The target id is filtered out of
 * the incoming-request, outgoing-request and friend arrays, each followed by its view refresh.
 * Friend state and the one-to-one chat list are then refreshed. The reply's target player is kept
 * as ResultTargetData for the caller.
 */
using System.Linq;
using Machikoro;
using Machikoro.Model;
using LitJson;

namespace WebApi
{
	public class FriendsReject : AppWebApi
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public FriendsReject(ulong targetId) : base(ApiId.FriendsReject, false)
		{ TargetId = targetId; }

		/// <summary>
		/// Built from the reply's target_player, so it reflects the server's record of that player
		/// after the call.
		/// </summary>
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

			// 申請一覧から削除
			viewModel.ServerModel.friends_requested = viewModel.ServerModel.friends_requested.Where( a => a.id != TargetId ).ToArray();
			viewModel.UpdateFriendRequestedList();

			// 申請一覧から削除
			viewModel.ServerModel.friends_requesting = viewModel.ServerModel.friends_requesting.Where( a => a.id != TargetId ).ToArray();
			viewModel.UpdateFriendRequestingList();

			// 友達一覧から削除
			viewModel.ServerModel.friends_friends = viewModel.ServerModel.friends_friends.Where( a => a.id != TargetId ).ToArray();
			viewModel.UpdateFriendList();

			// 友達ステータスを更新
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
