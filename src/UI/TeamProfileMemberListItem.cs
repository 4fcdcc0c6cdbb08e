/*
 * Fills one member row in the team profile from a player list item: name, level, league, last
 * activity, ranking points, avatar and helper card.
 */
using UnityEngine;
using Machikoro;

namespace UI
{
    public class TeamProfileMemberListItem : TeamMemberListItem
    {
        protected override void UpdateDisp(PlayerListItemViewModel data, TeamMemberListRoot.ETeamTabType tabType, ESortSet sortSet)
        {
            name.text = data.Name;
            level.text = data.Level.ToString();
            league.text = data.Ranking.League.ToString();
			login.text = MachikoroClient.GetLastUpdateTimeString(data.LastActivityAt);
            // Points are clamped to 0..99999999 before the pt. suffix is added, so -5 shows 0pt.
            // and 123456789 shows 99999999pt.
            int point = Mathf.Clamp(data.Ranking.Point, 0, 99999999);
            sortDataNum.text = point.ToString() + "pt.";
			avatar.AvatarImage.overrideSprite = ResourceManager.GetAvatarBustImage(data.AvatarId);
			// Without a helper card, the card button is only deactivated and keeps whatever card
			// it showed before.
			if (data.HelperCard != null)
			{
                helpCardIcon.SetCardListItem(new CardListItem(data.HelperCard));
				helpCardIcon.SetButtonActive(true);
				helpCardIcon.SetVisibleInfomation(ECardViewInfo.Level);
			}
			else
			{
				helpCardIcon.SetButtonActive(false);
			}
        }


    }
}
