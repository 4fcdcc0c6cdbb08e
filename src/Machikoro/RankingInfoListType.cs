/*
 * Ranking list kinds; each ...Last member equals its counterpart plus 4, for example Team at 2 and
 * TeamLast at 6.
 */
namespace Machikoro
{
    public enum RankingInfoListType
    {
        Individual,
        Friend_Deprecated,
        Team,
        TeamMember_Deprecated,
        IndividualLast,
        FriendLast_Deprecated,
        TeamLast,
        TeamMemberLast_Deprecated
    }
}
