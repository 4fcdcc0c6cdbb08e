/*
 * Turns protection off for one replay. The replay id goes into both the URL and the POST body. The
 * server's answer carries the updated replay list, which replaces the cached list and refreshes
 * the replay list view. Errors while parsing or updating are reported as JsonParseError.
 */
using System;
using Machikoro;
using Machikoro.Model;

namespace WebApi {
	public class BattleReplayReplayIdProtectOff : AppWebApi
	{
		// ------------------------------ construction
		public BattleReplayReplayIdProtectOff(ulong replayId) : base(ApiId.BattleReplayReplayIdProtectOff, false) {
			ReplayId = replayId;
		}
		
		
		
		// ------------------------------ user members
		public ulong ReplayId {
			get; private set;
		}
		
		
		
		// ------------------------------ public methods - operator
		public override string ApiUrl {
			get {
				return string.Format(this.ApiUrlFormat, ReplayId);
			}
		}
		
		
		
		// ------------------------------ public methods - request
		public override void AddPostParam(ref LitJson.JsonData param) {
			// The POST value is narrowed to int, while the URL uses the full ulong id.
			param["replay_id"] = (int)ReplayId;
		}
		
		
		
		// ------------------------------ protected method - response
		protected override WebApiErrorCode ProcResponseBody(string bodyJson) {
			try {
				// The whole cached list is replaced by the response's list, not just the one
				// changed entry.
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
