/*
 * Battle score tab that forwards a current and a best battle record to two detail panels, and
 * shows or hides itself.
 */
using UnityEngine;
using UnityEngine.UI;

using Machikoro;

namespace UI
{
	public class PlayerProfileMenuBattleScore : EngineBehaviour
	{
		public PlayerProfileBattleScoreDetail CurrentBattleScore;
		public PlayerProfileBattleScoreDetail BestBattleScore;
		private bool isMyRecord;

		public void ShowMenu(bool isMyRecord)
		{
			this.isMyRecord = isMyRecord;

			gameObject.SetActive(true);
		}

		/// <summary>
		/// A missing panel skips the record, and SetDetail itself ignores a null record.
		/// </summary>
		public void SetCurrentBattleScore(UiScene.BattleRecord scoreData)
		{
			if (CurrentBattleScore != null)
			{
				CurrentBattleScore.SetDetail(scoreData);
			}
		}

		public void SetBestBattleScore(UiScene.BattleRecord scoreData)
		{
			if (BestBattleScore != null)
			{
				BestBattleScore.SetDetail(scoreData);
			}
		}

		public void HideMenu()
		{
			gameObject.SetActive(false);
		}
	}
}
