/*
 * Holds the viewer's team status plus a target member's id, name and status, all set together by
 * one Setup call.
 */
using Machikoro;

namespace UiScene
{
	public class MemberManagementMenuViewModel : UiSceneViewModel
	{
		public TeamMemberStatus MyStatus { get; private set; }
		public ulong TargetPlayerId { get; private set; }
		public string TargetName { get; private set; }
		public TeamMemberStatus TargetStatus { get; private set; }

		public void Setup(TeamMemberStatus myStatus, ulong targetPlayerId, string targetName, TeamMemberStatus targetStatus)
		{
			MyStatus       = myStatus;
			TargetPlayerId = targetPlayerId;
			TargetName     = targetName;
			TargetStatus   = targetStatus;
		}
	}
}
