/*
 * Shows the league promotion or demotion animation between two leagues. Those leagues are held by
 * a small view model that the ranking result scene fills in before it creates this scene. FadeIn
 * starts the home menu's animation with the old and next leagues. FadeOut plays the end animation
 * and deactivates the panel once it stops, and the close button leaves through OnBack.
 */
using UI;

namespace UiScene
{
	public class RankingPromotionDemotionViewModel: UiSceneViewModel
	{
		public Machikoro.RankingType			RankingType;
		public Machikoro.RankingLeagueType		OldLeague;
		public Machikoro.RankingLeagueType		NextLeague;// my player league

		public void Setup(Machikoro.RankingType type, Machikoro.RankingLeagueType oldLeague, Machikoro.RankingLeagueType nextLeague)
		{
			this.RankingType	= type;
			this.OldLeague		= oldLeague;
			this.NextLeague		= nextLeague;
		}
	}

	/**
	 * ランキング昇格/降格演出
	 */
	public class RankingPromotionDemotionView : HeaderMenuViewBase
	{
		private RankingPromotionDemotionViewModel	viewModel;
		private RankingPromotionDemotionRoot		windowRoot;
		private HomeMenuUi							topMenu;

		protected override bool Init(bool isFirstFrame)
		{
			if(isFirstFrame)
			{
				topMenu		= EngineSingleton<UIManager>.Instance.GetHomeMenuUi();
				viewModel	= this.GetViewModel<RankingPromotionDemotionViewModel>();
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
				topMenu.RankingPromotionDemotion.Init(this.viewModel.OldLeague, this.viewModel.NextLeague);
				topMenu.RankingPromotionDemotion.StartMainAnimation();
				
				return false;
			}

			return true;
		}

		protected override void OnTopSceneChanged(bool isTopScene)
		{
		}

		protected override void Tick(bool isFirstFrame)
		{
			base.Tick(isFirstFrame);
		}

		protected override bool FadeOut(bool isFirstFrame)
		{
			// An auto close skips the end animation and finishes at once.
			if(IsAutoClosing)
			{
				return true;
			}
			
			if(isFirstFrame)
			{
				topMenu.RankingPromotionDemotion.EndAnimation();
				
				return false;
			}
			
			// アニメーション終了待ち
			if(topMenu.RankingPromotionDemotion.IsPlayingAnimation() == false)
			{
				// Polled on each call after the first; the panel is deactivated only after its end
				// animation has stopped.
				topMenu.RankingPromotionDemotion.SetActive(false);
				
				return true;
			}
			
			return false;
		}

		public override void Uninit()
		{
		}

		public override bool OnButtonClicked(ButtonBase buttonPressed)
		{
			if(base.OnButtonClicked(buttonPressed))
			{
				return true;
			}

			switch(buttonPressed.ButtonID)
			{
			case EButtonID.RankingPromotion_Close:
				{
					OnBack();
					return false;
				}
			}
			
			return true;
		}
	}
}
