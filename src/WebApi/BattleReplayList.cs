/*
 * Fetches the replay list with no parameters, replaces the cached replays in the server model and
 * refreshes the replay list view. Any exception during parsing or the update is reported as
 * JsonParseError.
 */
using System;
using UnityEngine;
using Machikoro;
using Machikoro.Model;

namespace WebApi {
	public class BattleReplayList : AppWebApi
	{
		// ------------------------------ construction
		public BattleReplayList() : base(ApiId.BattleReplayList, false) {
		}
		
		
		
		// ------------------------------ protected method - response
		protected override WebApiErrorCode ProcResponseBody(string bodyJson) {
			try {
				Response response = JsonMapper.ToObject<Response>(bodyJson);
				MachikoroModel model = MachikoroClient.ViewModel.ServerModel;
				model.replays = response.replays;
				MachikoroClient.ViewModel.UpdateReplayList();
			} catch (Exception /*e*/) {
				return WebApiErrorCode.JsonParseError;
			}

			return WebApiErrorCode.OK;
		}
		


		//------------------------------ json objects
		public class Response
		{
			public BattleReplayInfo[] replays;
		}
	}
}
