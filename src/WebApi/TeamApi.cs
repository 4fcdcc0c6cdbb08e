/*
 * Fetches team information, either the player's own team or another team by id, through a shared
 * base that maps the body to TeamInfo. IsForMyTeam picks where it goes. Own-team data goes to
 * my_team and refreshes team data and player info; other teams go to ref_team. Team group and
 * one-to-one chat lists are refreshed after any successful parse.
 */
using System;

using LitJson;

using Machikoro;
using Machikoro.Model;

namespace WebApi
{
	public class Team : TeamApiBase
	{
		public Team() : base(ApiId.Team) { }
	}

	/// <summary>旧ExamineTeamApiと同等です</summary>
	public class TeamTeamId : TeamApiBase
	{
		public TeamTeamId(ulong teamId) : base(ApiId.TeamTeamId)
		{
			TeamId = teamId;
		}

		public ulong TeamId { get; private set; }
		
		//==========================================================================================

		public override bool IsForMyTeam {
			get { return false; }
		}

		public override string ApiUrl {
			get {
				// Only the by-id variant overrides the URL, inserting the team id into the format
				// placeholder.
				return string.Format(ApiUrlFormat, TeamId);
			}
		}
	}

	/// <summary>旧TeamApiBaseと同等です</summary>
	public class TeamApiBase : AppWebApi
	{
		//==========================================================================================

		public TeamApiBase(ApiId apiId) : base(apiId, false) { }

		//==========================================================================================
		
		public virtual bool IsForMyTeam {
			get { return true; }
		}
		
		protected override WebApiErrorCode ProcResponseBody(string bodyJson)
		{
			TeamInfo teamInfo = null;
			
			try {
				teamInfo = JsonMapper.ToObject<TeamInfo>(bodyJson);
			} catch (Exception) {
				return WebApiErrorCode.JsonParseError;
			}
			
			if (teamInfo != null) {
				var viewModel = MachikoroClient.ViewModel;
				// A null mapping skips both branches but still refreshes the chat lists below.
				if (IsForMyTeam) {
					viewModel.ServerModel.my_team = teamInfo;
					viewModel.UpdateTeamDatas();
					viewModel.PlayerInfo.Refresh();
				} else {
					viewModel.ServerModel.ref_team = teamInfo;
					viewModel.UpdateRefTeamDatas();
				}
			}

			// ここでもUpdateしないとだめ
			ChatManager.Instance.UpdateTeamGroupChatList();
			ChatManager.Instance.UpdateOneToOneChatList();

			return WebApiErrorCode.OK;
		}
	}
}
