/*
 * Fetches one replay, identified by a player id and a battle id placed in the URL. It stores the
 * replay as the model's ref_replay and refreshes the replay data view. Errors while parsing or
 * updating become JsonParseError.
 */
using System;
using Machikoro;
using Machikoro.Model;

namespace WebApi {
	public class BattleReplayPlayerIdBattleId : AppWebApi
	{
		// ------------------------------ construction
		public BattleReplayPlayerIdBattleId(ulong playerId, ulong battleId) : base(ApiId.BattleReplayPlayerIdBattleId, false) {
			PlayerId = playerId;
			BattleId = battleId;
		}
		
		
		
		// ------------------------------ user members
		public ulong PlayerId {
			get; private set;
		}
		public ulong BattleId {
			get; private set;
		}
		
		
		
		// ------------------------------ public methods - operator
		public override string ApiUrl {
			get {
				// ApiUrlFormat takes the player id as its first placeholder and the battle id as
				// its second.
				return string.Format(ApiUrlFormat, PlayerId, BattleId);
			}
		}
		
		
		
		// ------------------------------ protected method - response
		protected override WebApiErrorCode ProcResponseBody(string bodyJson) {
			try {
				// Unlike the list calls, this sets only the single referenced replay and leaves
				// model.replays untouched.
				Response response = JsonMapper.ToObject<Response>(bodyJson);
				MachikoroModel model = MachikoroClient.ViewModel.ServerModel;
				model.ref_replay = response.replay;
				MachikoroClient.ViewModel.UpdateReplayData();
			} catch (Exception /*e*/) {
				return WebApiErrorCode.JsonParseError;
			}

			return WebApiErrorCode.OK;
		}
		


		//------------------------------ json objects
		public class Response
		{
			public Machikoro.Model.BattleReplayModel replay;
		}
	}
}
