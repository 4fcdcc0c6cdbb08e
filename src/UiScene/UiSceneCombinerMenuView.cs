/*
 * Shows the combiner menu's title and background, with the header visible and the player icon
 * hidden, and undoes this when the scene is left. Button clicks go to the base handler, held
 * buttons are ignored, and Tick does nothing. FadeOut hides the title and waits for it to close.
 * The background, header and icon are reset only when the scene leaves toward scene 11.
 */
namespace UiScene
{
	public class UiSceneCombinerMenuView : HomeMenuWithBgViewBase
	{
		private UiSceneCombinerMenuViewModel viewModel;

		private UI.BuildingCombinerUI combinerMenu;

		protected override bool Init(bool isFirstFrame)
		{
			this.viewModel = this.GetViewModel<UiSceneCombinerMenuViewModel>();
			this.combinerMenu = EngineSingleton<UIManager>.Instance.GetCombinerUI();
			return true;
		}

		protected override bool FadeIn(bool isFirstFrame)
		{
			// Back always targets scene 11, which FadeOut and Uninit test.
			this.PrevSceneId = 11;
			EngineSingleton<UIManager>.Instance.GetGlobalMenuUi().PlayerStatus.SetVisiblePlayerIcon(false);
			EngineSingleton<UIManager>.Instance.GetGlobalMenuUi().HeaderMenuRoot.ShowMenu(false);
			UI.CommonMenuUi commonMenuUi = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();
			if (commonMenuUi != null)
			{
				commonMenuUi.TitleMenuRoot.SetTitle(ResourceManager.CommonTextTable.GetText("Combiner"));
				commonMenuUi.TitleMenuRoot.ShowMenu(false, false);
			}
			this.combinerMenu.CombinerBG.ShowMenu();
			return true;
		}

		protected override void OnTopSceneChanged(bool isTopScene)
		{
			if (isTopScene)
			{
				UI.GlobalMenuUi globalMenuUi = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
				if (globalMenuUi != null)
				{
					globalMenuUi.HeaderMenuRoot.ShowMenu(false);
				}
			}
		}

		protected override void Tick(bool isFirstFrame)
		{
		}

		protected override bool FadeOut(bool isFirstFrame)
		{
			UI.CommonMenuUi commonMenuUi = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();
			if (isFirstFrame)
			{
				if (commonMenuUi != null)
				{
					commonMenuUi.TitleMenuRoot.HideMenu(false);
				}
				// The background is hidden only when the scene heads to scene 11, whether that
				// scene is reserved or reached by going back. Other destinations keep it visible.
				if (this.ReservedSceneId == 11 || (this.GoesBack && this.PrevSceneId == 11))
				{
					this.combinerMenu.CombinerBG.HideMenu();
				}
				return false;
			}
			return !(commonMenuUi != null) || commonMenuUi.TitleMenuRoot.IsClosed();
		}

		public override void Uninit()
		{
			if (this.ReservedSceneId == 11 || (this.GoesBack && this.PrevSceneId == 11))
			{
				EngineSingleton<UIManager>.Instance.GetGlobalMenuUi().PlayerStatus.SetVisiblePlayerIcon(true);
				EngineSingleton<UIManager>.Instance.GetGlobalMenuUi().HeaderMenuRoot.HideMenu();
				this.combinerMenu.CombinerBG.HideMenu();
			}
			UI.CommonMenuUi commonMenuUi = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();
			if (commonMenuUi.TitleMenuRoot != null)
			{
				commonMenuUi.TitleMenuRoot.HideMenu(true);
			}
		}

		public override bool OnButtonClicked(UI.ButtonBase buttonPressed)
		{
			return base.OnButtonClicked(buttonPressed);
		}

		public override bool OnButtonHeld(UI.ButtonBase buttonPressed)
		{
			return false;
		}
	}
}
