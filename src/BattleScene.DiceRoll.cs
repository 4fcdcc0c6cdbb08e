/*
 * Runs the dice-roll phase of a battle turn as a per-frame state machine. Each call reads the
 * current step, does that step's work, and usually advances or jumps the step for the next tick.
 * For a player this client controls, the player picks a dice count on a gauge and may detour into
 * a map view or a magic-card flow before the roll command is sent. Both that path and the path for
 * other players then follow the battle's message queue: RolledDiceValue, MagicEffect, FixDiceValue
 * and MagicEffectEnd messages drive the animations. Scene fields such as waitTimer, lastMessage,
 * lastDiceNum, showMapReq, cancelReq and confirmReq carry state across ticks, and a second switch
 * keeps the stage overlay in step with the current step.
 */
using System;
using System.Linq;
using UnityEngine;
using Machikoro;
using Machikoro.Battle;
using Message = Machikoro.Battle.Message;
using UnityEngine.UI;

public partial class BattleScene : SceneBase
{
    /// <summary>
    /// Handles one step per call and never blocks. A step that must wait for a timer, an animation,
    /// input or a message breaks out and runs again on the next tick. Most steps move on with
    /// ++Step, so they land on the enum member with the next numeric value.
    /// </summary>
    public void OnRollDice_Tick(StateMachine sm)
    {
        // Evaluated once per tick for the player of the last consumed message. Later branches use
        // it to choose between the two paths, for example whether a RolledDiceValue message leads
        // to PlayablePlayAnimRolledDice or to UnplayablePlayAnimRolledDice.
        bool controlsPlayer = Battle.ControlsPlayer(lastMessage.PlayerIndex);
        // True whenever the current step value is below 32. The reroll steps and the rolled-dice
        // wait use this flag, not controlsPlayer, to decide whether this side shows the reroll
        // choice, sends CommandFixDiceValue, and which gauge-hide threshold applies.
        bool jumpToResult = (sm.CurrentState.Step < 32);
        
        // The countdown runs only while the timer is non-negative. Once it goes negative it stays
        // there until some step assigns it again. Steps that test waitTimer > 0 or waitTimer <= 0
        // therefore treat it as expired as soon as it reaches zero.
        if (waitTimer >= 0f)
        {
            waitTimer -= Engine.GameDeltaTime;
        }

        switch ((DiceRollState)sm.CurrentState.Step)
        {
            // The setup step. It is entered at the start and again after leaving the map view,
            // cancelling magic-card selection, choosing a reroll, timing out in a magic-card end
            // step, or finishing a local magic effect. It rebuilds the gauge, the hand view and
            // the buttons from scratch each time, then moves on to the wait step.
            case DiceRollState.PlayableSelectDiceNum:
                {
                    int selectingPlayerIndex = lastRollDiceMessage.Message.PlayerIndex;
                    // The message's permissions are combined with any magic effect that forces the
                    // dice count. A forced Two disables one die, and a forced One disables two
                    // dice.
                    bool allow1Dice = lastRollDiceMessage.CanRollOneDice && !(Battle.Players[selectingPlayerIndex].MagicEffectForceDiceNumState == MagicEffectForceDiceNumState.Two);
                    bool allow2Dices = lastRollDiceMessage.CanRollTwoDices && !(Battle.Players[selectingPlayerIndex].MagicEffectForceDiceNumState == MagicEffectForceDiceNumState.One);
                    // Any forced state other than None locks the count, even when the message
                    // itself allows both counts.
                    bool fixedDiceNum = lastRollDiceMessage.IsDiceNumFixed || !(Battle.Players[selectingPlayerIndex].MagicEffectForceDiceNumState == MagicEffectForceDiceNumState.None );
                    int diceOffset = lastRollDiceMessage.DiceValueOffset;

                    // lastDiceNum carries the previous choice across re-entries. Example: it was 1
                    // and a Two-forcing effect is active, so allow1Dice is false and the gauge is
                    // set to 2. A value other than 1 or 2 passes through unchanged.
                    int diceNum = lastDiceNum;
                    if (diceNum == 1 && !allow1Dice)
                    {
                        diceNum = 2;
                    }
                    else if (diceNum == 2 && !allow2Dices)
                    {
                        diceNum = 1;
                    }

                    CloseAllPopups();

                    // Defaults to false; only a present tutorial controller can suppress the
                    // gauge.
                    bool noDiceGauge = false;
                    if(tutorialController != null)
                    {
                        noDiceGauge = tutorialController.NoDiceGauge;
                    }

                    // Stage touches stay off while the gauge is up. They are turned back on when
                    // the meter stops or the map view opens.
                    SetTouchedStageEnable(false);

                    diceGauge.SetDiceNum(diceNum);
                    diceGauge.SetInfo(Battle, lastMessage.PlayerIndex);
                    diceGauge.ShowMenu(fixedDiceNum, diceOffset, true, noDiceGauge);
                    // Dice input stays off in this step. The wait step turns it on each tick, but
                    // only after any tutorial check passes, so a tutorial can hold the player
                    // before input is accepted.
                    diceGauge.EnableDiceInput(false);

                    battleInfoWindow.HideMenu();

                    // Hand cards stay touchable so the player can open the magic-card selection
                    // from here.
                    enemyInfo.SetAllowCardInput(true);
                    enemyInfo.NormalHandCardView(selectingPlayerIndex);
                    enemyInfo.SetMagicCardEffectPos(false);
                    enemyInfo.SetDeckVisible(selectingPlayerIndex, false);
                    
                    turnButtons.SetCancelButtonVisible(false);
                    // Once this state has timed out, the map button stays hidden for the rest of
                    // the state.
                    turnButtons.SetMapButtonVisible(true && !IsTimeOutInState );
                    // Cleared so that a map request left over from an earlier pass does not open
                    // the map straight away.
                    showMapReq = false;
                    
                    // The character button is shown only when the player has a usable magic card,
                    // this pass is not a reroll, and the state has not timed out. When magic cards
                    // are disabled for the battle, the button's visibility is left as it was.
                    if (Battle.IsMagicCardEnabled)
                    {
                        bool magicButton = Battle.Players[selectingPlayerIndex].HasUsableMagicCard() && !isReroll && !IsTimeOutInState;

                        // Unless a landmark effect allows several magic cards, a card already used
                        // this turn hides the button. A sealing effect also hides it.
                        if (!Battle.LandmarkEffect.EnableUsingMultiMagicCard && Battle.Players[selectingPlayerIndex].IsMagicCardUsed)
                        {
                            magicButton = false;
                        }

                        if (Battle.Players[selectingPlayerIndex].MagicEffectSealingMagicCard)
                        {
                            magicButton = false;
                        }

                        turnButtons.SetCharacterButtonVisible(magicButton);
                    }

                    // Reset so that the wait step reacts only to a request made after this setup.
                    showMagicCards = false;

                    battleCameraController.SetDefaultCamera(1.0f);

                    // The step advances no matter what the tutorial hook that follows reports.
                    sm.CurrentState.Step++;

                    if(tutorialController != null)
                    {
                        tutorialController.RollDiceTick_SelectDice_Check();
                    }

                    break;
                }
            // Repeats each tick until the meter stops or the player asks for the magic cards or
            // the map. A timeout or an auto-play request also stops the meter.
            case DiceRollState.PlayableWaitSelectDiceNum:
                {
                    if(tutorialController != null)
                    {
                        // A false result from the tutorial keeps dice input disabled for this tick
                        // and retries next tick.
                        if(!tutorialController.RollDiceTick_WaitSelectDice_Check(lastDiceNum)) { break; }
                    }


                    diceGauge.EnableDiceInput(true);

                    // The dice help is hidden while the player selects hand cards or drags dice,
                    // and after the meter has stopped, so it does not sit over those interactions.
                    if(BattleSettings.ShowDiceHelp)
                    {
                        if(enemyInfo.IsSelectingHandCards() || diceGauge.IsDraggingDice() || diceGauge.MeterStoped )
                        {
                            diceRollNavigate.HideMenu();
                        }
                        else
                        {
                            diceRollNavigate.ShowMenu();
                        }
                    }
                    else
                    {
                        diceRollNavigate.HideMenu();
                    }

                    int playerIndex = lastMessage.PlayerIndex;

                    // If the player has already stopped the meter, StopMeter finalises it.
                    if (diceGauge.MeterStoped)
                    {
                        diceGauge.StopMeter();
                    }
                    else if (IsTimerDoneOrReqestedAutoPlay(playerIndex))
                    {
                        // A timeout or auto-play request stops the meter on the player's behalf.
                        // The IsTimeOutInState flag later hides the map and magic buttons and can
                        // mark the player as away at the Done step.
                        IsTimeOutInState = true;
                        diceGauge.StopMeter();
                    }

                    // Checked again because the branch above may have stopped the meter during
                    // this same tick.
                    if (diceGauge.MeterStoped)
                    {
                        int meterValue = diceGauge.GetMeterValue();
                        
                        // チュートリアル用
                        if (tutorialController != null)
                        {
                            // The tutorial can reject the meter value. The step then stays here
                            // and, with the meter still stopped, retries next tick.
                            if(!tutorialController.RollDiceTick_WaitSelectDice_MeterStoped_Check(meterValue)) { break; }
                        }
                        
                        // The gauge's own dice count is stored, so a later return to setup starts
                        // from the same count.
                        showMagicCards = false;
                        turnButtons.SetCharacterButtonVisible(false);
                        turnButtons.SetMapButtonVisible(false);
                        diceRollNavigate.HideMenu();
                        SetTouchedStageEnable(true);

                        enemyInfo.StopTimer(playerIndex);

                        lastDiceNum = diceGauge.DiceNum;
                        // This only sends the roll command. The rolled values arrive later as a
                        // RolledDiceValue message, which PlayableMessageWaiting watches for.
                        Battle.CommandRollDice(true, playerIndex, lastDiceNum, meterValue);
                        // Battle commands are saved after every command sent in this method, so
                        // resume data includes this roll.
                        if(BattleResumeDataManager != null)
                        {
                            BattleResumeDataManager.SaveBattleCommands(Battle);
                        }
                        AudioManager.PlaySystemSound((int)Sound.BattleSeId.SE_35_one_dice, 1f, false);
                        sm.CurrentState.Step = (int)DiceRollState.PlayableMessageWaiting;
                    }

                    // showMagicCards and showMapReq are set outside this method. When both are
                    // set, the magic-card request takes precedence.
                    if (showMagicCards)
                    {
                        lastDiceNum = diceGauge.DiceNum;
                        turnButtons.SetMapButtonVisible(false);
                        diceRollNavigate.HideMenu();

                        // The chosen count is stored first, because returning to setup later
                        // restores the gauge from lastDiceNum.
                        sm.CurrentState.Step = (int)DiceRollState.PlayableMagicCardSelect;
                    }
                    else if (showMapReq)
                    {
                        lastDiceNum = diceGauge.DiceNum;

                        //--- デフォルトの状態でのチェックを戻す
                        Battle.RefreshDiceSimulation();

                        // Clearing cancelReq stops a stale cancel from closing the map view on its
                        // first tick.
                        showMapReq = false;
                        cancelReq = false;

                        turnButtons.SetMapButtonVisible(false);
                        turnButtons.SetCharacterButtonVisible(false);
                        turnButtons.SetCancelButtonVisible(true);

                        diceGauge.HideMenu();

                        battleCameraController.SetBuildCamera();
                        SetTouchedStageEnable(true);

                        diceRollNavigate.HideMenu();

                        // The map view stays open until it is cancelled or times out, and both
                        // lead back to setup. Setup re-shows the gauge that was hidden here.
                        sm.CurrentState.Step = (int)DiceRollState.PlayableViewMap;
                    }

                    break;
                }
            case DiceRollState.PlayableViewMap:
                {
                    int playerIndex = lastMessage.PlayerIndex;

                    // A timeout is turned into a cancel request, so the map view returns to dice
                    // selection instead of stalling. The timeout flag then keeps the map button
                    // hidden.
                    if (IsTimerDoneOrReqestedAutoPlay(playerIndex))
                    {
                        IsTimeOutInState = true;
                        cancelReq = true;
                    }

                    if (cancelReq)
                    {
                        //--- 前の状態でのチェックに戻す
                        Battle.RefreshDiceSimulation(false);

                        cancelReq = false;

                        turnButtons.SetMapButtonVisible(true && !IsTimeOutInState);
                        // Setup reapplies the default camera, the gauge and the buttons.
                        sm.CurrentState.Step = (int)DiceRollState.PlayableSelectDiceNum;
                    }
                    break;
                }
            // Both variants wait on the message queue. Only when this client does not control the
            // player is a waiting log printed.
            case DiceRollState.PlayableMessageWaiting:
            case DiceRollState.UnplayableMessageWaiting:
                {
                    if (!controlsPlayer)
                    {
                        TryPrintWaitingLog(lastMessage.PlayerIndex);
                    }

                    // A pending waitTimer delays even peeking at the queue.
                    if (waitTimer > 0)
                    {
                        break;
                    }

                    // The message is only peeked here. The animation step that follows calls
                    // WaitMessage for the same type before reading lastMessage.
                    BattleMessage m = Battle.PeekMessage();

                    // None means nothing is queued yet, so the step retries next tick.
                    if (m.Type == BattleMessageType.None)
                    {
                        break;
                    }

                    // Only a rolled value or a magic effect is expected here; anything else is
                    // reported through checkAssert.
                    Battle.checkAssert(m.Type == BattleMessageType.RolledDiceValue
                            || m.Type == BattleMessageType.MagicEffect);
                    
                    diceGauge.SetInfo(Battle, lastMessage.PlayerIndex);
                    CloseWaitingLog();
                    CloseLog();

                    switch (m.Type)
                    {
                        // A rolled value moves to the variant that matches control. Only the
                        // locally controlled case records the roll, with quest id and round, in
                        // AnalysisManager.
                        case BattleMessageType.RolledDiceValue:
                            if (controlsPlayer)
                            {
                                sm.CurrentState.Step = (int)DiceRollState.PlayablePlayAnimRolledDice;

                                AnalysisManager.RollDice(BattleSettings.QuestId, Battle.Model.Round);
                            }
                            else
                            {
                                sm.CurrentState.Step = (int)DiceRollState.UnplayablePlayAnimRolledDice;
                            }
                            break;

                        // For a controlled player, the magic-card scene keeps the variant of the
                        // waiting step it came from. For any other player, that player's timer is
                        // stopped and the Unplayable scene is always used.
                        case BattleMessageType.MagicEffect:
                            if (controlsPlayer)
                            {
                                if (sm.CurrentState.Step == (int)DiceRollState.PlayableMessageWaiting)
                                {
                                    sm.CurrentState.Step = (int)DiceRollState.PlayableMagicCardScene;
                                }
                                else if (sm.CurrentState.Step == (int)DiceRollState.UnplayableMessageWaiting)
                                {
                                    sm.CurrentState.Step = (int)DiceRollState.UnplayableMagicCardScene;
                                }
                            }
                            else
                            {
                                enemyInfo.StopTimer(lastMessage.PlayerIndex);

                                sm.CurrentState.Step = (int)DiceRollState.UnplayableMagicCardScene;
                            }
                            break;
                    }
                }
                break;
            // Consumes the RolledDiceValue message and starts the 3D dice roll for the rolling
            // player. The tutorial, the waiting log and waitTimer can each hold the step first.
            case DiceRollState.PlayablePlayAnimRolledDice:
            case DiceRollState.UnplayablePlayAnimRolledDice:
                {
                    battleCameraController.SetDefaultCamera(1.0f);

                    // チュートリアル用
                    if (tutorialController != null)
                    {
                        if (!tutorialController.RollDiceTick_AnimRolled_Check(lastDiceNum)) { break; }
                    }

                    if (!controlsPlayer)
                    {
                        TryPrintWaitingLogWithDiceView(lastMessage.PlayerIndex);
                    }

                    if (waitTimer > 0)
                    {
                        break;
                    }

                    // WaitMessage returns false until the expected message is available; the step
                    // then retries next tick.
                    if (!WaitMessage(BattleMessageType.RolledDiceValue))
                    {
                        break;
                    }

                    // Counts the rolls shown this turn. It is compared with RolledTimes below to
                    // tell whether this is the last roll.
                    ++diceRollDispCount;

                    CloseWaitingLog();

                    Message.RolledDiceValue messageRolledDiceValue = new Message.RolledDiceValue(lastMessage);

                    int playerIndex = messageRolledDiceValue.Message.PlayerIndex;
                    int posIndex = PlayerIndexToPosIndex(playerIndex);
                    // A second value of 0 means a single die. For example, values 3 and 0 give num
                    // 1.
                    int num = messageRolledDiceValue.DiceValue1 != 0 ? 2 : 1;
                    
                    // For seat positions 0 and 1, or for a single die, the values keep their
                    // message order. For other seats the two are swapped in diceValues: at
                    // position 2 with values 5 and 2, diceValues becomes {2, 5}.
                    if(posIndex == 0 
                        || posIndex == 1 
                        || num == 1){ // プレイヤーが振ったサイコロ
                        diceValues[0] = messageRolledDiceValue.DiceValue0;
                        diceValues[1] = messageRolledDiceValue.DiceValue1;

                    }else{
                        diceValues[0] = messageRolledDiceValue.DiceValue1;
                        diceValues[1] = messageRolledDiceValue.DiceValue0;
                    }
                    
                    EDiceRollType diceRollType = EDiceRollType.Normal;

                    // A controlled roll plays the Miracle variant of the roll animation instead of
                    // the Normal one.
                    if (messageRolledDiceValue.IsDiceControlled)
                    {
                        diceRollType = EDiceRollType.Miracle;
                    }

                    // プレイヤーごとにサイコロ用プレハブを持っているのでインデックスで回す
                    battleRolledDice[playerIndex].transform.localScale = diceScale;
                    // Each player's prefab is placed and rotated by seat position, so the same
                    // player index can appear in different places depending on the seating.
                    battleRolledDice[playerIndex].transform.localPosition = DicePosList[posIndex];
                    battleRolledDice[playerIndex].transform.localRotation = DiceRotList[posIndex];
                    battleRolledDice[playerIndex].Play(num, diceValues, diceRollType);

                    AudioManager.PlaySystemSound((int)Sound.BattleSeId.SE_35_two_dices, 1f, false);
                    AudioManager.PlaySystemSound((int)Sound.BattleSeId.SE_35_two_dices, 1f, false);

                    if (num == 1)
                    {
                        AudioManager.PlaySystemSound((int)Sound.BattleSeId.SE_35_two_dices, 1f, false);
                    }
                    else
                    {
                        AudioManager.PlaySystemSound((int)Sound.BattleSeId.SE_35_two_dices, 1f, false);
                    }

                    // diceRollTimer is counted down in the wait step to decide when to hide the
                    // gauge. miracleWaitTimer is set to 0.3 less than the prefab's miracle
                    // animation length. waitTimer is cleared so that a hold set earlier does not
                    // delay the wait step.
                    diceRollTimer = 1.5f;
                    miracleWaitTimer = battleRolledDice[playerIndex].MiracleAnimLength - 0.3f;
                    waitTimer = 0f;

                    // True when the rolls shown so far reach the turn's roll count. For example,
                    // with RolledTimes 2 and diceRollDispCount 1 it is false.
                    bool lastRollDice = (Battle.PlayerTurnState.RolledTimes <= diceRollDispCount);

                    // チュートリアル
                    if (tutorialController != null)
                    {
                        tutorialController.RollDiceTick_CheckRolledValue(diceValues[0] + diceValues[1]);
                    }

                    enemyInfo.StopTimer(lastMessage.PlayerIndex);

                    // The step jumps to PlayableWaitAnimRolledDice only for a controlled, non-away
                    // player's last roll. Every other case uses ++Step to move to the next member
                    // after the current one.
                    if (Battle.ControlsPlayer(playerIndex) && !IsAwayFromKeyboardInState && lastRollDice)
                    {
                        sm.CurrentState.Step = (int)DiceRollState.PlayableWaitAnimRolledDice;
                    }
                    else
                    {
                        ++sm.CurrentState.Step;
                    }

                    break;
                }
            case DiceRollState.PlayableWaitAnimRolledDice:
            case DiceRollState.UnplayableWaitAnimRolledDice:
                {
                    // Waits for the roll animation to finish. It hides the gauge partway through
                    // and, for a miracle roll, holds the step and shows the miracle effect.
                    Message.RolledDiceValue messageRolledDiceValue = new Message.RolledDiceValue(lastMessage);
                    int playerIndex = lastMessage.PlayerIndex;

                    diceRollTimer -= Engine.GameDeltaTime;

                    // With jumpToResult the gauge hides once diceRollTimer falls below 1.125 (1.5
                    // × 0.75), which is 0.375 s after the roll. Otherwise it hides below 0.15,
                    // about 1.35 s after the roll.
                    float mult = jumpToResult ? 0.75f : 0.1f;

                    if (diceRollTimer < 1.5f * mult)
                    {
                        diceGauge.HideMenu();
                    }

                    // During a miracle animation, miracleWaitTimer counts down first. The tick it
                    // crosses zero, waitTimer holds the step for one second and AnalysisManager
                    // records the miracle. After that, each tick shows the miracle effect while
                    // the dice are marked as controlled.
                    if (battleRolledDice[playerIndex].IsPlayingMiracle)
                    {
                        if (miracleWaitTimer > 0)
                        {
                            miracleWaitTimer -= Engine.GameDeltaTime;

                            if (miracleWaitTimer <= 0)
                            {
                                waitTimer = 1.0f;

                                AnalysisManager.Miracle(BattleSettings.QuestId, Battle.Model.Round);
                            }
                        }
                        else if (messageRolledDiceValue.IsDiceControlled)
                        {
                            miracleEffect.ShowMenu();
                        }
                    }

                    // The step advances only when the roll animation has finished and any hold
                    // from waitTimer has expired.
                    if (!battleRolledDice[lastMessage.PlayerIndex].IsPlaying && waitTimer <= 0)
                    {
                        ++sm.CurrentState.Step;
                    }

                }
                break;
            case DiceRollState.PlayableMoveCamera:
            case DiceRollState.UnplayableMoveCamera:
                {
                    Message.RolledDiceValue messageRolledDiceValue = new Message.RolledDiceValue(lastMessage);
                    int totalDiceValue = messageRolledDiceValue.TotalDiceValue;

                    // The total is turned into a zero-based dice-area index; a total of 7 focuses
                    // area 6. The 0.5 s waitTimer then holds the next step while the camera moves.
                    battleCameraController.SetDiceAreaCamera(totalDiceValue - 1);
                    waitTimer = 0.5f;
                    ++sm.CurrentState.Step;

                    break;
                }
            case DiceRollState.PlayablePlayAnimDiceValue:
            case DiceRollState.UnplayablePlayAnimDiceValue:
                {
                    // Waits for the camera hold set by the previous step before showing the
                    // result.
                    if (waitTimer > 0)
                    {
                        break;
                    }

                    Message.RolledDiceValue messageRolledDiceValue = new Message.RolledDiceValue(lastMessage);

                    int playerIndex = lastMessage.PlayerIndex;
                    int numberOfDice = messageRolledDiceValue.DiceNum;

                    // These values are read in message order, without the seat-based swap the
                    // rolled-dice display applies.
                    diceValues[0] = messageRolledDiceValue.DiceValue0;
                    diceValues[1] = messageRolledDiceValue.DiceValue1;

                    int diceValueOffset = messageRolledDiceValue.DiceValueOffset;
                    int totalDiceValue = messageRolledDiceValue.TotalDiceValue;
                    bool canReroll = messageRolledDiceValue.CanReroll;
                    // Only the jumpToResult path offers the reroll choice. When a reroll is
                    // possible, the player's timer restarts with the action time limit. The other
                    // path plays the widget with false.
                    bool controlsPlayerInState = jumpToResult;

                    if (controlsPlayerInState)
                    {
                        battleRerollDice.Play(canReroll);

                        if(canReroll)
                        {
                            enemyInfo.SetTimer(playerIndex, BattleSettings.TimerSettings.ActionTimeLimit);
                        }
                    }
                    else
                    {
                        battleRerollDice.Play(false);
                    }

                    battleDiceValue.Play(numberOfDice, diceValues, PlayerIndexToPosIndex(playerIndex), diceValueOffset);

                    battleStage.PlayDiceValueEffect(totalDiceValue);
                    // diceValueTimer sets the minimum time the result stays up. The next step
                    // counts it down to zero.
                    diceValueTimer = LocalConfig.DiceValueTime;

                    // A controlled roll plays two cues. A failed control adds its own cue, and
                    // then the roll cue depends on whether this client controls the player.
                    if (messageRolledDiceValue.IsDiceControlled)
                    {
                        AudioManager.PlaySystemSound((int)Sound.SeId.SE_01, 1f, false);
                        AudioManager.PlaySystemSound((int)Sound.SeId.SE_100, 1f, false);
                    }
                    else
                    {
                        if(messageRolledDiceValue.IsDiceControlFailed)
                        {
                            AudioManager.PlaySystemSound((int)Sound.SeId.SE_24, 1f, false);
                        }
                        if (controlsPlayer)
                        {
                            AudioManager.PlaySystemSound((int)Sound.BattleSeId.SE_35_one_dice, 1f, false);
                        }
                        else
                        {
                            AudioManager.PlaySystemSound((int)Sound.SeId.SE_04, 1f, false);
                        }
                    }

                    // Every row of the column for the rolled total (index total − 1) is scanned.
                    // One or more activated placements play a single extra cue. For example, a
                    // total of 4 checks Location(3, j) for each row j.
                    bool hasEffect = false;

                    StageViewModel stageViewModel = Battle.Stage;

                    for (int j = 0; j < stageViewModel.TotalRowCount; ++j)
                    {
                        PlacementInfo placement = stageViewModel.GetPlacementInfo(new Location(totalDiceValue - 1, j));

                        if (placement != null && placement.IsActivated)
                        {
                            hasEffect = true;
                        }
                    }

                    if( hasEffect )
                    {
                        AudioManager.PlaySystemSound((int)Sound.SeId.SE_01, 1f, false);
                    }

                    ++sm.CurrentState.Step;
                }
                break;
            case DiceRollState.PlayableWaitAnimDiceValue:
            case DiceRollState.UnplayableWaitAnimDiceValue:
                {
                    // チュートリアル用
                    if (tutorialController != null)
                    {
                        if (!tutorialController.RollDiceTick_ShowDiceValue_Check()) { break; }
                    }

                    int playerIndex = lastMessage.PlayerIndex;
                    // Clamped at zero so the later <= 0 checks stay stable.
                    diceValueTimer = Mathf.Max(diceValueTimer - Engine.GameDeltaTime, 0);
                    bool waitingFinish = false;

                    Message.RolledDiceValue messageRolledDiceValue = new Message.RolledDiceValue(lastMessage);

                    // On the jumpToResult path with no reroll possible, the reroll widget decides
                    // by itself once the display time has passed. When a reroll is possible, only
                    // the player or a timeout decides. The step finishes once the widget stops
                    // playing.
                    if (jumpToResult)
                    {
                        if (battleRerollDice.IsPlaying)
                        {
                            if(!messageRolledDiceValue.CanReroll)
                            {
                                if(diceValueTimer <= 0)
                                {
                                    battleRerollDice.OnDecide();
                                }
                            }
                            else if(IsTimerDoneOrReqestedAutoPlay(playerIndex))
                            {
                                IsTimeOutInState = true;
                                battleRerollDice.OnDecide();
                            }
                        }

                        waitingFinish = !battleRerollDice.IsPlaying;
                    }
                    else
                    {
                        // On the other path the decision comes from the queue. A new
                        // RolledDiceValue, meaning a reroll, finishes at once; FixDiceValue
                        // finishes only after the display time. The local widget is decided
                        // immediately because the choice is not made here.
                        BattleMessage m = Battle.PeekMessage();
                        checkMessage(ref m, BattleMessageType.RolledDiceValue, BattleMessageType.FixDiceValue);
                        battleRerollDice.OnDecide();

                        waitingFinish = (m.Type == BattleMessageType.RolledDiceValue ||
                            (m.Type == BattleMessageType.FixDiceValue && diceValueTimer <= 0));

                        // While the roller could still reroll and the display time is over, a
                        // waiting log shows that the other player is deciding.
                        if (!waitingFinish && diceValueTimer <= 0 && messageRolledDiceValue.CanReroll)
                        {
                            TryPrintWaitingLog(lastMessage.PlayerIndex);
                        }
                    }

                    // When waiting ends, all dice UI closes and the rolling player's timer stops.
                    if (waitingFinish)
                    {
                        battleRolledDice[playerIndex].Close();
                        battleDiceValue.Close();
                        battleRerollDice.Close();
                        diceGauge.HideMenu();
                        miracleEffect.HideMenu();
                        CloseWaitingLog();

                        enemyInfo.StopTimer(lastMessage.PlayerIndex);
                    }

                    // Advancing is gated separately from waitingFinish. The step waits until the
                    // dice-value and reroll widgets have stopped playing and no log is printing.
                    if (!battleDiceValue.IsPlaying && !battleRerollDice.IsPlaying && !IsPrintingLog)
                    {
                        ++sm.CurrentState.Step;
                    }
                }
                break;
            case DiceRollState.PlayableCheckReroll:
            case DiceRollState.UnplayableCheckReroll:
                {
                    // チュートリアル用
                    if (tutorialController != null)
                    {
                        if (!tutorialController.RollDiceTick_Reroll_Check()) { break; }
                    }

                    // On the jumpToResult path outside a replay, a FixDiceValue already in the
                    // queue skips the decision and moves on.
                    if (jumpToResult && !Battle.IsReplaying)
                    {
                        BattleMessage m = Battle.PeekMessage();
                        
                        if(m.Type == BattleMessageType.FixDiceValue)
                        {
                            ++sm.CurrentState.Step;
                            break;
                        }

                        // For a reroll, isReroll keeps the magic-card button hidden in setup, the
                        // timer restarts, and the flow returns to setup for a new meter stop.
                        if (battleRerollDice.Rerolls)
                        {
                            isReroll = true;
                            enemyInfo.SetTimer(lastMessage.PlayerIndex, BattleSettings.TimerSettings.ActionTimeLimit);

                            sm.CurrentState.Step = (int)DiceRollState.PlayableSelectDiceNum;
                        }
                        else
                        {
                            // Keeping the result sends the command and saves resume data. The next
                            // step waits for the resulting FixDiceValue message.
                            Battle.CommandFixDiceValue(true, lastMessage.PlayerIndex);
                            if (BattleResumeDataManager != null)
                            {
                                BattleResumeDataManager.SaveBattleCommands(Battle);
                            }
                            ++sm.CurrentState.Step;
                        }
                    }
                    else
                    {
                        // On the other path, and during replays, the queue decides. A new
                        // RolledDiceValue jumps to UnplayablePlayAnimRolledDice, FixDiceValue
                        // advances, and anything else leaves the step to retry next tick.
                        BattleMessage m = Battle.PeekMessage();
                        checkMessage(ref m, BattleMessageType.RolledDiceValue, BattleMessageType.FixDiceValue);

                        if (m.Type == BattleMessageType.RolledDiceValue)
                        {
                            sm.CurrentState.Step = (int)DiceRollState.UnplayablePlayAnimRolledDice;
                        }
                        else if (m.Type == BattleMessageType.FixDiceValue)
                        {
                            ++sm.CurrentState.Step;
                        }
                    }
                    break;
                }
            case DiceRollState.PlayableDone:
            case DiceRollState.UnplayableDone:
                {
                    // The step waits until the FixDiceValue message is available, then reads it
                    // from lastMessage.
                    if (!WaitMessage(BattleMessageType.FixDiceValue))
                    {
                        break;
                    }

                    lastFixDiceValueMessage = new Machikoro.Battle.Message.FixDiceValue(lastMessage);

                    //--- サイコロの目がゾロ目だった時はもう1ターン
                    if(Battle.PlayerTurnState.IsDiceMatched && Battle.LandmarkEffect.IsMatchingDiceRuleEnabled)
                    {
                        // Both conditions are needed for the extra turn: the dice matched and the
                        // landmark rule is enabled. A toast appears at the player's seat, and each
                        // landmark card with the matching effect is shown small, then hidden after
                        // 1.5 s.
                        string toastString = ResourceManager.BattleTextTable.GetFormatText("StatusEffAnotherTurn");
                        int toastPos = PlayerIndexToPosIndex(lastMessage.PlayerIndex);
                        statusEffect.StartEffectPlayerPos(BattlePrefabs.EffBattlePlus1, toastPos, toastString);
                        AudioManager.PlaySystemSound((int)Sound.SeId.SE_100, 1f, false);

                        UI.BattleCard battleCard = EngineSingleton<UIManager>.Instance.GetBattleCard();

                        for(int i=0; i<Battle.LandmarkCount; ++i)
                        {
                            CardViewModel cardViewModel = Battle.GetLandmarkCard(i);
                            if(cardViewModel.Battle.Effect.LandmarkEffect == CardLandmarkEffect.TakeAnotherTurnIfMatchingDice)
                            {
                                battleCard.SetCard(cardViewModel,false);
                                battleCard.ShowCard(false);
                                battleCard.ShowDeckInfo(false);
                                
                                //--- 位置調整
                                battleCard.SetTargetScale(new Vector3(0.5f, 0.5f, 1f));
                                battleCard.SetTargetPos(new Vector3(420f , 0f, 0f));

                                //--- 消す
                                battleCard.HideCard(1.5f);
                            }
                        }
                        
                    }

                    // Coin changes are prepared here, before the state moves on.
                    enemyInfo.PrepareCoinChange();

                    // A timeout in this state with no tap from a locally controlled player marks
                    // the player as away.
                    if (IsTimeOutInState && !IsTappedInState && Battle.ControlsPlayer(lastMessage.PlayerIndex))
                    {
                        IsAwayFromKeyboard = true;
                    }

                    // GameIdle is reserved as the next state; this method does not change Step any
                    // further.
                    sm.ReserveState((int)State.GameIdle);
                    break;
                }
            case DiceRollState.PlayableMagicCardSelect:
                {
                    // Opens the hand for magic-card selection and hides the dice gauge. The
                    // following wait step reacts to a confirmed card, a cancel or a timeout.
                    int playerIndex = lastMessage.PlayerIndex;

                    // The request flags and the touched card are reset so that stale input cannot
                    // confirm or cancel straight away.
                    showMagicCards = false;
                    touchingCard = null;
                    cancelReq = false;
                    confirmReq = false;

                    enemyInfo.SetAllowCardInput(true);
                    enemyInfo.SetDeckVisible(playerIndex, true);
                    enemyInfo.UpdateCards(playerIndex, true);
                    enemyInfo.ShowHandCards(true, true);
                    enemyInfo.ShowConfirmedCardOnTouch(false);
                    enemyInfo.SetMagicCardEffectPos(false);

                    turnButtons.SetCharacterButtonVisible(false);
                    turnButtons.SetConfirmButtonsVisible(false);
                    turnButtons.SetCancelButtonVisible(true);

                    diceGauge.HideMenu();

                    battleInfoWindow.ShowMenu();
                    battleInfoWindow.SetText(BattleResources.TextTable.GetFormatText("HelpSelectMagicCard"));

                    // Invalidated so that the location confirm step does not treat a later
                    // selection as a swap left over from an earlier attempt.
                    SwapCardLocation.Invalidate();

                    ++sm.CurrentState.Step;
                    break;
                }
            case DiceRollState.PlayableMagicCardSelectWait:
                {
                    // チュートリアル
                    if (tutorialController != null)
                    {
                        // A tutorial can hold this step until its condition is met.
                        if (!tutorialController.RollDiceTick_SelectMagicCard_Check()) { break; }
                    }

                    int playerIndex = lastMessage.PlayerIndex;

                    // On a timeout or auto-play, the hand closes and the character button is
                    // recomputed with the same card rules as setup. The flow then returns straight
                    // to the dice wait step without going through setup.
                    if (IsTimerDoneOrReqestedAutoPlay(playerIndex))
                    {
                        enemyInfo.SetDeckVisible(playerIndex, false);
                        enemyInfo.NormalHandCardView(playerIndex);
                        showMagicCards = false;

                        bool btn = Battle.Players[playerIndex].HasUsableMagicCard();

                        if (!Battle.LandmarkEffect.EnableUsingMultiMagicCard && Battle.Players[playerIndex].IsMagicCardUsed)
                        {
                            btn = false;
                        }
                        if (Battle.Players[playerIndex].MagicEffectSealingMagicCard)
                        {
                            btn = false;
                        }

                        turnButtons.SetCharacterButtonVisible(btn);
                        sm.CurrentState.Step = (int)DiceRollState.PlayableWaitSelectDiceNum;
                    }
                    else if (enemyInfo.GetConfirmedCard() != null)
                    {
                        // Only a confirmed magic card advances the step. A confirmed non-magic
                        // card leaves the step waiting.
                        CardViewModel cardViewModel = enemyInfo.GetConfirmedCard();
                        bool flag = cardViewModel != null && cardViewModel.IsMagicCard;

                        if (flag)
                        {
                            ++sm.CurrentState.Step;
                        }
                    }
                    else if (cancelReq)
                    {
                        cancelReq = false;
                        sm.CurrentState.Step = (int)DiceRollState.PlayableSelectDiceNum;
                    }

                    break;
                }
            case DiceRollState.PlayableMagicCardSelectConfirmPrep:
                {
                    // Also reached when target selection is cancelled or dropped. It shows
                    // enlarged confirm buttons, hides cancel and locks the hand until the next
                    // step decides.
                    battleCameraController.SetDefaultCamera(1.0f);
                    battleStage.StopAllPlaceableEffect(false);

                    cancelReq = false;
                    confirmReq = false;

                    turnButtons.SetConfirmButtonsVisible(true);
                    turnButtons.SetConfirmButtonsPosition(new Vector3(2, 20, 0));
                    turnButtons.SetConfirmButtonsScale(1.4f);
                    turnButtons.SetCancelButtonVisible(false);

                    enemyInfo.SetAllowCardInput(false);
                    enemyInfo.SetMagicCardEffectPos(false);
                    enemyInfo.ShowConfirmedCardOnTouch(false);

                    battleInfoWindow.SetText(BattleResources.TextTable.GetFormatText("ConfirmUseMagicCard"));

                    ++sm.CurrentState.Step;
                    break;
                }
            case DiceRollState.PlayableMagicCardSelectConfirm:
                {
                    CardViewModel cardViewModel = enemyInfo.GetConfirmedCard();

                    if (confirmReq && cardViewModel != null)
                    {
                        int selectingPlayerIndex = lastMessage.PlayerIndex;
                        
                        CardEffectData effectData = cardViewModel.Battle.Effect;
                        CardEffectSelectingTarget selectingTarget = effectData.SelectingTarget;

                        // The default is TargetSelectEnd. A target of None goes to TargetNone.
                        // Player-type targets open player selection. Every other target kind takes
                        // the step that SetupMagicSelectType returns.
                        DiceRollState nextState = DiceRollState.PlayableMagicCardTargetSelectEnd;

                        if (selectingTarget == CardEffectSelectingTarget.None)
                        {
                            nextState = DiceRollState.PlayableMagicCardTargetNone;
                        }
                        else if (selectingTarget.SelectsPlayerType())
                        {
                            int bits = 0;
                            // GeqCoin and LeqCoin pass the card's first effect parameter as the
                            // coin threshold. Any other condition leaves bits at 0.
                            switch(cardViewModel.Battle.Effect.TargetCondition)
                            {
                                case CardEffectTargetCondition.None:
                                case CardEffectTargetCondition.Reach:
                                    bits = Battle.GetCardSelectingTargetSelectablePlayerBits(selectingPlayerIndex, selectingTarget, effectData.TargetCondition);
                                    break;
                                case CardEffectTargetCondition.GeqCoin:
                                case CardEffectTargetCondition.LeqCoin:
                                    bits = Battle.GetCardSelectingTargetSelectablePlayerBits(selectingPlayerIndex, selectingTarget, effectData.TargetCondition, cardViewModel.Battle.EffectParam.Values[0]);
                                    break;
                            }

                            ShowPlayerSelect(bits);
                            nextState = DiceRollState.PlayableMagicCardTargetPlayerSelect;
                        }
                        else
                        {
                            nextState = SetupMagicSelectType(selectingPlayerIndex, selectingTarget, cardViewModel);
                            turnButtons.SetCancelButtonVisible(true);
                            cancelReq = false;
                        }

                        turnButtons.SetConfirmButtonsVisible(false);
                        turnButtons.SetConfirmButtonsScale(1f); 
                        enemyInfo.SetMagicCardEffectPos(true);
                        sm.CurrentState.Step = (int)(nextState);

                        AnalysisManager.MagicCardConfirm();
                    }
                    else if (cancelReq)
                    {
                        // Cancelling returns to the hand-selection setup, which resets the flags
                        // and shows the hand again.
                        sm.CurrentState.Step = (int)DiceRollState.PlayableMagicCardSelect;
                    }

                    break;
                }
            case DiceRollState.PlayableMagicCardTargetNone:
                {
                    int selectingPlayerIndex = lastMessage.PlayerIndex;
                    CardViewModel viewModel = enemyInfo.GetConfirmedCard();
                    // Uses the card without a target, then moves on to the member that follows.
                    UseMagicCard(selectingPlayerIndex, viewModel.UniqueId);
                    ++sm.CurrentState.Step;
                    break;
                }
            case DiceRollState.PlayableMagicCardTargetPlayerSelect:
                {
                    int selectingPlayerIndex = lastMessage.PlayerIndex;
                    CardViewModel viewModel = enemyInfo.GetConfirmedCard();

                    // The step goes back to confirmation when the card is no longer confirmed, or
                    // when player selection finished with no player (-1).
                    if (viewModel == null || (IsPlayerSelectDone() && GetSelectedPlayer() == -1))
                    {
                        sm.CurrentState.Step = (int)DiceRollState.PlayableMagicCardSelectConfirmPrep;
                    }
                    else if (IsTimerDoneOrReqestedAutoPlay(selectingPlayerIndex))
                    {
                        // On a timeout the selection is hidden and the step moves on without using
                        // the card. The end step then sees IsTimeOutInState and returns to dice
                        // selection.
                        IsTimeOutInState = true;

                        HidePlayerSelect();
                        ++sm.CurrentState.Step;
                    }
                    else if (IsPlayerSelectDone())
                    {
                        // The chosen player index becomes a one-bit mask; player 2 gives 4.
                        int bits = 1 << GetSelectedPlayer();
                        UseMagicCardWithTargetPlayers(selectingPlayerIndex, viewModel.UniqueId, bits);
                        ++sm.CurrentState.Step;
                    }
                    break;
                }
            case DiceRollState.PlayableMagicCardTargetSwapCardSelect:
                {
                    // Picks the first card of a swap. A valid tap records its location, draws an
                    // arrow and limits the next selection to the selecting player's own cards.
                    int selectingPlayerIndex = lastMessage.PlayerIndex;

                    if (cancelReq)
                    {
                        sm.CurrentState.Step = (int)DiceRollState.PlayableMagicCardSelectConfirmPrep;
                    }
                    else if (IsTimerDoneOrReqestedAutoPlay(selectingPlayerIndex))
                    {
                        IsTimeOutInState = true;
                        turnButtons.SetCancelButtonVisible(false);
                        // A timeout moves the step two members ahead instead of one.
                        sm.CurrentState.Step += 2;
                    }
                    else
                    {
                        BattleStageCard touchedCard = GetTouchedStageCard(GetTouchedCollider(true));

                        // Only stage cards whose touch effect is active can be chosen.
                        if (touchedCard != null && touchedCard.TouchEffectActive)
                        {
                            battleStage.StopAllPlaceableEffect(false);
                            // SwapCardLocation stays valid from here on, which tells the later
                            // confirm step to send a swap.
                            SwapCardLocation = touchedCard.Location;
                            turnButtons.AddSwapArrow(touchedCard.ModelPosition);

                            ESelectLocationType selectLocType = ESelectLocationType.LocationCard;
                            ESelectLocationOption selectLocOption = ESelectLocationOption.OptionAll;
                            int diceRange = 0;
                            CardType type = CardType.None;
                            CardCategory category = CardCategory.None;
                            int cardLevel = 0;

                            // The selectable range comes from the last card-effect target message.
                            // The player mask covers the selecting player alone; player 1 gives 2.
                            int min = lastCardEffectTargetMessage.SelectTargetDiceValueMin;
                            int max = lastCardEffectTargetMessage.SelectTargetDiceValueMax;

                            int playerBits = 1 << selectingPlayerIndex;
                            battleStage.SetUpSelectableLocationsAll(selectingPlayerIndex, selectLocType, min, max, playerBits, selectLocOption, diceRange, type, category, cardLevel);

                            SetTouchedStageEnable(true);
                            battleCameraController.SetBuildCamera();
                            ++sm.CurrentState.Step;
                        }
                    }
                    break;
                }
            case DiceRollState.PlayableMagicCardTargetLocationSelect:
            case DiceRollState.PlayableMagicCardTargetDiceValueSelect:
                {
                    // チュートリアル
                    if (tutorialController != null)
                    {
                        if(!tutorialController.RollDiceTick_SelectMagicLocation_Check()) { break; }
                    }

                    // Shared by location and dice-value selection. A valid tap hides the other
                    // highlights, shows confirm buttons on that card, sets the help text and
                    // advances to the confirm step.
                    int selectingPlayerIndex = lastMessage.PlayerIndex;

                    if (cancelReq)
                    {
                        sm.CurrentState.Step = (int)DiceRollState.PlayableMagicCardSelectConfirmPrep;
                    }
                    else if (IsTimerDoneOrReqestedAutoPlay(selectingPlayerIndex))
                    {
                        IsTimeOutInState = true;
                        turnButtons.SetCancelButtonVisible(false);
                        // A timeout moves the step one member ahead.
                        sm.CurrentState.Step += 1;
                    }
                    else
                    {
                        selectedCard = GetTouchedStageCard(GetTouchedCollider(true));

                        if (selectedCard != null && selectedCard.TouchEffectActive)
                        {
                            // In a swap flow, a second arrow marks the target card.
                            if (SwapCardLocation.IsValid)
                            {
                                turnButtons.AddSwapArrow(selectedCard.ModelPosition);
                            }

                            cancelReq = false;
                            confirmReq = false;

                            turnButtons.SetCancelButtonVisible(false);
                            turnButtons.SetConfirmButtonsVisible(true);
                            turnButtons.SetConfirmButtonsScale(1f);

                            battleInfoWindow.ShowMenu();

                            //--- 他の選択可/不可表示をすべて消す
                            battleStage.StopAllPlaceableEffect(true);

                            // The last argument is true only when a dice value is being chosen.
                            ShowConfirmButtonOnLocation(selectingPlayerIndex, selectedCard, sm.CurrentState.Step == (int)DiceRollState.PlayableMagicCardTargetDiceValueSelect);

                            if( sm.CurrentState.Step == (int)DiceRollState.PlayableMagicCardTargetLocationSelect)
                            {
                                battleInfoWindow.SetText(ResourceManager.BattleTextTable.GetFormatText("SelectFacility"));
                            }
                            else
                            {
                                battleInfoWindow.SetText(ResourceManager.BattleTextTable.GetFormatText("SelectDice"));
                            }

                            ++sm.CurrentState.Step;
                        }
                    }
                    break;
                }
            case DiceRollState.PlayableMagicCardTargetLocationSelectConfirm:
            case DiceRollState.PlayableMagicCardTargetDiceValueSelectConfirm:
                {
                    // チュートリアル
                    if (tutorialController != null)
                    {
                        if (!tutorialController.RollDiceTick_ConfirmMagicLocation_Check()) { break; }
                    }

                    int selectingPlayerIndex = lastMessage.PlayerIndex;
                    // The card is re-read each tick. If it is no longer confirmed, the camera,
                    // highlights and buttons reset and the flow returns to hand selection.
                    CardViewModel viewModel = enemyInfo.GetConfirmedCard();

                    if (viewModel == null)
                    {
                        battleCameraController.SetDefaultCamera(1.0f);
                        battleStage.StopAllPlaceableEffect(false);
                        turnButtons.SetConfirmButtonsVisible(false);
                        battleInfoWindow.HideMenu();
                        sm.CurrentState.Step = (int)DiceRollState.PlayableMagicCardSelect;
                    }
                    else if (IsTimerDoneOrReqestedAutoPlay(selectingPlayerIndex))
                    {
                        // A timeout skips using the card. The end step then returns to dice
                        // selection because IsTimeOutInState is set.
                        IsTimeOutInState = true;

                        turnButtons.SetConfirmButtonsVisible(false);
                        ++sm.CurrentState.Step;
                    }
                    else
                    {
                        // Cancel rebuilds the selection for the same target through
                        // SetupMagicSelectType, with the cancel button shown again.
                        if (cancelReq)
                        {
                            CardEffectData effectData = viewModel.Battle.Effect;
                            CardEffectSelectingTarget selectingTarget = effectData.SelectingTarget;
                            sm.CurrentState.Step = (int)(SetupMagicSelectType(selectingPlayerIndex, selectingTarget, viewModel));

                            turnButtons.SetCancelButtonVisible(true);
                            turnButtons.SetConfirmButtonsVisible(false);

                            cancelReq = false;
                        }
                        else if (confirmReq)
                        {
                            // The tutorial controller is told which location was chosen before the
                            // card is used.
                            if(tutorialController != null)
                            {
                                tutorialController.SelectedLocation = selectedCard.Location;
                            }
                            battleStage.StopAllPlaceableEffect(false);
                            battleCameraController.SetDefaultCamera(1.0f);

                            // どっちを入れ替えるのかの選択により
                            if (SwapCardLocation.IsValid)
                            {
                                // Both locations are turned into battle card ids: the first tapped
                                // card and the current selection.
                                PlacementInfo swapMotoClone = Battle.Stage.GetPlacementInfo(SwapCardLocation);
                                PlacementInfo swapSakiClone = Battle.Stage.GetPlacementInfo(selectedCard.Location);

                                UseMagicCardWithSwapCard(selectingPlayerIndex, viewModel.UniqueId, swapMotoClone.BattleCardId, swapSakiClone.BattleCardId);
                            }
                            else if (sm.CurrentState.Step == (int)DiceRollState.PlayableMagicCardTargetDiceValueSelectConfirm)
                            {
                                // DiceValueIndex is zero-based and is sent one higher; index 5
                                // sends 6.
                                int v = selectedCard.Location.DiceValueIndex;
                                UseMagicCardWithDiceValue(selectingPlayerIndex, viewModel.UniqueId, v + 1);
                            }
                            else
                            {
                                PlacementInfo modelLoc = Battle.Stage.GetPlacementInfo(selectedCard.Location);
                                UseMagicCardWithTargetCard(selectingPlayerIndex, viewModel.UniqueId, modelLoc.BattleCardId);
                            }

                            turnButtons.SetConfirmButtonsVisible(false);
                            turnButtons.ClearSwapArrows();
                            ++sm.CurrentState.Step;

                            AnalysisManager.MagicCardTo();
                        }
                        else
                        {
                            // Tapping another eligible card while confirming moves the selection
                            // without leaving this step. The old card's placeable effect is
                            // stopped and the confirm buttons move to the new card.
                            BattleStageCard touchedCard = GetTouchedStageCard(GetTouchedCollider(true));
                            
                            if (touchedCard != null && touchedCard.TouchEffectActive)
                            {
                                battleStage.StopPlaceableEffect(selectedCard.Location, true);

                                selectedCard = touchedCard;

                                if (SwapCardLocation.IsValid)
                                {
                                    turnButtons.AddSwapArrow(selectedCard.ModelPosition);
                                }

                                cancelReq = false;
                                confirmReq = false;

                                ShowConfirmButtonOnLocation(selectingPlayerIndex, selectedCard, sm.CurrentState.Step == (int)DiceRollState.PlayableMagicCardTargetDiceValueSelectConfirm);
                            }
                        }
                    }
                    break;
                }
            case DiceRollState.PlayableMagicCardTargetNoneEnd:
            case DiceRollState.PlayableMagicCardTargetPlayerSelectEnd:
            case DiceRollState.PlayableMagicCardTargetLocationSelectEnd:
            case DiceRollState.PlayableMagicCardTargetDiceValueSelectEnd:
            case DiceRollState.PlayableMagicCardTargetSelectEnd:
                {
                    // Shared end step for every magic-card target path.
                    int playerIndex = lastMessage.PlayerIndex;
                    battleStage.StopAllPlaceableEffect(false);
                    battleInfoWindow.HideMenu();
                    turnButtons.SetEndTurnVisible(false);
                    turnButtons.SetConfirmButtonsVisible(false);

                    // After a timeout the hand closes and the flow goes back to setup, where the
                    // magic and map buttons stay hidden.
                    if (IsTimeOutInState)
                    {
                        enemyInfo.SetDeckVisible(playerIndex, false);
                        enemyInfo.NormalHandCardView(playerIndex);
                        enemyInfo.ShowConfirmedCardOnTouch(false);

                        sm.CurrentState.Step = (int)DiceRollState.PlayableSelectDiceNum;
                    }
                    else
                    {
                        // Otherwise the timer stops and the hand is locked. The flow waits for the
                        // MagicEffect message, which leads to the magic-card scene.
                        enemyInfo.StopTimer(playerIndex);
                        enemyInfo.ShowConfirmedCardOnTouch(false);
                        enemyInfo.SetAllowCardInput(false);
                        sm.CurrentState.Step = (int)DiceRollState.PlayableMessageWaiting;
                    }

                    break;
                }
            case DiceRollState.PlayableMagicCardScene:
            case DiceRollState.UnplayableMagicCardScene:
                {
                    // The MagicEffect message is only peeked here. Its player and card drive the
                    // scene, the confirmed-card icon and the confirmed-card lookup.
                    BattleMessage m = Battle.PeekMessage();

                    BattleCardViewModel cardViewModel = Battle.GetBattleCard(m.BattleCardId);
                    int posIndex = PlayerIndexToPosIndex(m.PlayerIndex);

                    // For any seat other than position 0, the confirmed card is shown on that
                    // player's info.
                    if (posIndex != 0)
                    {
                        enemyInfo.SetPlayerConfirmedCard(m.PlayerIndex, m.BattleCardId);
                    }

                    // The wait step below hides the confirmed-card icon once this timer expires.
                    waitTimer = 0.49f;
                    magicCardScene.Play(posIndex, cardViewModel);
                    battleLight.StartLightOff();
                    diceGauge.HideMenu();

                    ++sm.CurrentState.Step;
                    break;
                }
            case DiceRollState.PlayableMagicCardSceneWait:
            case DiceRollState.UnplayableMagicCardSceneWait:
                {
                    BattleMessage m = Battle.PeekMessage();

                    if (waitTimer <= 0f)
                    {
                        enemyInfo.SetConfirmCardIconVisible(m.PlayerIndex, false);
                    }
                    
                    // The step stays until the scene finishes, then restores the lighting and the
                    // player's hand view.
                    if (magicCardScene.IsPlaying)
                    {
                        break;
                    }

                    battleLight.EndLightOff();
                    enemyInfo.SetDeckVisible(m.PlayerIndex, false);
                    enemyInfo.NormalHandCardView(m.PlayerIndex);

                    // The effect then runs in three steps, setup, prepare and apply. Each later
                    // step is gated on waitTimer <= 0, so a hold set by one delays the next.
                    SetupMagicCardEffect();

                    ++sm.CurrentState.Step;
                    break;
                }
            case DiceRollState.PlayableMagicCardPrepare:
            case DiceRollState.UnplayableMagicCardPrepare:
                {
                    if (waitTimer <= 0f)
                    {
                        PrepareMagicCardEffect();
                        ++sm.CurrentState.Step;
                    }
                    break;
                }
            case DiceRollState.PlayableMagicCardEffect:
            case DiceRollState.UnplayableMagicCardEffect:
                {
                    if (waitTimer <= 0f)
                    {
                        OnMagicCardEffect();
                        ++sm.CurrentState.Step;
                    }
                    break;
                }
            case DiceRollState.PlayableMagicCardEffectWait:
            case DiceRollState.UnplayableMagicCardEffectWait:
                {
                    // チュートリアル用
                    if (tutorialController != null)
                    {
                        if (!tutorialController.RollDiceTick_PostMagicEffect_Check()) { break; }
                    }

                    if (waitTimer <= 0f)
                    {
                        // GetMessage takes the MagicEffectEnd message off the queue here. It
                        // carries whether the battle ended.
                        BattleMessage battleMessage = Battle.GetMessage();
                        Message.MagicEffectEnd magicEffectEnd = new Message.MagicEffectEnd(battleMessage);

                        enemyInfo.SetAllowCardInput(true);
                        enemyInfo.StopCoinChange();
                        enemyInfo.SetMagicCardEffectPos(false);
                        enemyInfo.UpdateCards(lastMessage.PlayerIndex, false);

                        for (int i = 0; i < Battle.PlayerCount; ++i)
                        {
                            enemyInfo.SetDeckVisible(i, false);
                        }

                        // The simulation, reach display, stage avatars and effects and enemy icons
                        // are refreshed to reflect what the magic effect changed.
                        Battle.RefreshDiceSimulation(false);
                        UpdateReachDisp();

                        battleStage.UpdateStageAvatars();
                        battleStage.UpdateStageEffects();
                        UpdateEnemyInfoIcon();

                        // If the battle ended, the timer is zeroed and GameIdle is reserved.
                        if (magicEffectEnd.BattleEnd)
                        {
                            diceGauge.HideMenu();
                            enemyInfo.SetTimer(lastMessage.PlayerIndex, 0f);
                            sm.ReserveState((int)State.GameIdle);
                        }
                        else if (controlsPlayer)
                        {
                            // For a controlled player, the Playable variant returns to setup with
                            // a fresh roll timer, and the Unplayable variant goes back to waiting
                            // for messages.
                            diceGauge.SetInfo(Battle, lastMessage.PlayerIndex);
                            enemyInfo.SetTimer(lastMessage.PlayerIndex, BattleSettings.TimerSettings.RollDiceLimit);
                            if (sm.CurrentState.Step == (int)DiceRollState.PlayableMagicCardEffectWait)
                            {
                                sm.CurrentState.Step = (int)DiceRollState.PlayableSelectDiceNum;
                            }
                            else
                            {
                                sm.CurrentState.Step = (int)DiceRollState.UnplayableMessageWaiting;
                            }
                        }
                        else
                        {
                            // For a player this client does not control, the gauge is shown with
                            // input disabled and a dice count of 0. The flow then waits for that
                            // player's messages.
                            enemyInfo.SetTimer(lastRollDiceMessage.Message.PlayerIndex, BattleSettings.TimerSettings.RollDiceLimit);
                            diceGauge.SetDiceNum(0);
                            diceGauge.SetInfo(Battle, lastRollDiceMessage.Message.PlayerIndex);
                            diceGauge.ShowMenu(lastRollDiceMessage.IsDiceNumFixed, lastRollDiceMessage.DiceValueOffset, false, true);

                            sm.CurrentState.Step = (int)DiceRollState.UnplayableMessageWaiting;
                        }
                    }
                    break;
                }
        }

        // Runs after this tick's transitions, so the overlay reacts in the same frame. Card info
        // plays only during the map and stage-selection steps and is stopped in every other step.
        switch ((DiceRollState)sm.CurrentState.Step)
        {
            case DiceRollState.PlayableMagicCardTargetSwapCardSelect:
            case DiceRollState.PlayableMagicCardTargetLocationSelect:
            case DiceRollState.PlayableMagicCardTargetDiceValueSelect:
            case DiceRollState.PlayableViewMap:
                if (BattleStageOverlay.IsPlaying == false)
                {
                    BattleStageOverlay.PlayCardInfo();
                }
                break;
            default:
                if (BattleStageOverlay.IsPlaying == true)
                {
                    BattleStageOverlay.Stop();
                }
                break;

        }
    }
}
