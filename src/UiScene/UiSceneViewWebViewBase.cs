/*
 * Runs a web view as a UI scene. It shows the system UI's web view menu with the view model's URL
 * and title, then closes the scene once that menu is no longer shown or the close button is
 * pressed. currentState steps from None to ReqClose to Close, so OnBack is issued once per close.
 */
namespace UiScene
{
	//! UIシーンWebビュー画面のViewクラス
	public class UiSceneViewWebViewBase : AppUiSceneView
	{
		//! ステート
		private enum State
		{
			None,
			ReqClose,
			Close,
		}

		//! ViewModel格納クラス
		UiSceneViewModelWebViewBase viewModel;

		//! UIメニュー参照
		UI.SystemUi systemMenu;

		//! シーンのステート
		State currentState = State.None;


		//============================================================
		// AppUiSceneView

		//! 初期化
		protected override bool Init(bool isFirstFrame)
		{
			viewModel = this.GetViewModel<UiSceneViewModelWebViewBase>();
			systemMenu = EngineSingleton<UIManager>.Instance.GetSystemUi();
			return true;
		}

		//! フェードイン開始
		protected override bool FadeIn(bool isFirstFrame)
		{
			// In builds with web views disabled, every scene except id 62 skips showing the page
			// and requests its own close.
			if (! BuildConfig.IsWebViewEnabled && SceneId != 62)
			{
				currentState = State.ReqClose;
				return true;
			}

			systemMenu.WebViewMenuRoot.ShowMenu();
			systemMenu.WebViewMenuRoot.LoadURL(viewModel.URL, viewModel.IsInquiry);
			systemMenu.WebViewMenuRoot.SetTitle(viewModel.Title);
			UI.GlobalMenuUi globalMenuUi = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
			if (globalMenuUi != null)
			{
				// The global header menu, when present, is hidden while the web view is shown.
				globalMenuUi.HeaderMenuRoot.HideMenu();
			}
			currentState = State.None;
			return true;
		}

		//! トップシーンが切り替わった時
		protected override void OnTopSceneChanged(bool isTopScene)
		{
		}

		//! フレーム更新
		protected override void Tick(bool isFirstFrame)
		{
			// If the menu stops showing while the state is None, that counts as a close request.
			if (!systemMenu.WebViewMenuRoot.IsShow && currentState == State.None) {
				currentState = State.ReqClose;
			}
			
			switch (currentState) {
			case State.None:
				break;
			case State.ReqClose:
				OnBack();
				// Moving to Close right after OnBack keeps later ticks from calling it again.
				currentState = State.Close;
				break;
			case State.Close:
				break;
			}
		}

		//! フェードアウト開始
		protected override bool FadeOut(bool isFirstFrame)
		{
			// The first call only starts hiding the menu; later calls return true only once
			// IsClosed reports the menu closed.
			if (isFirstFrame == true)
			{
				systemMenu.WebViewMenuRoot.HideMenu(false);
				return false;
			}

			if (systemMenu.WebViewMenuRoot.IsClosed() == false)
			{
				return false;
			}
			return true;
		}

		//! 終了
		public override void Uninit()
		{
			// systemMenu stays null if Init never ran, hence the guard.
			if (systemMenu != null
				&& systemMenu.WebViewMenuRoot != null)
			{
				systemMenu.WebViewMenuRoot.HideMenu(true);
			}
		}


		//============================================================
		// 入力

		//! ボタンが押された時の処理
		/*!
			@param	buttonPressed	押されたボタン
			@retval	true	操作を受け付けた
			@retval	false	操作を受け付けなかった
		*/
		public override bool OnButtonClicked(UI.ButtonBase buttonPressed)
		{
			if (base.OnButtonClicked(buttonPressed) == true)
			{
				return true;
			}

			switch (buttonPressed.ButtonID)
			{
			// 画面全体
			case UI.EButtonID.Common_Window_Close:
				AudioManager.PlaySystemSound((int)Sound.SeId.SE_03);
				OnBack();
				return true;
			default:
				break;
			}

			return false;
		}

		//! ボタンが押されている時の処理
		/*!
			@param	buttonPressed	押されたボタン
			@retval	true	操作を受け付けた
			@retval	false	操作を受け付けなかった
		*/
		public override bool OnButtonHeld(UI.ButtonBase buttonPressed)
		{
			return false;
		}
	}
}
