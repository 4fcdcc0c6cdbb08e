/*
 * Displays one reward row as a left and a right text, with either a rank icon or a result icon
 * shown.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	//----------------------------------------------------------------------------------------------
	/**
	 *	@brief	リワードランク情報.
	 */
	//----------------------------------------------------------------------------------------------
	public class BattleMenuRewardRankInfo : EngineBehaviour
	{
		public GameObject RankIcon;
		public GameObject ResultIcon;
		public Text LeftText;
		public Text RightText;

		// Awake
		private void Awake()
		{
		}

		public void SetVisible(bool visible)
		{
			this.gameObject.SetActive(visible);
		}

		/// <summary>
		/// 報酬情報設定.
		/// </summary>
		public void SetRewardInfo( string leftText, string rightText, bool isRank )
		{
			if( LeftText != null )
			{
				LeftText.text = leftText;
			}

			if( RightText != null )
			{
				RightText.text = rightText;
			}

			// The two icons are always opposite: true shows RankIcon and hides ResultIcon, and
			// false does the reverse. A missing icon is skipped.
			if( RankIcon != null )
			{
				RankIcon.SetActive( isRank );
			}

			if( ResultIcon != null )
			{
				ResultIcon.SetActive( !isRank );
			}
		}
	}
}
