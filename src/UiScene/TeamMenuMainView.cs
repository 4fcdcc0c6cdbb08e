/*
 * Shows the team top menu. TeamMenuMainViewModel copies the invited-team count from the client
 * model in Setup, and the view passes it to the top menu during fade-in. FadeIn sets up the
 * background, top menu, header and title on its first call, then returns false until the top
 * menu's start animation ends, and clicks are consumed during that Start state. Afterwards Tick
 * checks, on a first frame, for an unconfirmed notice that a join request was rejected or that the
 * player was kicked. It shows one of them and waits in CommonMessage for the popup to close. The
 * create, search and invite buttons set up the next scene's view model before changing scene.
 */
using Machikoro;
using UnityEngine;

namespace UiScene
{
    public class TeamMenuMainViewModel : UiSceneViewModel
    {
        /// <summary>
        /// Set only by Setup and reads zero until Setup has been called.
        /// </summary>
        public int InvitedTeamCount { get; private set; }

        public void Setup()
        {
            this.InvitedTeamCount = Machikoro.MachikoroClient.ViewModel.InvitedTeamCount;
        }
    }

    /// <summary>
    /// チームメニューメイン.
    /// </summary>
    public class TeamMenuMainView : HomeMenuWithBgViewBase
    {
        private TeamMenuMainViewModel viewModel;
        private UI.TeamMenuUi TeamMenu;

        private State currentState;

        /// <summary>
        /// Start runs from the beginning of FadeIn until its animation wait ends. None is the idle
        /// state that checks for notices, and CommonMessage waits for a notice popup.
        /// </summary>
        private enum State
        {
            Start,
            None,
            CommonMessage,
        }

        protected override bool Init(bool isFirstFrame)
        {
            SetDisableBottombutton(false);

            this.viewModel = this.GetViewModel<TeamMenuMainViewModel>();
            this.TeamMenu = UIManager.Instance.GetTeamMenuUi();

            return true;
        }

        protected override bool FadeIn(bool isFirstFrame)
        {
            // Set on every FadeIn call, so clicks stay blocked until the branch below sets None.
            this.currentState = State.Start;

            if (isFirstFrame)
            {
                this.PrevSceneId = 11;

                this.TeamMenu.BGMenuRoot.ShowMenu();
                this.TeamMenu.BGMenuRoot.StartAnimation();

                this.TeamMenu.TopMenuMemberRoot.ShowMenu();
                this.TeamMenu.TopMenuMemberRoot.UpdateDisp(this.viewModel.InvitedTeamCount);
                this.TeamMenu.TopMenuMemberRoot.StartAnimation();

                var statusMenu = UIManager.Instance.GetGlobalMenuUi();
                var commonMenu = UIManager.Instance.GetCommonMenuUi();
                // The header and player icon are also changed only inside this check, so nothing
                // in the header changes when the common menu is missing.
                if (commonMenu != null)
                {
                    statusMenu.HeaderMenuRoot.ShowMenu(false);
                    statusMenu.PlayerStatus.SetVisiblePlayerIcon(false);

                    commonMenu.TitleMenuRoot.SetTitle(ResourceManager.CommonTextTable.GetText("TeamTitle"));
                    commonMenu.TitleMenuRoot.ShowMenu(false, false);
                }

                if (Machikoro.TutorialManager.Instance.ShowsHelp(Machikoro.HelpFlags.TeamTop))
                {
                    Machikoro.TutorialManager.Instance.ShowHelp("SceneTips_Team_Team", Machikoro.HelpFlags.TeamTop);
                }

                // The first call never finishes; later calls wait on IsPlayingStartAnimation.
                return false;
            }
            if (this.TeamMenu.TopMenuMemberRoot.IsPlayingStartAnimation())
            {
                return false;
            }

            this.currentState = State.None;

            return true;
        }

        protected override void OnTopSceneChanged(bool isTopScene)
        {
            if (isTopScene)
            {
                // The base handler runs only when this scene becomes top.
                base.OnTopSceneChanged(isTopScene);
                var globalMenu = UIManager.Instance.GetGlobalMenuUi();
                if (globalMenu != null)
                {
                    globalMenu.HeaderMenuRoot.ShowMenu(false);
                }
            }
        }

        protected override void Tick(bool isFirstFrame)
        {
            if (!IsTopScene)
            {
                return;
            }
            base.Tick(isFirstFrame);

            switch (this.currentState)
            {
                case State.None:
                    this.OnStateNone(isFirstFrame);
                    break;
                case State.CommonMessage:
                    this.OnStateCommonMessage();
                    break;
            }
        }

        /// <summary>
        /// Acts only when Tick reports a first frame. The rejected-request notice wins over the
        /// kicked notice, so at most one is shown per check, and each is marked confirmed on the
        /// model right after it is shown.
        /// </summary>
        private void OnStateNone(bool isFirstFrame)
        {
            if (isFirstFrame)
            {
                var model = MachikoroClient.ViewModel;
                if (model.IsNotConfirmRejectTeamJoinRequestDialog)
                {
                    this.StartMessage(ResourceManager.CommonTextTable.GetText("TeamMemberStateInfoReject"), MessageButtonType.OneButton);
                    model.OnConfirmRejectTeamJoinRequestDialog();
                    this.currentState = State.CommonMessage;
                }
                else if (model.IsNotConfirmKickedTeamDialog)
                {
                    this.StartMessage(ResourceManager.CommonTextTable.GetText("TeamMemberStateInfoKicked"), MessageButtonType.OneButton);
                    model.OnConfirmKickedTeamDialog();
                    this.currentState = State.CommonMessage;
                }
            }
        }

        private void OnStateCommonMessage()
        {
            if (UIManager.Instance.IsShowingPopUpWindow(UI.PopUpWindowType.Normal))
            {
                return;
            }
            // Returns to None once the popup has closed.
            this.currentState = State.None;
        }

        protected override bool FadeOut(bool isFirstFrame)
        {
            // With no team menu UI there is nothing to animate, so fade-out completes at once.
            if (this.TeamMenu == null)
            {
                return true;
            }

            if (isFirstFrame)
            {
                this.TeamMenu.TopMenuMemberRoot.CloseAnimation();

                var commonMenu = UIManager.Instance.GetCommonMenuUi();
                if (commonMenu != null)
                {
                    commonMenu.TitleMenuRoot.HideMenu(false);
                }
                return false;
            }
            if (this.TeamMenu.TopMenuMemberRoot.IsPlayingAnimation())
                return false;

            return true;
        }

        public override void Uninit()
        {
            // Each hide is guarded, so Uninit tolerates missing UI parts.
            if (this.TeamMenu != null && this.TeamMenu.TopMenuMemberRoot != null)
                this.TeamMenu.TopMenuMemberRoot.HideMenu();

            var status = UIManager.Instance.GetGlobalMenuUi();
            if (status != null && status.HeaderMenuRoot != null)
            {
                status.HeaderMenuRoot.HideMenu();
            }

            var commonMenu = UIManager.Instance.GetCommonMenuUi();
            if (commonMenu != null && commonMenu.TitleMenuRoot != null)
            {
                commonMenu.TitleMenuRoot.HideMenu(true);
            }
        }

        public override bool OnButtonClicked(UI.ButtonBase buttonPressed)
        {
            // Every click is consumed while fade-in is still in Start.
            if (this.currentState == State.Start)
            {
                return true;
            }

            bool parentPressed = base.OnButtonClicked(buttonPressed);
            if (parentPressed)
                return true;

            switch (buttonPressed.ButtonID)
            {
                case UI.EButtonID.Team_Create:
                    {
                        // Each branch prepares the target view model with Setup before
                        // ChangeNextScene.
                        var vmdl = UiSceneView.GetViewModel<TeamCreateMenuViewModel>(71);
                        vmdl.Setup();
                        this.ChangeNextScene(71);
                        AudioManager.PlaySystemSound((int)Sound.SeId.SE_04, 1, false);
                    }
                    return true;
                case UI.EButtonID.Team_Search:
                    {
                        // Search and Invite open the same scene and differ only in the ListState
                        // passed to Setup: Recommend or Invited.
                        var viewModel = UiSceneView.GetViewModel<TeamListViewModel>(79);
                        viewModel.Setup(TeamListView.ListState.Recommend);
                        this.ChangeNextScene(79);
                        AudioManager.PlaySystemSound((int)Sound.SeId.SE_04, 1, false);
                    }
                    return true;
                case UI.EButtonID.Team_Invite:
                    {
                        var viewModel = UiSceneView.GetViewModel<TeamListViewModel>(79);
                        viewModel.Setup(TeamListView.ListState.Invited);
                        this.ChangeNextScene(79);
                        AudioManager.PlaySystemSound((int)Sound.SeId.SE_04, 1, false);
                    }
                    return true;
            }

            return false;
        }

        public override bool OnButtonHeld(UI.ButtonBase buttonPressed)
        {
            return false;
        }

        public override bool OnBack()
        {
            // Both OnBack and OnHome close the team background before base navigation, since
            // FadeOut animates only the top menu.
            this.TeamMenu.BGMenuRoot.CloseAnimation();

            return base.OnBack();
        }

        public override bool OnHome()
        {
            this.TeamMenu.BGMenuRoot.CloseAnimation();
            return base.OnHome();
        }
    }
}
