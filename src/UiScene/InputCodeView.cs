/*
 * Runs the present-code entry screen on the etc menu's input panel. FadeIn opens that panel and
 * the title bar, and it shows the header only after the open animation ends. The OK button then
 * sends a web API request and sets currentState to CodeCheck. Tick reads the shared WebApi result
 * once in that state and shows either the present message or the error message. It returns to None
 * after the normal pop-up closes. FadeOut and Uninit hide the panel, header and title again.
 */
using UI;

namespace UiScene
{
    public class InputCodeView : HomeMenuWithBgViewBase
    {
        private enum State
        {
            None,
            CodeCheck,
            Present,
            CodeCheckError,
        }

        private InputCodeViewModel viewModel;
        private EtcMenuUi etcMenuTop;
        private State currentState;

        /// <summary>
        /// Caches the view model and the etc menu UI. FadeIn, FadeOut and Uninit all reach the
        /// input panel through etcMenuTop, so they depend on this having run first.
        /// </summary>
        protected override bool Init(bool isFirstFrame)
        {
            viewModel = GetViewModel<InputCodeViewModel>();

            etcMenuTop = EngineSingleton<UIManager>.Instance.GetETCMenuUi();

            return true;
        }
        
        /// <summary>
        /// Returns false while the fade is still in progress. The first frame sets up the panel and
        /// title and starts the open animation. Later frames wait for that animation to stop; only
        /// then is the header shown and true returned.
        /// </summary>
        protected override bool FadeIn(bool isFirstFrame)
        {
            var commonMenuUi = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();

            if (isFirstFrame)
            {
                // 前のシーンを設定.
                PrevSceneId = (int)UiSceneId.EtcInputCodeMenu;

                etcMenuTop.InputCodeRoot.ShowMenu();
                etcMenuTop.InputCodeRoot.SetInfoText(
                    ResourceManager.CommonTextTable.GetText("PresentCodeDescription"));
                etcMenuTop.InputCodeRoot.StartOpenAnimation();

                if (commonMenuUi != null)
                {
                    commonMenuUi.TitleMenuRoot.SetTitle(
                        ResourceManager.CommonTextTable.GetText("EnterPresentCode"));
                    commonMenuUi.TitleMenuRoot.ShowMenu(false, false);
                }

                currentState = State.None;

                return false;
            }

            if (etcMenuTop.InputCodeRoot.IsPlayingAnim())
            {
                return false;
            }

            var globalMenuUi = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
            if (globalMenuUi != null)
            {
                globalMenuUi.HeaderMenuRoot.ShowMenu(false);
            }


            return true;
        }

        protected override void OnTopSceneChanged(bool isTopScene)
        {
        }

        /// <summary>
        /// Does nothing while another scene is on top of this one, so the state advances only while
        /// this scene is the top scene.
        /// </summary>
        protected override void Tick(bool isFirstFrame)
        {
            if (!IsTopScene)
            {
                return;
            }

            switch (currentState)
            {
                case State.None:
                    break;
                // CodeCheck lasts for a single Tick because both branches replace the state.
                // Success needs a non-null WebApi with IsSucceeded true and leads to Present;
                // anything else leads to CodeCheckError.
                case State.CodeCheck:
                    var webApi = WebApi.WebApiManager.WebApi;
                    if (webApi != null && webApi.IsSucceeded == true)
                    {
                        // 所有権プレゼントの取得確認メッセージ.
                        GetHoldOfPresent();
                    }
                    else
                    {
                        // 通信エラー.
                        ErrorCode();
                    }
                    break;
                case State.Present:
                    // Present and CodeCheckError hold until the normal pop-up closes, then return
                    // to None so another code can be entered.
                    if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(PopUpWindowType.Normal))
                    {
                        break;
                    }
                    currentState = State.None;
                    break;
                case State.CodeCheckError:
                    if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(PopUpWindowType.Normal))
                    {
                        break;
                    }
                    currentState = State.None;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Mirrors FadeIn. The first frame starts the close animation and hides the header and
        /// title. Later frames return false until the animation stops, and the panel is hidden only
        /// after that.
        /// </summary>
        protected override bool FadeOut(bool isFirstFrame)
        {
            if (isFirstFrame)
            {
                etcMenuTop.InputCodeRoot.StartCloseAnimation();

                var globalMenu = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
                if (globalMenu != null)
                {
                    globalMenu.HeaderMenuRoot.HideMenu();
                }

                var commonMenuUi = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();
                if (commonMenuUi != null)
                {
                    commonMenuUi.TitleMenuRoot.HideMenu(false);
                }

                return false;
            }

            if (etcMenuTop.InputCodeRoot.IsPlayingAnim())
            {
                return false;
            }

            etcMenuTop.InputCodeRoot.HideMenu();

            return true;
        }

        public override void Uninit()
        {
            if (etcMenuTop.InputCodeRoot != null)
            {
                etcMenuTop.InputCodeRoot.HideMenu();
            }

            var globalMenu = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
            if (globalMenu != null)
            {
                globalMenu.HeaderMenuRoot.HideMenu();
            }

            var commonMenuUi = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();

            if (commonMenuUi != null)
            {
                commonMenuUi.TitleMenuRoot.HideMenu(true);
            }
        }

        /// <summary>
        /// Returns true when the click is consumed. During CodeCheck every click is consumed before
        /// the base class sees it, so OK cannot start a second request. Otherwise the base class
        /// handles the click first, and only Common_Window_Ok starts a check.
        /// </summary>
        public override bool OnButtonClicked(ButtonBase buttonPressed)
        {
            if (currentState == State.CodeCheck)
            {
                // ロード中は何もしない.
                return true;
            }

            if (base.OnButtonClicked(buttonPressed))
            {
                return true;
            }

            EButtonID buttonID = buttonPressed.ButtonID;

            switch (buttonID)
            {
                case EButtonID.Common_Window_Ok:
                    // 入力待ち中.
                    // コード押した
                    StartCodeCheck();
                    return true;
                default:
                    break;
            }
            return false;
        }

        // ボタンが長押しされた時
        public override bool OnButtonHeld(ButtonBase buttonPressed)
        {
            return false;
        }

        public override bool OnHome()
        {
            var shopMenu = EngineSingleton<UIManager>.Instance.GetShopMenuUi();
            if (shopMenu != null)
            {
                shopMenu.BGMenuRoot.CloseAnimation();
            }

            return base.OnHome();
        }
        /// <summary>
        /// Reads the entered code, then runs a request through ExecWebApi. If the request is
        /// accepted, the state becomes CodeCheck and Tick picks up the result. If it is refused,
        /// the error message appears at once.
        /// </summary>
        private bool StartCodeCheck()
        {
            var code = etcMenuTop.InputCodeRoot.GetInputCode();
            var check = new WebApi.Dummy();
            if (ExecWebApi(check))
            {
                currentState = State.CodeCheck;
                return true;
            }

            // エラー.
            ErrorCode();
            return false;
        }
        /// <summary>
        /// Formats GetPresentInfomation with the fixed label "present" and shows it as a one-button
        /// message. Setting Present makes Tick wait for that message to close.
        /// </summary>
        private void GetHoldOfPresent()
        {
            var holdLabel = "present";

            var message = ResourceManager.CommonTextTable.GetFormatText("GetPresentInfomation", holdLabel);

            StartMessage(message, MessageButtonType.OneButton);
            currentState = State.Present;
        }
        /// <summary>
        /// Shows PresentCodeError from the local error table as a one-button error message. Setting
        /// CodeCheckError makes Tick wait for it to close. Both a refused request and a failed
        /// result end here.
        /// </summary>
        private void ErrorCode()
        {
            var error = ResourceManager.LocalErrorTextTable.GetText("PresentCodeError");
            StartMessage(error, MessageButtonType.OneButton, MessageErrorType.Error);
            currentState = State.CodeCheckError;
        }
    }
}
