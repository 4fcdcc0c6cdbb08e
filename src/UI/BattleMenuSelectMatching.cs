/*
 * Shows or hides the matching selection panel, and lets the caller turn the team matching button's
 * interactability on or off.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	//----------------------------------------------------------------------------------------------
	/**
	 *	@brief	対戦メニュー マッチング選択.
	 */
	//----------------------------------------------------------------------------------------------
	public class BattleMenuSelectMatching : EngineBehaviour
	{
		//---------------------------------------------
		// パブリックメンバ変数
		//---------------------------------------------
		public ButtonBase TeamMatchingButton;

		/// <summary>
		/// 表示.
		/// </summary>
		public void Show()
		{
			this.gameObject.SetActive( true );
		}

		/// <summary>
		/// 非表示.
		/// </summary>
		public void Hide()
		{
			this.gameObject.SetActive( false );
		}

		/// <summary>
		/// チームマッチングボタンあり有無設定.
		/// </summary>
		public void SetEnableTeamMatchingButton( bool enable )
		{
			if( TeamMatchingButton != null )
			{
				// A missing team matching button is skipped, so this setter does nothing when none
				// is assigned.
				TeamMatchingButton.interactable = enable;
			}
		}
	}
}
