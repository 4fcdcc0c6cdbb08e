/*
 * Runs the friend-room list screen. It shows rooms found by a search, checks the joining cost of
 * the chosen room against the player's stamina, hearts or diamonds, asks for confirmation, and
 * joins through a web API task. All flow goes through currentState: OnButtonClicked sets it, and
 * UpdateState advances it once per Tick while this scene is on top, reading popup answers and the
 * current API task. A shortfall state waits for its error popup and may open the matching shop
 * scene; a confirmed join moves to the quest info scene. Input is accepted only in the None and
 * ConfirmJoinRoom states.
 */
using Machikoro;
using UI;
using WebApi;

namespace UiScene
{
    //----------------------------------------------------
    /// <summary>
    /// ローカル対戦ルーム選択メニューのビュー
    /// </summary>
    public class BattleMenuRoomListView : HeaderMenuViewBase
    {

        //----------------------------------------------------
        //ステート
        private enum State
        {
            Wait,
            None,
            RefreshRoomList,
            RefreshRoomListFailed,
            /// <summary>
            /// Each of the three NotEnough states waits for the error popup for its resource and
            /// then returns to None.
            /// </summary>
            NotEnoughStamina,
            NotEnoughHeart,
            NotEnoughDiamond,
            /// <summary>
            /// ConfirmJoinRoom waits for the Yes/No popup, and JoinRoom reads the result of the
            /// join API task.
            /// </summary>
            ConfirmJoinRoom,
            JoinRoom,
            JoinRoomFailed,
            End,
        }


        //----------------------------------------------------
        //パラメータ
        private BattleMenuRoomListViewModel viewModel;
        private UI.BattleMenuUi battleMenu;
        /// <summary>
        /// When true, FadeOut also waits for the quest group select and background animations to
        /// stop before it finishes; FadeIn resets it to false.
        /// </summary>
        private bool isModeBack;
        private State currentState;

        //----------------------------------------------------
        //UISceneViewModel実装
        protected override bool Init(bool isFirstFrame)
        {
            viewModel = GetViewModel<BattleMenuRoomListViewModel>();

            battleMenu = EngineSingleton<UIManager>.Instance.GetBattleMenuUi();

            // PrevSceneId is fixed to the password input scene here instead of being taken from
            // the scene that opened this one.
            PrevSceneId = (int)UiSceneId.BattleMenuRoomPasswordInput;

            return true;
        }

        protected override bool FadeIn(bool isFirstFrame)
        {
            // The list is refilled from the latest search result before enableButtons passes it to
            // the room list UI, so these two calls must stay in this order.
            viewModel.UpdateRoomList();
            enableButtons();
            // None is the idle state in which clicks are accepted.
            currentState = State.None;

            //----------------------------------------------------
            //CommonMenuからタイトル部品の呼び出し
            UI.CommonMenuUi common = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();
            if (common != null)
            {
                common.TitleMenuRoot.SetTitle(ResourceManager.CommonTextTable.GetText("MissionConvergeFriend"));
                common.TitleMenuRoot.ShowMenu(isFirstFrame: false, updateLabels: false);
            }

            isModeBack = false;

            // FadeIn finishes in one frame and does not wait for any animation.
            return true;
        }

        protected override void OnTopSceneChanged(bool isTopScene)
        {
            // When this scene becomes top again the global header is shown; nothing here hides it
            // when the scene loses the top.
            if (isTopScene)
            {
                var globalmenu = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
                if (globalmenu != null)
                {
                    globalmenu.HeaderMenuRoot.ShowMenu(isFirstFrame: false);
                }
            }
        }

        protected override void Tick(bool isFirstFrame)
        {
            // UpdateState runs only while this scene is on top, so state handling pauses while a
            // child scene, such as a shop screen, is in front.
            if (!IsTopScene)
            {
                return;
            }

            UpdateState();
        }

        protected override bool FadeOut(bool isFirstFrame)
        {

            if (isFirstFrame)
            {
                // The first frame hides the room list, the header and the title, then returns
                // false; a later frame finishes at once unless isModeBack is set.
                battleMenu.ConvergeFriend.Hide();
                UI.GlobalMenuUi global = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
                if (global != null)
                {
                    global.HeaderMenuRoot.HideMenu();
                }

                UI.CommonMenuUi common = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();
                if (common != null)
                {
                    common.TitleMenuRoot.HideMenu(updateLabels: false);
                }
                return false;
            }
            else
            {
                if (isModeBack)
                {
                    if (battleMenu.QuestGroupSelect.IsPlaying() || battleMenu.BG.IsPlaying())
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        public override void Uninit() {

            //Close中にも表示が戻ってしまい残るので、強制的に非表示とする
            if (battleMenu.ConvergeFriend != null) {
                battleMenu.ConvergeFriend.Hide();
            }
            // Uninit hides the whole battle menu, not only the room list.
            battleMenu.Hide();
        
            UI.GlobalMenuUi global = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
            if (global != null) {
                global.HeaderMenuRoot.HideMenu();
            }

        }

        //----------------------------------------------------
        //ユーザー入力

        public override bool OnButtonClicked(ButtonBase buttonPressed)
        {

            //演出状態に左右される処理はスキップさせる
            if (currentState != State.None && currentState != State.ConfirmJoinRoom)
            {
                // Clicks outside None and ConfirmJoinRoom are consumed, so no second request
                // starts while an API call or an error popup is pending.
                return true;
            }

            if (base.OnButtonClicked(buttonPressed))
            {
                return true;
            }

            switch (buttonPressed.ButtonID)
            {

                case EButtonID.BattleMenuConvergeFriendIcon:
                    {
                        AudioManager.PlaySystemSound((int)Sound.SeId.SE_04);

                        var roomButton = buttonPressed.GetComponent<UI.BattleMenuFriendBattleRoomListButton>();
                        if (roomButton != null)
                        {
                            // The button index goes straight into SearchRoomList, so the UI rows
                            // and viewModel.SearchRoomList must stay in step; enableButtons passes
                            // that same list to the UI.
                            int index = roomButton.GetIndex();
                            PhotonRoom.SearchRoomInfo info = viewModel.SearchRoomList[index];
                            QuestData data = ResourceManager.QuestDatabase.GetQuest(info.QuestId);

                            //スタミナチェック
                            if (data.CostType == ItemType.Stamina)
                            {
                                int curStamina      = MachikoroClient.ViewModel.PlayerInfo.Stamina;
                                int requireStimina  = data.Cost.num;

                                //クエスト消費スタミナ減少スケジュールが発動中なら、減らす
                                if (MachikoroClient.ViewModel.ScheduleBuffEffect.IsStaminaReduceEffected)
                                {
                                    // Only stamina costs go through the scheduled reduction; heart
                                    // and diamond costs are compared exactly as listed.
                                    requireStimina = MachikoroClient.ViewModel.ScheduleBuffEffect.ReducedStamina(requireStimina);
                                }

                                // The comparison is strictly greater, so holding exactly the
                                // required amount is enough: a cost of 5 with 5 stamina passes.
                                if (requireStimina > curStamina)
                                {
                                    // The state is set before the popup opens so the next Tick
                                    // routes to ExecNotEnoughStamina, which waits for the popup's
                                    // answer.
                                    currentState = State.NotEnoughStamina;

                                    //スタミナ不足のメッセージ
                                    string window_message = ResourceManager.CommonTextTable.GetText("MissionError3");
                                    StartMessage(window_message, MessageButtonType.YesNo, MessageErrorType.Error);
                                    return true;
                                }
                            }
                            //ハートチェック
                            else if (data.CostType == ItemType.Heart)
                            {
                                int curHeart = MachikoroClient.ViewModel.PlayerInfo.Heart;
                                if (data.Cost.num > curHeart)
                                {
                                    currentState = State.NotEnoughHeart;

                                    //ハート不足のメッセージ
                                    string window_message = ResourceManager.CommonTextTable.GetText("MissionError");
                                    StartMessage(window_message, MessageButtonType.YesNo, MessageErrorType.Error);
                                    return true;
                                }
                            }
                            else if (data.CostType == ItemType.Diamond)
                            {
                                int curDiamond = MachikoroClient.ViewModel.PlayerInfo.Diamond;
                                if (data.Cost.num > curDiamond)
                                {
                                    currentState = State.NotEnoughDiamond;

                                    //ダイヤ不足のメッセージ
                                    string window_message = ResourceManager.CommonTextTable.GetText("MissionError2");
                                    StartMessage(window_message, MessageButtonType.YesNo, MessageErrorType.Error);
                                    return true;
                                }
                            }

                            // Reached when the cost is affordable, or when the cost type is none
                            // of the three checked types.
                            string roomHolder = info.MasterName;
                            string message = ResourceManager.CommonTextTable.GetFormatText("ConvergeFriendQuestion", roomHolder);

                            StartMessage(message, MessageButtonType.YesNo, MessageErrorType.None);
                            // List input is disabled while the confirm popup is up; UpdateState
                            // turns it back on once the popup closes, whatever the answer.
                            battleMenu.ConvergeFriend.SetEnableInput(false);
                            // The room name is stored now because ApiTaskJoinFriendRoom reads
                            // RoomName later, after Yes is chosen.
                            viewModel.SelectRoom(info.RoomName);
                            currentState = State.ConfirmJoinRoom;
                        }
                    }
                    // Returns true even when the room button component is missing, so the click is
                    // consumed either way.
                    return true;

                case EButtonID.BattleMenuSearchButton:
                    {
                        AudioManager.PlaySystemSound((int)Sound.SeId.SE_04);
                        // ApiRefreshRoomList disables the header and list input before starting
                        // the task, and OnRefreshRoomList turns them back on.
                        ApiRefreshRoomList();
                    }
                    return true;
            }

            return false;
        }

        public override bool OnButtonHeld(ButtonBase buttonPressed)
        {
            return false;
        }


        //----------------------------------------------------
        //ステート制御

        private void UpdateState()
        {
            // Each case either waits by leaving the state unchanged or moves on. RefreshRoomList
            // and JoinRoom are set only after ExecWebApiTask accepts a task, and their handlers
            // read WebApiManager.WebApiTask for the outcome.
            switch (currentState)
            {
                case State.None:
                    break;

                case State.RefreshRoomList:
                    OnRefreshRoomList();
                    break;

                case State.NotEnoughStamina:
                    ExecNotEnoughStamina();
                    break;

                case State.NotEnoughHeart:
                    ExecNotEnoughHeart();
                    break;

                case State.NotEnoughDiamond:
                    ExecNotEnoughDiamond();
                    break;

                case State.ConfirmJoinRoom:
                    // Polling continues every frame while the Normal popup is still up, with the
                    // state left at ConfirmJoinRoom.
                    if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(UI.PopUpWindowType.Normal))
                    {
                        //メッセージウィンドウの応答待ち
                        break;
                    }
                    else
                    {
                        battleMenu.ConvergeFriend.SetEnableInput(true);
                        //OKが押された
                        bool isYesButtonPressed = (EngineSingleton<UIManager>.Instance.GetPopUpWindowButtonID(UI.PopUpWindowType.Normal) == EButtonID.Common_Window_Yes);
                        if (isYesButtonPressed)
                        {
                            if (ApiJoinRoom())
                            {   
                                currentState = State.JoinRoom;
                            }
                        }
                        //キャンセルされた
                        else {
                            // Any answer other than Yes, including No, returns to the idle state.
                            currentState = State.None;
                        }
                    }
                    break;

                case State.JoinRoom:
                    OnJoinRoom();
                    break;

                case State.RefreshRoomListFailed:
                case State.JoinRoomFailed:
                    // The failure states fall back to None on the next Tick, with no further
                    // handling.
                    currentState = State.None;
                    break;
                default:
                    break;
            }
        }


        //----------------------------------------------------
        //内部メソッド

        private void enableButtons()
        {
            // Passes the current SearchRoomList to the room list UI, shows it with input enabled,
            // and shows the header. Called after fade-in, after a refresh, and after a failed
            // join.
            battleMenu.ConvergeFriend.SetListData(viewModel.SearchRoomList);
            battleMenu.ConvergeFriend.Show();
            battleMenu.ConvergeFriend.SetEnableInput(true);
            UI.GlobalMenuUi global = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
            if (global != null)
            {
                global.HeaderMenuRoot.ShowMenu(isFirstFrame: false);
            }
        }

        /// <summary>
        /// Counterpart of enableButtons used before a search: it hides the header and blocks list
        /// input but leaves the list visible.
        /// </summary>
        private void disableButtons()
        {
            UI.GlobalMenuUi global = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
            if (global != null)
            {
                global.HeaderMenuRoot.HideMenu();
            }

            battleMenu.ConvergeFriend.SetEnableInput(false);
        }

        /// <summary>
        /// Starts the room search task that the view model builds from the stored passcode. Only
        /// when ExecWebApiTask accepts the task does the state become RefreshRoomList, so that
        /// OnRefreshRoomList rebuilds the list.
        /// </summary>
        private bool ApiRefreshRoomList()
        {
            //メニュー制御
            disableButtons();

            //APIの実行
            SearchFriendRoomTask task = viewModel.ApiTaskSearchFriendRoom();
            if (ExecWebApiTask(task))
            {
                currentState = State.RefreshRoomList;
                return true;
            }

            return false;
        }

        
        /// <summary>
        /// Rebuilds and re-shows the list whatever the task outcome; the rows come from
        /// PhotonRoom's SearchRoomResult through UpdateRoomList, not from the task object.
        /// </summary>
        private void OnRefreshRoomList() {

            var nowTask = WebApi.WebApiManager.WebApiTask;
            if (nowTask != null && nowTask.IsSucceeded) {
            }

        
            viewModel.UpdateRoomList();


            enableButtons();
            currentState = State.None;
        }


        /// <summary>
        /// Runs on each Tick in NotEnoughStamina. While the Error popup is shown it returns and
        /// keeps the state. Once the popup closes, Yes opens the stamina shop as a child of this
        /// scene, and every answer returns the state to None.
        /// </summary>
        private void ExecNotEnoughStamina()
        {
            //別のウィンドウが表示中なら待つ
            if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(UI.PopUpWindowType.Error))
            {
                return;
            }

            //OKボタンが押されたか
            bool isYesButtonClicked = (EngineSingleton<UIManager>.Instance.GetPopUpWindowButtonID(UI.PopUpWindowType.Error) == EButtonID.Common_Window_Yes);

            if (isYesButtonClicked)
            {
                //購入画面へ遷移
                var vm = GetViewModel<ShopMenuStaminaViewModel>((int)UiSceneId.ShopMenuStamina);
                // The shop receives this scene's ID through Setup, and CreateScene also uses it as
                // the parent.
                vm.Setup(this.SceneId);

                //シーンの追加
                EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.ShopMenuStamina, this.SceneId);
            }

            // Set right after the shop scene is created, so this view is already idle when it is
            // on top again.
            currentState = State.None;

            return;
        }

        /// <summary>
        /// Same flow as ExecNotEnoughStamina, but it opens the heart shop scene.
        /// </summary>
        private void ExecNotEnoughHeart()
        {
            //別のウィンドウが表示中なら待つ
            if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(UI.PopUpWindowType.Error))
            {
                return;
            }

            //OKボタンが押されたか
            bool isYesButtonClicked = (EngineSingleton<UIManager>.Instance.GetPopUpWindowButtonID(UI.PopUpWindowType.Error) == EButtonID.Common_Window_Yes);

            if (isYesButtonClicked)
            {
                //購入画面へ遷移
                var vm = GetViewModel<ShopMenuHeartViewModel>((int)UiSceneId.ShopMenuHeart);
                vm.Setup(this.SceneId);

                //シーンの追加
                EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.ShopMenuHeart, this.SceneId);
            }

            currentState = State.None;

            return;
        }

        /// <summary>
        /// Same flow as ExecNotEnoughStamina, but it opens the diamond shop scene.
        /// </summary>
        private void ExecNotEnoughDiamond()
        {
            //別のウィンドウが表示中なら待つ
            if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(UI.PopUpWindowType.Error))
            {
                return;
            }

            //OKボタンが押されたか
            bool isYesButtonClicked = (EngineSingleton<UIManager>.Instance.GetPopUpWindowButtonID(UI.PopUpWindowType.Error) == EButtonID.Common_Window_Yes);

            if (isYesButtonClicked)
            {
                //購入画面へ遷移
                var vm = GetViewModel<ShopMenuDiamondViewModel>((int)UiSceneId.ShopMenuDiamond);
                vm.Setup(this.SceneId);

                //シーンの追加
                EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.ShopMenuDiamond, this.SceneId);
            }

            currentState = State.None;

            return;
        }

        /// <summary>
        /// Hides the header and blocks list input before starting the join task. It returns whether
        /// ExecWebApiTask accepted the task, which decides whether UpdateState moves to JoinRoom.
        /// </summary>
        private bool ApiJoinRoom()
        {
            var global = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
            if (global != null)
            {
                global.HeaderMenuRoot.HideMenu();
            }

            battleMenu.ConvergeFriend.SetEnableInput(false);

            JoinFriendRoomTask task = viewModel.ApiTaskJoinFriendRoom();
            if (ExecWebApiTask(task))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// On success, sets End, a state UpdateState does not act on and OnButtonClicked rejects,
        /// so no input is taken while the scene changes. It prepares quest info with the quest
        /// group select scene as its previous scene and the current deck index, then changes scene
        /// without resetting scenes. On failure, the list is re-enabled and the state returns to
        /// None.
        /// </summary>
        private void OnJoinRoom()
        {
            var nowTask = WebApi.WebApiManager.WebApiTask;
            if (nowTask != null && nowTask.IsSucceeded)
            {
                currentState = State.End;

                // The local viewModel declared below hides the field of the same name; it is the
                // quest info view model, not the room list one.
                int prevQuestGroupScene = (int)UiSceneId.BattleMenuQuestGroupSelect;
                int nextSceneId = (int)UiSceneId.BattleMenuQuestInfo;
                int nextDeckIndex = MachikoroClient.ViewModel.CurrentDeckIndex;

                var viewModel = GetViewModel<BattleMenuQuestInfoViewModel>(nextSceneId);
                viewModel.SetupOnJoin(prevQuestGroupScene, nextDeckIndex);

                ChangeNextScene(nextSceneId, resetsScene: false);
            }
            else {
                enableButtons();
                currentState = State.None;
            }
        }

    }

}
