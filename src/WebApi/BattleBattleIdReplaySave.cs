/*
 * Asks the server to save the replay of one battle. On success it replaces the cached replay list
 * with the one the response carries, then refreshes the replay list view. The battle id goes into
 * both the request URL and the POST body.
 */
using System;
using Machikoro;
using Machikoro.Model;

namespace WebApi {
	public class BattleBattleIdReplaySave : AppWebApi
	{
		// ------------------------------ construction
		public BattleBattleIdReplaySave(ulong battleId) : base(ApiId.BattleBattleIdReplaySave, false) {
			BattleId = battleId;
		}
		
		
		
		// ------------------------------ user members
		public ulong BattleId {
			get; private set;
		}
		
		
		
		// ------------------------------ public methods - operator
		public override string ApiUrl {
			get {
				// ApiUrlFormat has one placeholder, and the battle id fills it.
				return string.Format(this.ApiUrlFormat, BattleId);
			}
		}
		
		
		
		// ------------------------------ public methods - request
		public override void AddPostParam(ref LitJson.JsonData param) {
			// The id is narrowed to int for the POST body, while the URL keeps the full ulong
			// value.
			param["battle_id"] = (int)BattleId;
		}
		
		
		
		// ------------------------------ protected method - response
		protected override WebApiErrorCode ProcResponseBody(string bodyJson) {
			// Any exception from parsing or from the model update is reported as JsonParseError.
			// If the view refresh throws, the model already holds the new list.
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
