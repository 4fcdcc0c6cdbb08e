/*
 * Fetches ranking data for a window set by offset and limit, which default to 0 and 100 and are
 * sent as query parameters. The current ranking, the previous ranking and the league movement
 * replace those on the shared server model, and then the ranking view is refreshed. Two ranking
 * error codes are reported as success.
 */
using System;

using LitJson;

using Machikoro;
using Machikoro.Model;

namespace WebApi
{
	/// <summary>ランキング取得APIです</summary>
	public class Ranking : AppWebApi
	{
		//==========================================================================================

		/// <summary>応答JSONに相当するクラスです。</summary>
		public class Response
		{
			public Machikoro.Model.Ranking current_ranking;
			public Machikoro.Model.Ranking last_ranking;
			public Machikoro.Model.RankingLeagueMotion league_motion;
		}

		//==========================================================================================
		
		public Ranking(int offset = 0, int limit = 100) : base(ApiId.Ranking, false) {
			this.offset = offset;
			this.limit = limit;
		}

		//==========================================================================================
		
		public int offset { get; private set; }
		public int limit { get; private set; }
		
		//==========================================================================================

		protected override WebApiErrorCode OnFailed(WebApiResponseBase response, WebApiErrorCode errorCode) {
			// RANKING_0001 and RANKING_0002 are turned into OK, so callers see no failure for
			// them; every other code goes to the base handling.
			switch (errorCode) {
				case WebApiErrorCode.RANKING_0001:
				case WebApiErrorCode.RANKING_0002:
					return WebApiErrorCode.OK;
				default:
					return base.OnFailed(response, errorCode);
			}
		}
		
		protected override WebApiErrorCode ProcResponseBody(string bodyJson)
		{
			Response json = null;
			
			try {
				// A null or empty body skips parsing and leaves json null, so the method returns
				// OK with the stored rankings unchanged.
				if (!string.IsNullOrEmpty(bodyJson))	{
					json = JsonMapper.ToObject<Response>(bodyJson);
				}
			} catch (Exception) {
				return WebApiErrorCode.JsonParseError;
			}

			if (json != null) {
				var viewModel = MachikoroClient.ViewModel;
				viewModel.ServerModel.current_ranking = json.current_ranking;
				viewModel.ServerModel.last_ranking = json.last_ranking;
				viewModel.ServerModel.league_motion = json.league_motion;
				viewModel.UpdateRanking();
			}

			return WebApiErrorCode.OK;
		}

		public override void AddGetParam(ref string param)
		{
			WebApiManager.AddGetParam(ref param, "offset", offset.ToString());
			WebApiManager.AddGetParam(ref param, "limit", limit.ToString());
		}
	}
	
}
