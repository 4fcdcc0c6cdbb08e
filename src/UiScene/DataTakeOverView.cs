/*
 * Runs a scene that opens the etc-menu grant code panel with an animation, waits for it to finish,
 * and closes it again on exit. Init caches the view model and the etc menu, and FadeIn, FadeOut
 * and Uninit all use that cached menu, so Init must run first. FadeIn and FadeOut are polled each
 * frame and return true only once the panel's animation has stopped.
 */
namespace UiScene
{
	using UnityEngine;
	using UI = UI;

	public class DataTakeOverView : HomeMenuWithBgViewBase
	{
		private DataTakeOverViewModel viewModel;
		private UI.EtcMenuUi etcMenuTop;

		protected override bool Init(bool isFirstFrame)
		{
			viewModel = GetViewModel<DataTakeOverViewModel>();
			etcMenuTop = EngineSingleton<UIManager>.Instance.GetETCMenuUi();
			return true;
		}
		protected override bool FadeIn(bool isFirstFrame)
		{
			if (isFirstFrame) {
				// On the first frame, records the data take-over scene as the previous scene and
				// starts the open animation; returning false keeps the fade polling.
				PrevSceneId = (int)UiSceneId.EtcMenuDataTakeOver;
				etcMenuTop.GrantCodeMenuRoot.ShowMenu();
				etcMenuTop.GrantCodeMenuRoot.StartOpenAnimation();

				return false;
			}

			// The header menu is reached only after the open animation has ended.
			if (etcMenuTop.GrantCodeMenuRoot.IsPlayingAnim()) {
				return false;
			}

			UI.GlobalMenuUi globalMenu = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
			if (globalMenu != null) {
				globalMenu.HeaderMenuRoot.ShowMenu(false);
			}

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
			if (isFirstFrame) {
				// The header is hidden at once while the panel closes with its animation.
				etcMenuTop.GrantCodeMenuRoot.StartClostAnimation();

				UI.GlobalMenuUi globalMenu = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
				if (globalMenu != null) {
					globalMenu.HeaderMenuRoot.HideMenu();
				}

				return false;
			}

			if (etcMenuTop.GrantCodeMenuRoot.IsPlayingAnim()) {
				return false;
			}

			return true;
		}
		public override void Uninit()
		{
			// Hides the panel without an animation, skipping it if the root is null.
			if(etcMenuTop.GrantCodeMenuRoot != null) {
				etcMenuTop.GrantCodeMenuRoot.HideMenu();
			}

			UI.GlobalMenuUi globalMenu = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
			if (globalMenu != null) {
				globalMenu.HeaderMenuRoot.HideMenu();
			}
		}
		public override bool OnButtonClicked(UI.ButtonBase buttonPressed)
		{
			if (base.OnButtonClicked(buttonPressed)) {
				return true;
			}

			return false;
		}
		public override bool OnButtonHeld(UI.ButtonBase buttonPressed)
		{
			return false;
		}
		public override bool OnHome()
		{
			UI.ShopMenuUi ShopMenu = EngineSingleton<UIManager>.Instance.GetShopMenuUi();
			if (ShopMenu != null)
			{
				// Starts the shop background's close animation before the base class handles the
				// home action.
				ShopMenu.BGMenuRoot.CloseAnimation();
			}

			return base.OnHome();
		}
	}
}
