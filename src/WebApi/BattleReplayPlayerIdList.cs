/*
 * Fetches the replay list of a given player, with the player id placed in the URL. The returned
 * list replaces the model's replays wholesale, whichever list was cached before, and the replay
 * list view is refreshed. Exceptions while parsing or updating become JsonParseError.
 */
using System;
using UnityEngine;
using Machikoro;
using Machikoro.Model;

namespace WebApi {
	public class BattleReplayPlayerIdList : AppWebApi
	{
		// ------------------------------ construction
		public BattleReplayPlayerIdList(ulong playerId) : base(ApiId.BattleReplayPlayerIdList, false) {
			PlayerId = playerId;
		}
		
		
		
		// ------------------------------ user members
		public ulong PlayerId {
			get; private set;
		}
		
		
		
		// ------------------------------ public methods - operator
		public override string ApiUrl {
			get {
				// The single placeholder in ApiUrlFormat is filled with the player id.
				return string.Format(ApiUrlFormat, PlayerId);
			}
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
