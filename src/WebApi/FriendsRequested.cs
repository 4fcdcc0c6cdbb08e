/*
 * Fetches incoming friend requests with get_profiles=true and sets each entry's status to the
 * requested enum name. The array then replaces the server model's incoming list, and that list's
 * view is refreshed. A parse failure returns JsonParseError with no state change. A null mapping
 * leaves the list untouched but still returns OK.
 */
using System;
using Machikoro;
using Machikoro.Model;

namespace WebApi
{
	public class FriendsRequested : AppWebApi
	{
		public FriendsRequested() : base(ApiId.FriendsRequested, false) { }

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
					json.friends[i].friendship.status = FriendState.requested.ToString();
				}
				
				var viewModel = MachikoroClient.ViewModel;
				// The reply array replaces the stored one outright, with no merge against earlier
				// requests.
				viewModel.ServerModel.friends_requested = json.friends;
				viewModel.UpdateFriendRequestedList();
			}
			
			return WebApiErrorCode.OK;
		}
	}
	
}
