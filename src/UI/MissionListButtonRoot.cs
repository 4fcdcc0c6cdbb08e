/*
 * Copies one MissionListData entry into its MissionListButton, including time, progress and up to
 * kMaxRewardCount rewards, and returns the data index stored on the button.
 */
using UnityEngine;

using UiScene;
namespace UI
{
	public class MissionListButtonRoot : EngineBehaviour
	{
		public GameObject ButtonRoot;
		public MissionListButton ButtonScript;

		public void SetInfo(ref MissionListData data, int dataIndex)
		{
			ButtonScript.SetInfo(dataIndex, data.uniqueId, data.title, data.state, data.npcId, data.isPassport, data.hasTimeLimit);

			// Must follow SetInfo, which decides whether the time label is active.
			ButtonScript.UpdateTime( data.timeText );
            ButtonScript.UpdateProgress( data.progressRate, data.progressText );

			for ( var i = 0; i < MissionListReward.kMaxRewardCount; ++i )
			{
				// With two rewards, slots 0 and 1 are filled and slot 2 is hidden; rewards beyond
				// kMaxRewardCount are not shown.
				var enablePassport = i < data.rewardList.Count;
				ButtonScript.SetRewardVisible( i, enablePassport );

				if ( enablePassport )
				{
					ButtonScript.SetRewardInfo( i, data.rewardList[i] );
				}
			}
		}

		public int GetDataIndex()
		{
			return ButtonScript.GetIndex();
		}

		public void UpdateTime(ref MissionListData data)
		{
			ButtonScript.UpdateTime( data.timeText );
		}
	}
}
