/*
 * Drives the closing phases of a battle as state-machine handlers, where the StateMachine calls
 * each state's Enter, Tick and Exit methods and a helper builds rich-text log lines for card
 * effects. Bankruptcy and discard states read messages from Battle, drive the enemy info panel and
 * then return to GameIdle. The win state plays win or lose animations, logs the outcome and hands
 * off to Result. From Result the flow runs through PostResult, which posts the battle result
 * through a web API task, then UpdateRankingList and Reward, and finally End, which starts a wipe
 * transition and loads the next level once it completes. Progress inside a state is kept in
 * sm.CurrentState.Step, and shared fields such as waitTimer, lastMessage, discardIds and
 * bgmWaitTime carry data from one tick to the next.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Machikoro;
using Machikoro.Battle;
using Machikoro.Battle.Message;
using UI;


public partial class BattleScene : SceneBase
{
    /// <summary>
    /// Builds the log text for a card-effect message. It picks a BattleTextId from the message
    /// type, fills in the card name, help text and coin change, and substitutes these into the text
    /// table entry's placeholders. prevMessage is used only to compute the coin difference against
    /// the earlier message. Returns an empty string when GetText yields null for the chosen id.
    /// </summary>
    string CreateCardEffectText(ref Machikoro.Battle.BattleMessage message, ref Machikoro.Battle.BattleMessage prevMessage)
    {
        int playerIndex = message.PlayerIndex;
        PlayerViewModel player = Battle.Players[playerIndex];

        string playerName = Battle.GetPlayerName(playerIndex);
        int playerCoin = message.GetPlayerCoin(playerIndex);
        // Used as the <gainCoin> value for every message type except GetTurnIncome, which replaces
        // it with the amount carried in the message.
        int diffPlayerCoin = message.DiffPlayerCoin(playerIndex, ref prevMessage);

        // These stay empty unless a branch below fills them, so the card placeholders of message
        // types without a card are replaced with empty text.
        string cardName = string.Empty;
        string cardHelp = string.Empty;

        BattleTextId textId = BattleTextId.None;

        switch (message.Type)
        {
            case BattleMessageType.CardEffectResumeCard:
                textId = BattleTextId.CardEffectResumeCard;
                break;

            case BattleMessageType.CardEffectDeactivateIncome:
                textId = BattleTextId.CardEffectDeactivateIncome;
                {
                    // The typed wrapper reads the target card id out of the generic message; the
                    // target card's name, not a card of the acting player, fills <cardName>.
                    CardEffectDeactivateIncome msg = new CardEffectDeactivateIncome(message);

                    ulong targetBattleCardId = msg.TargetBattleCardId;
                    BattleCardViewModel targetBattleCard = Battle.GetBattleCard(targetBattleCardId);

                    cardName = targetBattleCard.Name;
                }
                break;

            case BattleMessageType.GetTurnIncome:
                textId = BattleTextId.CardEffectTurnIncome;
                {
                    GetTurnIncome msg = new GetTurnIncome(message);
                    // Turn income reports the coin amount carried in the message instead of the
                    // difference against prevMessage.
                    diffPlayerCoin = msg.Coin;
                }
                break;

            case BattleMessageType.MagicEffect:
            case BattleMessageType.MagicEffectTarget:
            case BattleMessageType.MagicEffectEnd:
                {
                    // Each of the three magic message kinds is unwrapped with its own wrapper type
                    // to read the card id; after that, all three choose their text in the same
                    // way.
                    ulong battleCardId = 0;

                    if (message.Type == BattleMessageType.MagicEffect)
                    {
                        MagicEffect msg = new MagicEffect(message);
                        battleCardId = msg.Message.BattleCardId;
                    }
                    else if (message.Type == BattleMessageType.MagicEffectTarget)
                    {
                        MagicEffectTarget msg = new MagicEffectTarget(message);
                        battleCardId = msg.Message.BattleCardId;
                    }
                    else if (message.Type == BattleMessageType.MagicEffectEnd)
                    {
                        MagicEffectEnd msg = new MagicEffectEnd(message);
                        battleCardId = msg.Message.BattleCardId;
                    }

                    BattleCardViewModel card = Battle.GetBattleCard(battleCardId);
                    CardEffectData effect = card.Battle.Effect;

                    // Every listed magic effect shares the one CardMagicType template, filled with
                    // the card's name and battle help text. Any effect value not listed falls to
                    // CardEffectNotImplemented, so a new effect needs a case here to get proper
                    // text.
                    switch (effect.MagicEffect)
                    {
                        case CardMagicEffect.None:
                        case CardMagicEffect.AnotherDraw:
                        case CardMagicEffect.DestroyCard:
                        case CardMagicEffect.TakeCard:
                        case CardMagicEffect.TakeCoin:
                        case CardMagicEffect.GetCoin:
                        case CardMagicEffect.GetCoinEverySuspendedCard:
                        case CardMagicEffect.GetCoinEveryMySuspendedCard:
                        case CardMagicEffect.RevertCard:
                        case CardMagicEffect.RevertAllLowPriceCards:
                        case CardMagicEffect.ResumeCard:
                        case CardMagicEffect.SuspendCard:
                        case CardMagicEffect.TypeSuspendCard:
                        case CardMagicEffect.OverwriteMiracleProbability:
                        case CardMagicEffect.EnableDiceReroll:
                        case CardMagicEffect.CardIncomeRateBonus:
                        case CardMagicEffect.CardIncomeRateOnus:
                        case CardMagicEffect.CategoryIncomeRateBonus:
                        case CardMagicEffect.CategoryIncomeRateOnus:
                        case CardMagicEffect.TypeIncomeRateBonus:
                        case CardMagicEffect.TypeIncomeRateOnus:
                        case CardMagicEffect.ForceDiceValueOdd:
                        case CardMagicEffect.ForceDiceValueEven:
                        case CardMagicEffect.IncleaseDiceValue:
                        case CardMagicEffect.DecleaseDiceValue:
                        case CardMagicEffect.ReturnHandCardAndDraw:
                        case CardMagicEffect.ReturnFacilityCardInCemetery:
                        case CardMagicEffect.ReturnCardInCemetery:
                        case CardMagicEffect.ControlDiceNum:
                        case CardMagicEffect.CardPriceBonus: // 支払い金額を増やす、取らぬ狸の皮算用
                        case CardMagicEffect.CardPriceOnus: // 支払い金額を減らす, 適量適所
                        case CardMagicEffect.TurnIncomeBonus:
                        case CardMagicEffect.TurnIncomeOnus:
                        case CardMagicEffect.SealMagicCard:
                        case CardMagicEffect.BlockSelectingMagicTarget:
                        case CardMagicEffect.BlockOverwriteCard:
                        case CardMagicEffect.ResetMagicEffect:
                            textId = BattleTextId.CardMagicType;
                            cardName = card.Name;
                            cardHelp = card.BattleHelp;
                            break;

                        default:
                            textId = BattleTextId.CardEffectNotImplemented;
                            break;
                    }
                }
                break;

            default:
                textId = BattleTextId.CardEffectNotImplemented;
                break;
        }

        // Placeholders are replaced in order: colour tags go around the player name, card name and
        // coin gain, and the help text is inserted as is. A template that lacks a placeholder is
        // left unchanged by that Replace.
        string text = GetText(textId);
        if (text != null)
        {
            text = text.Replace("<playerName>", "<color=yellow>" + playerName + "</Color>");
            text = text.Replace("<cardName>", "<color=lime>" + cardName + "</color>");
            text = text.Replace("<cardHelp>", cardHelp);
            text = text.Replace("<gainCoin>", "<color=yellow>" + diffPlayerCoin + "</color>");
            return text;
        }
        return string.Empty;
    }

    /// <summary>
    /// Stops any coin change running in the enemy info panel before the bankruptcy sequence begins.
    /// </summary>
    public void OnPlayerBankrupted_Enter(StateMachine sm)
    {
        enemyInfo.StopCoinChange();
    }

    public void OnPlayerBankrupted_Exit(StateMachine sm)
    {
    }

    /// <summary>
    /// Step 0 consumes the PlayerBankrupted message, logs it, resets the camera and marks the
    /// player bankrupt. Steps 1 and 2 each wait until no log is printing. Step 3 resets the camera
    /// again and returns to GameIdle.
    /// </summary>
    public void OnPlayerBankrupted_Tick(StateMachine sm)
    {
        switch (sm.CurrentState.Step)
        {
            case 0:
                {
                    BattleMessage msg = Battle.GetMessage();
                    // GetMessage has already removed the message from the queue at this point;
                    // checkMessage is given the type expected here.
                    checkMessage(ref msg, BattleMessageType.PlayerBankrupted);

                    int playerIndex = msg.PlayerIndex;
                    string playerName = Battle.GetPlayerName(playerIndex);
                    PrintFormatLog(playerIndex, BattleTextId.PlayerBankrupted, playerName);

                    // Popups are closed only when the bankrupt player is the one on this client,
                    // so another player's bankruptcy leaves this client's popups open.
                    if (Battle.IsClientPlayer(playerIndex))
                    {
                        CloseAllPopups();
                    }

                    battleCameraController.SetDefaultCamera();

                    enemyInfo.SetBankrupt(playerIndex);

                    AudioManager.PlaySystemSound(530);
                    sm.CurrentState.Step++;
                }
                break;

            case 1:
                if (!IsPrintingLog)
                {
                    sm.CurrentState.Step++;
                }
                break;

            case 2:
                if (!IsPrintingLog)
                {
                    sm.CurrentState.Step++;
                }
                break;

            case 3:
                battleCameraController.SetDefaultCamera();
                sm.ReserveState((int)State.GameIdle);
                break;
        }       
    }

    /// <summary>
    /// Stores the DiscardCard message and empties discardIds for this state. For a player this
    /// client does not control, or while away from keyboard, the step jumps straight to WaitMessage
    /// and an automatic discard is requested, which skips the selection UI.
    /// </summary>
    public void OnDiscardCard_Enter(StateMachine sm)
    {
        lastMessage = Battle.GetMessage();
        discardMsg = new DiscardCard(lastMessage);

        int playerIndex = lastMessage.PlayerIndex;
        discardIds.Clear();

        if (!Battle.ControlsPlayer(playerIndex) || IsAwayFromKeyboardInState)
        {
            sm.CurrentState.Step = (int)DiscardState.WaitMessage;
            Battle.CommandAutoDiscardCard(playerIndex);
        }
    }

    public void OnDiscardCard_Exit(StateMachine sm)
    {
    }

    /// <summary>
    /// The values map onto sm.CurrentState.Step in declaration order, so each Step++ in
    /// OnDiscardCard_Tick moves to the next listed value; reordering them changes the flow.
    /// </summary>
    enum DiscardState
    {
        PlayerStart,
        PlayerSelect,
        PlayerConfirm,
        WaitMessage,
        DiscardCards,
        End,
    }

    /// <summary>
    /// playerIndex and discardCount are read again from the stored messages on every tick.
    /// WaitMessage replaces lastMessage with the DiscardedCard message, and End reads the player
    /// index from that message.
    /// </summary>
    public void OnDiscardCard_Tick(StateMachine sm)
    {
        int playerIndex = lastMessage.PlayerIndex;
        int discardCount = discardMsg.DiscardCount;
        switch ((DiscardState)sm.CurrentState.Step)
        {
            case DiscardState.PlayerStart:
                {
                    // Prompts for discardCount cards and puts the panel into discard selection
                    // under the action time limit. The end-turn button is prepared as a hidden but
                    // enabled confirm button, labelled for discarding.
                    string nameText = ResourceManager.BattleTextTable.GetFormatText("SelectDiscard", discardCount);
                    battleInfoWindow.SetText(nameText);
                    battleInfoWindow.ShowMenu();

                    enemyInfo.StartDiscardState(playerIndex, discardCount);
                    enemyInfo.SetTimer(playerIndex, BattleSettings.TimerSettings.ActionTimeLimit);

                    turnButtons.SetEndTurnVisible(false);
                    turnButtons.SetEndTurnEnabled(true);
                    turnButtons.SetEndTurnText(ResourceManager.BattleTextTable.GetFormatText("DiscardCard"));

                    // endTurn is cleared so that a true value left over from before cannot confirm
                    // this discard.
                    endTurn = false;

                    sm.CurrentState.Step++;
                }
                break;

            case DiscardState.PlayerSelect:
                {
                    List<UI.BattleCard> selections = enemyInfo.GetDiscardSelection(playerIndex);

                    endTurn = false;

                    // Moves on once exactly discardCount cards are selected, or when the timer has
                    // run out or auto play is requested.
                    bool isTimeUp = IsTimerDoneOrReqestedAutoPlay(playerIndex);

                    if (selections.Count == discardCount || isTimeUp)
                    {
                        turnButtons.SetEndTurnVisible(true);

                        battleInfoWindow.SetText(ResourceManager.BattleTextTable.GetFormatText("ConfirmDiscard"));

                        // 決定候補リスト作成
                        discardIds.Clear();
                        // The candidate list is rebuilt from the current selection each time,
                        // using each underlying card's UniqueId.
                        for (int i = 0; i < selections.Count; i++)
                        {
                            discardIds.Add(selections[i].Card.Card.UniqueId);
                        }

                        // On time-up with too few cards selected, the list is topped up from
                        // DrawnCards in order, skipping ids already chosen. For example, with
                        // discardCount 3, card A selected and drawn cards A, B, C, the cards B and
                        // C are added. If the hand holds too few distinct ids, the list stays
                        // short.
                        if (isTimeUp && discardIds.Count < discardCount)
                        {
                            // 手札から追加する
                            PlayerViewModel player = Battle.Players[playerIndex];
                            for (int i = 0; i < player.DrawnCards.Count; i++)
                            {
                                if (!discardIds.Contains(player.DrawnCards[i]))
                                {
                                    discardIds.Add((player.DrawnCards[i]));
                                    if (discardIds.Count >= discardCount)
                                    {
                                        break;
                                    }
                                }
                            }
                        }

                        sm.CurrentState.Step++;
                    }
                }
                break;

            // On time-up, discardIds is sent at once. If fewer cards are selected than needed, as
            // after a deselection, the prompt is restored, the button is hidden and the flow
            // returns to PlayerSelect. Otherwise the command is sent only once endTurn becomes
            // true. Both sending paths hide the menu and restore the button's end-turn text.
            case DiscardState.PlayerConfirm:
                {
                    List<UI.BattleCard> selections = enemyInfo.GetDiscardSelection(playerIndex);

                    bool isTimeUp = IsTimerDoneOrReqestedAutoPlay(playerIndex);
                    if (isTimeUp)
                    {
                        Battle.CommandDiscardCards(playerIndex, discardIds);
                        battleInfoWindow.HideMenu();

                        turnButtons.SetEndTurnVisible(false);
                        turnButtons.SetEndTurnText(ResourceManager.BattleTextTable.GetFormatText("EndTurn"));

                        sm.CurrentState.Step++;
                    }
                    else if (selections.Count < discardCount)
                    {
                        string nameText = ResourceManager.BattleTextTable.GetFormatText("SelectDiscard", discardCount);
                        battleInfoWindow.SetText(nameText);
                        turnButtons.SetEndTurnVisible(false);
                        sm.CurrentState.Step = (int)DiscardState.PlayerSelect;
                    }
                    else
                    {
                        if (endTurn)
                        {
                            Battle.CommandDiscardCards(playerIndex, discardIds);

                            battleInfoWindow.HideMenu();

                            turnButtons.SetEndTurnVisible(false);
                            turnButtons.SetEndTurnText(ResourceManager.BattleTextTable.GetFormatText("EndTurn"));

                            sm.CurrentState.Step++;
                        }
                    }
                }
                break;

            case DiscardState.WaitMessage:
                {
                    // Peeking leaves other message types queued; the state stays on this step
                    // until a DiscardedCard message is at the front.
                    BattleMessage msg = Battle.PeekMessage();

                    if (msg.Type != BattleMessageType.DiscardedCard)
                    {
                        break;
                    }

                    lastMessage = Battle.GetMessage();
                    DiscardedCard discardedCardMsg = new DiscardedCard(lastMessage);
                    // The message carries seven card slots, and all seven are passed to
                    // ConfirmDiscard whatever the discard count is.
                    ulong[] discardList = new ulong[]
                            {
                                discardedCardMsg.Card1,
                                discardedCardMsg.Card2,
                                discardedCardMsg.Card3,
                                discardedCardMsg.Card4,
                                discardedCardMsg.Card5,
                                discardedCardMsg.Card6,
                                discardedCardMsg.Card7
                            };

                    enemyInfo.ConfirmDiscard(lastMessage.PlayerIndex, discardList);

                    AudioManager.PlaySystemSound((int)Sound.BattleSeId.SE_34);
                    // Gives the discard 1.5 seconds of game time before End refreshes the cards.
                    waitTimer = 1.5f;

                    sm.CurrentState.Step++;
                }
                break;

            case DiscardState.DiscardCards:
                {
                    // Counts waitTimer down by the game delta time. The step advances on the first
                    // tick after the timer reaches zero or below, so the wait lasts at least 1.5
                    // seconds.
                    if (waitTimer > 0.0f)
                    {
                        waitTimer -= Engine.GameDeltaTime;
                    }
                    else
                    {
                        sm.CurrentState.Step++;
                        break;
                    }
                }
                break;

            case DiscardState.End:
                // Refreshes the discarding player's cards and restores the normal hand view before
                // returning to GameIdle.
                enemyInfo.UpdateCards(lastMessage.playerIndex, false);
                enemyInfo.NormalHandCardView(playerIndex);

                sm.ReserveState((int)State.GameIdle);
                break;
        }
    }

    /// <summary>
    /// Locks input for the result sequence: for index 0 the turn indicator is turned off, the hand
    /// view is locked and card input is disabled, then stage touches are disabled and popups are
    /// closed. timeScale returns to 1, and Step is reset to 0. HasResetCameraOnPlayerWin is cleared
    /// so the camera and sound cue in Wait runs once.
    /// </summary>
    public void OnPlayerWin_Enter(StateMachine sm)
    {
        enemyInfo.SetPlayerTurn(0, false);
        enemyInfo.LockHandCardView(0);
        enemyInfo.SetAllowCardInput(false);
        SetTouchedStageEnable(false);

        CloseAllPopups();

        Time.timeScale = 1.0f;

        sm.CurrentState.Step = 0;

        // 試練対戦などで この辺開始でバグる事も有るので暫定処理
        EngineSingleton<UIManager>.Instance.GetGlobalMenuUi().Chat.HideChat();

        HasResetCameraOnPlayerWin = false;
    }

    public void OnPlayerWin_Exit(StateMachine sm)
    {
    }

    /// <summary>
    /// BGM handling runs on every tick, before the step switch. Start plays the win or lose loop
    /// animations and logs the outcome. Wait fires the camera and sound cue after one second and,
    /// after four seconds, chooses between quest talk, waiting for input and closing the log.
    /// CloseLog stops the animations before the flow reaches End and then Result.
    /// </summary>
    public void OnPlayerWin_Tick(StateMachine sm)
    {
        bool isCompleted = false;

        ExecPlayerWinStateBGM(sm);

        switch ((PlayerWinState)sm.CurrentState.Step)
        {
            case PlayerWinState.Start:
                {
                    // Battle.HasWon chooses the win or lose set from this client's side; CloseLog
                    // later chooses the same set to stop it.
                    LoopAnimController[] winAnims = (Battle.HasWon ? battleGameWinAnimControllers : battleGameLoseAnimControllers);
                    foreach (LoopAnimController win in winAnims)
                    {
                        win.gameObject.SetActive(true);
                        win.Play();
                    }

                    BattleMessage msg = Battle.GetMessage();

                    checkMessage(ref msg, BattleMessageType.PlayerWin);

                    int playerIndex = msg.PlayerIndex;
                    string playerName = Battle.GetPlayerName(playerIndex);
                    float logTimer = -1.0f;
                    float timeOffset = 0.0f;

                    // A non-negative WinnerPlayerIndex means there is a winner. Single battles
                    // name the winner, cleared raid battles name the human players, and team
                    // battles name the winner with the first teammate found. With no winner,
                    // NotCleared is logged only when IsNotCleared is true.
                    if (Battle.WinnerPlayerIndex >= 0)
                    {
                        if (!Battle.IsTeamBattle && !Battle.IsRaidBattle)
                        {
                            PrintFormatLog(playerIndex, logTimer, timeOffset, BattleTextId.PlayerWin, playerName);
                        }
                        else if (Battle.IsRaidBattle)
                        {
                            if(Battle.IsCleared)
                            {
                                List<string> playerNames = new List<string> ();
                                for (int i = 0; i < Battle.PlayerCount; i++)
                                {
                                    if (Battle.Players[i].IsNpc == false)
                                        playerNames.Add(Battle.Players[i].Name);
                                }
                                // The template is chosen by the number of non-NPC players, for
                                // one, two or three names; any other count logs nothing.
                                switch(playerNames.Count)
                                {
                                    case 1:
                                        PrintFormatLog(playerIndex, logTimer, timeOffset, BattleTextId.PlayerWin, playerNames[0]);
                                        break;
                                    case 2:
                                        PrintFormatLog(playerIndex, logTimer, timeOffset, BattleTextId.TeamWin, playerNames[0], playerNames[1]);
                                        break;
                                    case 3:
                                        PrintFormatLog(playerIndex, logTimer, timeOffset, BattleTextId.TeamWinThree, playerNames[0], playerNames[1], playerNames[2]);
                                        break;
                                }
                            }
                            else
                            {
                                PrintFormatLog(playerIndex, logTimer, timeOffset, BattleTextId.PlayerWin, playerName);
                            }
                        }
                        else
                        {
                            // Finds the first other player on the same team; if there is none, the
                            // teammate name stays empty.
                            int otherIndex = -1;
                            string otherPlayerName = string.Empty;
                            for (int i = 0; i < PlayerCount; i++)
                            {
                                if (playerIndex != i &&
                                    Battle.IsSameTeam(playerIndex, i))
                                {
                                    otherIndex = i;
                                    otherPlayerName = Battle.GetPlayerName(otherIndex);
                                    break;
                                }
                            }

                            PrintFormatLog(playerIndex, logTimer, timeOffset, BattleTextId.TeamWin, playerName, otherPlayerName);
                        }
                    }
                    else
                    {
                        if (Battle.IsNotCleared)
                        {
                            PrintFormatLog(playerIndex, logTimer, timeOffset, BattleTextId.NotCleared);
                        }
                    }

                    
                    // ブレーブドルフィン倒された演出
                    BattleActorManager actorManager = battleStage.ActorManager;
                    if (actorManager != null)
                    {
                        actorManager.StartResult();
                    }


                    // Sets a 4.5 second delay, which ExecPlayerWinStateBGM counts down before it
                    // plays the win BGM.
                    bgmWaitTime = 0.5f + 4.0f;
                    sm.CurrentState.Step++;
                }
                break;

            case PlayerWinState.Wait:
                {
                    // StateTime counts from entering this state, so the cue fires once at one
                    // second. The flag stops it from repeating and also lets the BGM countdown
                    // begin.
                    if (sm.CurrentState.StateTime > 1.0f && HasResetCameraOnPlayerWin == false)
                    {
                        battleCameraController.SetDefaultCamera();
                        battleLight.EndSpotLight();

                        if (Battle.HasWon)
                        {
                            battleStage.PlayFireworks();
                            // Raises twelve dice lanes, passing i * 0.1 as the third argument,
                            // which runs from 0 for lane 0 up to 1.1 for lane 11.
                            for (int i = 0; i < 12; ++i)
                            {
                                battleStage.RaiseDiceLane(i, 0.01f, i * 0.1f);
                            }

                            AudioManager.PlaySystemSound((int)Sound.BattleSeId.SE_39_01);
                        }
                        else
                        {
                            AudioManager.PlaySystemSound((int)Sound.BattleSeId.SE_40);
                        }

                        // The current BGM stops at once; ExecPlayerWinStateBGM plays the win BGM
                        // only while no BGM is playing.
                        AudioManager.StopBgm(0.0f);

                        HasResetCameraOnPlayerWin = true;
                    }

                    // Nothing below this runs until four seconds into the state.
                    if(sm.CurrentState.StateTime < 4.0f)
                    {
                        break;
                    }

                    // When the tutorial check returns false, HasTutorialMessagePlayed is set and
                    // the step is left unchanged, so the check repeats on later ticks until it
                    // returns true.
                    if (tutorialController != null && tutorialController.PlayerWin_Wait_Check() == false)
                    {                        
                        HasTutorialMessagePlayed = true;
                    }
                    else
                    {
                        // クエスト対戦でイベントメッセージがあるかチェック
                        if (!Battle.IsOnlineMode)
                        {
                            // Offline quests can show a win or lose talk that uses the client
                            // player's name. An empty label skips to CloseLog if a tutorial
                            // message was played, and to WaitInput otherwise. Online battles
                            // always go to WaitInput.
                            string playerName = Battle.Players[Battle.GetMyPlayerIndex()].Name;
                            string talkLabel = null;

                            if (Battle.HasWon)
                            {
                                talkLabel = QuestData.WinTalkLabel;
                            }
                            else
                            {
                                talkLabel = QuestData.LoseTalkLabel;
                            }

                            if (string.IsNullOrEmpty(talkLabel) == false)
                            {
                                UI.TalkMessageWindowRoot narrator = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi().TalkMessageWindowRoot;
                                narrator.ResetAssigmentText();
                                narrator.SetAssigmentText(playerName);
                                narrator.ShowMenu();
                                narrator.StartPlayTalkData(talkLabel, true, false, false);
                                sm.CurrentState.Step = (int)PlayerWinState.ShowMessage;
                            }
                            else
                            {
                                if (HasTutorialMessagePlayed)
                                {
                                    sm.CurrentState.Step = (int)PlayerWinState.CloseLog;
                                }
                                else
                                {
                                    sm.CurrentState.Step = (int)PlayerWinState.WaitInput;
                                }
                            }
                        }
                        else
                        {
                            sm.CurrentState.Step = (int)PlayerWinState.WaitInput;
                        }

                    }
                }
                break;

            case PlayerWinState.ShowMessage:
                {
                    TalkMessageWindowRoot talkMessageWindow = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi().TalkMessageWindowRoot;
                    // Waits for the talk to finish playing, then hides the window and skips
                    // WaitInput.
                    if (talkMessageWindow.IsPlaying() == false)
                    {
                        talkMessageWindow.HideMenu();
                        sm.CurrentState.Step = (int)PlayerWinState.CloseLog;
                    }
                }
                break;


            case PlayerWinState.WaitInput:
                if (IsInputTriggered())
                {
                    sm.CurrentState.Step++;
                }
                break;

            // Stops the same animation set that Start played; each object is set active before
            // Stop is called.
            case PlayerWinState.CloseLog:
                {
                    LoopAnimController[] winAnims = (Battle.HasWon ? battleGameWinAnimControllers : battleGameLoseAnimControllers);
                    foreach (LoopAnimController win in winAnims)
                    {
                        win.gameObject.SetActive(true);
                        win.Stop();
                    }

                    CloseLog();

                    sm.CurrentState.Step++;
                }
                break;

            // Stops the fireworks started by the winning cue before End reserves the Result state.
            case PlayerWinState.WaitEnd:
                isCompleted = true;
                if (isCompleted)
                {
                    battleStage.StopFireworks();
                    sm.CurrentState.Step = (int)PlayerWinState.End;
                }
                break;

            case PlayerWinState.End:
                sm.ReserveState((int)State.Result);
                break;
        }
    }

    /// <summary>
    /// Plays the win BGM only for a winning client, only while no BGM is playing, and only after
    /// the Wait cue has run and the step is past 0. bgmWaitTime is counted down on each tick, so
    /// the BGM starts about 4.5 seconds after the one-second cue. Once the timer is used up,
    /// PlayBGM is called on each tick until IsBgmPlaying reports true.
    /// </summary>
    private void ExecPlayerWinStateBGM(StateMachine sm)
    {
        if (Battle.HasWon == false)
        {
            return;
        }

        if(AudioManager.IsBgmPlaying)
        {
            return;
        }

        if (HasResetCameraOnPlayerWin == true &&
            sm.CurrentState.Step > 0)
        {
            if (bgmWaitTime > 0.0f)
            {
                bgmWaitTime -= Engine.GameDeltaTime;
            }
            else
            {
                PlayBGM(kBattleBGMWin);
            }
        }
    }

    /// <summary>
    /// Clears UI scenes, locks input and resets timeScale, then moves on immediately: replays skip
    /// posting and rewards and go to End, while other battles go to PostResult. Result_Tick is
    /// empty because the next state is reserved on entry.
    /// </summary>
    public void Result_Enter(StateMachine sm)
    {
        EngineSingleton<UiSceneManager>.Instance.Clear();

        enemyInfo.SetPlayerTurn(0, false);
        enemyInfo.LockHandCardView(0);

        SetTouchedStageEnable(false);

        Time.timeScale = 1.0f;

        if (Battle.IsReplayMode)
        {
            sm.ReserveState((int)State.End);
        }
        else
        {
            sm.ReserveState((int)State.PostResult);
        }
    }

    public void Result_Exit(StateMachine sm)
    {

    }

    public void Result_Tick(StateMachine sm)
    {
    }

    /// <summary>
    /// Challenges are checked only on a win, and before the result is posted; a loss sends null.
    /// The result task is built for the client's primary player and run through the UI scene's web
    /// API runner, which PostResult_Tick then watches.
    /// </summary>
    public void PostResult_Enter(StateMachine sm)
    {
        // 戦報送信のために最終的な結果をpostする

        int[] challengesCleared = null;

        if (Battle.HasWon)
        {
            // 味方チームがクリアしただけで戦報は一人ずつ送信するので
            // チャレンジクリア状態は戦報送信前の段階でチェックしておく
            challengesCleared = Battle.CheckChallengesCleared(QuestData, QuestStatus);
        }

        int playerIndex = ClientPrimaryPlayerIndex;
        var battleResultTask = new WebApi.BattleResultTask(this.BattleId, Battle, playerIndex, challengesCleared);
        UiScene.AppUiSceneView.ExecWebApiTask(battleResultTask);



    }

    public void PostResult_Exit(StateMachine sm)
    {
        // Clears the saved resume data once the result has been handled, and shows chat again if
        // it is enabled, undoing the HideChat from the win state.
        EngineSingleton<BattleResumeDataManager>.Instance.ClearAllSaveData();

        if (this.IsChatEnabled)
        {
            EngineSingleton<UIManager>.Instance.GetGlobalMenuUi().Chat.ShowChat(0f);
        }
    }

    public void PostResult_Tick(StateMachine sm)
    {
        // Acts only when no UI scene is open. A succeeded current web API task moves on to
        // UpdateRankingList; otherwise the current task is handed to ExecWebApiTask again.
        if (EngineSingleton<UiSceneManager>.Instance.SceneCount == 0)
        {
            var webApiTask = WebApi.WebApiManager.WebApiTask;
            if (webApiTask != null && webApiTask.IsSucceeded)
            {
                sm.ReserveState((int)State.UpdateRankingList);
            }
            else
            {
                UiScene.AppUiSceneView.ExecWebApiTask(webApiTask);
            }
        }
    }

    public void UpdateRankingList_Enter(StateMachine sm)
    {
        // Starts a VariousInfoUpdateApiTask, which UpdateRankingList_Tick watches in the same way
        // as the result post.
        var requestInfo = new WebApi.VariousInfoUpdateApiTask(false);
        UiScene.AppUiSceneView.ExecWebApiTask(requestInfo);
    }

    public void UpdateRankingList_Exit(StateMachine sm)
    {
    }

    /// <summary>
    /// Once the update succeeds, goes to Reward when the quest reward is not first-time only or
    /// when this is the first success; otherwise goes to End. A task that has not succeeded is run
    /// again, as in PostResult_Tick.
    /// </summary>
    public void UpdateRankingList_Tick(StateMachine sm)
    {
        if (EngineSingleton<UiSceneManager>.Instance.SceneCount == 0)
        {
            var webApiTask = WebApi.WebApiManager.WebApiTask;
            if (webApiTask != null && webApiTask.IsSucceeded)
            {
                var viewModel = MachikoroClient.ViewModel;
                QuestResult questResult = viewModel.LastQuestResult;

                bool isSucceeded = questResult.IsSucceeded;
                bool isFirstSucceeded = questResult.IsFirstSucceeded;

                var playerIndex = ClientPrimaryPlayerIndex;
                PlayerViewModel player = Battle.Players[playerIndex];

                if (! QuestData.Reward.IsFirstTimeOnly)
                {
                    sm.ReserveState((int)State.Reward);
                }
                else if (isFirstSucceeded)
                {
                    sm.ReserveState((int)State.Reward);
                }
                else
                {
                    // 終了
                    sm.ReserveState((int)State.End);
                }
            }
            else
            {
                UiScene.AppUiSceneView.ExecWebApiTask(webApiTask);
            }
        }
    }

    /// <summary>
    /// Shows the battle top menu scene and the result panel, filled with the last quest result and
    /// the battle time. Ranking is shown when a ranking result exists. Otherwise, if the player did
    /// not leave, the checks run in order: raid, four-player online ranking team battle, new
    /// challenge, then plain reward. A player who left sees the plain reward. waitTimer starts at
    /// one second for hiding the stage.
    /// </summary>
    public void Reward_Enter(StateMachine sm)
    {
        if (Battle.HasWon)
        {
            PlayBGM(32);
        }
        else
        {
            PlayBGM(32);
        }

        UiScene.BattleTopMenuViewModel battleTopMenuViewModel = EngineSingleton<UiSceneManager>.Instance.GetViewModel<UiScene.BattleTopMenuViewModel>((int)UiSceneId.BattleTopMenu);
        battleTopMenuViewModel.Setup();
        EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.BattleTopMenu, 0, false);

        battleResult.Root.SetActive(true);

        battleResult.SetQuestData(MachikoroClient.ViewModel.LastQuestResult, BattleTime);

        waitTimer = 1.0f;

        if(Machikoro.MachikoroClient.ViewModel.LastRankingResult != null)
        {
            int playerIndex = ClientPrimaryPlayerIndex;
            battleResult.ShowRanking(playerIndex, PlayerProfiles);
        } 
        else if(Battle.LeftGame == false)
        {
            if (Battle.IsOnlineMode && Battle.IsRaidBattle)
            {
                battleResult.ShowRaid();
            }
            else if (Battle.IsOnlineMode && BattleSettings.IsRankingBattle && Battle.IsTeamBattle && Battle.PlayerCount == 4)
            {
                battleResult.ShowTeam();
            }
            else if (MachikoroClient.ViewModel.LastQuestResult.IsClearedNewChallenge())
            {
                battleResult.ShowChallenge();
            }
            else
            {
                battleResult.ShowReward();
            }
        }
        else
        {
            battleResult.ShowReward();

        }
    }

    public void Reward_Exit(StateMachine sm)
    {

    }

    /// <summary>
    /// After one second of game time, the stage and map are hidden once. With a tutorial
    /// controller, once the result production has ended, the tutorial check can return false to
    /// hold this tick. Otherwise the state moves to End when the result menu reports completion.
    /// </summary>
    public void Reward_Tick(StateMachine sm)
    {
        // 少し待って消す
        if (waitTimer > 0.0f)
        {
            waitTimer -= Engine.GameDeltaTime;

            if (waitTimer <= 0.0f)
            {
                battleStage.SetStageVisible(false);
                battleMap.SetActive(false);
            }
        }

        if(tutorialController != null)
        {
            if(battleResult.IsProductionEnd() == true)
            {
                bool isTutorialProcess = tutorialController.RewardTick_Check(battleResult);
                if (!isTutorialProcess)
                {
                    return;
                }
            }
        }

        if (battleResult.IsMenuComplete())
        {
            sm.ReserveState((int)State.End);
        }
    }

    /// <summary>
    /// For a finished battle, shows a random win or lose tips scene and clears the next level;
    /// PreEnd_Tick moves to End once the UI scene manager reports finished. If the battle has not
    /// ended, goes straight to End.
    /// </summary>
    public void PreEnd_Enter(StateMachine sm)
    {
        // TipsのPopupを出してから終わる
        if (Battle.IsEnd)
        {
            UiScene.TipsMenuViewModel viewModel = EngineSingleton<UiSceneManager>.Instance.GetViewModel<UiScene.TipsMenuViewModel>((int)UiSceneId.TipsMenu);

            Tips.TipsCategory category = Tips.TipsCategory.BattleLose;

            if (Battle.HasWon)
            {
                category = Tips.TipsCategory.BattleWin;
            }

            int tipsId = UiScene.TipsMenuViewModel.GetRandomTipsId(category);
            viewModel.Setup(tipsId, true);
            EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.TipsMenu, -1, false);
            EngineSingleton<UiSceneManager>.Instance.SetNextLevel(null);
        }
        else
        {
            sm.ReserveState((int)State.End);
        }
    }

    public void PreEnd_Exit(StateMachine sm)
    {
    }

    public void PreEnd_Tick(StateMachine sm)
    {
        if (EngineSingleton<UiSceneManager>.Instance.IsFinished)
        {
            sm.ReserveState((int)State.End);
        }
    }

    /// <summary>
    /// Sends pending acknowledgements first, disables announcements and starts a horizontal wipe
    /// that End_Tick waits for. It also hides a building window shown for presentation, re-enables
    /// and refreshes the player status, uninitialises any tutorial, fades the BGM over 1.5 seconds
    /// and clears UI scenes.
    /// </summary>
    public void End_Enter(StateMachine sm)
    {
        // IsNetworkなどの時は先に飛ばしておく
        EngineSingleton<PhotonManager>.Instance.SendAcks();

        SetDisableAnnounce();
        Engine.TransitionManager.SetCurrentType(TransitionManager.Type.WipeH);
        Engine.TransitionManager.StartTransition();

        UI.CardDetailPopup buildingWindow = EngineSingleton<UIManager>.Instance.GetBuildingWindow();

        if(buildingWindow.ShowingForPresentation)
        {
            buildingWindow.HideMenuForPresentation();
        }

        UI.PlayerStatusRoot playerStatus = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi().PlayerStatus;
        playerStatus.DisableUpdateInfo = false;
        playerStatus.UpdateInfo();
        
        if (tutorialController != null)
        {
            tutorialController.Uninit();
        }
        
        AudioManager.StopBgm(1.5f);

        EngineSingleton<UiSceneManager>.Instance.Clear();
    }

    /// <summary>
    /// Undoes SetDisableAnnounce from End_Enter, hides chat, and resets the network client when
    /// there is one.
    /// </summary>
    public void End_Exit(StateMachine sm)
    {
        ResetDisableAnnounce();
        EngineSingleton<UIManager>.Instance.GetGlobalMenuUi().Chat.HideChat();

        if (this.NetworkClient != null)
        {
            this.NetworkClient.Reset();
        }
    }

    /// <summary>
    /// Picks the next level once the transition completes. Non-replay battles go to BattleMenu when
    /// a next quest is set. An unfinished tutorial then overrides this: BattleMenu if its progress
    /// has a quest label, Home if not. Card overflow forces Home. Reaching End from Fatal in an
    /// online battle forces Title and clears the profile request, overriding all the rest.
    /// </summary>
    public void End_Tick(StateMachine sm)
    {
        if (Engine.TransitionManager.IsCompleted)
        {
            string nextLevel = "Home";

            if (Battle.IsReplayMode)
            {
                nextLevel = "Home";
            }
            else
            {
                if (MachikoroClient.ViewModel.NextQuestId != 0)
                {
                    nextLevel = "BattleMenu";
                }


                // チュートリアルかどうか
                TutorialManager tutorial = EngineSingleton<TutorialManager>.Instance;
                if (tutorial.IsCompleted == false)
                {
                    TutorialProgress progress = tutorial.CurrentProgress;
                    string questLabel = progress.GetQuestLabel();
                    if (string.IsNullOrEmpty(questLabel))
                    {
                        //  問題なければホームへ戻る
                        nextLevel = "Home";
                    }
                    else
                    {
                        nextLevel = "BattleMenu";
                    }
                }

                if (MachikoroClient.ViewModel.IsCardOverflow)
                {
                    nextLevel = "Home";
                }
            }

            if (sm.PreviousStateId == (int)State.Fatal && Battle.IsOnlineMode)
            {
                MachikoroClient.ViewModel.ReqPlayerIdToOpenProfile = 0;
                nextLevel = "Title";
            }

            LoadLevel(nextLevel);

            // Reserving state None keeps this tick from loading the level a second time; the tips
            // shown afterwards take their id from GetTipsId.
            sm.ReserveState((int)State.None);

            // 初回起動Tipsがあってたら出す
            if (Battle.IsEnd)
            {
                UI.SystemUi systemUi = EngineSingleton<UIManager>.Instance.GetSystemUi();
                if (systemUi != null && systemUi.TipsMenuRoot != null)
                {
                    int tipsId = GetTipsId();
                    systemUi.TipsMenuRoot.ShowMenu();
                    systemUi.TipsMenuRoot.SetTips(tipsId);
                }
            }
        }
    }

    /// <summary>
    /// Returns -1 when there is no last quest result; otherwise picks a random tip from the win or
    /// lose category for that quest id.
    /// </summary>
    private int GetTipsId()
    {
        int tipsId = -1;

        var viewModel = MachikoroClient.ViewModel;

        if (viewModel.LastQuestResult == null)
        {
            return tipsId;
        }

        Tips.TipsCategory category = Tips.TipsCategory.BattleLose;

        if (Battle.HasWon)
        {
            category = Tips.TipsCategory.BattleWin;
        }

        tipsId = UiScene.TipsMenuViewModel.GetRandomTipsId(category, viewModel.LastQuestResult.QuestId);

        return tipsId;
    }

    /// <summary>
    /// Shows a one-button disconnection popup, looking up the ErrorDisconnected text by the enum's
    /// name. Fatal_Tick moves to End once no normal popup is showing, and End_Tick then sends an
    /// online battle to Title.
    /// </summary>
    public void Fatal_Enter(StateMachine sm)
    {
        BattleTextId textId = BattleTextId.ErrorDisconnected;

        string text = BattleResources.TextTable.GetText(textId.ToString());

        UI.PopUpInfo popUpInfo = new PopUpInfo(UI.EPopUpLayout.Button1, text);
        EngineSingleton<UIManager>.Instance.ShowPopUpWindow(popUpInfo, false, false);
    }

    public void Fatal_Exit(StateMachine sm)
    {
    }

    public void Fatal_Tick(StateMachine sm)
    {
        if(EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(UI.PopUpWindowType.Normal) == false)
        {
            sm.ReserveState((int)State.End);
        }
    }

    /// <summary>
    /// The viewer mode state has no behaviour in these handlers.
    /// </summary>
    public void ViewerMode_Enter(StateMachine sm)
    {
    }

    public void ViewerMode_Exit(StateMachine sm)
    {
    }

    public void ViewerMode_Tick(StateMachine sm)
    {
    }


}
