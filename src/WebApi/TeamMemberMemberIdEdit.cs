/*
 * Changes a team member's status. The member id goes into the URL and the body, along with the
 * status converted to its API string. After the call, if the member is the current player and the
 * new status is not a joined one, the view model runs its leave-team handling.
 */
using System.Collections;
using System.Collections.Generic;
using Machikoro;
using Machikoro.Model;
using LitJson;

namespace WebApi
{
    /// <summary>
    /// チーム脱退 API
    /// </summary>
    public class TeamMemberMemberIdEdit : TeamApiBase
    {
        public TeamMemberMemberIdEdit(ulong memberId, Machikoro.TeamMemberStatus status)
            : base(ApiId.TeamMemberMemberIdEdit)
        {
            MemberId = memberId;
            ToStatus = status.ToApiStatus();
        }

        private ulong MemberId;
        private string ToStatus;

        public override string ApiUrl
        {
            get
            {
                return string.Format( ApiUrlFormat, MemberId );
            }
        }
        
        public override void AddPostParam( ref JsonData param )
        {
            param[ "member_id" ] = MemberId;
            param[ "to_status" ] = ToStatus;
        }

        public override IEnumerator PostProcessRoutine()
		{
            // ToStatus is converted back from its API string to check whether the new status still
            // counts as joined.
            if ( MemberId == Machikoro.MachikoroClient.ViewModel.PlayerInfo.PlayerId && !ToStatus.FromApiStatus().IsJoinedStatus() )
            {
                Machikoro.MachikoroClient.ViewModel.OnLeaveTeam();
            }
            yield return null;
        }
    }
}
