/*
 * Shows a ranking league badge with a group label and a remaining-time text. SetGroup hides the
 * whole object for the None league; otherwise it loads the league sprite and formats the group
 * text. The visibility and text of the time are set separately.
 */
using UnityEngine;
using UnityEngine.UI;
using Machikoro;

namespace UI
{
	public class RankingGroupMenu : EngineBehaviour
	{
		public RankingLeagueType RankingLeague { get; set;}
		public Image LeagueImage;
		public Text GroupText;
		public GameObject TimeRoot;		//	残り時間ルート（ルートごと出し入れしているので独自でsetactive操作はしない
		public Text TimeText;

		public void SetGroup(RankingLeagueType league, string groupText)
		{
			RankingLeague = league;
			gameObject.SetActive(league!=RankingLeagueType.None);

			// This reads the activeSelf value set just above, so the None league returns before
			// the image or text is touched.
			if(!gameObject.activeSelf)
			{
				return;
			}

			if(LeagueImage!=null)
			{
				LeagueImage.overrideSprite = ResourceManager.GetRankingLeagueImage(league);
			}

			if(GroupText!=null)
			{
				GroupText.text = ResourceManager.CommonTextTable.GetFormatText("RankingGroupId", groupText);
			}
		}

		public void SetActiveTime(bool isActive)
		{
			if(TimeRoot!=null)
			{
				TimeRoot.SetActive(isActive);
			}
		}

		public void UpdateTimeText(string timeText)
		{
			if(TimeText!=null)
			{
				TimeText.text = timeText;
			}
		}

	}
}
