/*
 * Fetches outgoing friend requests with get_profiles=true and sets each entry's status to the
 * requesting enum name. The array then replaces the server model's outgoing list, and that list's
 * view is refreshed. A parse failure returns JsonParseError with no state change. A null mapping
 * leaves the list untouched while still returning OK.
 */
using System;
using Machikoro;
using Machikoro.Model;

namespace WebApi
{
	public class FriendsRequesting : AppWebApi
	{
		public FriendsRequesting() : base(ApiId.FriendsRequesting, false) { }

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
			// Adds get_profiles=true to the query string, as the other friend list fetches do.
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
					json.friends[i].friendship.status = FriendState.requesting.ToString();
				}

				var viewModel = MachikoroClient.ViewModel;
				viewModel.ServerModel.friends_requesting = json.friends;
				viewModel.UpdateFriendRequestingList();
			}
			
			return WebApiErrorCode.OK;
		}
	}
	
}
