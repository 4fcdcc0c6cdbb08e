/*
 * Runs the battle-menu quest-select screen as a per-frame state machine over the shared
 * BattleMenuUi's QuestSelect panel. Init grabs the view model and the UI. FadeIn shows the list
 * for the view model's group and quest with scrolling locked, sets the header and title, may show
 * ranking help, and after a 0.5 s delay enters State.None. A quest-row click checks stamina, heart
 * or diamond cost. The click then either flags the view model to start the quest, opens the
 * matching scene for ranking team battles, or shows a Yes/No shortage message. Tick acts only
 * while this scene is on top. It consumes the start flag through OnSelectQuest, which opens quest
 * info, passcode input or a partner-room join. Tick also turns shortage answers into shop scenes.
 * FadeOut plays the end animation and waits for it to finish.
 */
using UnityEngine;
using Machikoro;
using UI;

namespace UiScene
{
    /// <summary>
    /// バトルメニュー、クエストセレクトのビュークラス
    /// </summary>
    public class BattleMenuQuestSelectView : HeaderMenuViewBase
    {
        /// <summary>
        /// Fetched on Init's first frame. Quest group, quest ID, selected button index, matching
        /// type and the start flag are all read and written through it.
        /// </summary>
        protected BattleMenuQuestSelectViewModel viewModel;

        /// <summary>メニューUi</summary>
        protected UI.BattleMenuUi battleMenu;


        /// <summary>ビューの状態</summary>
        private enum State
        {
            /// <summary>開始中</summary>
            Start = 0,
            /// <summary>待機中</summary>
            None,

            /// <summary>クエスト開始リクエスト中</summary>
            StartQuestReq,

            /// <summary>スタミナ不足中</summary>
            NotEnoughStamina,

            /// <summary>ハート不足中</summary>
            NotEnoughHeart,

            /// <summary>ダイヤ不足中</summary>
            NotEnoughDiamond,

            /// <summary>ショップ遷移待ち中</summary>
            ShopWaiting,

            /// <summary>パートナールーム参加中</summary>
            JoiningPartnerRoom,

            /// <summary>すごろく部屋作成中</summary>
            CreatingLegacyRoom,
        }
        /// <summary>
        /// Tick dispatches on this state, and OnButtonClicked accepts input only in None and the
        /// three shortage states.
        /// </summary>
        private State state;

        /// <summary>画面終了時の状態</summary>
        private enum EndState
        {
            /// <summary>未指定</summary>
            None = 0,
            /// <summary>画面終了アニメ終了待ち</summary>
            QuitAnimWait,
            /// <summary>終了待ち</summary>
            EndWait,
            /// <summary>終了</summary>
            End,
        }
        /// <summary>
        /// Tracks FadeOut's progress once the end animation has started.
        /// </summary>
        private EndState endState;

        /// <summary>
        /// The remaining FadeIn delay in seconds, reduced by Engine.GameDeltaTime each frame.
        /// </summary>
        private float waitTime;



        /// <summary>
        /// 初期化.遷移直後・遷移直前に処理がある場合はこちらで.
        /// callbackの直後に1度だけ呼ばれる.
        /// </summary>
        /// <param name="isFirstFrame">初回 = true. 初回の場合はエフェクトを掛けない.</param>
        /// <returns>このフレームで処理が完了した場合は true.</returns>
        protected override bool Init(bool isFirstFrame)
        {
            // Only the first call does any work, and every call reports completion at once.
            if (isFirstFrame)
            {
                viewModel = GetViewModel<BattleMenuQuestSelectViewModel>();

                battleMenu = EngineSingleton<UIManager>.Instance.GetBattleMenuUi();
                endState = EndState.None;
            }
            return true;
        }

        /// <summary>
        /// フェードイン中. エフェクトが無い場合は何もしない.
        /// </summary>
        /// <param name="isFirstFrame">初回 = true. 初回の場合はエフェクトを掛けない.</param>
        /// <returns>このフレームで処理が完了した場合は true.</returns>
        protected override bool FadeIn(bool isFirstFrame)
        {
            // The first frame sets everything up and returns false, so the delay below runs on the
            // following frames.
            if (isFirstFrame)
            {
                // 初回フレームの処理

                PrevSceneId = viewModel.PrevUiSceneId;
                int groupId = viewModel.QuestGroupId;
                QuestGroup questGroup = QuestTypeUtil.GroupIdToQuestGroup(groupId);

                QuestData questData = ResourceManager.QuestDatabase.GetQuest(viewModel.QuestId);
                // Falls back to BattleMode.None for an unknown quest. The mode is used only for
                // the ranking or friend battle subtitle.
                BattleMode battleMode = questData != null ? questData.BattleMode : BattleMode.None;


                // While in State.Start, OnButtonClicked swallows every button and Tick matches no
                // case, until FadeIn finishes.
                state = State.Start;
                battleMenu.QuestSelect.Show(viewModel.QuestGroupId, viewModel.QuestId);

                //スクロール操作できないように設定
                battleMenu.QuestSelect.SetScrollEnabled(false);


                GlobalMenuUi globalMenu = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
                if (globalMenu != null)
                {
                    globalMenu.HeaderMenuRoot.ShowMenu(false);
                }

                CommonMenuUi common = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();
                if(common != null)
                {
                    QuestGroupData questGroupData = ResourceManager.QuestDatabase.GetQuestGroup(groupId);

                    common.TitleMenuRoot.SetTitle(ResourceManager.CommonTextTable.GetText("QuestTittleMapSelect"));
                    // Ranking and friend battle groups get the title style with a subtitle, filled
                    // with the battle-mode text.
                    bool isBattleTitleType = QuestTypeUtil.IsRankingBattle(questGroup) || QuestTypeUtil.IsFriendBattle(questGroup);
                    common.TitleMenuRoot.ShowMenu(false, isBattleTitleType);
                    if(isBattleTitleType)
                    {
                        string subTitle = QuestTextManager.GetBattleModeText(battleMode);
                        common.TitleMenuRoot.SetSubTitle(subTitle);
                    }
                }


                // The delay before input is allowed. For example, at a steady 1/60 s per frame, it
                // takes about 30 frames to reach zero.
                waitTime = 0.5f;

                // ヘルプ表示
                HelpFlags help = HelpFlags.None;
                string textCommonId = null;

                GameConfig config = MachikoroClient.GameConfig;
                // Only ranking groups pick a help flag, chosen by comparing the group ID with four
                // configured group IDs. Any other group or unmatched ID leaves help at None.
                switch (questGroup)
                {
                    case QuestGroup.Ranking:
                        if (groupId == config.RankingBattleBeginnerGroupId)
                        {
                            help = HelpFlags.Rank1v1EasyList;
                            textCommonId = "SceneTips_RankingBattle_1vs1Limited";
                        }
                        else if (groupId == config.RankingBattleSinglesGroupId)
                        {
                            help = HelpFlags.Rank1v1List;
                            textCommonId = "SceneTips_RankingBattle_1vs1";
                        }
                        else if (groupId == config.RankingBattleDoublesGroupId)
                        {
                            help = HelpFlags.Rank2v2List;
                            textCommonId = "SceneTips_RankingBattle_2vs2";
                        }
                        else if (groupId == config.RankingBattleFourPlayersGroupId)
                        {
                            help = HelpFlags.Rank4pList;
                            textCommonId = "SceneTips_RankingBattle_4p";
                        }
                        break;
                }

                // Help is shown only when a flag was chosen and TutorialManager.ShowsHelp returns
                // true for it.
                if (help != HelpFlags.None && EngineSingleton<TutorialManager>.Instance.ShowsHelp(help))
                {
                    EngineSingleton<TutorialManager>.Instance.ShowHelp(textCommonId, help);
                }
                return false;
            }


            // ディレイ中
            if(waitTime > 0)
            {
                // The frame on which waitTime is already <= 0 falls through to finish FadeIn,
                // setting State.None and applying IsInputEnabled to scrolling.
                waitTime -= Engine.GameDeltaTime;
                return false;
            }

            // 終了
            state = State.None;

            // スクロール操作可能に
            battleMenu.QuestSelect.SetScrollEnabled(viewModel.IsInputEnabled);
            return true;
        }

        /// <summary>
        /// While another scene covers this one, scrolling is locked. On return, the header stays
        /// hidden and scrolling is restored only if the screen is idle. The matching type is also
        /// refreshed, so a choice made in the matching scene is seen by the next OnSelectQuest.
        /// </summary>
        protected override void OnTopSceneChanged(bool isTopScene)
        {
            if (isTopScene)
            {
                GlobalMenuUi globalMenu = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
                if (globalMenu != null)
                {
                    globalMenu.HeaderMenuRoot.ShowMenu(false);
                }

                // 上画面から戻った
                if (state == BattleMenuQuestSelectView.State.None)
                {
                    // スクロール操作可能に
                    battleMenu.QuestSelect.SetScrollEnabled(viewModel.IsInputEnabled);
                }

                //独自対人から復帰した場合は対戦形式の選択情報をアップデートしておく
                viewModel.UpdateSelectMachingType();
            }
            else
            {
                battleMenu.QuestSelect.SetScrollEnabled(false);
            }
        }

        /// <summary>
        /// シーンの更新
        /// </summary>
        protected override void Tick(bool isFirstFrame)
        {
            // Covered scenes skip the whole state machine, so popups and shop scenes pause these
            // transitions.
            if (IsTopScene == false)
            {
                return;
            }
            switch (state)
            {
                // 待機中
                case State.None:
                    //クエスト開始時の検索
                    battleMenu.QuestSelect.SetScrollEnabled(viewModel.IsInputEnabled);
                    // The flag is set, for example, by CheckCanStartQuest. The state moves to
                    // StartQuestReq before OnSelectQuest so that OnSelectQuest can drop it back to
                    // None on a failed path. The flag is cleared afterwards so the start runs
                    // once.
                    if (viewModel.CanStartQuestInfo)
                    {
                        state = BattleMenuQuestSelectView.State.StartQuestReq;
                        OnSelectQuest();
                        viewModel.CanStartQuestInfo = false;
                    }
                    break;

                // スタミナ不足
                case State.NotEnoughStamina:
                    // Shortage states poll every frame until the error popup closes.
                    ExecNotEnoughStamina();
                    break;

                // ハート不足
                case State.NotEnoughHeart:
                    ExecNotEnoughHeart();
                    break;

                // ダイヤ不足
                case State.NotEnoughDiamond:
                    ExecNotEnoughDiamond();
                    break;

                // ショップ遷移待ち
                case State.ShopWaiting:
                    // スクロール操作可能に
                    battleMenu.QuestSelect.SetScrollEnabled(viewModel.IsInputEnabled);
                    // Reached once a shop scene opened by a shortage handler has closed and this
                    // scene is on top again; the screen returns to idle.
                    state = State.None;
                    break;

                // パートナールームへ参加中中
                case State.JoiningPartnerRoom:
                    // Runs on the first Tick in this state after the join request has started, and
                    // handles the join result.
                    OnJoinPartnerRoom();
                    break;
            }
        }

        /// <summary>
        /// フェードアウト中. エフェクトが無い場合は何もしない.
        /// </summary>
        /// <param name="isFirstFrame">初回 = true. 初回の場合はエフェクトを掛けない.</param>
        /// <returns>このフレームで処理が完了した場合は true.</returns>
        protected override bool FadeOut(bool isFirstFrame)
        {
            // The first frame starts the end animation, locks scrolling, hides the header and
            // title, and closes an open building window.
            if (isFirstFrame)
            {
                battleMenu.QuestSelect.StartEndAnimation();
                battleMenu.QuestSelect.SetScrollEnabled(false);
                endState = EndState.QuitAnimWait;
                GlobalMenuUi globalMenu = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
                if(globalMenu != null)
                {
                    globalMenu.HeaderMenuRoot.HideMenu();
                }

                CommonMenuUi common = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();
                if(common != null)
                {
                    common.TitleMenuRoot.HideMenu(false);
                }

                var building = EngineSingleton<UIManager>.Instance.GetBuildingWindow();
                if (building != null && !building.IsMenuComplete)
                {
                    building.HideMenu();
                }
                return false;
            }

            // QuitAnimWait holds until QuestSelect.IsPlaying() is false, then switches to End and
            // still returns false. The next frame hits the default case and completes, one frame
            // after the animation ends.
            switch(endState)
            {
                case EndState.QuitAnimWait:
                    if(battleMenu.QuestSelect.IsPlaying())
                    {
                        return false;
                    }

                    endState = EndState.End;
                    break;

                default:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 終了
        /// </summary>
        public override void Uninit()
        {
            // The building window, header and title are also hidden here. Note that the title is
            // hidden with true here but false in FadeOut.
            if (battleMenu.QuestSelect != null)
            {
                battleMenu.QuestSelect.Hide();
            }

            var building = EngineSingleton<UIManager>.Instance.GetBuildingWindow();
            if (building != null && !building.IsMenuComplete)
            {
                building.HideMenu();
            }

            GlobalMenuUi globalMenu = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
            if(globalMenu != null)
            {
                globalMenu.HeaderMenuRoot.HideMenu();
            }

            CommonMenuUi common = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();
            if(common != null)
            {
                common.TitleMenuRoot.HideMenu(true);
            }
        }

        /// <summary>
        /// ボタンが押された時
        /// </summary>
        /// <param name="buttonPressed">押されたボタン</param>
        public override bool OnButtonClicked(UI.ButtonBase buttonPressed)
        {
            // Buttons are swallowed (reported as handled) in Start, StartQuestReq, ShopWaiting,
            // JoiningPartnerRoom and CreatingLegacyRoom.
            if (state != State.None && state != State.NotEnoughDiamond && state != State.NotEnoughStamina && state != State.NotEnoughHeart)
            {
                return true;
            }

            var building = EngineSingleton<UIManager>.Instance.GetBuildingWindow();
            // While a building window is open, Back closes that window instead of going further.
            if (building != null && !building.IsMenuComplete && buttonPressed.ButtonID == EButtonID.Common_Back)
            {
                building.HideMenu();
                return true;
            }

            // Handler order: header menu first, then the quest list's own handler, then a guard
            // while the panel slides, then this screen's buttons.
            if (base.OnButtonClicked(buttonPressed)) //ヘッダー側のメニュー判定
            {
                return true;
            }

            // クエストリスト内の処理が用意されているのでそちらを呼ぶ
            BattleMenuQuestList list = getQuestList();

            // QuestListへの委譲メソッドが帰ってきたらクエスト名簿に関しては終了する
            if (list.OnButtonClicked(buttonPressed))
            {
                return true;
            }

            // 押された時に他のボタンを押された場合処理を終えるようにする
            if (battleMenu != null && battleMenu.QuestSelect != null)
            {
                // Clicks made while the panel is sliding are swallowed.
                if (battleMenu.QuestSelect.IsSliding())
                {
                    return true;
                }
            }

            switch (buttonPressed.ButtonID)
            {
                // クエスト報酬アイテム詳細ボタン
                case EButtonID.BattleMenuQuestDetail:
                    AudioManager.PlaySystemSound((int)Sound.SeId.SE_04, 1f, false);

                    // The detail button sits under a BattleMenuQuestRewardButton, whose
                    // ButtonIndex is mapped by the panel to a quest ID.
                    BattleMenuQuestRewardButton selectedQuestRewardButton = buttonPressed.GetComponentInParent<BattleMenuQuestRewardButton>();

                    int questId = battleMenu.QuestSelect.GetQuestId(selectedQuestRewardButton.ButtonIndex);

                    // 見えてるやつにさわらないように
                    battleMenu.QuestSelect.SetScrollEnabled(false);

                    BattleMenuRewardInfoViewModel model =
                        UiSceneView.GetViewModel<BattleMenuRewardInfoViewModel>((int)UiSceneId.BattleMenuRewardInfo);
                    model.Setup(questId);

                    // The reward info scene opens above this one. When it closes,
                    // OnTopSceneChanged restores scrolling.
                    EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.BattleMenuRewardInfo, SceneId, false);

                    return true;

                // クエストボタン
                case EButtonID.BattleMenuQuest0:
                    // The three visible quest rows map to button indexes 0 to 2.
                    CheckCanStartQuest(0);
                    return true;
                case EButtonID.BattleMenuQuest1:
                    CheckCanStartQuest(1);
                    return true;
                case EButtonID.BattleMenuQuest2:
                    CheckCanStartQuest(2);
                    return true;

                case EButtonID.Building_Type:
                    BattleMenuLandmark landmark = buttonPressed.GetComponent<BattleMenuLandmark>();
                    if (building != null)
                    {
                        building.ShowMenu(CardDetailBase.SoundMode.Anytime);
                        // A temporary card model is built from the landmark's card ID, so the
                        // building window can show its details with the landmark's price.
                        Machikoro.Model.CardModel card = new Machikoro.Model.CardModel()
                        {
                            id = 1,
                            card_id = landmark.CardData.Id
                        };
                        Machikoro.CardViewModel viewModel = new Machikoro.CardViewModel(card);
                        building.SetCard(viewModel, false, landmark.Price);
                    }
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// ボタンが押されている時
        /// </summary>
        /// <param name="buttonPressed">押されたボタン</param>
        public override bool OnButtonHeld(UI.ButtonBase buttonPressed)
        {
            return false;
        }

        /// <summary>
        /// クエスト名簿を取る
        /// </summary>
        /// <returns>クエスト名簿</returns>
        public virtual UI.BattleMenuQuestList getQuestList()
        {
            return battleMenu.QuestSelect.QuestList;
        }

        /// <summary>
        /// クエスト名簿からクエストが選ばれた時
        /// </summary>
        private bool SelectQuest()
        {
            // Uses the button index stored by CheckCanStartQuest. A quest ID <= 0 returns false
            // and does not change scenes.
            BattleMenuQuest battleMenu = this.battleMenu.QuestSelect;
            int questId = battleMenu.GetQuestId(viewModel.SelectedQuestButtonIndex);
            int deceIndex = MachikoroClient.ViewModel.CurrentDeckIndex;

            // とりあえず進行不能クエストが出てきたら良くないので ･････
            if (questId > 0)
            {
                int nextSceneId = (int)UiSceneId.BattleMenuQuestInfo;
                BattleMenuQuestInfoViewModel model =
                    UiSceneView.GetViewModel<BattleMenuQuestInfoViewModel>(nextSceneId);

                // Quest info is set up with this scene as its origin and the client's current deck
                // index.
                model.Setup(SceneId, questId, deceIndex);
                ChangeNextScene(nextSceneId);
                return true;
            }
            return false;
        }

        //BattleMenuQuestInfoDecISへ遷移
        private bool SelectRankingBattleQuest()
        {
            // Ranking battles other than two-on-two take the same path to the quest info scene.
            return SelectQuest();
        }

        //対戦形式選択画面へ遷移
        private bool ChangeInputPasscodeScene()
        {
            int nextSceneId = (int)UiSceneId.BattleMenuRoomPasswordInput;
            BattleMenuRoomPasswordInputViewModel model =
                UiSceneView.GetViewModel<BattleMenuRoomPasswordInputViewModel>(nextSceneId);
            PasscodeInputMode inputMode = PasscodeInputMode.CreateFriendRoom;
            // Reads viewModel.QuestId, which OnSelectQuest sets just before this is called.
            int questId = viewModel.QuestId;
            model.Setup(SceneId, inputMode, questId);

            ChangeNextScene(nextSceneId);
            return true;
        }

        //チーム用参加処理
        private bool JoinPartnerRoomForTeam()
        {
            var task = viewModel.ApiTaskPartnerRoomJoinForTeam();

            // A null task, or an ExecWebApiTask call that returns false, returns false and leaves
            // the state for the caller to reset to None.
            if (task != null && ExecWebApiTask(task))
            {
                state = State.JoiningPartnerRoom;
                return true;
            }
            return false;
        }
        //ランダム用参加処理
        private bool JoinPartnerRoomForRandom()
        {
            var task = viewModel.ApiPartnerRoomJoinForRandom();
            if (task != null && ExecWebApiTask(task))
            {
                state = State.JoiningPartnerRoom;
                return true;
            }
            return false;
        }
        private bool OnJoinPartnerRoom()
        {
            // The state is reset first, so a failed or foreign API result leaves the screen idle.
            // Success is read from the current WebApi only when it is a CoJoinPartnerRoom, and the
            // quest ID comes from the view model's join task.
            state = State.None;
            var api = WebApi.WebApiManager.WebApi as WebApi.CoJoinPartnerRoom;
            if(api != null && api.IsSucceeded)
            {
                var task = viewModel.JoinPartnerRoomTask;
                int questId = task.QuestId;
                int deceIndex = MachikoroClient.ViewModel.CurrentDeckIndex;

                // とりあえず進行不能クエストが出てきたら良くないので ･････
                if (questId > 0)
                {
                    int nextSceneId = (int)UiSceneId.BattleMenuQuestInfo;
                    BattleMenuQuestInfoViewModel model =
                        UiSceneView.GetViewModel<BattleMenuQuestInfoViewModel>(nextSceneId);

                    model.Setup(SceneId, questId, deceIndex);
                    ChangeNextScene(nextSceneId);
                    return true;
                }
            }
            return false;
        }

        private bool CheckCanStartQuest(int selectButtonIndex)
        {
            // Scrolling is locked during the check. The shortage handlers and OnTopSceneChanged
            // restore it.
            this.battleMenu.QuestSelect.SetScrollEnabled(false);

            BattleMenuQuest battleMenu = this.battleMenu.QuestSelect;
            viewModel.SelectedQuestButtonIndex = selectButtonIndex;
            int questId = battleMenu.GetQuestId(selectButtonIndex);
            QuestData questData = ResourceManager.QuestDatabase.GetQuest(questId);

            // Stamina cost can be lowered by an active schedule buff before the comparison. For
            // example, a cost of 10 reduced to 8 passes with 9 stamina but fails with 7. Heart and
            // diamond costs are compared unreduced, and other cost types skip the check entirely.
            if (questData.CostType == ItemType.Stamina)
            {
                int staminaLimit = MachikoroClient.ViewModel.PlayerInfo.Stamina;
                int stamina = questData.Cost.num;
                if (MachikoroClient.ViewModel.ScheduleBuffEffect.IsStaminaReduceEffected)
                {
                    stamina = MachikoroClient.ViewModel.ScheduleBuffEffect.ReducedStamina(stamina);
                }
                if (stamina > staminaLimit)
                {
                    state = State.NotEnoughStamina;
                    string msg = ResourceManager.CommonTextTable.GetText("MissionError3");
                    // The Yes/No answer is read later, in the matching Exec handler, once the
                    // error popup closes.
                    StartMessage(msg, MessageButtonType.YesNo, MessageErrorType.Error);
                    return false;
                }
            }
            else if (questData.CostType == ItemType.Heart)
            {
                int haveHeart = MachikoroClient.ViewModel.PlayerInfo.Heart;
                if (questData.Cost.num > haveHeart)
                {
                    state = State.NotEnoughHeart;
                    string msg = ResourceManager.CommonTextTable.GetText("MissionError");
                    StartMessage(msg, MessageButtonType.YesNo, MessageErrorType.Error);
                    return false;
                }
            }
            else if (questData.CostType == ItemType.Diamond)
            {
                int haveDiamond = MachikoroClient.ViewModel.PlayerInfo.Diamond;
                if (questData.Cost.num > haveDiamond)
                {
                    state = State.NotEnoughDiamond;
                    string msg = ResourceManager.CommonTextTable.GetText("MissionError2");
                    StartMessage(msg, MessageButtonType.YesNo, MessageErrorType.Error);
                    return false;
                }
            }
            // Non-ranking quests, and ranking quests that are not team battles, set the start flag
            // for Tick. Ranking team battles instead open the matching scene above this one, and
            // its choice is picked up when this scene becomes top again.
            if (!QuestTypeUtil.IsRankingBattle(questData.QuestGroup)
                || !BattleUtils.IsTeamBattle(questData.BattleMode))
            {
                viewModel.CanStartQuestInfo = true;
            }
            else
            {
                BattleMenuSelectMatchingContentViewModel model =
                    UiSceneView.GetViewModel<BattleMenuSelectMatchingContentViewModel>((int)UiSceneId.BattleMenuSelectMatching);
                model.Setup();

                EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.BattleMenuSelectMatching, SceneId, false);
                AudioManager.PlaySystemSound((int)Sound.SeId.SE_04, 1f, false);
            }
            return true;
        }

        private void OnSelectQuest()
        {
            bool isNeedCursorPositionUpdate = false;
            BattleMenuQuest battleMenu = this.battleMenu.QuestSelect;
            // The quest ID is written back to the view model so that scenes opened from here read
            // the chosen quest.
            int questId = battleMenu.GetQuestId(viewModel.SelectedQuestButtonIndex);
            QuestData questData = ResourceManager.QuestDatabase.GetQuest(questId);

            viewModel.QuestId = questId;
            switch (questData.QuestGroup)
            {
                case QuestGroup.Tutorial:
                case QuestGroup.Quest:
                case QuestGroup.DowQuest:
                case QuestGroup.EventQuest:
                case QuestGroup.Ghost:
                    SelectQuest();
                    isNeedCursorPositionUpdate = true;
                    break;
                case QuestGroup.Friend:
                case QuestGroup.EventFriend:
                    ChangeInputPasscodeScene();
                    isNeedCursorPositionUpdate = true;
                    break;
                case QuestGroup.Ranking:
                case QuestGroup.EventRanking:
                    {
                        // Two-on-two ranking battles depend on the matching type picked earlier;
                        // MatchingType.None or a join that is not started returns the state to None.
                        if (questData.BattleMode != BattleMode.TwoOnTwo)
                        {
                            SelectRankingBattleQuest();
                            isNeedCursorPositionUpdate = true;
                        }
                        else
                        {
                            switch (viewModel.SelectedMatchingType)
                            {
                                case BattleMenuSelectMatchingContentViewModel.MatchingType.None:
                                    state = State.None;
                                    break;
                                case BattleMenuSelectMatchingContentViewModel.MatchingType.PasscodeMatching:
                                    ChangeInputPasscodeScene();
                                    break;
                                case BattleMenuSelectMatchingContentViewModel.MatchingType.TeamPartnerMatching:
                                    if (!JoinPartnerRoomForTeam())
                                    {
                                        state = State.None;
                                    }
                                    break;
                                case BattleMenuSelectMatchingContentViewModel.MatchingType.RandomPartnerMatching:
                                    if (!JoinPartnerRoomForRandom())
                                    {
                                        state = State.None;
                                    }
                                    break;
                            }
                        }
                        break;
                    }
            }

            // Only the quest info and passcode paths set this flag; the two-on-two matching paths
            // skip the sound and scroll lock.
            if (isNeedCursorPositionUpdate)
            {
                AudioManager.PlaySystemSound((int)Sound.SeId.SE_04, 1f, false);
                this.battleMenu.QuestSelect.SetScrollEnabled(false);
            }
        }

        /// <summary>
        /// スタミナ不足応答
        /// </summary>
        private void ExecNotEnoughStamina()
        {
            // Waits while the error popup is still open, then reads which button closed it. Yes
            // opens the shop and enters ShopWaiting, while any other button returns to idle with
            // scrolling restored.
            if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(PopUpWindowType.Error))
            {
                return;
            }
            bool result = EngineSingleton<UIManager>.Instance.GetPopUpWindowButtonID(PopUpWindowType.Error) == EButtonID.Common_Window_Yes;
            if (result)
            {
                // スタミナ不足解消へ
                ShopMenuStaminaViewModel model =
                    UiSceneView.GetViewModel<ShopMenuStaminaViewModel>((int)UiSceneId.ShopMenuStamina);
                model.Setup(0); // stamina

                EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.ShopMenuStamina, SceneId, false);
                state = State.ShopWaiting;
            }
            else
            {
                state = State.None;
                battleMenu.QuestSelect.SetScrollEnabled(viewModel.IsInputEnabled);
            }
        }

        /// <summary>
        /// ハート不足応答
        /// </summary>
        private void ExecNotEnoughHeart()
        {
            // Follows the same popup handling as the stamina case, but opens the heart shop scene.
            if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(PopUpWindowType.Error))
            {
                return;
            }
            bool result = EngineSingleton<UIManager>.Instance.GetPopUpWindowButtonID(PopUpWindowType.Error) == EButtonID.Common_Window_Yes;

            if (result)
            {
                // ハートショップへ
                ShopMenuHeartViewModel model =
                    UiSceneView.GetViewModel<ShopMenuHeartViewModel>((int)UiSceneId.ShopMenuHeart);
                model.Setup(0); // heartitem

                EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.ShopMenuHeart, SceneId, false);
                state = State.ShopWaiting;
            }
            else
            {
                state = State.None;
                battleMenu.QuestSelect.SetScrollEnabled(viewModel.IsInputEnabled);
            }
        }

        /// <summary>
        /// ダイヤ不足応答
        /// </summary>
        private void ExecNotEnoughDiamond()
        {
            // Follows the same popup handling as the stamina case, but opens the diamond shop
            // scene.
            if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(PopUpWindowType.Error))
            {
                return;
            }
            bool result = EngineSingleton<UIManager>.Instance.GetPopUpWindowButtonID(PopUpWindowType.Error) == EButtonID.Common_Window_Yes;

            if (result)
            {
                // ダイヤ不足解消へ
                ShopMenuDiamondViewModel model =
                    UiSceneView.GetViewModel<ShopMenuDiamondViewModel>((int)UiSceneId.ShopMenuDiamond);
                model.Setup(29); // diamondshop

                EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.ShopMenuDiamond, SceneId, false);
                state = State.ShopWaiting;
            }
            else
            {
                state = State.None;
                battleMenu.QuestSelect.SetScrollEnabled(viewModel.IsInputEnabled);
            }
        }
    }
}
