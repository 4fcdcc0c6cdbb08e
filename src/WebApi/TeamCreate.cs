/*
 * Creates a team from a Param struct sent as POST fields. After the request it fetches the
 * player's own team and only then notifies the view model. A banned-word replacement flag in the
 * reply becomes a warning, and the call still returns OK.
 */
using System.Collections;
using System.Collections.Generic;

using LitJson;

using Machikoro;
using Machikoro.Model;

namespace WebApi
{
	/// <summary>旧CreateTeamApiと同等です</summary>
	public class TeamCreate : AppWebApi
	{
		public struct Param
		{
			public string name;
			public string comment;
			public bool isRecruting;
			public TeamStyle style;
			public int emblemIconId;
			public int emblemBgId;
			public int emblemFrameId;
		}
		//==========================================================================================

		private Param param;

		//==========================================================================================

		public TeamCreate(Param param) : base(ApiId.TeamCreate, false) {
			this.param = param;
		}

		//==========================================================================================

		public override void AddPostParam(ref JsonData postParam)
		{
			postParam["name"] = param.name;
			postParam["comment"] = param.comment;
			postParam["wanted_flg"] = param.isRecruting;
			postParam["style"] = param.style.ToString();
			// Each emblem part id goes through IdToFlagId with its own flag type, so the three ids
			// are mapped independently.
			postParam["emblem_1"] = TeamFlagTypeUtils.IdToFlagId(TeamFlagType.TeamEmblemIcon, param.emblemIconId);
			postParam["emblem_2"] = TeamFlagTypeUtils.IdToFlagId(TeamFlagType.TeamEmblemBg, param.emblemBgId);
			postParam["emblem_3"] = TeamFlagTypeUtils.IdToFlagId(TeamFlagType.TeamEmblemFrame, param.emblemFrameId);
		}

		/// <summary>
		/// Runs a Team fetch through DebugWebApi. If that fetch fails, its error becomes this
		/// call's error and OnCreateTeam is skipped, so the view hears of the new team only after
		/// my_team has been refreshed.
		/// </summary>
		public override IEnumerator PostProcessRoutine()
		{
			var debugApi = new Team();
			yield return EngineSingleton<WebApiManager>.Instance.DebugWebApi(debugApi, null);
			if (debugApi.IsFailed) {
				Error = debugApi.Error;
				yield break;
			}

			MachikoroClient.ViewModel.OnCreateTeam();
		}

		protected override WebApiErrorCode ProcResponseBody(string bodyJson)
		{
			var response = JsonMapper.ToObject<Response>(bodyJson);
			if (response.warning_banned_word_replaced) {
				Warning = WebApiErrorCode.WARNING_BANNED_WORD_REPLACED;
			}
			return WebApiErrorCode.OK;
		}

		public class Response
		{
			public bool warning_banned_word_replaced;
		}
	}
}
