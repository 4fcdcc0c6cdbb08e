/*
 * Shows the player's team as a list with three tabs (members, join requests, invitations), sorted
 * by the stored team-member sort choice, and drives per-player actions through a state machine. A
 * click on a list item records the player and opens a balloon whose buttons depend on the tab, on
 * whether the row is the viewer, and on the viewer's team rank. The chosen button leads to a
 * confirm popup, a web API call, the member-management scene or the profile scene. Tick dispatches
 * on currentState, and the handlers poll their popup, window or API before returning to Main.
 * After actions that touch the team, SetTabType rebuilds the list from the client model, and an
 * empty list sends the scene back.
 */
using UI;

namespace UiScene
{
    /// <summary>チーム構成員一覧シーン.</summary>
    public class TeamMemberListView : TeamMenuViewBase
    {
        private TeamMemberListViewModel viewModel;
        private TeamMemberListRoot memberMenu;
        private UI.TeamMemberListRoot.ETeamTabType tabType;
        private ESortSet sortSet;
        /// <summary>
        /// Sorted copy of the current tab's players. SetTabType rebuilds it, and because it is a
        /// new list, sorting it never reorders the model's own collections.
        /// </summary>
        private System.Collections.Generic.List<Machikoro.PlayerListItemViewModel> dataList;
        /// <summary>
        /// Drives Tick and gates OnButtonClicked, where list buttons act only in Main.
        /// </summary>
        private State currentState;

        /// <summary>選択された拡張メニューのボタン.</summary>
        private BalloonButtonId selectedBalloonButtonId = BalloonButtonId.Invalid;
        /// <summary>
        /// Row chosen by the last list-item click. The balloon builders, the confirm and result
        /// texts, the API requests and the member-management setup all read it, so it must be set
        /// before the balloon opens.
        /// </summary>
        private Machikoro.PlayerListItemViewModel selectedMemberData = null;

        /// <summary>
        /// Tick has handlers for SortSelect through CommonMessage. None, Main and CommonError do
        /// nothing per tick.
        /// </summary>
        private enum State
        {
            None,
            Main,
            SortSelect,
            ListBalloon,
            ListBalloonConfirm,
            ApiListBalloon,
            PlayerProfile,
            ManageMember,
            CommonMessage,
            CommonError,
        }

        /// <summary>拡張メニュー.</summary>
        private enum BalloonButtonId
        {
            /// <summary>無効データ.</summary>
            Invalid = -1,
            /// <summary>Apiでプロフィールを取得し、成功ならプロフィールを表示する.</summary>
            Profile = 0,
            /// <summary>メンバー管理のUIを開く[リーダーが利用可能].</summary>
            ManageMember = 1,
            /// <summary>招待を取り消す[招待中一覧でサブリーダー以上が利用可能].</summary>
            Withdraw = 2,
            /// <summary>申請を許可する[申請中一覧でサブリーダー以上が利用可能].</summary>
            Permit = 3,
            /// <summary>申請を拒否する[申請中一覧でサブリーダー以上が利用可能].</summary>
            Reject = 4,
        }

        /// <summary>
        /// Shared by all instances and built once by CreateBalloonInfos. The array index of each
        /// entry equals its BalloonButtonId value (Profile 0 through Reject 4), which the
        /// CreateBalloonButtonInfosFor methods rely on when they index it with (int)id.
        /// </summary>
        private static ListBalloonButtonInfo[] balloonButtonInfos;
        /// <summary>
        /// memberMenu must be fetched before SetTabType writes to it. The balloon cache and the
        /// sort window group are prepared before any click can reach them. Each Init opens on the
        /// Member tab and clears any earlier selection.
        /// </summary>
        protected override bool Init(bool isFirstFrame)
        {
            SetDisableBottombutton(false);

            this.viewModel = this.GetViewModel<TeamMemberListViewModel>();
            this.memberMenu = UIManager.Instance.GetTeamMenuUi().TeamMemberListRoot;

            this.memberMenu.ShowMenu();

            SetTabType(UI.TeamMemberListRoot.ETeamTabType.Member);

            this.selectedMemberData = null;
            this.selectedBalloonButtonId = BalloonButtonId.Invalid;

            CreateBalloonInfos();

            UIManager.Instance.GetCommonMenuUi().SortWindow.SetSortSetList(UI.SortWindow.ESortGroups.TeamMember);
            return true;
        }

        private void CreateBalloonInfos()
        {
            // Texts are looked up only on the first build, and later calls reuse the cached array.
            if (balloonButtonInfos != null)
            {
                return;
            }
            balloonButtonInfos = new ListBalloonButtonInfo[]
            {
                new ListBalloonButtonInfo{Text = ResourceManager.CommonTextTable.GetText("BalloonProfile"), Id = (int)BalloonButtonId.Profile},
                new ListBalloonButtonInfo{Text = ResourceManager.CommonTextTable.GetText("BalloonTeamManageMember"), Id = (int)BalloonButtonId.ManageMember},
                new ListBalloonButtonInfo{Text = ResourceManager.CommonTextTable.GetText("BalloonTeamWithdraw"), Id = (int)BalloonButtonId.Withdraw},
                new ListBalloonButtonInfo{Text = ResourceManager.CommonTextTable.GetText("BalloonTeamPermit"), Id = (int)BalloonButtonId.Permit},
                new ListBalloonButtonInfo{Text = ResourceManager.CommonTextTable.GetText("BalloonTeamReject"), Id = (int)BalloonButtonId.Reject},
            };
        }

        private void SetTabType(UI.TeamMemberListRoot.ETeamTabType type)
        {
            this.tabType = type;

            var model = Machikoro.MachikoroClient.ViewModel;
            // Cleared before the switch. Each case copies the matching model collection into a new
            // list, so the sort below reorders only this copy.
            this.dataList = null;
            switch (this.tabType)
            {
                case UI.TeamMemberListRoot.ETeamTabType.Member:
                    this.dataList = new System.Collections.Generic.List<Machikoro.PlayerListItemViewModel>(model.MyTeam.Members);
                    break;
                case UI.TeamMemberListRoot.ETeamTabType.Requested:
                    this.dataList = new System.Collections.Generic.List<Machikoro.PlayerListItemViewModel>(model.MyTeam.RequestedPlayers);
                    break;
                case UI.TeamMemberListRoot.ETeamTabType.Invited:
                    this.dataList = new System.Collections.Generic.List<Machikoro.PlayerListItemViewModel>(model.MyTeam.InvitingPlayers);
                    break;
            }

            // SortGroupMem holds the saved index of the chosen sort set within the TeamMember
            // group; a stored 2, for example, selects sortGroups[TeamMember][2]. Because it is
            // re-read on each call, OnStateSortSelect applies a new choice just by calling this
            // method again.
            var accessorIndex = Machikoro.MachikoroClient.GameOption.SortGroupMem[(int)SortWindow.ESortGroups.TeamMember];
            this.sortSet = SortWindow.sortGroups[(int)SortWindow.ESortGroups.TeamMember][accessorIndex];
            // Sorts the copy in place with the comparisons for the selected sort set.
            Utils.BubbleSort(ref this.dataList, Machikoro.PlayerListItemViewModel.GetComparisons(this.sortSet));

            // Header and list are refreshed last, once the data and the sort set are final.
            this.memberMenu.UpdateDisp(this.tabType, this.sortSet);
            this.memberMenu.ResetList(this.dataList);
        }

        protected override bool FadeIn(bool isFirstFrame)
        {
            this.PrevSceneId = 84;

            this.currentState = State.Main;

            this.memberMenu.ShowMenu();
            this.memberMenu.StartAnimation();
            this.memberMenu.UpdateDisp(this.tabType, this.sortSet);

            UI.CommonMenuUi commonMenu = UIManager.Instance.GetCommonMenuUi();

            UI.GlobalMenuUi globalMenu = UIManager.Instance.GetGlobalMenuUi();
            globalMenu.HeaderMenuRoot.ShowMenu(false);
            globalMenu.PlayerStatus.SetVisiblePlayerIcon(false);

            string textName = ResourceManager.CommonTextTable.GetText("TeamMemberTitle");
            // Until the title bar reports closed, this returns false before the title is set, and
            // the lines above run again on each such call.
            if (!commonMenu.TitleMenuRoot.IsClosed())
            {
                return false;
            }
            commonMenu.TitleMenuRoot.SetTitle(textName);
            commonMenu.TitleMenuRoot.ShowMenu(false, false);

            if (Machikoro.TutorialManager.Instance.ShowsHelp(Machikoro.HelpFlags.TeamHome_Member))
            {
                Machikoro.TutorialManager.Instance.ShowHelp("SceneTips_TeamHome_Member", Machikoro.HelpFlags.TeamHome_Member);
            }

            return true;
        }

        /// <summary>
        /// Re-hides the header menu whenever this scene becomes top again. The null check skips
        /// this if no global menu exists.
        /// </summary>
        protected override void OnTopSceneChanged(bool isTopScene)
        {
            if (isTopScene)
            {
                var globalMenu = UIManager.Instance.GetGlobalMenuUi();
                if (globalMenu != null)
                {
                    globalMenu.HeaderMenuRoot.ShowMenu(false);
                }
            }
        }

        protected override void Tick(bool isFirstFrame)
        {
            // Nothing advances while another scene is on top, so the PlayerProfile and
            // ManageMember handlers run on the first Tick after this scene is top again.
            if (!IsTopScene)
            {
                return;
            }
            base.Tick(isFirstFrame);

            switch (this.currentState)
            {
                case State.SortSelect:
                    this.OnStateSortSelect();
                    break;
                case State.ListBalloon:
                    this.OnStateListBalloon();
                    break;
                case State.ListBalloonConfirm:
                    this.OnStateListBalloonConfirm();
                    break;
                case State.ApiListBalloon:
                    this.OnStateApiListBalloon();
                    break;
                case State.PlayerProfile:
                    this.OnStatePlayerProfile();
                    break;
                case State.ManageMember:
                    this.OnStateManageMember();
                    break;
                case State.CommonMessage:
                    this.OnStateCommonMessage();
                    break;
            }
        }

        /// <summary>
        /// State.ListBalloonの更新処理.
        /// </summary>
        private void OnStateListBalloon()
        {
            var balloonMenu = UIManager.Instance.GetGlobalMenuUi().ListBalloon;

            // Waits for the balloon to close. A null selection below means it was dismissed
            // without a choice.
            if (balloonMenu.IsShowing)
            {
                return;
            }

            var selectedInfo = balloonMenu.SelectedButtonInfo;

            if (selectedInfo == null)
            {
                this.selectedBalloonButtonId = BalloonButtonId.Invalid;
                this.currentState = State.Main;
            }
            else
            {
                // Withdraw, Permit and Reject first ask for confirmation. Profile calls the API
                // straight away, ManageMember hands off to another scene, and any other id returns
                // to Main.
                this.selectedBalloonButtonId = (BalloonButtonId)selectedInfo.Id;
                switch (this.selectedBalloonButtonId)
                {
                    case BalloonButtonId.Withdraw:
                    case BalloonButtonId.Permit:
                    case BalloonButtonId.Reject:
                        this.OpenListBalloonConfirmWindow();
                        this.currentState = State.ListBalloonConfirm;
                        break;

                    case BalloonButtonId.Profile:
                        // If no request was started, the selection is cleared and the list stays
                        // in Main.
                        if (this.KickListBalloonApi())
                        {
                            this.currentState = State.ApiListBalloon;
                        }
                        else
                        {
                            this.selectedBalloonButtonId = BalloonButtonId.Invalid;
                            this.currentState = State.Main;
                        }
                        break;

                    case BalloonButtonId.ManageMember:
                        // メンバー管理UIの生成と遷移.
                        var viewModel = UiSceneView.GetViewModel<MemberManagementMenuViewModel>(78);
                        // Stays None when the viewer is not in a team, so Setup then receives None
                        // as the viewer's own rank.
                        Machikoro.TeamMemberStatus myTeamMemberStatus = Machikoro.TeamMemberStatus.None;
                        if (Machikoro.MachikoroClient.ViewModel.IsJoinedTeam)
                        {
                            myTeamMemberStatus = Machikoro.MachikoroClient.ViewModel.MyTeam.MyMemberStatus;
                        }
                        var selectedPlayerId = this.selectedMemberData.Id;
                        var selectedPlayerName = this.selectedMemberData.Name;
                        var selectedPlayerStatus = this.selectedMemberData.TeamMemberStatus;
                        viewModel.Setup(myTeamMemberStatus, selectedPlayerId, selectedPlayerName, selectedPlayerStatus);
                        // The scene is created with this scene's SceneId as the second argument.
                        // OnStateManageMember then refreshes the list once this scene is top
                        // again.
                        EngineSingleton<UiSceneManager>.Instance.CreateScene(78, SceneId);
                        this.currentState = State.ManageMember;
                        break;

                    default:
                        this.selectedBalloonButtonId = BalloonButtonId.Invalid;
                        this.currentState = State.Main;
                        break;
                }
            }
        }

        /// <summary>
        /// Waits for the two-button popup opened by OpenListBalloonConfirmWindow, which disabled
        /// the list buttons. Every path here that does not start an API call re-enables them.
        /// </summary>
        private void OnStateListBalloonConfirm()
        {
            if (UIManager.Instance.IsShowingPopUpWindow(UI.PopUpWindowType.Normal))
            {
                return;
            }
            // Any button other than Yes is treated as No.
            bool isYes = UIManager.Instance.GetPopUpWindowButtonID(UI.PopUpWindowType.Normal) == EButtonID.Common_Window_Yes;
            if (isYes)
            {
                if (this.KickListBalloonApi())
                {
                    this.currentState = State.ApiListBalloon;
                }
                else
                {
                    this.currentState = State.Main;
                    this.memberMenu.SetAllButtonInterracterble(true);
                }
            }
            else
            {
                this.currentState = State.Main;
                this.memberMenu.SetAllButtonInterracterble(true);
            }
        }

        /// <summary>
        /// Reads the shared WebApiManager.WebApi. The result is applied only when it exists and
        /// IsSucceeded; otherwise the list is re-enabled and the state returns to Main.
        /// </summary>
        private void OnStateApiListBalloon()
        {
            var api = WebApi.WebApiManager.WebApi;
            if (api != null && api.IsSucceeded)
            {
                bool openMessageWindow;
                bool openPlayerProfile;
                this.OnEndListBalloonApi(api, out openMessageWindow, out openPlayerProfile);
                // Profile leads to PlayerProfile, and the other actions lead to CommonMessage for
                // the result popup.
                if (openMessageWindow)
                {
                    this.currentState = State.CommonMessage;
                }
                else if (openPlayerProfile)
                {
                    this.currentState = State.PlayerProfile;
                }
                else
                {
                    this.memberMenu.SetAllButtonInterracterble(true);
                    this.currentState = State.Main;
                }
            }
            else
            {
                this.memberMenu.SetAllButtonInterracterble(true);
                this.currentState = State.Main;
            }
        }

        /// <summary>
        /// 表示順選択からの復帰.
        /// </summary>
        private void OnStateSortSelect()
        {
            var sort = UIManager.Instance.GetCommonMenuUi().SortWindow;
            // Polls until the sort window reports complete, then rebuilds the current tab so the
            // stored sort set is read again.
            if (!sort.IsMenuComplete())
            {
                return;
            }

            SetTabType(this.tabType);
            this.currentState = State.Main;
        }

        private void OnStatePlayerProfile()
        {
            // Reloads the current tab from the model before re-enabling the buttons. If the
            // refreshed tab is empty, OnBack leaves the scene.
            SetTabType(this.tabType);
            // プレイヤープロフィールからの復帰.
            this.memberMenu.SetAllButtonInterracterble(true);
            this.currentState = State.Main;
            if (this.dataList.Count <= 0)
            {
                OnBack();
            }
        }

        private void OnStateManageMember()
        {
            // Same refresh-and-return path as OnStatePlayerProfile, run once this scene is top
            // again after the management scene.
            SetTabType(this.tabType);
            // プレイヤー管理UIからの復帰.
            this.memberMenu.SetAllButtonInterracterble(true);
            this.currentState = State.Main;
            if (this.dataList.Count <= 0)
            {
                OnBack();
            }
        }

        private void OnStateCommonMessage()
        {
            // Waits for the result popup. dataList was already rebuilt by OnEndListBalloonApi, so
            // an empty tab (for example, the only request just permitted) closes the scene.
            if (UIManager.Instance.IsShowingPopUpWindow(UI.PopUpWindowType.Normal))
            {
                return;
            }
            this.memberMenu.SetAllButtonInterracterble(true);
            this.currentState = State.Main;
            if (this.dataList.Count <= 0)
            {
                OnBack();
            }
        }

        protected override bool FadeOut(bool isFirstFrame)
        {
            // The first call hides the title and starts the close animation. Later calls return
            // false until the animation stops.
            if (isFirstFrame)
            {
                UIManager.Instance.GetCommonMenuUi().TitleMenuRoot.HideMenu(false);
                this.memberMenu.CloseAnimation();
                return false;
            }
            if (this.memberMenu.IsPlayingAnimation())
            {
                return false;
            }
            return true;
        }

        public override void Uninit()
        {
            // memberMenu is null if Init never ran, so the hide is guarded.
            if (this.memberMenu != null)
            {
                this.memberMenu.HideMenu();
            }
        }

        public override bool OnButtonClicked(ButtonBase buttonPressed)
        {
            // The base class gets the click first. This view then acts only in Main, so clicks
            // during a balloon, popup or API call are ignored here.
            bool parentPressed = base.OnButtonClicked(buttonPressed);
            if (parentPressed)
            {
                return true;
            }

            if (this.currentState != State.Main)
            {
                return false;
            }

            switch (buttonPressed.ButtonID)
            {
                case EButtonID.Team_MemberList_Item:
                    AudioManager.PlaySystemSound((int)Sound.SeId.SE_04, 1, false);

                    // The row's data comes from the TeamMemberListItem above the pressed button.
                    // It must be stored before OpenListBalloon builds the tab-specific buttons.
                    var listItem = buttonPressed.GetComponentInParent<UI.TeamMemberListItem>();
                    this.selectedMemberData = listItem.GetDispData();

                    this.OpenListBalloon(listItem.gameObject);
                    this.currentState = State.ListBalloon;
                    return true;
                case EButtonID.Team_MemberList_Sort:
                    // Entering SortSelect makes OnStateSortSelect rebuild the list when the window
                    // completes, and OnBack is refused in the meantime.
                    UIManager.Instance.GetCommonMenuUi().SortWindow.ShowMenu();
                    this.currentState = State.SortSelect;
                    return true;
                // Tab buttons rebuild the list for that tab and then fall through to the final
                // return false.
                case EButtonID.Team_MemberList_Member:
                    AudioManager.PlaySystemSound((int)Sound.SeId.SE_04, 1, false);
                    this.SetTabType(UI.TeamMemberListRoot.ETeamTabType.Member);
                    break;
                case EButtonID.Team_MemberList_Requested:
                    AudioManager.PlaySystemSound((int)Sound.SeId.SE_04, 1, false);
                    this.SetTabType(UI.TeamMemberListRoot.ETeamTabType.Requested);
                    break;
                case EButtonID.Team_MemberList_Invited:
                    AudioManager.PlaySystemSound((int)Sound.SeId.SE_04, 1, false);
                    this.SetTabType(UI.TeamMemberListRoot.ETeamTabType.Invited);
                    break;
            }

            return false;
        }

        public override bool OnButtonHeld(ButtonBase buttonPressed)
        {
            if (this.currentState != State.Main)
            {
                return false;
            }

            return false;
        }

        public override bool OnBack()
        {
            // In SortSelect the back request is refused. Otherwise the list plays its close
            // animation before the base handles back navigation.
            if (this.currentState == TeamMemberListView.State.SortSelect)
            {
                return false;
            }

            this.memberMenu.CloseAnimation();

            return base.OnBack();
        }

        public override bool OnHome()
        {
            // Unlike OnBack, this also closes the team background menu before the base handling.
            this.memberMenu.CloseAnimation();
            UIManager.Instance.GetTeamMenuUi().BGMenuRoot.CloseAnimation();
            return base.OnHome();
        }

        /// <summary>ボタン別のチーム情報処理用のAPIを実行する.</summary>
        /// <returns>WebApiをたたいたときはtrue</returns>
        private bool KickListBalloonApi()
        {
            // Withdraw and Reject both build TeamTeamIdRequestPlayerIdReject with the team id and
            // the selected player id. Permit builds TeamTeamIdAccept, and Profile builds
            // PlayerPlayerId. ManageMember and Invalid build nothing, so the method returns false
            // for them.
            WebApi.AppWebApi api = null;
            switch (this.selectedBalloonButtonId)
            {
                case BalloonButtonId.Withdraw: // 招待を取り消す.
                case BalloonButtonId.Reject: // 申請を拒否する.
                    api = new WebApi.TeamTeamIdRequestPlayerIdReject(Machikoro.MachikoroClient.ViewModel.MyTeamId, this.selectedMemberData.Id);
                    break;
                case BalloonButtonId.Permit: // 申請を許可する.
                    api = new WebApi.TeamTeamIdAccept(Machikoro.MachikoroClient.ViewModel.MyTeamId, this.selectedMemberData.Id);
                    break;
                case BalloonButtonId.Profile: // プロフィールを取得する.
                    api = new WebApi.PlayerPlayerId(this.selectedMemberData.Id);
                    break;
                default:
                    break;
            }
            // True only when a request was built and ExecWebApi started it.
            return api != null && this.ExecWebApi(api);
        }

        /// <summary>
        /// Always sets exactly one out flag: Profile sets openPlayerProfile, and every other id
        /// sets openMessageWindow.
        /// </summary>
        private void OnEndListBalloonApi(WebApi.WebApiBase api, out bool openMessageWindow, out bool openPlayerProfile)
        {
            if (selectedBalloonButtonId == BalloonButtonId.Profile) // プロフィール表示.
            {
                // プレイヤープロフィール.
                var vmdl = UiSceneView.GetViewModel<PlayerProfileViewModel>(26);
                // Builds the profile scene from MachikoroClient.ViewModel.PlayerProfile. isPush is
                // false for the viewer's own profile, and detail info is always hidden here.
                var profile = Machikoro.MachikoroClient.ViewModel.PlayerProfile;
                bool isPush = !profile.IsMyProfile;
                bool isHideDetailInfo = true;
                vmdl.Setup(profile, ProfileType.HomeProfile, isPush, isHideDetailInfo);
                EngineSingleton<UiSceneManager>.Instance.CreateScene(26, SceneId);
                openMessageWindow = false;
                openPlayerProfile = true;
            }
            else
            {
                // The tab is reloaded before the result popup so the list already matches the
                // model. OnStateCommonMessage can then check dataList for an empty tab.
                SetTabType(this.tabType);
                OpenListBalloonAfterApiMessageWindow();
                openMessageWindow = true;
                openPlayerProfile = false;
            }
        }

        private void OpenListBalloon(UnityEngine.GameObject target)
        {
            var info = new ListBalloonInfo();
            // The balloon is placed at the world position of the clicked row's object.
            info.WorldPos = target.transform.position;
            info.ButtonInfos = this.CreateBalloonButtonInfos();

            var baloonMenu = UIManager.Instance.GetGlobalMenuUi().ListBalloon;
            baloonMenu.ShowMenu(info);
        }

        private ListBalloonButtonInfo[] CreateBalloonButtonInfos()
        {
            switch (this.tabType)
            {
                case UI.TeamMemberListRoot.ETeamTabType.Member:
                    return CreateBalloonButtonInfosForMember();
                case UI.TeamMemberListRoot.ETeamTabType.Invited:
                    return CreateBalloonButtonInfosForInvited();
                case UI.TeamMemberListRoot.ETeamTabType.Requested:
                    return CreateBalloonButtonInfosForRequesting();
            }
            return null;
        }

        /// <summary>
        /// メンバー.
        /// </summary>
        private ListBalloonButtonInfo[] CreateBalloonButtonInfosForMember()
        {
            // Profile is always first, and the viewer's own row gets only Profile. For other rows
            // only a Leader also gets ManageMember; a SubLeader clicking another member, for
            // example, sees Profile alone.
            var model = Machikoro.MachikoroClient.ViewModel;

            var list = new System.Collections.Generic.List<ListBalloonButtonInfo>
            {
                balloonButtonInfos[(int)BalloonButtonId.Profile],
            };

            // 自分ならプロフィールのみ.
            if (this.selectedMemberData.IsMyData)
            {
                return list.ToArray();
            }

            switch (model.MyTeam.MyMemberStatus)
            {
                case Machikoro.TeamMemberStatus.Member:
                    break;
                case Machikoro.TeamMemberStatus.Leader:
                    list.Add(balloonButtonInfos[(int)BalloonButtonId.ManageMember]);
                    break;
                case Machikoro.TeamMemberStatus.SubLeader:
                    break;
            }

            return list.ToArray();
        }

        /// <summary>
        /// 招待中.
        /// </summary>
        private ListBalloonButtonInfo[] CreateBalloonButtonInfosForInvited()
        {
            // SubLeader or Leader viewers get Withdraw after Profile. A Member viewer, or the
            // viewer's own row, gets Profile only.
            var model = Machikoro.MachikoroClient.ViewModel;

            var list = new System.Collections.Generic.List<ListBalloonButtonInfo>
            {
                balloonButtonInfos[(int)BalloonButtonId.Profile],
            };

            // 自分ならプロフィールのみ.
            if (this.selectedMemberData.IsMyData)
            {
                return list.ToArray();
            }

            switch (model.MyTeam.MyMemberStatus)
            {
                case Machikoro.TeamMemberStatus.Member:
                    break;
                case Machikoro.TeamMemberStatus.SubLeader:
                case Machikoro.TeamMemberStatus.Leader:
                    list.Add(balloonButtonInfos[(int)BalloonButtonId.Withdraw]);
                    break;
            }

            return list.ToArray();
        }

        /// <summary>
        /// 申請中.
        /// </summary>
        private ListBalloonButtonInfo[] CreateBalloonButtonInfosForRequesting()
        {
            // SubLeader or Leader viewers get Permit and then Reject after Profile. Otherwise only
            // Profile is offered.
            var model = Machikoro.MachikoroClient.ViewModel;

            var list = new System.Collections.Generic.List<ListBalloonButtonInfo>
            {
                balloonButtonInfos[(int)BalloonButtonId.Profile],
            };

            // 自分ならプロフィールのみ.
            if (this.selectedMemberData.IsMyData)
            {
                return list.ToArray();
            }

            switch (model.MyTeam.MyMemberStatus)
            {
                case Machikoro.TeamMemberStatus.Member:
                    break;
                case Machikoro.TeamMemberStatus.SubLeader:
                case Machikoro.TeamMemberStatus.Leader:
                    list.Add(balloonButtonInfos[(int)BalloonButtonId.Permit]);
                    list.Add(balloonButtonInfos[(int)BalloonButtonId.Reject]);
                    break;
            }

            return list.ToArray();
        }

        private void OpenListBalloonConfirmWindow()
        {
            // Only Withdraw, Permit and Reject have a confirm text. Any other id returns without a
            // popup and without disabling the buttons.
            var body = string.Empty;
            var text = ResourceManager.CommonTextTable;
            switch (this.selectedBalloonButtonId)
            {
                case BalloonButtonId.Withdraw:
                    body = text.GetFormatText("TeamInviteCancelConfirm", this.selectedMemberData.Name);
                    break;
                case BalloonButtonId.Permit:
                    body = text.GetFormatText("TeamPermitConfirm", this.selectedMemberData.Name);
                    break;
                case BalloonButtonId.Reject:
                    body = text.GetFormatText("TeamRejectConfirm", this.selectedMemberData.Name);
                    break;
                default:
                    return;
            }

            var windowInfo = new PopUpInfo(EPopUpLayout.Button2, body);
            UIManager.Instance.ShowPopUpWindow(windowInfo);

            // The buttons stay disabled until OnStateListBalloonConfirm, OnStateApiListBalloon or
            // a later return handler re-enables them.
            this.memberMenu.SetAllButtonInterracterble(false);
        }

        private void OpenListBalloonAfterApiMessageWindow()
        {
            // Shows the one-button result popup with the selected player's name. Ids other than
            // the three actions show nothing.
            var body = string.Empty;
            var text = ResourceManager.CommonTextTable;
            switch (this.selectedBalloonButtonId)
            {
                case BalloonButtonId.Withdraw:
                    body = text.GetFormatText("CancelTeamInviteCompletion", this.selectedMemberData.Name);
                    break;
                case BalloonButtonId.Permit:
                    body = text.GetFormatText("TeamPermitInfomation", this.selectedMemberData.Name);
                    break;
                case BalloonButtonId.Reject:
                    body = text.GetFormatText("TeamRejectInfomation", this.selectedMemberData.Name);
                    break;
                default:
                    return;
            }

            var windowInfo = new PopUpInfo(EPopUpLayout.Button1, body);
            UIManager.Instance.ShowPopUpWindow(windowInfo);
        }
    }
}
