/*
 * Drives a team member management menu for one target member through a small state machine kept in
 * currentState. A button click shows a yes/no popup and moves to a Confirm state. Tick waits for
 * that popup to close, and on Yes sends a TeamMemberMemberIdEdit request with the target player id
 * and a new TeamMemberStatus, then moves to the matching result state. The result state checks
 * WebApiManager.WebApi. On success it updates the local player profile, shows a one-button notice
 * and waits in SuccessMessage before leaving through EndMenu; on failure it moves to Error, which
 * either closes the menu or returns to Normal. The same pattern repeats for sub-leader, leader,
 * plain member and kick.
 */
using UI;
using WebApi;
using Machikoro;

namespace UiScene
{
    public class MemberManagementMenuView : AppUiSceneView
    {
        private MemberManagementMenuViewModel viewModel;
        /// <summary>
        /// Current step of the flow. Button handlers, the Exec*Confirm methods and the
        /// ChangeSubLeader/ChangeLeader/ChangeMember/Kick methods write it, and Tick reads it on
        /// every frame in which this scene is on top.
        /// </summary>
        private State currentState = State.Normal;
        private TeamMenuUi teamMenu;

        /// <summary>
        /// Each action has a Confirm state, which waits for the yes/no popup, followed by a state
        /// that reads the request result. SuccessMessage and Error are shared by all four actions.
        /// </summary>
        private enum State
        {
            Normal,

            ChangeSubLeaderConfirm,
            ChangeSubLeader,

            ChangeLeaderConfirm,
            ChangeLeader,

            ChangeMemberConfirm,
            ChangeMember,

            KickConfirm,
            Kick,

            SuccessMessage,

            Error,

            End,
        }

        protected override bool Init(bool isFirstFrame)
        {
            viewModel = GetViewModel<MemberManagementMenuViewModel>();

            // Cached here because FadeIn, FadeOut and Uninit all reach the member management menu
            // through it.
            teamMenu = UIManager.Instance.GetTeamMenuUi();

            return true;
        }

        protected override bool FadeIn(bool isFirstFrame)
        {
            currentState = State.Normal;

            // The state is reset first, so a menu that is shown again starts from Normal. The menu
            // gets both the viewing player's status and the target's status from the view model.
            teamMenu.MemberManagementMenu.ShowMenu(viewModel.MyStatus, viewModel.TargetStatus);
            var ui = UIManager.Instance.GetGlobalMenuUi();
            if (ui != null)
            {
                // The global header menu is hidden while this menu is open; nothing is hidden when
                // GetGlobalMenuUi returns null.
                ui.HeaderMenuRoot.HideMenu();
            }
            return true;
        }

        protected override void OnTopSceneChanged(bool isTopScene)
        {

        }

        protected override void Tick(bool isFirstFrame)
        {
            base.Tick(isFirstFrame);

            // トップシーンじゃないときは処理を止める
            if (!IsTopScene)
            {
                // No state advances while another scene is on top. A Confirm state keeps waiting,
                // and a result state is not checked until this scene is on top again.
                return;
            }

            switch (currentState)
            {
                // 通常
                case State.Normal:
                    // Normal waits for a button click; OnButtonClicked moves the state out of it.
                    break;

                // サブリーダー変更
                case State.ChangeSubLeaderConfirm:
                    // Stays in this state until the confirm popup is closed; see
                    // ExecChangeSubLeaderConfirm.
                    ExecChangeSubLeaderConfirm();
                    break;
                case State.ChangeSubLeader:
                    {
                        // Reads the result of the request sent by ChangeSubLeader. A missing
                        // WebApi is treated like an unsuccessful one and leads to Error.
                        var api = WebApiManager.WebApi;
                        if (api != null && api.IsSucceeded)
                        {
                            // OnChangeSubLeader shows a one-button notice, and SuccessMessage then
                            // waits for that popup to close.
                            OnChangeSubLeader();
                            currentState = State.SuccessMessage;
                        }
                        else
                        {
                            currentState = State.Error;
                        }
                    }
                    break;

                // リーダー変更
                case State.ChangeLeaderConfirm:
                    ExecChangeLeaderConfirm();
                    break;
                case State.ChangeLeader:
                    {
                        // Same result check as the sub-leader branch, for the request sent by
                        // ChangeLeader.
                        var api = WebApiManager.WebApi;
                        if (api != null && api.IsSucceeded)
                        {
                            OnChangeLeader();
                            currentState = State.SuccessMessage;
                        }
                        else
                        {
                            currentState = State.Error;
                        }
                    }
                    break;

                // 平隊員にする
                case State.ChangeMemberConfirm:
                    ExecChangeMemberConfirm();
                    break;
                case State.ChangeMember:
                    {
                        // Same result check, for the plain-member request sent by ChangeMember.
                        var api = WebApiManager.WebApi;
                        if (api != null && api.IsSucceeded)
                        {
                            OnChangeMember();
                            currentState = State.SuccessMessage;
                        }
                        else
                        {
                            currentState = State.Error;
                        }
                    }
                    break;

                // 除名
                case State.KickConfirm:
                    ExecKickConfirm();
                    break;
                case State.Kick:
                    {
                        // Same result check, for the request sent by Kick.
                        var api = WebApiManager.WebApi;
                        if (api != null && api.IsSucceeded)
                        {
                            OnKick();
                            currentState = State.SuccessMessage;
                        }
                        else
                        {
                            currentState = State.Error;
                        }
                    }
                    break;

                // 成功メッセージ
                case State.SuccessMessage:
                    {
                        // Returns every frame until the success notice is closed, and only then
                        // leaves the menu.
                        if (UIManager.Instance.IsShowingPopUpWindow(PopUpWindowType.Normal))
                        {
                            return;
                        }
                        EndMenu();
                    }
                    break;

                // 失敗時
                case State.Error:
                    {
                        // The error of the failed request decides whether the menu stays open.
                        var api = WebApiManager.WebApi;
                        // もう参加してない
                        if (api.Error.IsTeamErrorNotJoined())
                        {
                            // メニューを閉じてチーム情報に戻る
                            EndMenu();
                        }
                        // TEAM_0008 の場合もメニューを閉じる
                        else if (api.Error == WebApiErrorCode.TEAM_0008)
                        {
                            EndMenu();
                        }
                        else
                        {
                            // Any other error returns to Normal and leaves the menu open, so the
                            // user can pick an action again.
                            currentState = State.Normal;
                        }
                    }
                    break;
            }
        }

        protected override bool FadeOut(bool isFirstFrame)
        {
            // HideMenu runs only on the first fade-out frame, and FadeOut reports done at once, so
            // no hide animation is waited for.
            if (isFirstFrame)
            {
                teamMenu.MemberManagementMenu.HideMenu();
            }
            return true;
        }

        public override void Uninit()
        {
            // Hides again on teardown if the menu object still exists; HideMenu may already have
            // run in FadeOut.
            if (teamMenu.MemberManagementMenu != null)
            {
                teamMenu.MemberManagementMenu.HideMenu();
            }
        }

        public override bool OnButtonClicked(ButtonBase buttonPressed)
        {
            // The base class gets the click first; only clicks it does not handle reach the member
            // actions below.
            if (base.OnButtonClicked(buttonPressed))
            {
                return true;
            }

            switch (buttonPressed.ButtonID)
            {
                // サブリーダーにする
                case EButtonID.Member_ChangeSubLeader:
                    {
                        var textTable = ResourceManager.CommonTextTable;
                        // The confirm text is formatted with the target's name. Passing true to
                        // ShowMessage gives a two-button popup, whose answer
                        // ExecChangeSubLeaderConfirm reads later.
                        var text = textTable.GetFormatText("TeamDecideSubLeaderConfirm", viewModel.TargetName);
                        ShowMessage(text, true);
                        currentState = State.ChangeSubLeaderConfirm;
                    }
                    return true;

                // リーダーにする
                case EButtonID.Member_ChangeLeader:
                    {
                        var textTable = ResourceManager.CommonTextTable;
                        var text = textTable.GetFormatText("TeamDecideLeaderConfirm", viewModel.TargetName);
                        ShowMessage(text, true);
                        currentState = State.ChangeLeaderConfirm;
                    }
                    return true;

                // 平隊員にする
                case EButtonID.Member_ChangeMember:
                    {
                        var textTable = ResourceManager.CommonTextTable;
                        var text = textTable.GetFormatText("TeamCancelSubLeaderConfirm", viewModel.TargetName);
                        ShowMessage(text, true);
                        currentState = State.ChangeMemberConfirm;
                    }
                    return true;

                // 除名
                case EButtonID.Member_Kick:
                    {
                        var textTable = ResourceManager.CommonTextTable;
                        var text = textTable.GetFormatText("TeamExcusionConfirm", viewModel.TargetName);
                        ShowMessage(text, true);
                        currentState = State.KickConfirm;
                    }
                    return true;
            }

            // Buttons not listed here are reported as not handled.
            return false;
        }

        public override bool OnButtonHeld(ButtonBase buttonPressed)
        {
            return false;
        }

        private void ShowMessage(string text, bool isYesNo)
        {
            // isYesNo picks the two-button layout for confirmations and the one-button layout for
            // result notices. The states that follow poll PopUpWindowType.Normal until the window
            // closes.
            PopUpInfo info;
            if (isYesNo)
            {
                info = new PopUpInfo(EPopUpLayout.Button2, text);
            }
            else
            {
                info = new PopUpInfo(EPopUpLayout.Button1, text);
            }

            UIManager.Instance.ShowPopUpWindow(info, false, false);
        }

        // サブリーダー変更

        private void ExecChangeSubLeaderConfirm()
        {
            // Returns while the popup is still open, so this runs again on the next tick. Once the
            // popup is closed, the last pressed button decides the outcome.
            if (UIManager.Instance.IsShowingPopUpWindow(PopUpWindowType.Normal))
            {
                return;
            }

            // Only Yes proceeds; any other button ID cancels back to Normal without sending a
            // request.
            var result = UIManager.Instance.GetPopUpWindowButtonID(PopUpWindowType.Normal) == EButtonID.Common_Window_Yes;
            if (result)
            {
                ChangeSubLeader();
            }
            else
            {
                currentState = State.Normal;
            }
        }

        private bool ChangeSubLeader()
        {
            var playerId = viewModel.TargetPlayerId;
            var api = new TeamMemberMemberIdEdit(playerId, TeamMemberStatus.SubLeader);
            // If ExecWebApi starts the request, the state moves to ChangeSubLeader, where Tick
            // reads the result. If the request cannot be started, the flow goes straight to Error.
            if (ExecWebApi(api))
            {
                currentState = State.ChangeSubLeader;
                return true;
            }
            else
            {
                currentState = State.Error;
                return false;
            }
        }

        private void OnChangeSubLeader()
        {
            // The local player profile is updated first, then the one-button success notice naming
            // the target is shown.
            global::Machikoro.MachikoroClient.ViewModel.PlayerProfile.OnChangeSubLeader();
            var textTable = ResourceManager.CommonTextTable;
            var text = textTable.GetFormatText("TeamDecideSubLeaderInfomation", viewModel.TargetName);
            ShowMessage(text, false);
        }

        // リーダー変更

        private void ExecChangeLeaderConfirm()
        {
            // Same wait-then-read pattern as ExecChangeSubLeaderConfirm, leading to ChangeLeader.
            if (UIManager.Instance.IsShowingPopUpWindow(PopUpWindowType.Normal))
            {
                return;
            }

            var result = UIManager.Instance.GetPopUpWindowButtonID(PopUpWindowType.Normal) == EButtonID.Common_Window_Yes;
            if (result)
            {
                ChangeLeader();
            }
            else
            {
                currentState = State.Normal;
            }
        }

        private bool ChangeLeader()
        {
            var playerId = viewModel.TargetPlayerId;
            // Requests Leader status for the target. Success moves to ChangeLeader; if the request
            // cannot be started, the flow goes to Error.
            var api = new TeamMemberMemberIdEdit(playerId, TeamMemberStatus.Leader);
            if (ExecWebApi(api))
            {
                currentState = State.ChangeLeader;
                return true;
            }
            else
            {
                currentState = State.Error;
                return false;
            }
        }

        private void OnChangeLeader()
        {
            global::Machikoro.MachikoroClient.ViewModel.PlayerProfile.OnChangeLeader();
            var textTable = ResourceManager.CommonTextTable;
            var text = textTable.GetFormatText("TeamDecideLeaderInfomation", viewModel.TargetName);
            ShowMessage(text, false);
        }

        // 平隊員にする

        private void ExecChangeMemberConfirm()
        {
            if (UIManager.Instance.IsShowingPopUpWindow(PopUpWindowType.Normal))
            {
                return;
            }

            var result = UIManager.Instance.GetPopUpWindowButtonID(PopUpWindowType.Normal) == EButtonID.Common_Window_Yes;
            if (result)
            {
                ChangeMember();
            }
            else
            {
                currentState = State.Normal;
            }
        }

        private bool ChangeMember()
        {
            var playerId = viewModel.TargetPlayerId;
            // Sends TeamMemberStatus.Member to make the target a plain member. The matching notice
            // uses the TeamCancelSubLeaderInfomation text key.
            var api = new TeamMemberMemberIdEdit(playerId, TeamMemberStatus.Member);
            if (ExecWebApi(api))
            {
                currentState = State.ChangeMember;
                return true;
            }
            else
            {
                currentState = State.Error;
                return false;
            }
        }

        private void OnChangeMember()
        {
            global::Machikoro.MachikoroClient.ViewModel.PlayerProfile.OnChangeMember();
            var textTable = ResourceManager.CommonTextTable;
            var text = textTable.GetFormatText("TeamCancelSubLeaderInfomation", viewModel.TargetName);
            ShowMessage(text, false);
        }

        // 除名

        private void ExecKickConfirm()
        {
            if (UIManager.Instance.IsShowingPopUpWindow(PopUpWindowType.Normal))
            {
                return;
            }

            var result = UIManager.Instance.GetPopUpWindowButtonID(PopUpWindowType.Normal) == EButtonID.Common_Window_Yes;
            if (result)
            {
                Kick();
            }
            else
            {
                currentState = State.Normal;
            }
        }

        private bool Kick()
        {
            var playerId = viewModel.TargetPlayerId;
            // Kicking uses the same edit request as the role changes, only with
            // TeamMemberStatus.Kicked.
            var api = new TeamMemberMemberIdEdit(playerId, TeamMemberStatus.Kicked);

            if (ExecWebApi(api))
            {
                currentState = State.Kick;
                return true;
            }
            else
            {
                currentState = State.Error;
                return false;
            }
        }

        private void OnKick()
        {
            // The profile is updated through OnKicked before the notice is shown.
            global::Machikoro.MachikoroClient.ViewModel.PlayerProfile.OnKicked();
            var textTable = ResourceManager.CommonTextTable;
            var text = textTable.GetFormatText("TeamExcusionInfomation", viewModel.TargetName);
            ShowMessage(text, false);
        }

        private void EndMenu()
        {
            // OnBack leaves this scene. The state is then set to End, which Tick has no case for,
            // so nothing else runs while the scene closes.
            OnBack();
            currentState = State.End;
        }
    }
}
