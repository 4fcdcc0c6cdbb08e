/*
 * Shows the avatar-obtained notice on the home menu. Init caches the view model and the
 * HomeMenuUi. FadeIn shows the AvatarGetInfo panel and fills it with the avatar id, the name, a
 * message formatted with the name, and the title. The back button leaves through OnBack, FadeOut
 * hides the panel on its first frame and finishes on the next, and Uninit hides it again if it
 * exists.
 */
namespace UiScene
	{
	/// <summary>
	/// アバター入手の情報表示用UiSceneView.
	/// </summary>
	public class AvatarGetInfoView : AppUiSceneView
		{
		public AvatarGetInfoView()
			{
			}


		// ViewModel.
		AvatarGetInfoViewModel viewModel;
		// アバター入手告知UI.
		UI.HomeMenuUi homeMenuTop;


		/// <summary>
		/// 初期化します.
		/// </summary>
		protected override bool Init (bool isFirstFrame)
			{
			// ViewModel.
			this.viewModel = this.GetViewModel<AvatarGetInfoViewModel>();
			// Cached here because FadeIn, FadeOut and Uninit all reach the panel through it.
			this.homeMenuTop = EngineSingleton<UIManager>.Instance.GetHomeMenuUi();
			return true;
			}

		/// <summary>
		/// イン演出します.
		/// </summary>
		protected override bool FadeIn (bool isFirstFrame)
			{
			// 表示.
			this.homeMenuTop.AvatarGetInfo.ShowMenu();
			// アバター入手告知情報.
			var message = ResourceManager.CommonTextTable.GetFormatText("AvatarGetInfo", this.viewModel.AvatarName);
			// 情報設定.
			this.homeMenuTop.AvatarGetInfo.SetInfo(this.viewModel.AvatarId, viewModel.AvatarName, message, this.viewModel.Title);

			// Returns true on the first call, so the fade-in completes in a single frame.
			return true;
			}

		/// <summary>
		/// このシーンがトップシーンに変更されたor外れた.
		/// </summary>
		protected override void OnTopSceneChanged (bool isTopScene)
			{
			}

		/// <summary>
		/// 毎フレームの処理.
		/// </summary>
		protected override void Tick (bool isFirstFrame)
			{
			base.Tick(isFirstFrame);

			if (false == this.IsTopScene)
				{
				return;
				}
			}

		/// <summary>
		/// アウト演出します.
		/// </summary>
		protected override bool FadeOut (bool isFirstFrame)
			{
			if (isFirstFrame)
				{
				this.homeMenuTop.AvatarGetInfo.HideMenu();
				// Returning false on the first frame keeps the fade-out going for one more frame
				// after HideMenu.
				return false;
				}
			return true;
			}

		/// <summary>
		/// 終了します.
		/// </summary>
		public override void Uninit ()
			{
			// すべてのメニューを閉じる.
			if (this.homeMenuTop.AvatarGetInfo != null)
				{
				this.homeMenuTop.AvatarGetInfo.HideMenu();
				}
			}


		//========================
		// UIイベント処理
		//========================

		/// ボタンが押されたときに呼ばれます.
		public override bool OnButtonClicked (UI.ButtonBase buttonPressed)
			{
			var buttonId = buttonPressed.ButtonID;
			switch (buttonId)
				{
			case UI.EButtonID.Common_Back:
					{
					this.OnBack();
					return true;
					}
				}

			if (base.OnButtonClicked(buttonPressed) == true)
				{
				return true;
				}

			return false;
			}

		/// ボタンが長押しされたときに呼ばれます.
		public override bool OnButtonHeld (UI.ButtonBase buttonPressed)
			{
			return false;
			}
		}
	}
