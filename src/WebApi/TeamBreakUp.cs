/*
 * Disbands a team. The team id is posted as team_id, and TeamApiBase handles the rest of the
 * request and response.
 */
using Machikoro.Model;
using LitJson;

namespace WebApi
{
    /// <summary>
    /// チーム解散 API
    /// </summary>
    public class TeamBreakUp : TeamApiBase
    {
        public TeamBreakUp(ulong teamId)
            : base(ApiId.TeamBreakUp)
        {
            TeamId = teamId;
        }

        public ulong TeamId { get; private set; }

        public override void AddPostParam(ref JsonData param)
        {
            param["team_id"] = TeamId;
        }
    }
}
