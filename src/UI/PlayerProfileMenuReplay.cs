/*
 * Replay tab of the profile. It shows or hides itself, toggles input on its replay list, and fills
 * the list, its title and a count/limit line from the view model and values passed in by the
 * caller.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	public class PlayerProfileMenuReplay : EngineBehaviour
	{
		public ReplayList ReplayList;
		public Text ReplayTitle;
		public Text ReplayCount;

		/// <summary>
		/// Set by ShowMenu and passed on to ReplayList.Reset, so ShowMenu should run before
		/// UpdateReplayList for the flag to match the profile being shown.
		/// </summary>
		private bool isMyProfile;

		//--------------------------------------
		/// <summary>
		/// リプレイ機能有効設定メソッド
		/// </summary>
		//--------------------------------------
		public void SetEnableInput(bool enable)
		{
			if (this.ReplayList != null)
			{
				this.ReplayList.AllowInput = enable;
			}
		}

		//--------------------------------------
		/// <summary>
		/// リプレイデータ表示用のリストの表示設定
		/// </summary>
		//--------------------------------------
		public void ShowMenu(bool isMyProfile)
		{
			this.isMyProfile = isMyProfile;

			gameObject.SetActive(true);
		}

		public void HideMenu()
		{
			gameObject.SetActive(false);
		}

		//--------------------------------------
		/// <summary>
		/// リプレイデータの更新処理
		/// </summary>
		//--------------------------------------
		public void UpdateReplayList(UiScene.PlayerProfileViewModel viewModel)
		{
			if (this.ReplayList != null)
			{
				this.ReplayList.Reset(viewModel, isMyProfile);
			}
		}

		//--------------------------------------
		/// <summary>
		/// リプレイメニューのタイトルを設定する
		/// </summary>
		//--------------------------------------
		public void SetTitle(string title)
		{
			if (ReplayTitle != null)
			{
				ReplayTitle.text = title;
			}
		}

		//--------------------------------------
		/// <summary>
		/// リプレイ件数を設定する
		/// </summary>
		//--------------------------------------
		public void SetReplayCount(int count, int countMax)
		{
			if (ReplayCount != null)
			{
				// Both numbers go into one formatted line; for example, a count of 3 and a maximum
				// of 20 fill the "ProfileReplayDataCount" template.
				ReplayCount.text = ResourceManager.CommonTextTable.GetFormatText("ProfileReplayDataCount", count, countMax);
			}
		}
	}
}
