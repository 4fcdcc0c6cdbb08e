/*
 * Shop top menu that loads the shop list from the server before showing anything. FadeIn starts
 * the ShopList request, and Tick runs a small state machine only while this scene is on top.
 * ApiWait builds the menu from the view model once the request has succeeded. ApiError waits out
 * the error popup and then backs out. Start turns into Normal one tick later, and Normal rotates
 * the event banner text every three seconds. Buttons do nothing until Normal; after that, each one
 * sets up a child shop's view model and then creates that scene.
 */
using UI;

namespace UiScene
{
	public class ShopMenuMainView : HomeMenuWithBgViewBase
	{
        private const bool DUMMY_API_MODE = false;

        /// <summary>
        /// Order matters here: OnTopSceneChanged tests currentState &gt;= Start, so Start and
        /// Normal must stay the last two values.
        /// </summary>
        private enum State
        {
            None = 0,
            ApiWait,
            ApiError,
            ApiErrorEnd,
            Start,
            Normal,
        }

        private ShopMenuMainViewModel viewModel;

        /// <summary>
        /// Seconds between event banner text rotations while in Normal.
        /// </summary>
        private const float textFlipSec = 3.0f;
        private UI.ShopMenuUi ShopMenu;
        
        private State currentState;
        /// <summary>
        /// Seconds accumulated since the last rotation. ExecNormal resets it, and so does
        /// UpdateEventText when called with isUpdate and reset.
        /// </summary>
        private float textFlip;

        /************************************************************************//**
		* @brief コンストラクタ
		****************************************************************************/
		public ShopMenuMainView()
        {
        }

        protected override bool Init(bool isFirstFrame)
		{
            this.SetDisableBottombutton(false);
			// Re-enables the bottom buttons and caches the view model and the shop UI that every
			// later step uses.
			this.viewModel = this.GetViewModel<ShopMenuMainViewModel>();
			this.ShopMenu = EngineSingleton<UIManager>.Instance.GetShopMenuUi();
			return true;
		}

		protected override bool FadeIn(bool isFirstFrame)
		{
			// Sets the home menu main scene as the previous scene. The state is reset to None
			// before the request, so a repeated fade-in starts cleanly.
			this.PrevSceneId = (int)UiSceneId.HomeMenuMain;
			this.currentState = State.None;
            this.StartApi();
			return true;
		}

        protected override void OnTopSceneChanged(bool isTopScene)
        {
            if (isTopScene == true)
            {
                var ui = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
                if (ui != null)
                {
                    ui.HeaderMenuRoot.ShowMenu(false);
                    ui.PlayerStatus.SetVisiblePlayerIcon(false);
                }

                // Passport data is refreshed only after the menu has been built, because before
                // Start the view model has not been set up. Returning from a child shop then
                // redraws the passport limit text and remaining days.
                if (this.currentState >= State.Start)
                {
                    this.viewModel.UpdatePassportLimt();
                    this.viewModel.UpdatePassportLimitDays();
                    this.UpdatePassportText(true);
                }
            }

            if (isTopScene == true)
            {
                ShopMenu.TopMenuRoot.ChangeTopRoot(true);
            }
        }

        protected override void Tick(bool isFirstFrame)
        {
            base.Tick(isFirstFrame);
            // While a child scene is on top the state machine pauses, so API handling and banner
            // rotation wait until this scene is back on top.
            if (!IsTopScene)
                return;

            switch (this.currentState)
            {
                case State.None:
                    break;
                case State.ApiWait:
                    this.ExecApiWait();
                    break;
                case State.ApiError:
                    this.ExecApiError();
                    break;
                case State.ApiErrorEnd:
                    this.ApiErrorEnd();
                    break;
                case State.Start:
                    this.ExecStart();
                    break;
                case State.Normal:
                    this.ExecNormal();
                    break;
            }
        }

		protected override bool FadeOut(bool isFirstFrame)
		{
			// The first frame starts the close animation, hides the header and title, and shows
			// the town again. Later frames hold the fade until the top menu animation stops.
			if (isFirstFrame)
			{
				ShopMenu.TopMenuRoot.PlayCloseAnimation();
                var aboveButtons = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
                var aboveUi = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();
                if (aboveUi != null)
                {
                    aboveButtons.HeaderMenuRoot.HideMenu();
                    aboveUi.TitleMenuRoot.HideMenu(false);
                }
                this.ShowTown();
				return false;
			}

			if (ShopMenu.TopMenuRoot.IsPlayingAnimation)
			{
				return false;
			}

			return true;
		}

        public override void Uninit()
		{
            if (ShopMenu.TopMenuRoot != null)
            {
                ShopMenu.TopMenuRoot.HideMenu();
            }
            // Teardown hides the top menu, header and title again in case the fade-out did not
            // run.
            var aboveButtons = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
            var aboveUi = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();
            if (aboveUi != null)
            {
                aboveButtons.HeaderMenuRoot.HideMenu();
                aboveUi.TitleMenuRoot.HideMenu(true);
            }
		}

        public override bool OnButtonClicked(ButtonBase buttonPressed)
		{
            // Any click outside Normal is reported as handled, so input during loading, error
            // handling or the start tick does nothing.
            if (this.currentState != State.Normal)
            {
                return true;
            }

            // Base handling gets the first chance at the button, and only unhandled clicks reach
            // the shop buttons below.
            if (base.OnButtonClicked(buttonPressed))
            {
                return true;
            }

            switch (buttonPressed.ButtonID)
			{
                // ショップ　イベントセット
                case EButtonID.Shop_EventContent:
                    this.PushedShopEvent();
                    return true;
                // ショップ　パスポート
                case EButtonID.Shop_Passport:
                    this.PushedShopPassport();
                    return true;
                // ショップ　ダイヤ
                case EButtonID.Shop_Diamond:
					this.PushedShopDiamond();
					return true;
				// ショップ　ゴールド
				case EButtonID.Shop_Gold:
					this.PushedShopGold();
					return true;
				// ショップ　カード
				case EButtonID.Shop_Extension:
					this.PushedCardMaxUp();
					return true;
				// ショップ　町
				case EButtonID.Shop_AddTown:
					this.PushedShopTown();
					return true;
				// ショップ　ハート
				case EButtonID.Shop_Heart:
					this.PushedShopHeart();
					return true;
                // ショップ　スタミナ
                case EButtonID.Shop_Stamina:
                    this.PushedShopStamina();
                    return true;

                default:
					return false;
			}
		}

        public override bool OnButtonHeld(ButtonBase buttonPressed)
		{
			return false;
		}

		private void StartApi()
		{
			var webApi = new WebApi.ShopList(Machikoro.ShopType.None);
			// If the request cannot be started, ApiError handles it on the next top-scene tick.
			if (this.ExecWebApi(webApi))
			{
                this.currentState = State.ApiWait;
			}
			else
			{
                this.currentState = State.ApiError;
			}
		}

        private void ExecApiWait()
		{
			var webApi = WebApi.WebApiManager.WebApi;
			// Any tick in ApiWait where the current API is missing or not marked succeeded
			// switches to ApiError. On success the menu is built.
			if(webApi==null || false == webApi.IsSucceeded)
			{
				this.currentState = State.ApiError;
				return;
			}

			this.StartMenu();
		}

		private void ExecApiError()
		{
			// Waits until the error popup closes. The top menu is then shown only so its close
			// animation can play before leaving.
			if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(PopUpWindowType.Error))
			{
				return;
			}

			ShopMenu.TopMenuRoot.ShowMenu();
			ShopMenu.TopMenuRoot.PlayCloseAnimation();

            this.currentState = State.ApiErrorEnd;
		}

		private void ApiErrorEnd()
		{
			if (ShopMenu.TopMenuRoot.IsPlayingAnimation)
			{
				return;
			}

			// Once the close animation ends, OnBack leaves the shop, and None stops any further
			// state work.
			this.OnBack();
            this.currentState = State.None;
		}

		private void StartMenu()
		{
			var globalMenuUi = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
			var commonMenuUi = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();
			if (commonMenuUi != null)
			{
				commonMenuUi.TitleMenuRoot.SetTitle(ResourceManager.CommonTextTable.GetText("Shop"));
				commonMenuUi.TitleMenuRoot.ShowMenu(false, false);
                globalMenuUi.HeaderMenuRoot.ShowMenu(false);
                globalMenuUi.PlayerStatus.SetVisiblePlayerIcon(false);
            }

            // The view model's Setup must run before the text and flag updates below, because they
            // read the values it computes.
            this.viewModel.Setup();

            // isUpdate is false, so reset is ignored here and only the values computed by Setup
            // are pushed to the menu.
            this.UpdateEventText(false, true);
            this.UpdatePassportText();
            this.UpdateSaleMark();

			ShopMenu.TopMenuRoot.ShowMenu();
			ShopMenu.TopMenuRoot.PlayStartAnimation();

            // These flags come from Setup: the event and diamond flags from client checks, and the
            // passport flag from UpdatePassportLimt.
            ShopMenu.TopMenuRoot.SetHasEvent(this.viewModel.HasEventProduct);
            ShopMenu.TopMenuRoot.SetHasPassport(this.viewModel.HasPassportProduct);
            ShopMenu.TopMenuRoot.SetHasDiamond(this.viewModel.HasDiamondProduct);
            // for Tutorial
            if (EngineSingleton<Machikoro.TutorialManager>.Instance.ShowsHelp(Machikoro.HelpFlags.ShopMain))
            {
                EngineSingleton<Machikoro.TutorialManager>.Instance.ShowHelp("SceneTips_Shop_Shop", Machikoro.HelpFlags.ShopMain);
            }

            this.HideTown();
            // Start holds for one tick before becoming Normal, so the first click can take effect
            // only one tick after the menu appears.
            this.currentState = State.Start;
		}

		private void ExecStart()
		{
            this.currentState = State.Normal;
		}

        private void ExecNormal()
        {
            // Worked example: with 1/60 s frames the counter reaches 3.0 after about 180 frames.
            // It then resets to 0 and the banner advances to the next recommended product.
            this.textFlip += Engine.GameDeltaTime;
            if (this.textFlip >= textFlipSec)
            {
                this.textFlip = 0;
                this.UpdateEventText(true);
            }
        }

        /// <summary>
        /// With isUpdate false this only redraws the cached text. With isUpdate true it advances
        /// the rotation, and reset also restarts the timer and starts the rotation again from the
        /// first product.
        /// </summary>
        private void UpdateEventText(bool isUpdate, bool reset = false)
        {
            if (isUpdate)
            {
                if (reset)
                    this.textFlip = 0;
                this.viewModel.UpdateEventLimit(reset);
            }
            this.ShopMenu.TopMenuRoot.SetEventLimit(this.viewModel.IsEventLimit, this.viewModel.EventLimitText);
        }

        private void UpdateSaleMark()
        {
            this.viewModel.UpdateSaleStamp();
            this.ShopMenu.TopMenuRoot.SetSaleMark(
                this.viewModel.IsDiamondSale, this.viewModel.IsGoldSale,
                this.viewModel.IsStaminaSale, this.viewModel.IsHeartSale);
        }

        /// <summary>
        /// With isUpdate, the remaining days and limit text are recomputed before both passport
        /// labels are redrawn.
        /// </summary>
        private void UpdatePassportText(bool isUpdate = false)
        {
            if (isUpdate)
            {
                this.viewModel.UpdatePassportLimitDays();
                this.viewModel.UpdatePassportLimt();
            }
            this.ShopMenu.TopMenuRoot.SetPassportLimt(
                this.viewModel.IsPassportLimit,
                this.viewModel.PassportLimitText);
            this.ShopMenu.TopMenuRoot.SetPassportLimitDays(
                this.viewModel.IsPassportLimitDays,
                this.viewModel.PassportLimitDaysText);
        }

        private void PushedCardMaxUp()
        {
            AudioManager.PlaySystemSound((int)Sound.SeId.SE_01);
            StartCardMaxUp();
        }

        private void StartCardMaxUp()
        {
            var viewModel = EngineSingleton<UiSceneManager>.Instance.GetViewModel<CardBoxLevelUpMenuViewModel>((int)UiSceneId.CardBoxLevelUp);
            viewModel.Setup();
            EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.CardBoxLevelUp, this.SceneId);
        }

		private void StartOverMaxCardNum()
		{
			var viewModel = EngineSingleton<UiSceneManager>.Instance.GetViewModel<OverMaxCardNumMenuViewModel>((int)UiSceneId.OverMaxCardNum);
			viewModel.Setup();
			EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.OverMaxCardNum, this.SceneId);
		}

        private void PushedShopDiamond()
        {
            AudioManager.PlaySystemSound((int)Sound.SeId.SE_01);

            // Each shop button follows the same pattern: play the sound, set up the target view
            // model, then create the child scene, passing this scene's id. The diamond shop
            // receives this scene's id as its previous scene id, while the other shops receive 0.
            var viewModel = UiSceneView.GetViewModel<ShopMenuDiamondViewModel>((int)UiSceneId.ShopMenuDiamond);
			viewModel.Setup((int)UiSceneId.ShopMenuMain);
			EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.ShopMenuDiamond, this.SceneId);
        }

        private void PushedShopGold()
        {
            AudioManager.PlaySystemSound((int)Sound.SeId.SE_01);

			var viewModel = UiSceneView.GetViewModel<ShopMenuGoldViewModel>((int)UiSceneId.ShopMenuGold);
			viewModel.Setup(0);
			EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.ShopMenuGold, this.SceneId);
        }

        private void PushedShopHeart()
        {
            AudioManager.PlaySystemSound((int)Sound.SeId.SE_01);

			var viewModel = UiSceneView.GetViewModel<ShopMenuHeartViewModel>((int)UiSceneId.ShopMenuHeart);
			viewModel.Setup(0);
			EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.ShopMenuHeart, this.SceneId);
        }

        private void PushedShopStamina()
        {
            AudioManager.PlaySystemSound((int)Sound.SeId.SE_01);

            var viewModel = UiSceneView.GetViewModel<ShopMenuStaminaViewModel>((int)UiSceneId.ShopMenuStamina);
            viewModel.Setup(0);
            EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.ShopMenuStamina, this.SceneId);
        }

        private void PushedShopTown()
        {
            AudioManager.PlaySystemSound((int)Sound.SeId.SE_01);

            var viewModel = UiSceneView.GetViewModel<ShopMenuTownViewModel>((int)UiSceneId.ShopMenuTown);
            viewModel.Setup(0);
            EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.ShopMenuTown, this.SceneId);
        }

        private void PushedShopEvent()
        {
            AudioManager.PlaySystemSound((int)Sound.SeId.SE_01);

            var viewModel = UiSceneView.GetViewModel<ShopMenuEventContentViewModel>((int)UiSceneId.ShopMenuEventContent);
            viewModel.Setup(0);
            EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.ShopMenuEventContent, this.SceneId);
        }

        private void PushedShopPassport()
        {
            AudioManager.PlaySystemSound((int)Sound.SeId.SE_01);

            var viewModel = UiSceneView.GetViewModel<ShopMenuPassportViewModel>((int)UiSceneId.ShopMenuPassport);
            viewModel.Setup(0);
            EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.ShopMenuPassport, this.SceneId);
        }
    }
}
