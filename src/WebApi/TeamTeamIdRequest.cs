/*
 * Team membership requests and replies: asking to join, rejecting or accepting a player's request,
 * inviting a player, and joining or declining a team. Each call posts team_id, and the calls about
 * another player also post that player's id as player_id. The team id fills ApiUrlFormat; only
 * rejecting a request adds the player id as a second value. Asking to join and declining also
 * notify the view model after the call. Otherwise TeamApiBase handles the response.
 */
using System.Collections;
using System.Collections.Generic;
using Machikoro.Model;
using LitJson;

namespace WebApi
{
    /// <summary>
    /// チーム参加申請 API
    /// </summary>
    public class TeamTeamIdRequest : TeamApiBase
    {
        public TeamTeamIdRequest(ulong teamId)
            : base(ApiId.TeamTeamIdRequest)
        {
            TeamId = teamId;
        }

        public ulong TeamId { get; private set; }

        public override void AddPostParam(ref JsonData param)
        {
            param["team_id"] = TeamId;
        }

        public override string ApiUrl
        {
            get
            {
                return string.Format(ApiUrlFormat, TeamId);
            }
        }

        public override IEnumerator PostProcessRoutine()
        {
            var vm = Machikoro.MachikoroClient.ViewModel;
            // Tells the view model a join request was made. This runs in PostProcessRoutine, after
            // the request.
            vm.OnRequestTeamJoin();
            
            // The single yield makes this an iterator; the work above runs on its first step.
            yield return null;
        }
    }

    /// <summary>
    /// チーム参加拒否 API
    /// </summary>
    public class TeamTeamIdRequestPlayerIdReject : TeamApiBase
    {
        public TeamTeamIdRequestPlayerIdReject(ulong teamId, ulong reqId)
            : base(ApiId.TeamTeamIdRequestPlayerIdReject)
        {
            TeamId = teamId;
            // ReqId goes into both the URL and the body as player_id.
            ReqId = reqId;
        }

        public ulong TeamId { get; private set; }
        public ulong ReqId { get; private set; }

        public override void AddPostParam(ref JsonData param)
        {
            param["team_id"] = TeamId;
            param["player_id"] = ReqId;
        }

        public override string ApiUrl
        {
            get
            {
                // Two placeholders here, team then player. Accept and invite format only the team
                // id.
                return string.Format(ApiUrlFormat, TeamId, ReqId);
            }
        }
    }

    /// <summary>
    /// チーム参加承認 API
    /// </summary>
    public class TeamTeamIdAccept : TeamApiBase
    {
        public TeamTeamIdAccept(ulong teamId, ulong reqId)
            : base(ApiId.TeamTeamIdAccept)
        {
            TeamId = teamId;
            ReqId = reqId;
        }

        public ulong TeamId { get; private set; }
        public ulong ReqId { get; private set; }


        public override void AddPostParam(ref JsonData param)
        {
            param["team_id"] = TeamId;
            // The accepted player is sent only in the body; the URL carries just the team id.
            param["player_id"] = ReqId;
        }

        public override string ApiUrl
        {
            get
            {
                return string.Format(ApiUrlFormat, TeamId);
            }
        }
    }

    /// <summary>
    /// チーム参加招待 API
    /// </summary>
    public class TeamTeamIdInvite : TeamApiBase
    {
        public TeamTeamIdInvite(ulong teamId, ulong reqId)
            : base(ApiId.TeamTeamIdInvite)
        {
            TeamId = teamId;
            ReqId = reqId;
        }

        public ulong TeamId { get; private set; }
        public ulong ReqId { get; private set; }

        public override void AddPostParam(ref JsonData param)
        {
            param["team_id"] = TeamId;
            // The invited player's id is posted as player_id, the same key that accept and reject
            // use.
            param["player_id"] = ReqId;
        }

        public override string ApiUrl
        {
            get
            {
                return string.Format(ApiUrlFormat, TeamId);
            }
        }
    }

    /// <summary>
    /// チーム参加 API
    /// </summary>
    public class TeamTeamIdJoin : TeamApiBase
    {
        public TeamTeamIdJoin(ulong teamId)
            : base(ApiId.TeamTeamIdJoin)
        {
            TeamId = teamId;
        }

        public ulong TeamId { get; private set; }

        public override void AddPostParam(ref JsonData param)
        {
            param["team_id"] = TeamId;
        }

        public override string ApiUrl
        {
            get
            {
                return string.Format(ApiUrlFormat, TeamId);
            }
        }
    }

    /// <summary>
    /// チーム参加辞退 API
    /// </summary>
    public class TeamTeamIdReject : TeamApiBase
    {
        public TeamTeamIdReject(ulong teamId)
            : base(ApiId.TeamTeamIdReject)
        {
            TeamId = teamId;
        }

        public ulong TeamId { get; private set; }

        public override void AddPostParam(ref JsonData param)
        {
            param["team_id"] = TeamId;
        }

        public override string ApiUrl
        {
            get
            {
                return string.Format(ApiUrlFormat, TeamId);
            }
        }

        public override IEnumerator PostProcessRoutine()
        {
            var vm = Machikoro.MachikoroClient.ViewModel;
            // OnWithdrawTeamJoin runs only when RequestingTeamCount is zero or negative; with a
            // count of 1 or more it is skipped.
            if (vm.RequestingTeamCount <= 0) vm.OnWithdrawTeamJoin();

            yield return null;
        }
    }

}
