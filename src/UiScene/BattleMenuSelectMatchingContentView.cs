/*
 * Lets the player pick a matching type. The view shows the selection panel and enables the team
 * button only when the player has a team. On a choice, it stores the type in the view model and
 * leaves through OnBack. Setup clears SelectedMatchingType to None, which stays if no matching
 * button is pressed.
 */
using UI;
using UnityEngine;

namespace UiScene
{
	public class BattleMenuSelectMatchingContentViewModel : UiSceneViewModel
	{
		public enum MatchingType
		{
			None,
			RandomPartnerMatching,
			PasscodeMatching,
			TeamPartnerMatching
		}

		public BattleMenuSelectMatchingContentViewModel()
		{
		}

		/// <summary>
		/// A TeamId of 0 means no team; any other value counts as having one.
		/// </summary>
		public bool HasTeam()
		{
			return Machikoro.MachikoroClient.ViewModel.PlayerInfo.TeamId != 0;
		}

		public MatchingType SelectedMatchingType { get; set; }

		public void ResetSelectMatchingType()
		{
			SelectedMatchingType = MatchingType.None;
		}

		public void Setup()
		{
			ResetSelectMatchingType();
		}
	}

	/// <summary>
	/// メイン画面
	/// </summary>
	public class BattleMenuSelectMatchingContentView : HeaderMenuViewBase
	{
		/// <summary>
		/// ビューモデル
		/// </summary>
		private BattleMenuSelectMatchingContentViewModel viewModel;

		/// <summary>
		/// メイン画面
		/// </summary>
		private BattleMenuUi battleMenu;

		/// <summary>
		/// 初期化
		/// </summary>
		protected override bool Init(bool isFirstFrame)
		{
			this.viewModel = GetViewModel<BattleMenuSelectMatchingContentViewModel>();
			this.battleMenu = UIManager.Instance.GetBattleMenuUi();

			return true;
		}

		/// <summary>
		/// 画面開く
		/// </summary>
		protected override bool FadeIn(bool isFirstFrame)
		{
			this.battleMenu.SelectMatchingRoot.Show();
			// The team button state is decided once at fade-in and is not checked again while the
			// scene is open.
			this.battleMenu.SelectMatchingRoot.SetEnableTeamMatchingButton(this.viewModel.HasTeam());

			// メニューを非表示
			var globalMenuUi = UIManager.Instance.GetGlobalMenuUi();
			if (globalMenuUi != null)
			{
				globalMenuUi.HeaderMenuRoot.HideMenu();
				globalMenuUi.PlayerStatus.SetVisiblePlayerIcon(false);
			}

			// Returns true on the first call, so the panel and header changes all happen in one
			// frame.
			return true;
		}

		protected override void OnTopSceneChanged(bool isTopScene)
		{
		}

		protected override void Tick(bool isFirstFrame)
		{
		}

		/// <summary>
		/// 画面閉じる
		/// </summary>
		protected override bool FadeOut(bool isFirstFrame)
		{
			// Closing takes two frames: the first hides the panel and returns false, and the next
			// returns true without waiting on any animation.
			if (isFirstFrame)
			{
				this.battleMenu.SelectMatchingRoot.Hide();
				return false;
			}

			return true;
		}

		/// <summary>
		/// 終了処理
		/// </summary>
		public override void Uninit()
		{
			if (this.battleMenu.SelectMatchingRoot != null)
			{
				this.battleMenu.SelectMatchingRoot.Hide();
			}

			var globalMenuUi = UIManager.Instance.GetGlobalMenuUi();
			if (globalMenuUi != null)
			{
				globalMenuUi.HeaderMenuRoot.HideMenu();
			}
		}

		/// <summary>
		/// ユーザーがボタンを押してはなした場合の処理。ダブルクリックの除外などをする前にコールされるので、この関数内でBUsy状態などの確認は行わないこと。
		/// </summary>
		/// <returns>
		/// この処理を行う場合はtrueを返す
		/// </returns>
		public override bool OnButtonClicked(ButtonBase buttonPressed)
		{
			// Only clicks the base handler leaves reach the three matching buttons, which all play
			// the same sound.
			if (base.OnButtonClicked(buttonPressed))
			{
				return true;
			}

			switch (buttonPressed.ButtonID)
			{
				case EButtonID.BattleMenuRandomMatching:
					AudioManager.PlaySystemSound((int)Sound.SeId.SE_04);
					this.SelectMatchingType(BattleMenuSelectMatchingContentViewModel.MatchingType.RandomPartnerMatching);
					return true;

				case EButtonID.BattleMenuPasswordMatching:
					AudioManager.PlaySystemSound((int)Sound.SeId.SE_04);
					this.SelectMatchingType(BattleMenuSelectMatchingContentViewModel.MatchingType.PasscodeMatching);
					return true;

				case EButtonID.BattleMenuTeamMatching:
					AudioManager.PlaySystemSound((int)Sound.SeId.SE_04);
					this.SelectMatchingType(BattleMenuSelectMatchingContentViewModel.MatchingType.TeamPartnerMatching);
					return true;

				default:
					break;
			}

			return false;
		}

		/// <summary>
		/// ボタンを押し続けた場合の処理。CRIからコマンドを受け付けた際の処理。
		/// ダブルクリックの除外などをする前にコールされるので、この関数内でビジー状態などの確認は行わない事。
		/// </summary>
		/// <returns> 
		/// この処理を行う場合はtrueを返す。
		/// </returns>
		public override bool OnButtonHeld(ButtonBase buttonPressed)
		{
			return false;
		}

		/// <summary>
		/// The choice is stored before OnBack, so it is already set when the scene starts leaving.
		/// </summary>
		private void SelectMatchingType(BattleMenuSelectMatchingContentViewModel.MatchingType type)
		{
			this.viewModel.SelectedMatchingType = type;
			this.OnBack();
		}
	}
}
