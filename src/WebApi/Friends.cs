/*
 * Fetches the accepted-friend list with get_profiles=true and sets each entry's friendship status
 * to the friends enum name. It then stores the array on the shared server model and refreshes the
 * friend list view. A parse failure returns JsonParseError before any state changes. Otherwise the
 * one-to-one chat list is refreshed, even when the body maps to null.
 */
using System;
using Machikoro;
using Machikoro.Model;

namespace WebApi
{
	public class Friends : AppWebApi
	{
		public Friends() : base(ApiId.Friends, false) { }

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
				// JSONにはstatusが入っていないのでAPI文字列をセット
				for (int i = 0; i < json.friends.Length; ++i) {
					json.friends[i].friendship.status = FriendState.friends.ToString();
				}
				
				var viewModel = MachikoroClient.ViewModel;
				// Replaces the whole array rather than merging, so friends missing from this reply
				// drop out of the stored list.
				viewModel.ServerModel.friends_friends = json.friends;
				viewModel.UpdateFriendList();
			}

			// WillChatの更新を待たず
			// チャットリスト更新
			ChatManager.Instance.UpdateOneToOneChatList();

			return WebApiErrorCode.OK;
		}
	}
}
