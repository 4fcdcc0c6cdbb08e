/*
 * Blocks the home screen while the player has too many cards, and asks through a two-button error
 * pop-up whether to open the card box level-up scene. Tick runs a small state machine, but only
 * while this scene is on top. In Confirm it polls the pop-up. In ReqCardBoxLevelUp it creates the
 * other scene once. WaitCardBoxLevelUp idles until OnTopSceneChanged finds this scene on top
 * again; it then asks again if the client still reports a card overflow, and leaves if not.
 */
namespace UiScene
{
    using Machikoro;
    using UI;
    using UnityEngine;

    public class OverMaxCardNumMenuView : AppUiSceneView
    {
        /// <summary>
        /// The order of work is None (nothing to do), Confirm (pop-up open), ReqCardBoxLevelUp
        /// (create the level-up scene on the next tick) and WaitCardBoxLevelUp (idle until this
        /// scene is on top again).
        /// </summary>
        enum State
        {
            None,

            Confirm,
            ReqCardBoxLevelUp,
            WaitCardBoxLevelUp,
        }

        OverMaxCardNumMenuViewModel viewModel;

        private HomeMenuUi homeMenu;

        /// <summary>
        /// FadeIn overwrites this with None, so Tick does nothing until StartConfirm has shown the
        /// pop-up and set Confirm.
        /// </summary>
        State currentState = State.Confirm;

        protected override bool Init(bool isFirstFrame)
        {
            this.viewModel = GetViewModel<OverMaxCardNumMenuViewModel>();
            this.homeMenu = EngineSingleton<UIManager>.Instance.GetHomeMenuUi();
            return true;
        }

        protected override bool FadeIn(bool isFirstFrame)
        {
            currentState = State.None;
            // While the transition manager is not ready, FadeIn returns false and the pop-up is
            // not shown yet.
            if (!Engine.TransitionManager.IsReady)
            {
                return false;
            }
            StartConfirm();
            return true;
        }

        protected override void OnTopSceneChanged(bool isTopScene)
        {
            // This only reacts on the return to the top after ExecStateReqCardBoxLevelUp. If
            // IsCardOverflow is still set, the same question is asked again; if not, the scene
            // closes.
            if (isTopScene && currentState == State.WaitCardBoxLevelUp)
            {
                if (MachikoroClient.ViewModel.IsCardOverflow)
                {
                    StartConfirm();
                }
                else
                {
                    OnBack();
                }
            }
        }

        protected override void Tick(bool isFirstFrame)
        {
            base.Tick(isFirstFrame);
            // No state work happens while another scene, such as the level-up scene, is on top.
            if (IsTopScene)
            {
                switch (currentState)
                {
                    case State.Confirm:
                        ExecStateConfirm();
                        break;
                    case State.ReqCardBoxLevelUp:
                        ExecStateReqCardBoxLevelUp();
                        break;
                    case State.WaitCardBoxLevelUp:
                        break;
                }
            }
        }

        protected override bool FadeOut(bool isFirstFrame)
        {
            // The first call hides the menu root and returns false, so fade-out takes at least one
            // more call. That later call sets SkipUpdateEntry, but only when the current scene
            // base is a HomeScene.
            if (isFirstFrame)
            {
                this.homeMenu.OverMaxCardNumMenuRoot.HideMenu();
                return false;
            }
            else
            {
                HomeScene homeScene = Engine.SceneBase as HomeScene;
                if (homeScene != null)
                {
                    homeScene.SkipUpdateEntry = true;
                }
            }
            return true;
        }

        public override void Uninit()
        {
            if (this.homeMenu.OverMaxCardNumMenuRoot != null)
            {
                this.homeMenu.OverMaxCardNumMenuRoot.HideMenu();
            }

            var globalMenu = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
            if (globalMenu != null)
            {
                globalMenu.HeaderMenuRoot.HideMenu();
            }
        }

        /// <summary>
        /// This view handles no button itself; the player's choice arrives through the pop-up,
        /// which ExecStateConfirm reads.
        /// </summary>
        public override bool OnButtonClicked(ButtonBase buttonPressed)
        {
            return false;
        }

        public override bool OnButtonHeld(ButtonBase buttonPressed)
        {
            return false;
        }

        private void StartConfirm()
        {
            // The current and maximum counts are passed as format arguments to the text entry. The
            // second button's label is replaced with another entry.
            int cardCount = MachikoroClient.ViewModel.CardCount;
            int maxCount = MachikoroClient.ViewModel.MaxCardCount;
            string message = ResourceManager.CommonTextTable.GetFormatText("CardCountOVerMax", cardCount, maxCount);
            UI.PopUpInfo popInfo = new UI.PopUpInfo(EPopUpLayout.Button2, message);
            popInfo.btnInfos[1].text = ResourceManager.CommonTextTable.GetText("CardCountOVerMaxSelect1");
            // The pop-up is shown as the Error window type, so ExecStateConfirm must query that
            // same type.
            EngineSingleton<UIManager>.Instance.ShowPopUpWindowForError(popInfo, false, false);

            var globalMenu = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
            if (globalMenu != null)
            {
                globalMenu.HeaderMenuRoot.HideMenu();
            }

            currentState = State.Confirm;
        }

        void ExecStateConfirm()
        {
            // Nothing happens until the pop-up has closed.
            if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(UI.PopUpWindowType.Error))
            {
                return;
            }

            // Any result other than Yes, including the relabelled second button, leads to OnBack.
            bool isYes = (EngineSingleton<UIManager>.Instance.GetPopUpWindowButtonID(UI.PopUpWindowType.Error) == EButtonID.Common_Window_Yes);
            if (isYes)
            {
                currentState = State.ReqCardBoxLevelUp;
            }
            else
            {
                OnBack();
            }
        }

        void ExecStateReqCardBoxLevelUp()
        {
            // The view model registered under id 14 is set up before CreateScene, so the new scene
            // finds it ready; this scene's id is passed along.
            var viewModel = EngineSingleton<UiSceneManager>.Instance.GetViewModel<CardBoxLevelUpMenuViewModel>(14);
            viewModel.Setup();
            EngineSingleton<UiSceneManager>.Instance.CreateScene(14, this.SceneId, false);
            // Moving straight to WaitCardBoxLevelUp stops the next Tick from creating the scene a
            // second time.
            currentState = State.WaitCardBoxLevelUp;
        }
    }
}
