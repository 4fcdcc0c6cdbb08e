/*
 * Plays the ranking result animation on the home menu's result production panel. It runs as a
 * scene stacked above the ranking result scene, which sets up its view model and waits for it to
 * leave the stack. FadeIn initialises the panel with the ranking type, league and placement and
 * starts it. Tick waits for the opening animation to end and then moves to Wait, and from then on
 * clicks are accepted. FadeOut ends the animation, deactivates the panel and sets the view model's
 * IsMenuComplete flag.
 */
using UnityEngine;

namespace UiScene
{
	public class RankingResultEffectViewModel : UiSceneViewModel
	{
		public UI.RankingResultRoot RankingResultEffectRoot { get; private set; }
		public Machikoro.RankingType RankingType { get; private set; }
		public Machikoro.RankingLeagueType RankingLeague { get; private set; }
		public int RankingPlacement { get; private set; }
		public bool IsMenuComplete { get; private set; }		// アニメーション終了

		public void SetMenuComplete()
		{
			IsMenuComplete = true;
		}

		/// <summary>
		/// Setup resets IsMenuComplete to false, so it is called before each showing; only this
		/// scene's FadeOut sets it back to true.
		/// </summary>
		public void Setup(Machikoro.RankingType rankingType, Machikoro.RankingLeagueType leagueType, int rankingPlacement)
		{
			RankingResultEffectRoot = EngineSingleton<UIManager>.Instance.GetHomeMenuUi().RankingResultProduction;
			RankingType = rankingType;
			RankingLeague = leagueType;
			RankingPlacement = rankingPlacement;

			IsMenuComplete = false;
		}
	}

	public class RankingResultEffectView : UiSceneView
	{
		private enum State
		{
			Start,
			WaitReview,
			Wait,
		}

		public UI.RankingResultRoot RankingResultEffefctRoot { get; private set; }
		private RankingResultEffectViewModel viewModel;
		private int ranking;
		private int rank;
		private UI.HomeMenuUi topMenu;
		private State currentState;

		protected override bool Init(bool isFirstFrame)
		{
			this.currentState = State.Start;

			if(isFirstFrame)
			{
				topMenu = EngineSingleton<UIManager>.Instance.GetHomeMenuUi();
				viewModel							= this.GetViewModel<RankingResultEffectViewModel>();
			}
			
			return true;
		}

		public override void SetAutoClosing()
		{
			base.SetAutoClosing();
		}

		protected override bool FadeIn(bool isFirstFrame)
		{
			bool result = base.FadeIn(isFirstFrame);

			if(isFirstFrame)
			{
				currentState = State.Start;

				topMenu.RankingResultProduction.Init(
					this.viewModel.RankingType,
					this.viewModel.RankingLeague,
					this.viewModel.RankingPlacement);

				// 演出開始
				topMenu.RankingResultProduction.AnimationStart();
				return false;
			}
			return true;
		}

		/// <summary>
		/// Runs both on gaining and on losing the top position, and hides the header and title
		/// menus whenever the common menu exists.
		/// </summary>
		protected override void OnTopSceneChanged(bool isTopScene)
		{
			UI.GlobalMenuUi globalMenuUi = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
			UI.CommonMenuUi commonMenuUi = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();
			if(commonMenuUi != null)
			{
				globalMenuUi.HeaderMenuRoot.HideMenu();
				commonMenuUi.TitleMenuRoot.HideMenu(true);
			}
		}

		protected override void Tick(bool isFirstFrame)
		{
			base.Tick(isFirstFrame);
			if(IsTopScene == false)
			{
				return;
			}

			switch(currentState)
			{
			case State.Start:
				if(isFirstFrame)
				{
					break;
				}

				// 演出待ち
				if(topMenu.RankingResultProduction.IsOpningAnimation())
				{
					break;
				}

				currentState = State.Wait;
				break;

			case State.WaitReview:
				currentState = State.Wait;
				break;

			case State.Wait:
				break;
			}
		}

		protected override bool FadeOut(bool isFirstFrame)
		{
			// Even an auto close marks the view model complete, so anything watching
			// IsMenuComplete is released without waiting for the end animation.
			if(IsAutoClosing)
			{
				viewModel.SetMenuComplete();
				return true;
			}

			if(isFirstFrame)
			{
				topMenu.RankingResultProduction.EndAnimation();
				return false;
			}

			// アニメーション終了待ち
			if(topMenu.RankingResultProduction.IsPlayingAnimation() == false)
			{
				topMenu.RankingResultProduction.SetActive(false);
				viewModel.SetMenuComplete();
				return true;
			}

			return false;
		}

		public override void Uninit()
		{
			topMenu.RankingResultProduction.AnimationEnd();
		}

		/// <summary>
		/// Every click is swallowed while the state is still Start, that is until the opening
		/// animation is over.
		/// </summary>
		public override bool OnButtonClicked(UI.ButtonBase buttonPressed)
		{
			// データチェック（演出処理または表示が完了するまで）
			if(currentState == State.Start)
			{
				return true;
			}

			if(base.OnButtonClicked(buttonPressed))
			{
				return true;
			}

			switch(buttonPressed.ButtonID)
			{
			case UI.EButtonID.RankingResult_Close:
				{
					OnBack();
					return false;
				}
			}
			return true;
		}
	}
}
