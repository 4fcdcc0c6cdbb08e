/*
 * Fetches every friendship record in one call and sorts it by its status string into friends,
 * outgoing requests and incoming requests. The three resulting arrays replace the server model's
 * lists outright, and each list's view is refreshed. After that the one-to-one chat list is
 * refreshed. A parse failure returns JsonParseError before anything is touched.
 */
using System;
using System.Collections.Generic;
using Machikoro;
using Machikoro.Model;

namespace WebApi
{
	public class FriendsAll : AppWebApi
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public FriendsAll() : base(ApiId.FriendsAll, false) { }

		//==========================================================================================
		
		
		/// <summary>応答JSONに相当するクラスです。</summary>
		[Serializable]
		public class Response
		{
			public PlayerDataModel[] friends;
		}
		
		//==========================================================================================
		
		public override void AddGetParam (ref string param)
		{
			WebApiManager.AddGetParam (ref param, "get_profiles", "true");
		}
		
		protected override WebApiErrorCode ProcResponseBody(string bodyJson)
		{
			Response json = null;
			
			try {
				json = LitJson.JsonMapper.ToObject<Response>(bodyJson);
			} catch (Exception) {
				return WebApiErrorCode.JsonParseError;
			}
			
			if (json != null) {
				var playerModelListFriends = new List<PlayerDataModel>();
				var playerModelListRequesting = new List<PlayerDataModel>();
				var playerModelListRequested = new List<PlayerDataModel>();
				// ステータスで振り分けてAppクラスへ渡す
				var FriendState_friends = FriendState.friends.ToString();
				var FriendState_requesting = FriendState.requesting.ToString();
				var FriendState_requested = FriendState.requested.ToString();
				// An entry whose status is none of the three names, or is null, is added to no
				// list and so disappears from local state.
				for (int i = 0; i < json.friends.Length; ++i) {
					string status = json.friends[i].friendship.status;
					if (string.Equals(status, FriendState_friends)) {
						playerModelListFriends.Add(json.friends[i]);
					} else if (string.Equals(status, FriendState_requesting)) {
						playerModelListRequesting.Add(json.friends[i]);
					} else if (string.Equals(status, FriendState_requested)) {
						playerModelListRequested.Add(json.friends[i]);
					}
				}
				
				var viewModel = MachikoroClient.ViewModel;
				// Each list is replaced even when empty, so a reply with no incoming requests
				// clears any incoming list stored before.
				viewModel.ServerModel.friends_friends = playerModelListFriends.ToArray();
				viewModel.ServerModel.friends_requesting = playerModelListRequesting.ToArray();
				viewModel.ServerModel.friends_requested = playerModelListRequested.ToArray();
				viewModel.UpdateFriendList();
				viewModel.UpdateFriendRequestingList();
				viewModel.UpdateFriendRequestedList();
			}

			// WillChatの更新を待たず
			// チャットリスト更新
			ChatManager.Instance.UpdateOneToOneChatList();

			return WebApiErrorCode.OK;
		}
	}
	
}
