/*
 * Runs the player rename screen: it opens a name input prefilled with the current name and limited
 * to the configured lengths, then walks a small per-frame State machine. The rename button checks
 * the length and shows either an error or a Yes/No confirmation; Tick calls OnConfirm each frame
 * until that dialog closes, a Yes starts the PlayerRename web API, and the next top-scene Tick
 * checks the shared WebApiManager result. On success the client view model is told the name
 * changed and the scene goes back. The input text is read live from the ETC menu's input field.
 */
using UnityEngine;
using UI;

namespace UiScene
{
    public class EtcMenuChangeNameView : HomeMenuWithBgViewBase
    {
        private enum State
        {
            Normal,
            Confirm,
            ApiPlayerRename,
        }

        EtcMenuChangeNameViewModel viewModel;

        EtcMenuUi etcMenuTop;
        State state;
        
        /// <summary>
        /// Read through UIManager on each access, so Confirm and ApiPlayerRename each see the
        /// field's current text.
        /// </summary>
        private string inputName { get { return EngineSingleton<UIManager>.Instance.GetETCMenuUi().InputNameRoot.InputName; } }

        public EtcMenuChangeNameView()
        {
        }

        protected override bool Init(bool isFirstFrame)
        {
            viewModel = GetViewModel<EtcMenuChangeNameViewModel>();

            etcMenuTop = EngineSingleton<UIManager>.Instance.GetETCMenuUi();

            return true;
        }

        /// <summary>
        /// The first frame applies the length limits, shows the current name and hides the header;
        /// later frames return false until the open animation ends, then reset state to Normal.
        /// </summary>
        protected override bool FadeIn(bool isFirstFrame)
        {
            if (isFirstFrame)
            {
                etcMenuTop.InputNameRoot.SetTextLength(viewModel.NameMinLength, viewModel.NameMaxLength);
                etcMenuTop.InputNameRoot.Show(viewModel.DefaultPlayerName, true, false);
                etcMenuTop.InputNameRoot.StartOpenAnimation();

                GlobalMenuUi globalUi = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
                if (globalUi != null)
                {
                    globalUi.HeaderMenuRoot.HideMenu();
                }

                return false;
            }

            if (etcMenuTop.InputNameRoot.IsPlayingAnimation() == true)
            {
                return false;
            }

            state = State.Normal;
            return true;
        }

        protected override void OnTopSceneChanged(bool isTopScene)
        {
        }

        protected override void Tick(bool isFirstFrame)
        {
            base.Tick(isFirstFrame);

            // States only advance while this scene is top.
            if (IsTopScene == true)
            {
                switch (state)
                {
                case State.Normal: break;
                case State.Confirm: OnConfirm(); break;
                case State.ApiPlayerRename: OnApiPlayerRename(); break;
                }
            }
        }

        protected override bool FadeOut(bool isFirstFrame)
        {
            if (isFirstFrame)
            {
                etcMenuTop.InputNameRoot.StartCloseAnimation();

                return false;
            }

            if (etcMenuTop.InputNameRoot.IsPlayingAnimation())
            {
                return false;
            }

            return true;
        }

        public override void Uninit()
        {
            if (etcMenuTop.InputNameRoot != null)
            {
                etcMenuTop.InputNameRoot.HideMenu();
            }
        }

        public override bool OnButtonClicked(ButtonBase buttonPressed)
        {
            // ダイアログ表示中
            if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(PopUpWindowType.Normal))
                return false;

            // While a normal popup is showing, false is returned before the base handler runs.
            if (base.OnButtonClicked(buttonPressed)) return true;

            switch (buttonPressed.ButtonID)
            {
            case EButtonID.InputNameRename: Confirm(); return true;
            case EButtonID.Common_Window_No:
                AudioManager.PlaySystemSound((int)Sound.SeId.SE_03);
                OnBack();
                return true;
            default: return false;
            }
        }

        public override bool OnButtonHeld(ButtonBase buttonPressed)
        {
            return false;
        }

        private bool Confirm()
        {
            //文字数チェック
            var lastInputString = inputName;
            // Length counts UTF-16 chars and both bounds are inclusive: with limits 2 and 10, a
            // 1-char or 11-char name shows the error, while 2 or 10 chars go on to the
            // confirmation.
            if (lastInputString.Length < viewModel.NameMinLength
                || viewModel.NameMaxLength < lastInputString.Length)
            {
                string msg = ResourceManager.CommonTextTable.GetFormatText("InputErrorTextLengthTypeA", viewModel.NameMinLength, viewModel.NameMaxLength);

                this.StartMessage(msg, UiSceneView.MessageButtonType.OneButton, UiSceneView.MessageErrorType.Error);
                // An error keeps state at Normal, so no confirmation result is read.
                return true;
            }
            string message = ResourceManager.CommonTextTable.GetFormatText("ChangeNameConfirm", lastInputString);
            this.StartMessage(message, UiSceneView.MessageButtonType.YesNo, UiSceneView.MessageErrorType.None);
            // From here Tick calls OnConfirm every frame until the dialog is closed.
            state = State.Confirm;

            return true;
        }

        private bool OnConfirm()
        {
            // ダイアログ表示中
            if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(PopUpWindowType.Normal))
                return false;

            state = State.Normal;

            // The closed popup's button ID decides the answer; anything other than Yes just leaves
            // state at Normal.
            bool isYes = (EngineSingleton<UIManager>.Instance.GetPopUpWindowButtonID(PopUpWindowType.Normal) == EButtonID.Common_Window_Yes);

            if (isYes)
            {
                ApiPlayerRename();
            }

            return true;
        }

        private bool ApiPlayerRename()
        {
            var newPlayerName = inputName;
            var webApi = new WebApi.PlayerRename(newPlayerName);
            // state moves to ApiPlayerRename only when ExecWebApi accepted the request; otherwise
            // it stays Normal.
            if (ExecWebApi(webApi))
            {
                state = State.ApiPlayerRename;
                return true;
            }
            return false;
        }

        private bool OnApiPlayerRename()
        {
            state = State.Normal;

            // The result is read from the shared WebApiManager.WebApi, not the local request
            // object; on failure the screen stays open in Normal state.
            if (WebApi.WebApiManager.WebApi.IsSucceeded)
            {
                OnFinish();
            }

            return true;
        }

        /// <summary>
        /// Notifies the client view model first, then leaves through OnBack.
        /// </summary>
        private void OnFinish()
        {
            Machikoro.MachikoroClient.ViewModel.OnPlayerNameChanged();
            OnBack();
        }
    }
}
