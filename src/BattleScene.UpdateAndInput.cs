/*
 * Drives the battle scene each frame and turns player input into requests. PostInit attaches a
 * StateMachine component, registers an Enter/Tick/Exit handler set for each listed State and
 * reserves Setup as the first state. Update does nothing but the base update until HasStarted is
 * true. After that it runs the Battle connection, command and state steps, drains chat, and
 * reserves Result, Fatal or End work from connection flags. Then it advances the base state timing
 * and handles skip, back and tap input. Button handlers mostly set fields such as endTurn,
 * cancelReq, confirmReq and orderReqCardIndex, or toggle windows, and leave the follow-up to code
 * that reads those fields. The rest covers touch raycasts onto stage cards, BGM choice from reach
 * status, auto-play flags for this client's players and opening player profiles.
 */
using UnityEngine;
using Machikoro;
using Machikoro.Battle;

public partial class BattleScene : SceneBase
{
    /// <summary>
    /// Runs once when the scene initialises. Reset is sized from the number of names in the State
    /// enum, so a new State member raises the count, but it only gets handlers if it also gets its
    /// own RegisterState block below. Setup is only reserved here, so the switch into it happens
    /// inside the state machine, not during this call.
    /// </summary>
    protected override void PostInit()
    {
        SetDisableAnnounce();


        // 時間記録
        MachikoroClient.DispCurrentTimeLog("BattleScene Awake() start");

        EngineBehaviour.TraceLog();

        MachikoroClient.DispCurrentTimeLog("base.Start() end");

        // 環境モードを変更する
        Engine.EnvController.SetEnvMode(EnvMode.Battle, false, 0);

        // マップ対戦：カメラ高さ
        if (Engine.MainCamera != null)
        {
            // The pivot height is only set when a main camera exists, so a scene with no camera
            // skips this step without failing.
            Engine.MainCamera.CameraPivotY = 0.5f;
        }

        // The state machine is added as a component on this scene's game object, so it lives and
        // is destroyed with the scene object.
        stateMachine = this.gameObject.AddComponent<StateMachine>();
        stateMachine.Reset(System.Enum.GetNames(typeof(State)).Length);

        //UI状態の登録
        stateMachine.RegisterState
        (
            (int)State.None,
            State.None.ToString(),
            None_Enter,
            None_Tick,
            None_Exit
        );
        // Each block binds the enum's integer value as the state ID and its name as the label,
        // together with the matching Enter, Tick and Exit methods of this class. CheckBack later
        // casts CurrentStateId straight back to State, so IDs must stay equal to the enum values.
        stateMachine.RegisterState
        (
            (int)State.Setup,
            State.Setup.ToString(),
            Setup_Enter,
            Setup_Tick,
            Setup_Exit
        );
        stateMachine.RegisterState
        (
            (int)State.Entry,
            State.Entry.ToString(),
            Entry_Enter,
            Entry_Tick,
            Entry_Exit
        );
        stateMachine.RegisterState
        (
            (int)State.ResumeEntry,
            State.ResumeEntry.ToString(),
            ResumeEntry_Enter,
            ResumeEntry_Tick,
            ResumeEntry_Exit
        );
        stateMachine.RegisterState
        (
            (int)State.Result,
            State.Result.ToString(),
            Result_Enter,
            Result_Tick,
            Result_Exit
        );
        stateMachine.RegisterState
        (
            (int)State.PostResult,
            State.PostResult.ToString(),
            PostResult_Enter,
            PostResult_Tick,
            PostResult_Exit
        );
        stateMachine.RegisterState
        (
            (int)State.UpdateRankingList,
            State.UpdateRankingList.ToString(),
            UpdateRankingList_Enter,
            UpdateRankingList_Tick,
            UpdateRankingList_Exit
        );
        stateMachine.RegisterState
        (
            (int)State.Reward,
            State.Reward.ToString(),
            Reward_Enter,
            Reward_Tick,
            Reward_Exit
        );
        stateMachine.RegisterState
        (
            (int)State.PreEnd,
            State.PreEnd.ToString(),
            PreEnd_Enter,
            PreEnd_Tick,
            PreEnd_Exit
        );
        stateMachine.RegisterState
        (
            (int)State.End,
            State.End.ToString(),
            End_Enter,
            End_Tick,
            End_Exit
        );
        stateMachine.RegisterState
        (
            (int)State.Fatal,
            State.Fatal.ToString(),
            Fatal_Enter,
            Fatal_Tick,
            Fatal_Exit
        );

        // The states from here on belong to the game flow: turn order, rounds, dice, card effects,
        // drawing, placement, bankruptcy and winning. CheckBack and the Update logic compare
        // against several of them by enum value.
        stateMachine.RegisterState
        (
            (int)State.GameIdle,
            State.GameIdle.ToString(),
            GameIdle_Enter,
            GameIdle_Tick,
            GameIdle_Exit
        );
        stateMachine.RegisterState
        (
            (int)State.ViewerMode,
            State.ViewerMode.ToString(),
            ViewerMode_Enter,
            ViewerMode_Tick,
            ViewerMode_Exit
        );
        stateMachine.RegisterState
        (
            (int)State.OnDecidePlayerTurns,
            State.OnDecidePlayerTurns.ToString(),
            OnDecidePlayerTurns_Enter,
            OnDecidePlayerTurns_Tick,
            OnDecidePlayerTurns_Exit
        );
        stateMachine.RegisterState
        (
            (int)State.OnPlaceInitialCard,
            State.OnPlaceInitialCard.ToString(),
            OnPlaceInitialCard_Enter,
            OnPlaceInitialCard_Tick,
            OnPlaceInitialCard_Exit
        );
        stateMachine.RegisterState
        (
            (int)State.OnStartGame,
            State.OnStartGame.ToString(),
            OnStartGame_Enter,
            OnStartGame_Tick,
            OnStartGame_Exit
        );
        stateMachine.RegisterState
        (
            (int)State.OnStartRound,
            State.OnStartRound.ToString(),
            OnStartRound_Enter,
            OnStartRound_Tick,
            OnStartRound_Exit
        );
        stateMachine.RegisterState
        (
            (int)State.OnPlayerResumeWaiting,
            State.OnPlayerResumeWaiting.ToString(),
            OnPlayerResumeWaiting_Enter,
            OnPlayerResumeWaiting_Tick,
            OnPlayerResumeWaiting_Exit
        );
        stateMachine.RegisterState
        (
            (int)State.OnStartPlayerTurn,
            State.OnStartPlayerTurn.ToString(),
            OnStartPlayerTurn_Enter,
            OnStartPlayerTurn_Tick,
            OnStartPlayerTurn_Exit
        );
        stateMachine.RegisterState
         (
             (int)State.OnRestPlayerTurn,
             State.OnRestPlayerTurn.ToString(),
             OnRestPlayerTurn_Enter,
             OnRestPlayerTurn_Tick,
             OnRestPlayerTurn_Exit
         );
        stateMachine.RegisterState
        (
            (int)State.OnRollDice,
            State.OnRollDice.ToString(),
            OnRollDice_Enter,
            OnRollDice_Tick,
            OnRollDice_Exit
        );
        stateMachine.RegisterState
        (
            (int)State.OnRollResultDone,
            State.OnRollResultDone.ToString(),
            OnRollResultDone_Enter,
            OnRollResultDone_Tick,
            OnRollResultDone_Exit
        );
        stateMachine.RegisterState
        (
            (int)State.OnCardEffectTarget,
            State.OnCardEffectTarget.ToString(),
            OnCardEffectTarget_Enter,
            OnCardEffectTarget_Tick,
            OnCardEffectTarget_Exit
        );
        stateMachine.RegisterState
        (
            (int)State.OnCardEffect,
            State.OnCardEffect.ToString(),
            OnCardEffect_Enter,
            OnCardEffect_Tick,
            OnCardEffect_Exit
        );
        stateMachine.RegisterState
        (
            (int)State.OnDrawCard,
            State.OnDrawCard.ToString(),
            OnDrawCard_Enter,
            OnDrawCard_Tick,
            OnDrawCard_Exit
        );
        stateMachine.RegisterState
         (
             (int)State.OnDrawHelperCard,
             State.OnDrawHelperCard.ToString(),
             OnDrawHelperCard_Enter,
             OnDrawHelperCard_Tick,
             OnDrawHelperCard_Exit
         );
        stateMachine.RegisterState
        (
            (int)State.OnDrawAdditionalCard,
            State.OnDrawAdditionalCard.ToString(),
            OnDrawAdditionalCard_Enter,
            OnDrawAdditionalCard_Tick,
            OnDrawAdditionalCard_Exit
        );
        stateMachine.RegisterState
        (
            (int)State.OnTurnCard,
            State.OnTurnCard.ToString(),
            OnTurnCard_Enter,
            OnTurnCard_Tick,
            OnTurnCard_Exit
        );
        stateMachine.RegisterState
        (
            (int)State.OnTurnLandmarkBlocked,
            State.OnTurnLandmarkBlocked.ToString(),
            OnTurnLandmarkBlocked_Enter,
            OnTurnLandmarkBlocked_Tick,
            OnTurnLandmarkBlocked_Exit
        );
        stateMachine.RegisterState
        (
            (int)State.OnTurnCardBlocked,
            State.OnTurnCardBlocked.ToString(),
            OnTurnCardBlocked_Enter,
            OnTurnCardBlocked_Tick,
            OnTurnCardBlocked_Exit
        );
        stateMachine.RegisterState
        (
            (int)State.OnActivateTurnCard,
            State.OnActivateTurnCard.ToString(),
            OnActivateTurnCard_Enter,
            OnActivateTurnCard_Tick,
            OnActivateTurnCard_Exit
        );
        stateMachine.RegisterState
        (
            (int)State.OnPlayerBankrupted,
            State.OnPlayerBankrupted.ToString(),
            OnPlayerBankrupted_Enter,
            OnPlayerBankrupted_Tick,
            OnPlayerBankrupted_Exit
        );
        stateMachine.RegisterState
        (
            (int)State.OnDiscardCard,
            State.OnDiscardCard.ToString(),
            OnDiscardCard_Enter,
            OnDiscardCard_Tick,
            OnDiscardCard_Exit
        );
        stateMachine.RegisterState
        (
            (int)State.OnPlayerWin,
            State.OnPlayerWin.ToString(),
            OnPlayerWin_Enter,
            OnPlayerWin_Tick,
            OnPlayerWin_Exit
        );

        //初期ステートを設定
        stateMachine.ReserveState((int)State.Setup);

        // Logs the time at which state registration is finished, as the other logs in this method
        // do.
        MachikoroClient.DispCurrentTimeLog("BattleScene Awake() end");
    }

    // 更新時処理
    protected override void Update()
    {
        // HasStarted gates everything below. Until it is true, neither Battle nor chat nor input
        // is processed, and BattleTime does not grow.
        if (HasStarted == false)
        {
            // ロード完了していなければ、Updateの処理を行わない
            base.Update();
            return;
        }

        // The order matters within one frame. The connection is checked first, then player state
        // commands and general commands are applied, and only then does the battle's time-based
        // state advance. So a command received this frame is acted on before the time step.
        if (Battle != null)
        {
            // イベントの処理１
            // 接続確認等
            Battle.UpdateConnection();

            // プレイヤーの行動を確認して、状態を変える
            Battle.HandlePlayerStateCommand();

            // イベントの処理２
            Battle.HandleCommand();

            // 時間経過
            Battle.UpdateState();
            // レーダーチャットは優先度低
            if (Battle.IsMasterClient && stateMachine.CurrentState != null)
            {
                // AI chat is only driven on the master client, and only once the state machine has
                // a current state to pass in.
                Battle.CheckAIChatMessage(stateMachine.CurrentState);
            }

            // チャットメッセージ更新
            CheckChatMessages();
            // Leaving the game sends the scene to Result. IsEnding stops the Result state from
            // being reserved again on every later frame once ending has begun.
            if (Battle.LeftGame && !IsEnding)
            {
                // 接続断
                stateMachine.ReserveState((int)State.Result);
            }
            // This runs on every frame spent in End. It calls BattleEnd only while a PlayerProfile
            // scene view exists and is of the PlayerProfileView type.
            if (GetCurrentState() == State.End)
            {
                //終了シーンが表示できるようになったらプロフィールの対戦終了処理を実行
                UiSceneInfo info = UiSceneManager.Instance.GetSceneInfo((int)UiSceneId.PlayerProfile);
                // A null chain: a missing scene info gives a null view, and a view of another type
                // casts to null, so both cases skip BattleEnd.
                UiSceneView view = info == null ? null : info.View;
                UiScene.PlayerProfileView profile = view as UiScene.PlayerProfileView;
                if (profile != null)
                {
                    profile.BattleEnd();
                }
            }
        }

        // BattleTime grows by Engine.RealDeltaTime each frame, but only after HasStarted, because
        // of the early return above.
        BattleTime += Engine.RealDeltaTime;

        updatePlayerStatusPosList();

        // ステートの時間を進める
        base.Update();

        // スキップ入力
        if (IsSkipInput())
        {
            // Skip input is checked after base.Update, so the skip acts on the state as it stands
            // after this frame's state timing step.
            SkipLog();
        }

        if (IsBackButtonOn())
        {
            // The back button is handled in OnBackButton: in replay mode it leaves the game,
            // otherwise it may open the local player's profile.
            OnBackButton();
        }

        if (IsInputTriggered())
        {
            // Any input marks the player as present again and records a tap within the current
            // state. Both fields stay set until other code clears them.
            IsAwayFromKeyboard = false;
            IsTappedInState = true;
        }

        // 接続が切れていたら
        if (Battle != null && !Battle.IsConnected && !Battle.LeftGame && IsGameStarted && !IsEnding)
        {
            // A lost connection is only fatal when the game has started, the player did not leave
            // on purpose and the scene is not already ending. A deliberate leave goes to Result
            // instead, through the branch above.
            stateMachine.ReserveState((int)State.Fatal);
        }

        if (enemyInfo != null && turnButtons != null)
        {
            // The swap-card control should be visible only while the opponents' hand cards are
            // locked and the scene is in OnTurnCard.
            var isCardLocked = enemyInfo.IsHandCardsLocked() && GetCurrentState() == State.OnTurnCard;
            if (turnButtons.IsSwapCardVisible != isCardLocked)
            {
                // SetDeckVisible is called only when the button's visibility differs from the
                // wanted flag, so it is not repeated every frame once the two match.
                enemyInfo.SetDeckVisible(Battle.LocalPlayerIndex, isCardLocked);
            }
            if (turnButtons.IsSwapCardVisible)
            {
                // The first argument is true while hand cards rather than landmarks are shown. The
                // second argument reports whether a purchasable landmark exists, so the button
                // text can follow both.
                turnButtons.SetChangeCardText(!enemyInfo.ShowingLandmarks, enemyInfo.HasPurchasableLandmark());
            }
        }
        // Runs every frame so the detail-card panel follows the current touch on the stage.
        CheckBuildingInfo();

        if (!IsChatEnabled)
        {
            // The chat is hidden every frame while chat is disabled, so anything that opens it is
            // undone on the next frame.
            UIManager.Instance.GetGlobalMenuUi().Chat.HideChat();
        }
    }


    /// <summary>
    /// Sends a chat choice and shows incoming chat balloons. It is called from Update after the
    /// Battle command steps. Chat stays silent while the current state ID is at or below Setup's
    /// enum value.
    /// </summary>
    public void CheckChatMessages()
    {
        if (stateMachine.CurrentStateId <= (int)State.Setup)
        {
            // 最初の状態でチャットを呼ばない
            return;
        }

        // A selection is sent only after the chat list has closed, and only if isBattleChat was
        // set by the Chat_Open button. The local player is the one at position 0. The method then
        // returns, so incoming messages wait until the next frame.
        if (chatList.IsShowing == false)
        {
            // メニューが表示されてなくて、
            // 自分のチャットが選択されていたとき
            if (chatList.SelectedData != null && isBattleChat)
            {
                Battle.SendChatCommand(PosIndexToPlayerIndex(0), chatList.SelectedData.Id);
                enemyInfo.ShowChatButton(false, true);
                chatList.ClearSelectedData();
                return;
            }
            else
            {
                // With no pending battle-chat selection the flag is cleared, so a later selection
                // made through some other path is not sent as battle chat.
                isBattleChat = false;
            }
        }

        if (0 < Battle.GetChatMessageNum())
        {
            // All queued messages are drained in one frame, and each one becomes a balloon above
            // the sending player's index.
            while (0 < Battle.GetChatMessageNum())
            {
                var chatMessage = Battle.GetChatMessage();
                enemyInfo.ShowChatBalloon(chatMessage.playerIndex, chatMessage.stampID);
            }
            return;
        }
    }


    /// <summary>
    /// Back button handler. In replay mode it leaves the game. Otherwise it opens the local
    /// player's profile, if opening profiles is allowed and the profile scene is not already on
    /// top.
    /// </summary>
    void OnBackButton()
    {
        if (Battle.IsReplayMode)
        {
            Battle.LeaveGame();
        }
        else if (IsEnableOpenProfile && UiSceneManager.Instance.TopSceneId != (int)UiSceneId.PlayerProfile)
        {
            OpenPlayerProfile(PosIndexToPlayerIndex(0));
            return;
        }
    }
    // 終了処理
    void OnDestroy()
    {
        // Restores global settings that the battle changes. Time.timeScale must go back to 1
        // because the replay speed button changes it, and that value would otherwise carry into
        // later scenes.
        EngineBehaviour.TraceLog();

        Time.timeScale = 1.0f;
        Screen.sleepTimeout = SleepTimeout.SystemSetting; // スリープタイム
        // Puts back the shadow distance saved in prevShadowDistance, so the battle's shadow
        // setting does not outlive the scene.
        QualitySettings.shadowDistance = prevShadowDistance;

        // The IsInstanced checks mean teardown only touches the Engine and PhotonManager
        // singletons when they already exist.
        if (EngineSingleton<Engine>.IsInstanced && Engine.EnvController != null)
        {
            Engine.EnvController.AmbientLight = new Color(1.0f, 1.0f, 1.0f);
        }

        if (EngineSingleton<PhotonManager>.IsInstanced)
        {
            var pm = PhotonManager.Instance;
            var photon = pm.Client as PhotonClient;
            if (photon != null)
            {
                // The network client is disconnected only when it is a PhotonClient; any other
                // client type is left alone.
                photon.DisconnectProcess();
            }
        }
    }

    void OnLevelWasLoaded(int level)
    {
        // A Unity message called after a level loads; here it only writes a trace log.
        EngineBehaviour.TraceLog();
    }

    #region States

    /// <summary>
    /// Closes the auto-play window and the chat list, and asks a top-most PlayerProfile view to
    /// close itself. Clearing isBattleChat first stops CheckChatMessages from sending a selection
    /// made before the close.
    /// </summary>
    public void CloseAllPopups()
    {
        if (autoPlayWindow.IsShowing)
        {
            autoPlayWindow.HideMenu();
        }
        if (chatList.IsShowing)
        {
            isBattleChat = false;
            chatList.CloseMenu();
        }

        if (UiSceneManager.Instance.TopSceneId == (int)UiSceneId.PlayerProfile)
        {
            UiSceneInfo info = UiSceneManager.Instance.GetSceneInfo((int)UiSceneId.PlayerProfile);
            UiSceneView view = info == null ? null : info.View;
            if (view != null)
            {
                view.SetAutoClosing();
            }
        }
    }

    /// <summary>
    /// Updates viewingCard from the touch result. On success the detail card is shown. On failure
    /// viewingCard takes the out value, which is the previous card on several paths, so the panel
    /// stays open. It is hidden only when that value is null.
    /// </summary>
    public void CheckBuildingInfo()
    {
        if (battleStage == null || enemyInfo == null) return;

        CardViewModel buildCard = null;
        if (CheckShowMapDetailCard(out buildCard))
        {
            viewingCard = buildCard;
            enemyInfo.ShowDetailCard(true, viewingCard);
        }
        else
        {
            viewingCard = buildCard;
            if (viewingCard == null)
            {
                enemyInfo.ShowDetailCard(false, null);
            }
        }
    }
    /// <summary>
    /// Finds the stage card under the current touch. It returns true only when a touched stage card
    /// maps to a battle card. Example paths: while the player is still deciding, or while the
    /// finger barely moves, the out value is the current viewingCard. With colliders off or no
    /// input it is null, so the caller hides the panel.
    /// </summary>
    public bool CheckShowMapDetailCard(out CardViewModel card)
    {
        card = null;

        if (battleStage == null || enemyInfo == null)
        {
            card = viewingCard;
            return false;
        }

        if (IsPlayerSelectDone() == false)
        {
            // プレイヤーが行動の決定作業中
            card = viewingCard;
            return false;
        }

        // No touch at all, or colliders turned off, gives a null card. CheckBuildingInfo then
        // hides the detail panel.
        if (battleStage.CollidersEnabled == false || InputManager.IsInputNone(0, false))
        {
            return false;
        }

        var showMap = false;
        // マウス・タッチのとき
        if (!InputManager.IsInputBegan(0, false))
        {
            // On a held touch, a move of less than 5 keeps the current card without a raycast. For
            // example, a delta of 3 keeps it and a delta of 7 raycasts again. A touch that has
            // just begun always raycasts.
            if (InputManager.GetDeltaPosition(0).magnitude < 5)
            {
                card = viewingCard;
                return false;
            }
        }
        // Any active touch counts here, not only a released one, so the card follows a finger
        // while it is dragged.
        var col = GetTouchedCollider(false);
        if (col == null)
        {
            card = viewingCard;
            return false;
        }

        BattleStageCard buildCard = GetTouchedStageCard(col);
        if (buildCard != null)
        {
            // Only a valid location is looked up. The placement info's BattleCardId selects the
            // battle card. If that card is null, showMap stays false and the out value is null.
            if (buildCard.Location.IsValid)
            {
                var info = Battle.Stage.GetPlacementInfo(buildCard.Location);
                card = Battle.GetBattleCard(info.BattleCardId);
                if (card != null)
                {
                    showMap = true;
                }
            }
        }
        return showMap;
    }
    /// <summary>
    /// Stops the placeable effect over a band of stage positions worked out from the card's dice
    /// range and width. Example: DiceValueMin 2, DiceValueMax 3 and Width 2 give y from 1 to
    /// 3+1-1=3. For each y, x runs from 0 below Stage.TotalRowCount.
    /// </summary>
    void StopCardPlaceableEffect(CardViewModel card)
    {
        if (card == null) return;
        int minLine = card.Battle.DiceValueMin - 1;
        int maxLine = card.Battle.DiceValueMax + (card.Battle.Width - 1) - 1;
        for (int y = minLine; y <= maxLine; y++)
        {
            for (int x = 0; x < Battle.Stage.TotalRowCount; x++)
            {
                battleStage.StopPlaceableEffect(new Location(y, x));
            }
        }
    }

    // カード配置の選択から戻る
    public void CheckBack()
    {
        // Going back only applies while the current state is OnTurnCard.
        var state = (State)stateMachine.CurrentStateId;
        if (state != State.OnTurnCard)
        {
            return;
        }
        // The generic Step is read as a TurnCardState, and only the two location-choosing steps
        // can be backed out of.
        var step = (TurnCardState)stateMachine.CurrentState.Step;
        if (step == TurnCardState.PlayableSelectLocation || step == TurnCardState.PlayableConfirmLocationWaiting)
        {
            if (tutorialController != null)
            {
                // The tutorial is told about the go-back first, so its flow can follow the undo.
                tutorialController.TurnCardLocation_GoBack();
            }
            int playerIndex = Battle.CurrentPlayerIndex;
            // The dice simulation is rebuilt and saved with reset arguments, so the preview no
            // longer counts the card whose placement is being cancelled.
            Battle.RefreshDiceSimulation(true, -1, 0, null);
            Battle.SaveDiceSimulations();
            enemyInfo.UpdateCoinValues(false, true, 0);
            enemyInfo.SetAllowCardInput(true);
            // Re-shows whichever list was open before, landmarks or hand, with card input enabled
            // again.
            if (enemyInfo.ShowingLandmarks)
            {
                enemyInfo.ShowLandMarkCards(true);
            }
            else
            {
                enemyInfo.ShowHandCards(true, false);
            }
            turnButtons.SetConfirmButtonsVisible(false);
            turnButtons.SetChangeCardsVisible(true);
            turnButtons.SetCancelButtonVisible(false);
            battleStage.StopAllPlaceableEffect(false);
            diceGauge.SetInfo(Battle, playerIndex, true);
            battleInfoWindow.HideMenu();
            // Only the confirm-waiting step pops the camera; backing out from location selection
            // leaves the camera stack as it is.
            if (step == TurnCardState.PlayableConfirmLocationWaiting)
            {
                battleCameraController.PopCamera();
            }
            // Step goes back to 0 so that the OnTurnCard state starts its own step sequence again.
            stateMachine.CurrentState.Step = 0;
        }
    }
    /// <summary>
    /// Buttons in the profile view come here and go straight to ExecButtonClicked, skipping the
    /// base-class handling that ButtonClicked runs first.
    /// </summary>
    public bool ButtonClickedFromProfile(UI.ButtonBase buttonPressed)
    {
        return ExecButtonClicked(buttonPressed);
    }
    /// <summary>
    /// Returns true when the button is one this scene handles, even when the press is ignored. It
    /// returns false while ending and for unknown buttons, so the caller can handle them. Most
    /// cases only set request fields or toggle windows.
    /// </summary>
    public bool ExecButtonClicked(UI.ButtonBase buttonPressed)
    {
        if (IsEnding)
        {
            // ロード中は使用しない
            return false;
        }
        switch (buttonPressed.ButtonID)
        {
            case UI.EButtonID.Chat_Open:
                // While the auto-play window is open, the chat button is swallowed: it reports the
                // press as handled but does nothing.
                if (autoPlayWindow.IsShowing)
                {
                    return true;
                }
                AudioManager.PlaySystemSound((int)Sound.SeId.SE_100);
                isBattleChat = true;    //バトルチャットフラグをたてる
                chatList.ShowMenu();
                return true;
            case UI.EButtonID.Battle_Self_Select:
                // && binds tighter than ||, so the press is ignored when a tutorial with NoOptions
                // exists, or whenever the chat list is showing.
                if (tutorialController != null && tutorialController.NoOptions || chatList.IsShowing)
                {
                    return true;
                }
                AudioManager.PlaySystemSound((int)Sound.SeId.SE_100);
                int i = PosIndexToPlayerIndex(0);
                // The auto-play window is opened for the player at position 0, which is the local
                // player.
                autoPlayWindow.ShowMenu(Battle.Players[i]);
                return true;
            case UI.EButtonID.Battle_Profile:
                {
                    OpenPlayerProfile(PosIndexToPlayerIndex(0));
                    return true;
                }
            case UI.EButtonID.Battle_Enemy_Select1:
                {
                    // Positions 1 to 3 are the opponent slots; PosIndexToPlayerIndex turns each
                    // into a player index before the profile opens.
                    OpenPlayerProfile(PosIndexToPlayerIndex(1));
                    return true;
                }
            case UI.EButtonID.Battle_Enemy_Select2:
                {
                    OpenPlayerProfile(PosIndexToPlayerIndex(2));
                    return true;
                }
            case UI.EButtonID.Battle_Enemy_Select3:
                {
                    OpenPlayerProfile(PosIndexToPlayerIndex(3));
                    return true;
                }

            case UI.EButtonID.Battle_Start_Auto_Play:
                {
                    AudioManager.PlaySystemSound((int)Sound.SeId.SE_100);
                    StartAutoPlay();
                    return true;
                }
            case UI.EButtonID.Battle_Auto_Play:
                {
                    AudioManager.PlaySystemSound((int)Sound.SeId.SE_03);
                    StopAutoPlay();
                    return true;
                }
            case UI.EButtonID.Battle_SwitchCards:
                {
                    AudioManager.PlaySystemSound((int)Sound.SeId.SE_100);
                    // The newly shown list accepts input only during OnTurnCard, and only when
                    // this client controls the current player. Otherwise the list just toggles
                    // between landmarks and hand for viewing.
                    var enabled = GetCurrentState() == State.OnTurnCard &&
                        Battle.ControlsPlayer(Battle.CurrentPlayerIndex);
                    if (enemyInfo.ShowingLandmarks)
                    {
                        enemyInfo.ShowHandCards(enabled);
                    }
                    else
                    {
                        enemyInfo.ShowLandMarkCards(enabled);
                    }
                    return true;
                }
            case UI.EButtonID.Battle_EndTurn:
                {
                    AudioManager.PlaySystemSound((int)Sound.SeId.SE_01);
                    // Only a request field is set here, and the turn ends wherever endTurn is
                    // read. The analytics event is sent right away with the quest ID.
                    endTurn = true;
                    AnalysisManager.EndTurn(BattleSettings.QuestId);
                    return true;
                }
            case UI.EButtonID.Battle_Cancel:
                {
                    AudioManager.PlaySystemSound((int)Sound.SeId.SE_03);
                    cancelReq = true;
                    return true;
                }
            case UI.EButtonID.Battle_Confirm:
                {
                    AudioManager.PlaySystemSound((int)Sound.SeId.SE_01);
                    confirmReq = true;
                    return true;
                }
            case UI.EButtonID.Battle_Character:
                {
                    AudioManager.PlaySystemSound((int)Sound.SeId.SE_01);
                    showMagicCards = true;
                    return true;
                }
            case UI.EButtonID.Battle_SelectOrder:
                {
                    AudioManager.PlaySystemSound((int)Sound.SeId.SE_100);
                    var order = buttonPressed.GetComponentInParent<UI.BattleOrderCard>();
                    // An order card is taken only if no player owns it yet and no pick is pending.
                    // -1 means no pick, so only the first press counts until something resets it.
                    if (order != null && order.PlayerData == null && orderReqCardIndex == -1)
                    {
                        orderReqCardIndex = order.CardIndex;
                    }
                    return true;
                }
            case UI.EButtonID.Battle_Map_View:
                {
                    AudioManager.PlaySystemSound((int)Sound.SeId.SE_01);
                    showMapReq = true;
                    return true;
                }
            case UI.EButtonID.Battle_Replay_Toggle:// リプレイ画面を開閉する
                {
                    if (Battle.IsReplaying)
                    {
                        if (turnButtons.ReplayShowing) turnButtons.HideReplayButtons();
                        else turnButtons.ShowReplayButtons();
                    }
                    return true;
                }
            case UI.EButtonID.Battle_Replay_Change:// リプレイの速度を切り替えるボタンを押したとき
                {
                    if (Battle.IsReplaying)
                    {
                        // The replay speed cycles through LocalConfig.ReplayTimeScale. Example:
                        // with 3 entries and index 2, the next index is 0. The new scale goes into
                        // Time.timeScale, which OnDestroy sets back to 1.
                        int next = (Battle.ReplaySpeedIndex + 1) % LocalConfig.ReplayTimeScale.Length;
                        Battle.ReplaySpeedIndex = next;
                        var ratio = LocalConfig.ReplayTimeScale[next];
                        Time.timeScale = ratio;
                        turnButtons.SetReplaySpeed(next);
                    }
                    return true;
                }
            case UI.EButtonID.Battle_Replay_End:// リプレイを終了するボタンを押したとき
                {
                    // The replay end button leaves the game only while a replay is running;
                    // otherwise the press is swallowed.
                    if (Battle.IsReplaying) Battle.LeaveGame();
                    return true;
                }
            default:
                break;
        }
        // False reaches ButtonClicked's caller, so unhandled buttons can be handled elsewhere.
        return false;
    }

    #endregion

    #region input

    // ボタンが押されたイベントの取得を行う
    public override bool ButtonClicked(UI.ButtonBase buttonPressed)
    {
        // The base class gets the first chance at every click; scene-specific handling runs only
        // if the base did not handle it.
        if (base.ButtonClicked(buttonPressed))
        {
            return true;
        }
        return ExecButtonClicked(buttonPressed);
    }

    // ボタンが押されているイベントの取得を行う
    public override bool ButtonHeld(UI.ButtonBase buttonPressed)
    {
        // Held and pressed events are left entirely to the base class, and this override reports
        // the base result unchanged.
        if (base.ButtonHeld(buttonPressed))
        {
            return true;
        }

        return false;
    }

    // ボタンが押されたイベントの取得を行う
    public override bool ButtonPressed(UI.ButtonBase buttonPressed)
    {
        if (base.ButtonPressed(buttonPressed))
        {
            return true;
        }

        return false;
    }

    // ボタンが押された時のイベントの取得を行う
    public override bool ButtonEntered(UI.ButtonBase buttonPressed)
    {
        // Entered, exited and canceled events always report true, whatever the base returns, so
        // each one counts as handled by this scene.
        if (base.ButtonEntered(buttonPressed))
        {
            return true;
        }

        return true;
    }

    // ボタンから指が離れたイベントの取得を行う
    public override bool ButtonExited(UI.ButtonBase buttonPressed)
    {
        if (base.ButtonExited(buttonPressed))
        {
            return true;
        }

        return true;
    }

    // ボタンが操作範囲から外れた時
    public override bool ButtonCanceled(UI.ButtonBase buttonPressed)
    {
        if (base.ButtonCanceled(buttonPressed))
        {
            return true;
        }

        return true;
    }

    // タッチした部分のコライダーを取得する
    public Collider GetTouchedCollider(bool endOnly)
    {
        // With endOnly, only the frame where touch 0 is released counts. Otherwise any active
        // touch counts.
        bool isInput = false;
        if (endOnly)
        {
            isInput = InputManager.IsInputEnded(0, false);
        }
        else
        {
            isInput = InputManager.IsInputNone(0, false) == false;
        }
        if (isInput)
        {
            var stage = Battle.Stage;
            var camera = Engine.MainCamera.Camera;
            // The ray starts at touch 0's screen position through the main camera and reaches 400
            // units.
            var ray = camera.ScreenPointToRay(InputManager.GetPosition(0));
            RaycastHit hit;
            var distance = 400.0f;
            Physics.Raycast(ray, out hit, distance);
            // The Raycast result is not checked. On a miss, hit stays at its default value, so
            // hit.collider is null and the caller sees no collider.
            return hit.collider;
        }
        return null;
    }
    // タッチした部分のコライダーを取得する
    public BattleStageCard GetTouchedStageCard(Collider col)
    {
        if (col != null)
        {
            var gobj = col.gameObject;
            // Only the collider's own game object is searched for BattleStageCard, not its
            // parents. A collider on a child object therefore gives null.
            var card = gobj.GetComponent<BattleStageCard>();
            return card;
        }
        return null;
    }


    public void SetTouchedStageEnable(bool enable)
    {
        if (battleStage == null) return;
        // EnableColliders is called only on a real change, so repeated calls with the same value
        // do nothing.
        if (battleStage.CollidersEnabled != enable)
        {
            battleStage.EnableColliders(enable);
        }
    }

    public bool CanActivateLandmark(int playerIndex)
    {
        // Only the cheapest inactive landmark is checked. If the player can afford it the answer
        // is true. Example: Coin 10 and BattlePrice 10 give true; with no inactive landmark the
        // answer is false.
        CardViewModel card = Battle.GetCheapestInactiveLandmark();
        if (card != null)
        {
            PlayerViewModel player = Battle.Players[playerIndex];
            if (player.Coin >= card.BattlePrice)
            {
                return true;
            }
        }
        return false;
    }
    #endregion
    #region BackGroujndMusic

    /// <summary>
    /// The three battle music moods; PlayBattleBGM maps each one to a configured BGM ID field.
    /// </summary>
    private enum BGMType
    {
        Normal,
        Reach,
        Pinch,
    }

    /// <summary>
    /// バトルBGMを再生する
    /// </summary>
    /// <param name="bgmType"></param>
    private void PlayBattleBGM(BGMType bgmType)
    {
        // battleBGMNormal is also the starting value, so a mood not listed in the switch plays the
        // normal track.
        int bgmId = battleBGMNormal;
        switch (bgmType)
        {
            case BGMType.Normal:
                bgmId = battleBGMNormal;
                break;
            case BGMType.Reach:
                bgmId = battleBGMReach;
                break;
            case BGMType.Pinch:
                bgmId = battleBGMPinch;
                break;
        }
        // Nothing happens when the chosen track is already playing, so calling this every frame
        // does not restart the music.
        if (AudioManager.Instance.BgmId == bgmId) return;
        // An ID of 0 stops the music, so a mood configured with 0 plays silence rather than
        // nothing changing.
        if (bgmId == 0)
        {
            AudioManager.StopBgm();
        }
        else
        {
            AudioManager.PlayBgm(bgmId);
        }
    }
    /// <summary>
    /// バトルBGMを状態に応じて再生する
    /// </summary>
    private void UpdateBattleBGM()
    {
        // Friendly reach wins over rival reach. If both sides are in reach, the Reach track plays,
        // not Pinch.
        BGMType type = BGMType.Normal;
        if (IsReachPlayerFriendly())
        {
            type = BGMType.Reach;
        }
        else if (IsReachPlayerRival())
        {
            type = BGMType.Pinch;
        }
        PlayBattleBGM(type);
    }
    /// <summary>
    /// BGMを再生する
    /// </summary>
    /// <param name="bgmId"></param>
    private void PlayBGM(int bgmId, float fadeTime = 0)
    {
        // Unlike PlayBattleBGM, zero or negative IDs are ignored here and the current music keeps
        // playing.
        if (bgmId <= 0)
        {
            return;
        }
        if (AudioManager.Instance.BgmId == bgmId) return;
        AudioManager.PlayBgm(bgmId, fadeTime);
    }
    #endregion

    #region AutoPlay

    public bool IsTimerDoneOrReqestedAutoPlay(int playerIndex)
    {
        // Any one of these is enough: the player's timer has run out, the player's local auto-play
        // is on, or the state's own timeout has fired.
        return enemyInfo.IsTimerDone(playerIndex) || Battle.Players[playerIndex].IsAutoPlayLocal || IsTimeOutInState;
    }

    public void StartAutoPlay(int playerIndex)
    {
        // Tutorials with NoAutoPlay block starting auto-play. Stopping auto-play has no such
        // check.
        if (tutorialController != null && tutorialController.NoAutoPlay)
        {
            return;
        }
        PlayerViewModel player = Battle.Players[playerIndex];
        // Only players owned by this client are changed. TryAutoPlayCount goes up on every start,
        // even when auto-play was already on.
        if (player != null && player.ClientIndex == Battle.ClientIndex)
        {
            player.IsAutoPlayLocal = true;
            player.TryAutoPlayCount++;
        }
    }

    public void StartAutoPlay()
    {
        // Tries each player index below PlayerCount; the per-player check leaves other clients'
        // players unchanged.
        for (int i = 0; i < PlayerCount; i++)
        {
            StartAutoPlay(i);
        }
    }

    public void StopAutoPlay(int playerIndex)
    {
        PlayerViewModel player = Battle.Players[playerIndex];
        // The same ownership check as in StartAutoPlay, so this client can only turn off its own
        // players' auto-play.
        if (player != null && player.ClientIndex == Battle.ClientIndex)
        {
            player.IsAutoPlayLocal = false;
        }
    }

    public void StopAutoPlay()
    {
        for (int i = 0; i < PlayerCount; i++)
        {
            StopAutoPlay(i);
        }
    }

    #endregion

    // プロフィール表示
    private void OpenPlayerProfile(int playerIndex)
    {
        // A tutorial with NoOptions blocks profiles only until the quest is cleared. An open chat
        // list, an NPC player or a missing profile also stop the call early.
        bool isEnablePlayerSelect = true;
        if (tutorialController != null && tutorialController.NoOptions && !QuestStatus.IsCleared)
        {
            isEnablePlayerSelect = false;
        }
        if (isEnablePlayerSelect == false || chatList.IsShowing)
        {
            return;
        }
        if (Battle.Players[playerIndex].IsNpc)
        {
            return;
        }
        PlayerProfileViewModel playerProfile = PlayerProfiles[playerIndex];
        if (playerProfile == null)
        {
            return;
        }
        AudioManager.PlaySystemSound((int)Sound.SeId.SE_100);
        bool enableFollow = false;
        var showProfileFromCommunityRanking = false;
        var aiId = Battle.Players[playerIndex].AiId;
        // The view model is filled before CreateScene. The current top scene ID is passed as the
        // second argument, and following and community-ranking display are both turned off.
        var vm = UiSceneManager.Instance.GetViewModel<UiScene.PlayerProfileViewModel>((int)UiSceneId.PlayerProfile);
        vm.Setup(playerProfile, UiScene.ProfileType.BattleProfile, enableFollow, showProfileFromCommunityRanking, Battle, aiId);
        UiSceneManager.Instance.CreateScene((int)UiSceneId.PlayerProfile, UiSceneManager.Instance.TopSceneId);
    }

    // カードの上にボタン表示を追従させる
    public void ShowConfirmButtonOnLocation(int playerIndex, BattleStageCard location, bool forDice)
    {
        // Three layouts for the confirm buttons. An occupied card uses its full width and model
        // position. An empty slot uses width 1 and its base position. A dice placement uses the
        // dice effect.
        if (!forDice)
        {
            if (location.ModelNull != null)
            {
                battleStage.PlayPlaceableEffect(playerIndex, location.Location, location.Width);
                turnButtons.SetConfirmButtonsPosition(location.ModelPosition);
            }
            else
            {
                // 置いたカード：空
                battleStage.PlayPlaceableEffect(playerIndex, location.Location, 1);

                // 表示：（三列にまたがって置ける場合）
                var basePosition = location.BasePosition;
                // For a slot at least 2 wide and not at width index 0, the buttons shift right by
                // 1.4*2.5 = 3.5 units.
                if (2 <= location.Width && 1 <= location.WidthIndex)
                {
                    basePosition += new Vector3(1.4f * 2.5f, 0);
                }
                turnButtons.SetConfirmButtonsPosition(basePosition);
            }
        }
        else
        {
            // ダイスがはまるとき
            battleStage.PlayPlaceableDiceEffect(playerIndex, location.Location);
            var basePosition = location.BasePosition;
            // For dice, the buttons sit 1.5*5 = 7.5 units below the slot's base position.
            basePosition.y -= 1.5f * 5;
            turnButtons.SetConfirmButtonsPosition(basePosition);
        }
    }

    // 全てのフラグをチェックしてリーチのものがあるか調べる
    bool IsReachPlayerFriendly()
    {
        // Outside team and raid battles, only the local player's own reach counts as friendly.
        if (!Battle.IsTeamBattle && !Battle.IsRaidBattle)
        {
            return IsMyPlayerReach();
        }

        // In team or raid battles, the local player or any teammate being in reach counts as
        // friendly.
        int myIndex = Battle.GetMyPlayerIndex();
        for (int index = 0; index < Battle.PlayerCount; ++index)
        {
            bool isMe = (index == myIndex);
            bool isTeammate = Battle.IsSameTeam(index, myIndex);
            if (isMe || isTeammate)
            {
                bool isReach = Battle.IsPlayerReach(index);
                if (isReach)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Every other player counts as a rival, except teammates in team or raid battles. The first
    /// rival in reach makes this return true.
    /// </summary>
    bool IsReachPlayerRival()
    {
        int myIndex = Battle.GetMyPlayerIndex();
        // 他プレイヤーがリーチしているか確認
        for (int index = 0; index < Battle.PlayerCount; ++index)
        {
            bool isMe = (index == myIndex);
            if (isMe)
            {
                continue;
            }
            if (Battle.IsTeamBattle == true || Battle.IsRaidBattle == true)
            {
                bool isTeammate = Battle.IsSameTeam(index, myIndex);
                if (isTeammate)
                {
                    continue;
                }
            }
            bool isReach = Battle.IsPlayerReach(index);
            if (isReach)
            {
                return true;
            }

        }
        return false;
    }
}
