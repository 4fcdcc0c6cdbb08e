/*
 * Drives the battle scene's opening sequence and the start of each turn as enter, tick and exit
 * handlers of a state machine. OnStartGame_Tick moves through the BattleStartState steps once per
 * frame: it shows the decks, places each player's drawn cards one at a time, plays the opening
 * animation, and then hands control to GameIdle. The other handlers respond to battle messages.
 * Enter methods read lastMessage or take a message from the queue, Exit methods usually take one
 * with Battle.GetMessage, and Tick methods wait on a timer or the log before reserving GameIdle.
 * The waitTimer field counts down by Engine.GameDeltaTime and is reused from state to state.
 */
using Machikoro.Battle;
using Machikoro.Battle.Message;
using System;
using UnityEngine;

// バトルシーン.
public partial class BattleScene : SceneBase
{
  // オンスタートゲーム.
  public void OnStartGame_Tick(StateMachine sm)
  {
    switch((BattleStartState)sm.CurrentState.Step)
    {
      // stepは開始.
      case BattleStartState.Start:
        // If a tutorial controller exists and its check returns false, the step stays at Start and
        // the check runs again on the next tick.
        if(this.tutorialController != null && !this.tutorialController.StartGameTick_Check())
        {
          break;
        }

        // 操作を受け付ける.
        enemyInfo.AllowDrawSkip = false;

        // それぞれ山札のビジュアルを出す.
        for(int p = 0; p < Battle.PlayerCount; ++p)
        {
          enemyInfo.SetDeckVisible(p, true);
        }

        // There is a 0.7 second pause before the first card is placed.
        sm.CurrentState.Step = (int)BattleStartState.DrawCards;
        waitTimer = 0.7f;
        break;

      // stepはカードを引く演出.
      case BattleStartState.DrawCards:
        // タイマーを減らす.
        if(waitTimer > 0.0f)
        {
          // The countdown uses up the whole tick, so placing cards resumes on the first tick after
          // the timer reaches zero or below.
          waitTimer -= Engine.GameDeltaTime;
          break;
        }

        {
          // タイマーが切れたら.
          bool isEnd_DrawCard = true;

          // 各プレイヤーのindexごとにする.
          for(int playerIndex = 0; playerIndex < Battle.PlayerCount; ++playerIndex)
          {
            // 今回の処理回数から合致する引いたカードを判別.
            PlayerViewModel playerData = Battle.Players[playerIndex];
            // The number of cards already shown is also the index of the next card to place, so
            // each pass places at most one card per player. For example, with 3 drawn cards and 1
            // shown, drawnIndex is 1 and card 1 is placed next.
            int drawnIndex = enemyInfo.GetDrawnCardCount(playerIndex);

            // カードを引いてない場合.
            if(drawnIndex < playerData.DrawnCards.Count)
            {
              // 引いたカードを置く.
              enemyInfo.DrawNormalCard(playerData.GetDrawnCard(drawnIndex), playerIndex);
              // Each placed card restarts a 0.1 second gap before the next pass.
              waitTimer = 0.1f;

              // 終わってない処理になる.
              isEnd_DrawCard = false;
            }

            // ローカルプレイヤー.
            else if(playerData.IsLocalPlayer)
            {
              // カード処理を飛ばせる.
              enemyInfo.AllowDrawSkip = true;
            }

            // 終わり判定.
            if(enemyInfo.IsDrawingCards)
            {
              // This check does not depend on playerIndex. While any draw animation is still
              // running, the step stays at DrawCards even after every card has been placed.
              isEnd_DrawCard = false;
            }
          }

          // 全員引いていた場合.
          if(isEnd_DrawCard)
          {
            // Decks are hidden only when no player has cards left to place and no draw animation
            // is running.
            for(int p = 0; p < Battle.PlayerCount; ++p)
            {
              // それぞれ山札のビジュアルを消す.
              enemyInfo.SetDeckVisible(p, false);
            }

            // 次の演出に移行.
            sm.CurrentState.Step = (int)BattleStartState.StartAnim;
          }
        }
        break;

      // step開始演出のアニメ再生.
      case BattleStartState.StartAnim:
        // When the tutorial asks to skip the intro, the step jumps straight to End, bypassing
        // WaitAnim and StopAnim.
        if ((this.tutorialController != null) && this.tutorialController.SkipIntro)
        {
          sm.CurrentState.Step = (int)BattleStartState.End;
        }
        else
        {
          // 開始演出の扉を開く.
          battleGameStartAnimControllers.gameObject.SetActive(true);
          battleGameStartAnimControllers.Play();
          AudioManager.PlaySystemSound(540);

          // ステージを昇降させる.
          for(int i = 0; i < 12; ++i)
          {
            // Each lane starts i * 0.1 seconds later, so lane 5 begins at 0.5 s and lane 11 at 1.1
            // s, which staggers the rise.
            battleStage.RaiseDiceLane(i, 0.01f, i * 0.1f);
          }
          waitTimer = LocalConfig.StartCutTime;
          // Incrementing the step only reaches WaitAnim because WaitAnim follows StartAnim in the
          // enum's order.
          sm.CurrentState.Step++;
        }
        break;

      // step開始演出のアニメ待ち.
      case BattleStartState.WaitAnim:
        waitTimer -= Engine.GameDeltaTime;
        if(waitTimer < 0.0f)
        {
          // 開始演出の扉を閉める.
          battleGameStartAnimControllers.gameObject.SetActive(true);
          // Stop starts the closing motion. The StopAnim step then waits for it to finish.
          battleGameStartAnimControllers.Stop();
          AudioManager.PlaySystemSound(541);
          ++sm.CurrentState.Step;
        }
        break;

      // step開始演出の停止.
      case BattleStartState.StopAnim:
        // The step does not advance until the closing animation reports that it is no longer
        // playing.
        if(battleGameStartAnimControllers.IsPlaying)
        {
          break;
        }
        ++sm.CurrentState.Step;
        break;

      // 終り.
      case BattleStartState.End:
        // サイコロのシミュレーションは変わってるので.
        Battle.RefreshDiceSimulation(false, -1, 0ul);

        // 開始時リーチチェック.
        for (int p = 0; p < Battle.PlayerCount; ++p)
        {
          // Every player's reach state is refreshed once the dice simulation has been updated.
          bool isReach = Battle.IsPlayerReach(p);
          enemyInfo.ShowReach(p, isReach);
        }

        UpdateBattleBGM();

        // 次のメッセージの処理へ.
        sm.ReserveState((int)State.GameIdle);
        break;
    }
  }

  // ラウンド開始時のステートが始まるとき.
  public void OnStartRound_Enter(StateMachine sm)
  {
    // The turn order list is shown only from the second round onward.
    if (Battle.Round > 1)
    {
      turnPlayerList.UpdateInfo();
      turnPlayerList.ShowMenu();
    }

    enemyInfo.SetPlayerTurn(0, false);
  }

  // ラウンド開始時のステートを抜けるとき.
  public void OnStartRound_Exit(StateMachine sm)
  {
    // Leaving the round start takes the message that triggered this state.
    Battle.GetMessage();
  }

  // ラウンド開始時のステート更新.
  public void OnStartRound_Tick(StateMachine sm)
  {
    // This state lasts until the turn order list is hidden.
    if(!turnPlayerList.IsVisible)
    {
      sm.ReserveState((int)State.GameIdle);
    }
  }

  // プレイヤー再開待機となるとき.
  public void OnPlayerResumeWaiting_Enter(StateMachine sm)
  {
    // One message is taken on entry and another on exit.
    Battle.GetMessage();

    PrintWatingLogFormat(ClientPrimaryPlayerIndex, BattleTextId.WaitingOtherPlayerReady);
  }

  // プレイヤー再開待機を抜けるとき.
  public void OnPlayerResumeWaiting_Exit(StateMachine sm)
  {
    Battle.GetMessage();
  }

  // プレイヤー再開待機の更新.
  public void OnPlayerResumeWaiting_Tick(StateMachine sm)
  {
    // The queue is only peeked here. Until the front message is EndPlayerResumeWaiting, this state
    // keeps waiting.
    if (Battle.PeekMessage().Type != BattleMessageType.EndPlayerResumeWaiting)
    {
      return;
    }

    // 再開したので閉じる.
    CloseLog();

    // 次のメッセージの処理にすぐに戻る.
    sm.ReserveState((int)State.GameIdle);
  }

  // プレイヤーターン開始となるとき.
  public void OnStartPlayerTurn_Enter(StateMachine sm)
  {
    // lastMessage is read here but taken from the queue only in OnStartPlayerTurn_Exit.
    int playerIndex = lastMessage.PlayerIndex;
    var message = new StartPlayerTurn(lastMessage);
    bool isRollingAgain = message.IsRollingAgain;
    ulong battleCardId = message.AdditionalTurnBattleCardId;
    string playerName = Battle.GetPlayerName(playerIndex);

    // プレイヤーのターンを開始する.
    enemyInfo.SetPlayerTurn(playerIndex, true);

    // ヘルプメニューのチャットボタンの状態を管理するため、敵の情報表示を決めたタイミングで一緒に行う.
    if(this.IsChatEnabled)
    {
      enemyInfo.ShowChatButton(true, false);
    }
    SetTouchedStageEnable(true);

    // ログを表示.
    if(!isRollingAgain)
    {
      // A normal turn prints the turn start text. A repeated roll prints either the card-granted
      // extra turn text or the plain roll again text.
      PrintFormatLog(playerIndex, 0.0f, 1.0f, BattleTextId.PlayerTurnStart, playerName);
    }
    else if(BattleContext.IsValidBattleCardId(battleCardId))
    {
      var battleCard = Battle.GetBattleCard(battleCardId);
      // If the card lookup returns null, an empty name is printed.
      string cardName = (battleCard != null) ? battleCard.Name : string.Empty;
      PrintFormatLog(playerIndex, 0.0f, 1.0f, BattleTextId.AnotherTurnEffect, playerName, cardName);
    }
    else
    {
      PrintFormatLog(playerIndex, 0.0f, 1.0f, BattleTextId.RollAgain, playerName);
    }

    // サイコロのシミュレーションを更新.
    Battle.RefreshDiceSimulation(false, -1, 0ul);

    // サイコロのシミュレーション結果を保存.
    Battle.SaveDiceSimulations();

    // コインの描画も配置も変わるため.
    enemyInfo.UpdateCoinValues(false, false, 0);
    enemyInfo.UpdateWinningPlacements();

    // 敵側の情報表示も更新する.
    UpdateEnemyInfoIcon();
    UpdateReachDisp();

    // ステージを更新.
    battleStage.NotifyCurrentPlayer(playerIndex);
    battleStage.UpdateStageAvatars();

    // カメラを戻す.
    battleCameraController.SetDefaultCamera(1.0f);
  }

  // プレイヤーターン開始を抜けるとき.
  public void OnStartPlayerTurn_Exit(StateMachine sm)
  {
    Battle.GetMessage();
  }

  // プレイヤーターン開始時の更新処理.
  public void OnStartPlayerTurn_Tick(StateMachine sm)
  {
    switch(sm.CurrentState.Step)
    {
      case 0:
        // ターンが開始したら自動で一秒待機.
        this.waitTimer = 1.0f;
        // Step 0 sets the timer back to 1 second on every tick until the log starts printing, so
        // the one-second wait is counted only after that.
        if (this.IsPrintingLog)
        {
          ++sm.CurrentState.Step;
        }
        break;

      case 1:
        this.waitTimer -= Engine.GameDeltaTime;
        if (this.waitTimer <= 0.0f)
        {
          // The timer is clamped to zero so a negative remainder does not carry into the next
          // state.
          this.waitTimer = 0;

          // 次のメッセージの処理へ.
          sm.ReserveState((int)State.GameIdle);
        }
        break;

      default:
        break;
    }
  }

  // プレイヤーターン休憩となるとき.
  public void OnRestPlayerTurn_Enter(StateMachine sm)
  {
    int playerIndex = lastMessage.PlayerIndex;
    string playerName = Battle.GetPlayerName(playerIndex);

    // [プレイヤー名]は 休んでいます.
    PrintFormatLog(playerIndex, BattleTextId.PlayerTurnRest, playerName);
  }

  // プレイヤーターン休憩を抜けるとき.
  public void OnRestPlayerTurn_Exit(StateMachine sm)
  {
    Battle.GetMessage();
  }

  // プレイヤーターン休憩時の更新処理.
  public void OnRestPlayerTurn_Tick(StateMachine sm)
  {
    switch(sm.CurrentState.Step)
    {
      case 0:
        // The rest state first waits for its log to start, then in step 1 waits for the log to
        // finish. Skip input can finish the log early.
        if (this.IsPrintingLog)
        {
          ++sm.CurrentState.Step;
        }
        break;

      case 1:
        // 入力があればログを飛ばす.
        if (this.IsSkipInput())
        {
          this.SkipLog();
        }
        if (!this.IsPrintingLog)
        {
          // 次のメッセージの処理へ.
          sm.ReserveState((int)State.GameIdle);
        }
        break;

      default:
        break;
    }
  }

  // ダイスロールとなるとき.
  public void OnRollDice_Enter(StateMachine sm)
  {
    this.diceRollDispCount = 0;
    this.isReroll = false;

    // サイコロ目決定でメッセージはひとつ受信.
    lastMessage = Battle.GetMessage();
    // The parsed roll message is kept so later steps can use its fixed dice and offset values.
    lastRollDiceMessage = new RollDice(lastMessage);

    var playerIndex = lastMessage.PlayerIndex;
    // The away-from-keyboard flag is copied at entry, so a change during the roll does not switch
    // branches.
    IsAwayFromKeyboardInState = IsAwayFromKeyboard;
    IsTimeOutInState = false;
    IsTappedInState = false;

    waitTimer = 1.5f;

    battleCameraController.SetDefaultCamera(1.0f);

    // タイマー初期化.
    enemyInfo.SetTimer(lastMessage.PlayerIndex, BattleSettings.TimerSettings.RollDiceLimit);

    // A player controlled here who is present and has no error-free roll recorded goes to step 0
    // with stage touches turned off. Every other case shows the dice gauge and goes to step 33.
    if(Battle.ControlsPlayer(playerIndex) &&
      !IsAwayFromKeyboardInState && !Battle.checkDiceRolledWithNoError())
    {
      SetTouchedStageEnable(false);

      sm.CurrentState.Step = 0;
    }
    else
    {
      // チュートリアルチェック.
      if(tutorialController != null)
      {
        tutorialController.RollDiceEnter_Check();
      }

      SetTouchedStageEnable(true);

      // 初期化時点は0.
      diceGauge.SetDiceNum(0);

      diceGauge.SetInfo(Battle, playerIndex, false);
      diceGauge.ShowMenu(lastRollDiceMessage.IsDiceNumFixed, lastRollDiceMessage.DiceValueOffset, false, true);

      // プレイヤーを直接操作.
      sm.CurrentState.Step = 33;

      if(Battle.ControlsPlayer(playerIndex) && IsAwayFromKeyboardInState)
      {
        // For an away player controlled here, the roll is issued automatically, and the commands
        // are saved when a resume data manager is present.
        Battle.CommandAutoRollDice(playerIndex);
        if (this.BattleResumeDataManager != null)
        {
            this.BattleResumeDataManager.SaveBattleCommands(this.Battle);
        }
      }
    }
  }

  // ダイスロールを抜けるとき.
  public void OnRollDice_Exit(StateMachine sm)
  {
    // Exit closes the dice display, the gauge, the stage overlay and the miracle effect, whichever
    // branch the Enter method took.
    battleDiceValue.Close();

    diceGauge.HideMenu(true);

    BattleStageOverlay.Stop();

    miracleEffect.HideMenu();
  }
}
