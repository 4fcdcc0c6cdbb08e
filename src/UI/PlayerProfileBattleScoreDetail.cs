/*
 * Writes one battle record onto a score panel: the two totals go into image-font counters and the
 * other counts into Text fields formatted by common text table keys. Every target may be left
 * unassigned and is then skipped, so one prefab can show only some of the fields.
 */
using UnityEngine;
using UnityEngine.UI;

using Machikoro;

namespace UI
{
	public class PlayerProfileBattleScoreDetail : EngineBehaviour
	{
		public ImageFontValueRoot BattleCount;
		public ImageFontValueRoot BattleWinCount;
		public Text WinnerParcent;

		public Text Battle4Human_Count;
		public Text Battle4Human_WinnerCount;
		public Text Battle4Human_Second;
		public Text Battle4Human_Third;
		public Text Battle2Human_Count;
		public Text Battle2Human_WinnerCount;
		public Text BattleTeam_Count;
		public Text BattleTeam_WinnerCount;

		public void SetDetail(UiScene.BattleRecord scoreData)
		{
			// A null record leaves every field as it was.
			if (scoreData == null)
			{
				return;
			}

			if (BattleWinCount != null)
			{
				BattleWinCount.SetValue(scoreData.BattleWinCount, 0f);
			}

			if (BattleCount != null)
			{
				BattleCount.SetValue(scoreData.BattleCount, 0f);
			}

			if (WinnerParcent != null)
			{
				// Scales to a percentage and truncates toward zero; for example, 7 wins out of 9
				// battles gives 77.7..., which is shown as 77.
				int value = (int)((float)scoreData.BattleWinCount / (float)scoreData.BattleCount * 100f);
				// Negative results are raised to 0 before formatting.
				if (value <= 0)
				{
					value = 0;
				}

				WinnerParcent.text = ResourceManager.CommonTextTable.GetFormatText("ProfileWinningPercentage", value);
			}

			if (Battle4Human_Count != null)
			{
				Battle4Human_Count.text = ResourceManager.CommonTextTable.GetFormatText("ProfileBattleResultCount", scoreData.Battle4PlayersBattleCount);
			}
			if (Battle4Human_WinnerCount != null)
			{
				Battle4Human_WinnerCount.text = ResourceManager.CommonTextTable.GetFormatText("ProfileBattleResultWinCount", scoreData.Battle4PlayersWinCount);
			}
			// Second and third places reuse the win-count format key, so they read with the same
			// wording as wins.
			if (Battle4Human_Second != null)
			{
				Battle4Human_Second.text = ResourceManager.CommonTextTable.GetFormatText("ProfileBattleResultWinCount", scoreData.Battle4PlayersSecondCount);
			}
			if (Battle4Human_Third != null)
			{
				Battle4Human_Third.text = ResourceManager.CommonTextTable.GetFormatText("ProfileBattleResultWinCount", scoreData.Battle4PlayersThirdCount);
			}
			if (Battle2Human_Count != null)
			{
				Battle2Human_Count.text = ResourceManager.CommonTextTable.GetFormatText("ProfileBattleResultCount", scoreData.Battle2PlayersBattleCount);
			}
			if (Battle2Human_WinnerCount != null)
			{
				Battle2Human_WinnerCount.text = ResourceManager.CommonTextTable.GetFormatText("ProfileBattleResultWinCount", scoreData.Battle2PlayersWinCount);
			}
			if (BattleTeam_Count != null)
			{
				BattleTeam_Count.text = ResourceManager.CommonTextTable.GetFormatText("ProfileBattleResultCount", scoreData.BattleTeamBattleCount);
			}
			if (BattleTeam_WinnerCount != null)
			{
				BattleTeam_WinnerCount.text = ResourceManager.CommonTextTable.GetFormatText("ProfileBattleResultWinCount", scoreData.BattleTeamWinCount);
			}
		}

		void Awake()
		{
		}

		void Update()
		{
		}
	}
}
