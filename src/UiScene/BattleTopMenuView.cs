/*
 * Defines a minimal battle top-menu scene and its empty view model. The view only fetches its view
 * model in Init, completes fade-in and fade-out at once, and handles no buttons.
 */
using UI;
using UnityEngine;

namespace UiScene
{
	public class BattleTopMenuViewModel : UiSceneViewModel
	{
		public BattleTopMenuViewModel()
		{
		}

		public void Setup()
		{
		}
	}

	public class BattleTopMenuView : AppUiSceneView
	{
		private BattleTopMenuViewModel viewModel;

		protected override bool Init(bool isFirstFrame)
		{
			this.viewModel = GetViewModel<BattleTopMenuViewModel>();

			return true;
		}
		protected override bool FadeIn(bool isFirstFrame)
		{
			return true;
		}
		protected override void OnTopSceneChanged(bool isTopScene)
		{
		}
		protected override void Tick(bool isFirstFrame)
		{
		}
		protected override bool FadeOut(bool isFirstFrame)
		{
			return true;
		}
		public override void Uninit()
		{
		}
		/// <summary>
		/// Returns false for every button, so this scene handles no clicks itself.
		/// </summary>
		public override bool OnButtonClicked(ButtonBase buttonPressed)
		{
			return false;
		}
	}
}
