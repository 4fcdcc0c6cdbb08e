/*
 * Drives the team board list screen: it shows the list from its view model and turns the Delete,
 * Edit and View row buttons and the Create button into popups, server requests and scene changes.
 * Button handlers store the tapped row in viewModel.selectBoardIndex and set a state, and Tick
 * advances that state each frame while the scene is on top. Dialog states wait for the popup to
 * close and then start a request through ExecWebApi; wait states read the shared
 * WebApiManager.WebApi result once, redraw the list or go home on a not-joined team error, and
 * return to None. OnTopSceneChanged refreshes the list when another scene flags the view model
 * with CallUpdate or UpdateDisp.
 */
using UnityEngine;

namespace UiScene
{
    public class TeamBoardTopMenuView : TeamMenuViewBase
    {
        /// <summary>
        /// None is idle; DeleteDialog and NameEditDialog wait for a popup to close; each Wait state
        /// means a request was started and its result is handled on one later Tick, after which the
        /// state goes back to None.
        /// </summary>
        private enum State { None, DeleteDialog, NameEditDialog, WaitBbsDeleteAll, WaitBbsRename, WaitBbsGetItem, WaitBbsGetList }

        /// <summary>
        /// Holds the board list and selectBoardIndex, which every Api method reads back through
        /// GetSelectBoardId, so the index must be set before a request is built.
        /// </summary>
        private TeamBoardTopMenuViewModel viewModel;
        private UI.TeamMenuUi TeamMenu;
        /// <summary>
        /// Set by button handlers and popup handlers and consumed only in Tick, so at most one
        /// dialog or request is tracked at a time.
        /// </summary>
        private State state;

        public TeamBoardTopMenuView() { }

        /// <summary>
        /// Caches the view model and team menu UI that FadeIn and later calls dereference, so it
        /// must run before them.
        /// </summary>
        protected override bool Init(bool isFirstFrame)
        {
            this.SetDisableBottombutton(false);
            this.viewModel = base.GetViewModel<TeamBoardTopMenuViewModel>();
            this.TeamMenu = EngineSingleton<UIManager>.Instance.GetTeamMenuUi();
            return true;
        }

        protected override bool FadeIn(bool isFirstFrame)
        {
            this.PrevSceneId = (int)UiSceneId.TeamMenuMain;
            this.state = State.None;
            // Clearing to -1 drops any row chosen on an earlier visit; every row button stores a
            // fresh index before a dialog or request uses it.
            this.viewModel.selectBoardIndex = -1;

            this.TeamMenu.BGMenuRoot.ShowMenu();
            this.TeamMenu.BGMenuRoot.StartAnimation();

            this.TeamMenu.TopBoardMenuRoot.ShowMenu();
            this.TeamMenu.TopBoardMenuRoot.StartAnimation();

            var globalMenu = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
            var commonMenu = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();
            // The global header is hidden and the title set to the note caption only when the
            // common menu UI is available.
            if (commonMenu != null)
            {
                globalMenu.HeaderMenuRoot.ShowMenu(false);
                globalMenu.PlayerStatus.SetVisiblePlayerIcon(false);
                commonMenu.TitleMenuRoot.SetTitle(ResourceManager.CommonTextTable.GetText("TeamBtnNote"));
                commonMenu.TitleMenuRoot.ShowMenu(false);
            }

            // Fills the list with true on entry, while every later refresh in this class passes
            // false.
            this.TeamMenu.TopBoardMenuRoot.UpdateList(this.viewModel, true);

            // The help tip is shown only when the tutorial manager reports this help flag as due.
            if (EngineSingleton<Machikoro.TutorialManager>.Instance.ShowsHelp(Machikoro.HelpFlags.TeamHome_Note))
            {
                EngineSingleton<Machikoro.TutorialManager>.Instance.ShowHelp("SceneTips_TeamHome_Note", Machikoro.HelpFlags.TeamHome_Note);
            }
            return true;
        }


        /// <summary>
        /// CallUpdate takes priority and clears both flags before refetching the list from the
        /// server; otherwise UpdateDisp rebuilds the list from local data through Setup. Clearing
        /// the flags makes each refresh happen once per return to the top.
        /// </summary>
        protected override void OnTopSceneChanged(bool isTopScene)
        {
            if (isTopScene)
            {
                var commonMenu = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
                if (commonMenu != null)
                {
                    commonMenu.HeaderMenuRoot.ShowMenu(false);
                }

                if (this.viewModel.CallUpdate)
                {
                    this.viewModel.CallUpdate = false;
                    this.viewModel.UpdateDisp = false;
                    // If the request cannot be started, the state is left unchanged and no refresh
                    // happens.
                    if (this.ApiTeamBbsGetList())
                    {
                        this.state = State.WaitBbsGetList;
                    }
                }
                else if (this.viewModel.UpdateDisp)
                {
                    this.viewModel.UpdateDisp = false;
                    this.viewModel.Setup();
                    this.TeamMenu.TopBoardMenuRoot.UpdateList(this.viewModel, false);
                }
            }
        }

        protected override void Tick(bool isFirstFrame)
        {
            // Nothing is polled while another scene is above this one, so popups and request
            // results are not consumed by this view then.
            if (!this.IsTopScene)
            {
                return;
            }

            switch (this.state)
            {
                // Both dialog handlers leave the state unchanged while their popup is open, so
                // they are polled again on each Tick until it closes.
                case State.DeleteDialog:
                    this.OnDeleteDialog();
                    break;
                case State.NameEditDialog:
                    this.OnNameEditDialog();
                    break;
                // Each Wait state is reset to None after one handling, whether the request
                // succeeded or not.
                case State.WaitBbsDeleteAll:
                    this.OnApiBbsDeleteAll();
                    this.state = State.None;
                    break;
                case State.WaitBbsRename:
                    this.OnApiBbsRename();
                    this.state = State.None;
                    break;
                case State.WaitBbsGetItem:
                    // The detail scene's view model gets the selected row index before the switch,
                    // so it is ready when that scene starts; on failure the view stays here.
                    if (this.OnApiTeamBbsGetItem())
                    {
                        //ターゲットのシーンのビューモデルを取得
                        TeamBoardDetailViewModel rvm = UiSceneView.GetViewModel<TeamBoardDetailViewModel>((int)UiSceneId.TeamMenuBoardDetail);

                        rvm.Setup(this.viewModel.selectBoardIndex);

                        //ターゲットのシーンへ遷移
                        this.ChangeNextScene((int)UiSceneId.TeamMenuBoardDetail, false);
                    }
                    this.state = State.None;
                    break;
                case State.WaitBbsGetList:
                    this.OnApiTeamBbsGetList();
                    this.state = State.None;
                    break;
            }
        }

        /// <summary>
        /// Returns false while the popup is open; once it closes, Yes with a started delete request
        /// moves to WaitBbsDeleteAll, and any other button or a request that cannot start returns
        /// to None.
        /// </summary>
        private bool OnDeleteDialog()
        {
            if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(UI.PopUpWindowType.Normal))
            {
                return false;
            }

            bool yes = EngineSingleton<UIManager>.Instance.GetPopUpWindowButtonID(UI.PopUpWindowType.Normal) == UI.EButtonID.Common_Window_Yes;
            if (yes && this.ApiBbsDeleteAll())
            {
                this.state = State.WaitBbsDeleteAll;
                return true;
            }

            this.state = State.None;
            return true;
        }


        /// <summary>
        /// Same flow as OnDeleteDialog but for the input popup and its Ok button; the entered name
        /// is read inside ApiBbsRename right after the popup closes.
        /// </summary>
        private bool OnNameEditDialog()
        {
            if (EngineSingleton<UIManager>.Instance.IsShowingPopUpInputWindow(true))
            {
                return false;
            }

            bool yes = EngineSingleton<UIManager>.Instance.GetPopUpInputWindowButtonID(true) == UI.EButtonID.Common_Window_Ok;
            if (yes && this.ApiBbsRename())
            {
                this.state = State.WaitBbsRename;
                return true;
            }

            this.state = State.None;
            return true;
        }


        /// <summary>
        /// The first frame starts the close animation and hides the title, then returns false;
        /// later frames return true only once the list animation has stopped.
        /// </summary>
        protected override bool FadeOut(bool isFirstFrame)
        {
            if (isFirstFrame)
            {
                this.TeamMenu.TopBoardMenuRoot.CloseAnimation();
                var commonMenu = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();
                if (commonMenu != null)
                {
                    commonMenu.TitleMenuRoot.HideMenu(false);
                }
                return false;
            }
            else
            {
                if (this.TeamMenu.TopBoardMenuRoot.IsPlayingAnimation())
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Hides the board list, header and title; the background menu is not hidden here and is
        /// closed only in OnHome.
        /// </summary>
        public override void Uninit()
        {
            if (this.TeamMenu.TopBoardMenuRoot != null)
            {
                this.TeamMenu.TopBoardMenuRoot.HideMenu();
            }
            var globalMenu = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
            var commonMenu = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();
            if (commonMenu != null)
            {
                globalMenu.HeaderMenuRoot.HideMenu();
                commonMenu.TitleMenuRoot.HideMenu(true);
            }
        }

        public override bool OnButtonClicked(UI.ButtonBase buttonPressed)
        {
            // Buttons the base view handles are never handled again by the cases below.
            if (base.OnButtonClicked(buttonPressed))
            {
                return true;
            }

            switch (buttonPressed.ButtonID)
            {
                case UI.EButtonID.Team_BoardList_Delete:
                    {
                        // A negative index means the button was not found in a list row; it is
                        // ignored but the click is still reported as handled.
                        int buttonIndex = this.TeamMenu.TopBoardMenuRoot.GetItemIndexButtonInItem(buttonPressed);
                        if (buttonIndex >= 0)
                        {
                            this.viewModel.selectBoardIndex = buttonIndex;
                            // The state is set before the popup appears, so the next Tick starts
                            // polling it.
                            this.state = State.DeleteDialog;

                            var text = ResourceManager.CommonTextTable.GetText("TeamBoardListDeleteDialog");
                            var popupInfo = new UI.PopUpInfo(UI.EPopUpLayout.Button2, text);
                            EngineSingleton<UIManager>.Instance.ShowPopUpWindow(popupInfo, false, false);
                            AudioManager.PlaySystemSound((int)Sound.SeId.SE_100, 1.0f, false);
                        }
                    }
                    return true;
                case UI.EButtonID.Team_BoardList_Edit:
                    {
                        int buttonIndex = this.TeamMenu.TopBoardMenuRoot.GetItemIndexButtonInItem(buttonPressed);
                        if (buttonIndex >= 0)
                        {
                            this.viewModel.selectBoardIndex = buttonIndex;
                            this.state = State.NameEditDialog;
                            var popupInfo = new UI.PopUpInputInfo();
                            // The configured maximum both limits the input and is formatted into
                            // the prompt, so a limit of 20 shows 20 in the text.
                            popupInfo.inputLimit = Machikoro.MachikoroClient.GameConfig.TeamBbsTitleNameMax;
                            popupInfo.text = ResourceManager.CommonTextTable.GetFormatText("TeamBoardListNameEditPopup", popupInfo.inputLimit);
                            EngineSingleton<UIManager>.Instance.ShowPopUpInputWindow(true, popupInfo, false);
                            AudioManager.PlaySystemSound((int)Sound.SeId.SE_01, 1.0f, false);
                        }
                    }
                    return true;
                case UI.EButtonID.Team_BoardList_View:
                    {
                        int buttonIndex = this.TeamMenu.TopBoardMenuRoot.GetItemIndexButtonInItem(buttonPressed);
                        if (buttonIndex >= 0)
                        {
                            this.viewModel.selectBoardIndex = buttonIndex;
                            AudioManager.PlaySystemSound((int)Sound.SeId.SE_01, 1.0f, false);
                            // Viewing skips any dialog and starts the message request at once; the
                            // scene changes in Tick only when it succeeds.
                            if (this.ApiTeamBbsGetItem())
                            {
                                this.state = State.WaitBbsGetItem;
                            }
                        }
                    }
                    return true;
                case UI.EButtonID.Team_BoardList_Create:
                    {
                        //ターゲットのシーンのビューモデルを取得
                        TeamBoardCreateMenuViewModel rvm = UiSceneView.GetViewModel<TeamBoardCreateMenuViewModel>((int)UiSceneId.TeamMenuBoardCreate);
                        // Creation needs no request here: the create scene's view model is reset
                        // and that scene is stacked above this one with CreateScene, so returning
                        // from it triggers OnTopSceneChanged.
                        rvm.Setup();
                        //ターゲットのシーンへ遷移
                        EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.TeamMenuBoardCreate, this.SceneId, false);
                        AudioManager.PlaySystemSound((int)Sound.SeId.SE_01, 1.0f, false);
                    }
                    return true;
            }

            return false;
        }

        public override bool OnButtonHeld(UI.ButtonBase buttonPressed)
        {
            return false;
        }

        /// <summary>
        /// Returns true only when ExecWebApi accepts the delete request for the selected board;
        /// false leaves the caller to fall back to None.
        /// </summary>
        private bool ApiBbsDeleteAll()
        {
            var boardId = this.viewModel.GetSelectBoardId();
            var teamBoardApi = new WebApi.TeamBoardBoardIdDelete(boardId);
            if (this.ExecWebApi(teamBoardApi))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Reads the result of the last request from the shared WebApiManager.WebApi; on success
        /// the board data is reset and the list redrawn, and a not-joined team error sends the
        /// player home. The return value is not used by Tick.
        /// </summary>
        private bool OnApiBbsDeleteAll()
        {
            var webApi = WebApi.WebApiManager.WebApi;
            if (webApi.IsSucceeded)
            {
                this.viewModel.ResetBoardParam();
                this.TeamMenu.TopBoardMenuRoot.UpdateList(this.viewModel, false);
            }

            if (webApi.Error.IsTeamErrorNotJoined())
            {
                this.OnHome();
            }

            return true;
        }

        /// <summary>
        /// Sends the selected board's id with the text currently in the input popup, so it must run
        /// after the popup closes and before anything else changes that text.
        /// </summary>
        private bool ApiBbsRename()
        {
            ulong boardId = this.viewModel.GetSelectBoardId();
            string name = EngineSingleton<UIManager>.Instance.GetPopupInputWindowText(true);
            var teamBoardApi = new WebApi.TeamBoardIdEdit(boardId, name);
            if (this.ExecWebApi(teamBoardApi))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Handles the rename result the same way OnApiBbsDeleteAll handles a delete.
        /// </summary>
        private bool OnApiBbsRename()
        {
            var webApi = WebApi.WebApiManager.WebApi;
            if (webApi.IsSucceeded)
            {
                this.viewModel.ResetBoardParam();
                this.TeamMenu.TopBoardMenuRoot.UpdateList(this.viewModel, false);
            }

            if (webApi.Error.IsTeamErrorNotJoined())
            {
                this.OnHome();
            }

            return true;
        }


        /// <summary>
        /// Requests the messages of the selected board; the detail scene is opened only after this
        /// succeeds.
        /// </summary>
        private bool ApiTeamBbsGetItem()
        {
            var boardId = this.viewModel.GetSelectBoardId();

            var teamApi = new WebApi.TeamBoardBoardIdMessages(boardId);
            if (this.ExecWebApi(teamApi))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true only on success; a not-joined team error goes home, and other failures
        /// return false so the view stays on the list.
        /// </summary>
        private bool OnApiTeamBbsGetItem()
        {
            var webApi = WebApi.WebApiManager.WebApi;
            if (webApi.IsSucceeded)
            {
                return true;
            }

            if (webApi.Error.IsTeamErrorNotJoined())
            {
                this.OnHome();
            }

            return false;
        }

        /// <summary>
        /// Requests the whole board list; used only when another scene set CallUpdate.
        /// </summary>
        private bool ApiTeamBbsGetList()
        {
            var teamApi = new WebApi.TeamBoardList();
            if (this.ExecWebApi(teamApi))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// On success the board data is reset and the list redrawn, as after a delete or rename.
        /// </summary>
        private bool OnApiTeamBbsGetList()
        {
            var webApi = WebApi.WebApiManager.WebApi;
            if (webApi.IsSucceeded)
            {
                this.viewModel.ResetBoardParam();
                this.TeamMenu.TopBoardMenuRoot.UpdateList(this.viewModel, false);
                return true;
            }

            if (webApi.Error.IsTeamErrorNotJoined())
            {
                this.OnHome();
            }

            return false;
        }


        public override bool OnHome()
        {
            // The background menu is closed before base home handling, since Uninit does not hide
            // it.
            this.TeamMenu.BGMenuRoot.CloseAnimation();
            return base.OnHome();
        }
    }
}
