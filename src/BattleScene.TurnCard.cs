/*
 * Runs the card part of a battle turn as state-machine callbacks: the end of a dice roll, three
 * kinds of card draw, the turn-card phase where the player buys and places a card, and turn-card
 * activation. Most Enter handlers take the next battle message into lastMessage. The matching Tick
 * then moves sm.CurrentState.Step forward, using waitTimer counted down by Engine.GameDeltaTime
 * for delays, and finally reserves State.GameIdle. In the turn-card phase, player choices are
 * turned into Battle commands: placing a card, activating a landmark, or auto-activating when time
 * runs out. Request flags such as endTurn, cancelReq, confirmReq and showMapReq, together with
 * touchingCard, confirmedCard, selectedLoc and tempCoinValueList, carry the phase's state from one
 * tick to the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Machikoro;
using Machikoro.Battle;

public partial class BattleScene : SceneBase
{
    /// <summary>
    /// Shows location selection on the stage for columns 1 to MapWidth, limited to the players in
    /// the selectable bit mask, and returns the dice-roll state the caller should move to.
    /// Swap-card targets lead to the swap select state, dice-value targets to the dice value select
    /// state, and any other target to location select. The value assigned just before the if is
    /// replaced in every branch, so the branches alone decide the result.
    /// </summary>
    DiceRollState SetupMagicSelectType(int playerIndex, CardEffectSelectingTarget targetType, CardViewModel card)
    {
        int minLocIndex = 1;
        int maxLocIndex = this.Battle.Settings.MapWidth;
        // The player mask is computed with no target condition and a zero extra argument, so only
        // playerIndex and targetType narrow it here.
        int selectablePlayerBits = this.Battle.GetCardSelectingTargetSelectablePlayerBits(playerIndex, targetType, CardEffectTargetCondition.None, 0);
        this.ShowSelectStageLoc(playerIndex, targetType, selectablePlayerBits, minLocIndex, maxLocIndex, true);
        DiceRollState nextState = DiceRollState.PlayableMagicCardTargetLocationSelect;
        if (targetType.SelectsSwapCardType())
        {
            nextState = DiceRollState.PlayableMagicCardTargetSwapCardSelect;
            this.battleInfoWindow.SetText(BattleResources.TextTable.GetText("HelpUseMagicCardForSelectFacility"));
        }
        else if (targetType.SelectsDiceValueType())
        {
            // Touching a card shows it as confirmed only in the dice-value branch and the location
            // branch, not in the swap branch.
            this.enemyInfo.ShowConfirmedCardOnTouch(true);
            nextState = DiceRollState.PlayableMagicCardTargetDiceValueSelect;
            this.battleInfoWindow.SetText(BattleResources.TextTable.GetText("HelpUseMagicCardForSelectDiceValue"));
        }
        else
        {
            this.enemyInfo.ShowConfirmedCardOnTouch(true);
            nextState = DiceRollState.PlayableMagicCardTargetLocationSelect;
            this.battleInfoWindow.SetText(BattleResources.TextTable.GetText("HelpUseMagicCardForSelectFacility"));
        }
        // The help text is set in every branch before the menu is shown, so the window opens with
        // the prompt for the chosen target type.
        this.battleInfoWindow.ShowMenu();
        return nextState;
    }

    //----------------------------------------------

    public void OnRollResultDone_Enter(StateMachine sm)
    {
        // Takes the message that ends the dice roll. checkMessage gets it by ref and is told to
        // expect DiceResultDone, and the state then hands off straight to GameIdle.
        this.lastMessage = this.Battle.GetMessage();
        this.checkMessage(ref this.lastMessage, BattleMessageType.DiceResultDone);
        sm.ReserveState((int)State.GameIdle);
    }
    public void OnRollResultDone_Exit(StateMachine sm)
    {
        // Hides the info window menu on leaving this state, so a prompt shown during the roll does
        // not stay on screen.
        this.battleInfoWindow.HideMenu();
    }
    public void OnRollResultDone_Tick(StateMachine sm)
    {
    }

    //----------------------------------------------

    public void OnDrawCard_Enter(StateMachine sm)
    {
        // Takes the DrawCard message. Its player index and card id are read again from lastMessage
        // on every tick, so this field must not be overwritten while the state is running.
        this.lastMessage = this.Battle.GetMessage();
        int playerIndex = this.lastMessage.PlayerIndex;
        ulong battleCardId = this.lastMessage.BattleCardId;
        Machikoro.Battle.Message.DrawCard msg = new Machikoro.Battle.Message.DrawCard(this.lastMessage);
        Machikoro.Battle.BattleCardViewModel card = this.Battle.GetBattleCard(battleCardId);
        // If the card cannot be found or the draw failed, Step jumps to 4. That value falls to the
        // Tick's default case, which only reserves GameIdle, so the whole animation is skipped
        // while Exit still restores the hand view.
        if (card == null || !msg.DrawSuccess)
        {
            sm.CurrentState.Step = 4;
            return;
        }
        // The hand view is locked and draw-skipping is blocked until the draw animation has
        // started, which Tick step 1 allows.
        this.enemyInfo.LockHandCardView(0);
        this.enemyInfo.AllowDrawSkip = false;
        this.enemyInfo.SetDeckVisible(playerIndex, true);
        // Half-second pause before the draw animation starts. Tick step 0 counts it down.
        this.waitTimer = 0.5f;
    }
    public void OnDrawCard_Exit(StateMachine sm)
    {
        this.enemyInfo.NormalHandCardView(0);
    }
    /// <summary>
    /// Step sequence: 0 waits and starts the draw, 1 waits and then allows skipping, 2 waits for
    /// the drawing to finish and hides the deck, 3 waits 0.3 s, and 4 or higher leaves for
    /// GameIdle. For a player this client controls, skipping becomes possible 0.5 + 0.2 = 0.7 s
    /// after entry. For other players it becomes possible on the tick after the draw starts.
    /// </summary>
    public void OnDrawCard_Tick(StateMachine sm)
    {
        int playerIndex = this.lastMessage.PlayerIndex;
        ulong battleCardId = this.lastMessage.BattleCardId;
        Machikoro.Battle.BattleCardViewModel card = this.Battle.GetBattleCard(battleCardId);
        bool isClientPlayer = this.Battle.ControlsPlayer(playerIndex);
        switch (sm.CurrentState.Step)
        {
            case 0:
                // While the timer runs, the tick only decrements it and stops. The timer may end
                // slightly below zero, which the > 0 test treats the same as zero.
                if (this.waitTimer > 0f) {
                    this.waitTimer -= Engine.GameDeltaTime;
                    break;
                }
                if(isClientPlayer) {
                    // Only the controlled player gets the extra 0.2 s before skipping is enabled
                    // in step 1.
                    waitTimer = 0.2f;
                }
                this.enemyInfo.DrawNormalCard(card, playerIndex);
                sm.CurrentState.Step++;
                break;
            case 1:
                if (this.waitTimer > 0f) {
                    this.waitTimer -= Engine.GameDeltaTime;
                    break;
                }
                this.enemyInfo.AllowDrawSkip = true;
                sm.CurrentState.Step++;
                break;
            case 2:
                // Stays in this step for as long as enemyInfo reports an animated draw in
                // progress. This includes a draw the player has sped up by skipping.
                if (this.enemyInfo.IsDrawingCards) {
                    break;
                }
                this.enemyInfo.SetDeckVisible(playerIndex, false);
                this.waitTimer = 0.3f;
                sm.CurrentState.Step++;
                break;
            // After the 0.3 s grace period runs out, Step becomes 4, and the next tick's default
            // case leaves the state.
            case 3:
                if (this.waitTimer > 0f) {
                    this.waitTimer -= Engine.GameDeltaTime;
                }
                else {
                    sm.CurrentState.Step++;
                }
                break;
            default:
                sm.ReserveState((int)State.GameIdle);
                break;
        }
    }
    //----------------------------------------------

    public void OnDrawHelperCard_Enter(StateMachine sm)
    {
        // Handles the helper-card draw. Unlike the normal draw, a player that IsClientPlayer does
        // not match skips straight to step 4, so nothing is animated for them.
        this.lastMessage = this.Battle.GetMessage();
        int playerIndex = this.lastMessage.PlayerIndex;
        ulong battleCardId = this.lastMessage.BattleCardId;
        Machikoro.Battle.BattleCardViewModel card = this.Battle.GetBattleCard(battleCardId);
        if(card == null || !this.Battle.IsClientPlayer(playerIndex)) {
            sm.CurrentState.Step = 4;
            return;
        }
        this.enemyInfo.AllowDrawSkip = false;
        this.enemyInfo.LockHandCardView(0);

        // The friend cut-in plays during the 2.5 s wait, and the special card is drawn only after
        // it.
        this.rentalCardCutIn.StartFriend();
        this.waitTimer = 2.5f;
    }
    public void OnDrawHelperCard_Exit(StateMachine sm)
    {
        this.enemyInfo.NormalHandCardView(0);
    }
    /// <summary>
    /// Same step sequence as the normal draw Tick, except that step 0 calls DrawSpecialCard. Enter
    /// here does not show the deck, but step 2 still hides it.
    /// </summary>
    public void OnDrawHelperCard_Tick(StateMachine sm)
    {
        int playerIndex = this.lastMessage.PlayerIndex;
        ulong battleCardId = this.lastMessage.BattleCardId;
        Machikoro.Battle.BattleCardViewModel card = this.Battle.GetBattleCard(battleCardId);
        bool isClientPlayer = this.Battle.ControlsPlayer(playerIndex);
        switch (sm.CurrentState.Step)
        {
            case 0:
                if (this.waitTimer > 0f) {
                    this.waitTimer -= Engine.GameDeltaTime;
                    break;
                }
                if(isClientPlayer) {
                    waitTimer = 0.2f;
                }
                this.enemyInfo.DrawSpecialCard(card, playerIndex);
                sm.CurrentState.Step++;
                break;
            case 1:
                if (this.waitTimer > 0f) {
                    this.waitTimer -= Engine.GameDeltaTime;
                    break;
                }
                this.enemyInfo.AllowDrawSkip = true;
                sm.CurrentState.Step++;
                break;
            case 2:
                if (this.enemyInfo.IsDrawingCards) {
                    break;
                }
                this.enemyInfo.SetDeckVisible(playerIndex, false);
                this.waitTimer = 0.3f;
                sm.CurrentState.Step++;
                break;
            case 3:
                if (this.waitTimer > 0f) {
                    this.waitTimer -= Engine.GameDeltaTime;
                }
                else {
                    sm.CurrentState.Step++;
                }
                break;
            default:
                sm.ReserveState((int)State.GameIdle);
                break;
        }
    }

    //----------------------------------------------

    public void OnDrawAdditionalCard_Enter(StateMachine sm)
    {
        // Same gating as the helper draw: a missing card, or a player that IsClientPlayer does not
        // match, jumps to step 4 and straight out to GameIdle.
        this.lastMessage = this.Battle.GetMessage();
        int playerIndex = this.lastMessage.PlayerIndex;
        ulong battleCardId = this.lastMessage.BattleCardId;
        Machikoro.Battle.BattleCardViewModel card = this.Battle.GetBattleCard(battleCardId);
        if(card == null || !this.Battle.IsClientPlayer(playerIndex)) {
            sm.CurrentState.Step = 4;
            return;
        }
        this.enemyInfo.AllowDrawSkip = false;
        this.enemyInfo.LockHandCardView(0);

        // Uses the rental cut-in rather than the friend one. The 2.5 s wait before the special
        // card is drawn is the same.
        this.rentalCardCutIn.StartRental();
        this.waitTimer = 2.5f;
    }
    public void OnDrawAdditionalCard_Exit(StateMachine sm)
    {
        this.enemyInfo.NormalHandCardView(0);
    }
    /// <summary>
    /// Same four-step sequence as the helper draw Tick: delay, draw the special card, allow
    /// skipping, wait for the draw, hide the deck, 0.3 s grace, then GameIdle.
    /// </summary>
    public void OnDrawAdditionalCard_Tick(StateMachine sm)
    {
        int playerIndex = this.lastMessage.PlayerIndex;
        ulong battleCardId = this.lastMessage.BattleCardId;
        Machikoro.Battle.BattleCardViewModel card = this.Battle.GetBattleCard(battleCardId);
        bool isClientPlayer = this.Battle.ControlsPlayer(playerIndex);
        switch (sm.CurrentState.Step)
        {
            case 0:
                if (this.waitTimer > 0f) {
                    this.waitTimer -= Engine.GameDeltaTime;
                    break;
                }
                if(isClientPlayer) {
                    waitTimer = 0.2f;
                }
                this.enemyInfo.DrawSpecialCard(card, playerIndex);
                sm.CurrentState.Step++;
                break;
            case 1:
                if (this.waitTimer > 0f) {
                    this.waitTimer -= Engine.GameDeltaTime;
                    break;
                }
                this.enemyInfo.AllowDrawSkip = true;
                sm.CurrentState.Step++;
                break;
            case 2:
                if (this.enemyInfo.IsDrawingCards) {
                    break;
                }
                this.enemyInfo.SetDeckVisible(playerIndex, false);
                this.waitTimer = 0.3f;
                sm.CurrentState.Step++;
                break;
            case 3:
                if (this.waitTimer > 0f) {
                    this.waitTimer -= Engine.GameDeltaTime;
                }
                else {
                    sm.CurrentState.Step++;
                }
                break;
            default:
                sm.ReserveState((int)State.GameIdle);
                break;
        }
    }

    //----------------------------------------------

    public bool EndTurn {
        // Reports the end-turn request flag that OnTurnCard_Tick reads during card selection.
        get { return this.endTurn; }
    }

    /// <summary>
    /// Clears the end-turn request. OnTurnCard_Enter also clears it when the controlled player
    /// starts an interactive selection.
    /// </summary>
    public void CancelEndTurn()
    {
        this.endTurn = false;
    }

    /// <summary>
    /// Sets up the turn-card phase. Per-state flags and pending swap or give locations are reset,
    /// and the buy timer is started. The code then chooses between interactive selection, for a
    /// controlled, present player with no ActivateTurnCard message queued, and passive waiting for
    /// every other case.
    /// </summary>
    public void OnTurnCard_Enter(StateMachine sm)
    {
        this.lastMessage = this.Battle.GetMessage();
        int playerIndex = this.lastMessage.PlayerIndex;
        
        // This wait both delays the timeout auto-play in the selection steps and holds back
        // leaving from the message-waiting steps until it has run out.
        this.waitTimer = CardSelectionWaitTime;

        // The away-from-keyboard flag is read once here, so the path chosen for this turn does not
        // change if the flag flips partway through. The message-waiting step may set
        // IsAwayFromKeyboard, and that takes effect at the next entry.
        this.IsAwayFromKeyboardInState = this.IsAwayFromKeyboard;
        this.IsTimeOutInState = false;
        this.IsTappedInState = false;

        this.overwrite = false;
        this.SwapCardLocation.Invalidate();
        this.GiveCardLocation.Invalidate();
        
        this.enemyInfo.StopCoinChange();

        this.enemyInfo.SetTimer(playerIndex, this.BattleSettings.TimerSettings.BuyCardTimeLimit);
        this.SetTouchedStageEnable(true);
        if (this.Battle.ControlsPlayer(playerIndex) && !this.IsAwayFromKeyboardInState)
        {
            // PeekMessage looks at the queued message without taking it. If an ActivateTurnCard
            // message is already waiting, selection is skipped and the state only waits for it.
            BattleMessage nextMessage = this.Battle.PeekMessage();
            if (nextMessage.Type != BattleMessageType.ActivateTurnCard)
            {
                this.battleCameraController.SetBuildCamera();
                this.enemyInfo.SetDeckVisible(playerIndex, true);

                this.endTurn = false;
                this.touchingCard = null;
                this.confirmedCard = null;
                this.enemyInfo.UpdateCards(playerIndex, true);
                // Starts at PlayableSelect, whose Tick case does the UI setup once and then
                // advances to the waiting step.
                sm.CurrentState.Step = (int)TurnCardState.PlayableSelect;
            }
            else
            {
                this.battleCameraController.SetDefaultCamera(1f);
                sm.CurrentState.Step = (int)TurnCardState.UnplayableMessageWaiting;
            }
        }
        else
        {
            this.battleCameraController.SetDefaultCamera(1f);
            sm.CurrentState.Step = (int)TurnCardState.UnplayableMessageWaiting;

            // A controlled player marked away from the keyboard gets the turn card auto-activated
            // at once rather than waiting for the timer.
            if (this.Battle.ControlsPlayer(playerIndex) && this.IsAwayFromKeyboardInState)
            {
                this.Battle.CommandAutoActivateTurnCard(playerIndex);
            }
        }
    }
    /// <summary>
    /// Stops the overlay animation and turns stage touch back on, because PlayableSelect switched
    /// it off.
    /// </summary>
    public void OnTurnCard_Exit(StateMachine sm)
    {
        this.BattleStageOverlay.Stop();
        this.SetTouchedStageEnable(true);
    }
    /// <summary>
    /// Each tick runs the step logic in the first switch, then picks the overlay animation in the
    /// second switch from whatever step the first one left behind.
    /// </summary>
    public void OnTurnCard_Tick(StateMachine sm)
    {
        int playerIndex = this.lastMessage.PlayerIndex;
        bool isClientPlayer = this.Battle.ControlsPlayer(playerIndex);

        // true unless waiting on another player's turn
        bool showBottunsState = sm.CurrentState.Step != (int)TurnCardState.UnplayableMessageWaiting;

        // Counts down every tick no matter which step is active. Several steps test this same
        // timer.
        if (this.waitTimer > 0f)
        {
            this.waitTimer -= Engine.GameDeltaTime;
        }

        TurnCardState step = (TurnCardState)sm.CurrentState.Step;
        switch (step)
        {
            // One-shot setup: reset the dice simulation, fill the dice gauge, choose landmark or
            // hand cards, and set button visibility. Step++ then moves to the next TurnCardState
            // value, so the order of the enum values decides which case runs next.
            case TurnCardState.PlayableSelect:
                // The tutorial can hold this step until its check passes, and it runs its
                // follow-up hook only after the setup below is done.
                if (tutorialController != null && !tutorialController.TurnCardTick_Select_Check())
                    break;
                this.battleCameraController.SetBuildCamera();
                // Recomputes the simulation with no card selected (player -1, id 0) and saves it
                // as the baseline shown before any card is touched.
                this.Battle.RefreshDiceSimulation(true, -1, 0, null);
                this.Battle.SaveDiceSimulations();
                this.diceGauge.SetDiceNum(0);
                this.diceGauge.SetInfo(this.Battle, playerIndex, true);

                if (!this.endTurn)
                {
                    this.diceGauge.ShowMenuForPurchase();
                }

                // Landmarks are shown when the player can build one or holds no drawn cards, so an
                // empty hand never hides the landmark row.
                if (this.Battle.Players[playerIndex].CanBuildLandmark() || this.Battle.Players[playerIndex].DrawnCards.Count <= 0)
                {
                    this.enemyInfo.ShowLandMarkCards(true);
                }
                else
                {
                    this.enemyInfo.ShowHandCards(true);
                }

                // Clears any stale map request, so the waiting step only reacts to a request made
                // after this setup.
                this.showMapReq = false;
                this.turnButtons.SetChangeCardsVisible(showBottunsState && !this.endTurn);
                this.turnButtons.SetMapButtonVisible(showBottunsState && !this.endTurn);
                this.turnButtons.SetCancelButtonVisible(false);
                this.turnButtons.SetEndTurnVisible(showBottunsState && !this.endTurn);
                // Makes the end-turn button glow when no card in the display can be bought,
                // pointing the player toward ending the turn.
                this.turnButtons.SetEndTurnGlow(!this.enemyInfo.HasPurchasableCard(playerIndex));

                // Stage touch is off while cards are chosen in the hand. Every branch that leaves
                // selection waiting turns it back on.
                this.SetTouchedStageEnable(false);
                if (tutorialController != null)
                    tutorialController.TurnCardTick_Select_Post();
                sm.CurrentState.Step++;
                break;
            case TurnCardState.PlayableSelectWaiting:// show/hide/purchase cards
                if (tutorialController != null && !tutorialController.TurnCardTick_SelectWaiting_Check())
                    break;
                // touch card -> show/hide
                CardViewModel touch = this.enemyInfo.LandMarkCards.TouchingCard ?? this.enemyInfo.GetTouchingCard();
                // The simulation and coin preview are recomputed only when the touched card
                // changes, not on every tick.
                if(this.touchingCard != touch) {
                    if(touch != null) {
                        ulong touchId = touch.UniqueId;
                        // A hand card, or a landmark not yet activated, is simulated as if
                        // acquired. An already activated landmark adds nothing, so it is simulated
                        // like no card at all.
                        if (!this.Battle.IsLandmarkCard(touchId) || !this.Battle.Stage.GetPlacementInfo(touchId).IsActivated) {
                            this.Battle.RefreshDiceSimulation(true, playerIndex, touchId, null);
                        } else {
                            this.Battle.RefreshDiceSimulation(true, -1, 0, null);
                        }
                    } else {
                        this.Battle.RefreshDiceSimulation(true, -1, 0, null);
                    }
                    this.touchingCard = touch;
                    // Shows the price as a pending loss in coins. For example, touching a card
                    // with BattlePrice 3 previews -3, and touching nothing previews 0.
                    int createCost = (this.touchingCard != null ? this.touchingCard.BattlePrice : 0);
                    this.enemyInfo.UpdateCoinValues(false, false, -createCost);
                    this.diceGauge.SetInfo(this.Battle,playerIndex, true);
                }

                // check timeout
                if(this.IsTimerDoneOrReqestedAutoPlay(playerIndex)) {
                    // IsTimeOutInState is set as soon as time runs out, but auto-play waits until
                    // the entry wait time has also run out.
                    this.IsTimeOutInState = true;
                    if(this.waitTimer > 0f) break;
                    // The timeout hands the turn card to auto-activation and undoes the touch
                    // preview, then waits for the resulting message.
                    this.Battle.CommandAutoActivateTurnCard(playerIndex);
                    this.SetTouchedStageEnable(true);
                    this.Battle.RefreshDiceSimulation(true, -1, 0, null);
                    this.enemyInfo.UpdateCoinValues(false, false, 0);
                    this.enemyInfo.NormalHandCardView(playerIndex);
                    this.diceGauge.HideMenu();
                    this.turnButtons.SetMapButtonVisible(false);
                    this.turnButtons.SetChangeCardsVisible(false);
                    sm.CurrentState.Step = (int)TurnCardState.PlayableMessageWaiting;
                }
                // check purchase request
                else if(this.enemyInfo.GetConfirmedCard() != null || this.endTurn) {
                    if (tutorialController != null)
                    {
                        tutorialController.TurnCardTick_SelectWaitingComplete_Check();
                        if (!tutorialController.TurnCardTick_SelectWaiting_Validate())
                            break;
                    }
                    this.diceGauge.HideMenu();
                    this.confirmedCard = this.enemyInfo.GetConfirmedCard();
                    ulong id = this.confirmedCard != null ? this.confirmedCard.UniqueId : 0;
                    int coinValue = this.confirmedCard != null ? this.confirmedCard.BattlePrice : 0;
                    this.Battle.RefreshDiceSimulation(true, playerIndex, id, null);
                    this.enemyInfo.UpdateCoinValues(false, false, -coinValue);
                    if(this.endTurn) {
                        this.enemyInfo.NormalHandCardView(0);
                    }

                    // The card type picks the next step. Facility cards need a location, landmarks
                    // go straight to confirmation at their fixed location, and any other card is
                    // placed at once without a location.
                    bool isFacility = this.confirmedCard != null && this.confirmedCard.IsFacilityCard;
                    bool isLandMark = this.confirmedCard != null && this.confirmedCard.IsLandmarkCard;
                    
                    this.turnButtons.SetEndTurnVisible(false);
                    this.turnButtons.SetMapButtonVisible(false);
                    this.turnButtons.SetChangeCardsVisible(false);
                    this.enemyInfo.SetAllowCardInput(false);
                    this.SetTouchedStageEnable(true);

                    if(isFacility) {
                        int diceValueMin = this.confirmedCard.Battle.DiceValueMin;
                        SetPlaceableEffectsForCard(playerIndex, id);
                        // Camera columns are zero-based, so a facility with DiceValueMin 4 focuses
                        // column 3.
                        this.battleCameraController.SetDiceAreaCamera(diceValueMin - 1);
                        this.battleInfoWindow.ShowMenu();
                        this.battleInfoWindow.SetText(BattleResources.TextTable.GetText("HelpCardPlacement"));
                        this.turnButtons.SetCancelButtonVisible(true);
                        // While a location is being chosen, the hand stays usable unless swapping
                        // is disabled, so the player can change the confirmed card.
                        // PlayableSelectLocation checks for that change.
                        this.enemyInfo.SetAllowCardInput(!this.Battle.Settings.IsCardSwapDisabled);
                        this.enemyInfo.LockConfirmHandCardState(true);
                        sm.CurrentState.Step = (int)TurnCardState.PlayableSelectLocation;
                    }
                    else if(isLandMark) {
                        BattleStageCard landMarkCard = this.battleStage.GetBattleStageCard(id);
                        // A landmark already has a stage card, so its existing location becomes
                        // selectedLoc for the confirm step.
                        this.selectedLoc = landMarkCard.Location;
                        this.battleInfoWindow.SetText(BattleResources.TextTable.GetFormatText("HelpLandmarkConfirm"));
                        this.battleInfoWindow.ShowMenu();
                        sm.CurrentState.Step = (int)TurnCardState.PlayableConfirmLocation;
                    }
                    else {
                        this.Battle.CommandPlacePlayerCard(true, playerIndex, id, Machikoro.Battle.Location.InvalidLocation);
                        sm.CurrentState.Step = (int)TurnCardState.PlayableMessageWaiting;
                    }
                }
                // show map
                else if(this.showMapReq) {
                    // Opens map viewing. The cancel flag is cleared first, so an earlier cancel
                    // does not close the map at once.
                    this.showMapReq = false;
                    this.cancelReq = false;
                    this.turnButtons.SetMapButtonVisible(false);
                    this.turnButtons.SetCancelButtonVisible(true);
                    this.turnButtons.SetChangeCardsVisible(false);
                    this.enemyInfo.NormalHandCardView(playerIndex);
                    this.SetTouchedStageEnable(true);
                    this.diceGauge.HideMenu();
                    sm.CurrentState.Step = (int)TurnCardState.PlayableViewMap;
                }
                break;

            case TurnCardState.PlayableViewMap:
                // A timeout while viewing the map is handled as a cancel, which returns to
                // selection. There the timeout branch then does the auto-play.
                if (this.IsTimerDoneOrReqestedAutoPlay(playerIndex)) {
                    this.IsTimeOutInState = true;
                    this.cancelReq = true;
                }
                // Returning to PlayableSelect runs its full setup again, restoring the dice gauge,
                // cards and buttons.
                if (this.cancelReq || this.endTurn) {
                    this.cancelReq = false;
                    this.turnButtons.SetChangeCardsVisible(showBottunsState && !this.endTurn);
                    this.turnButtons.SetMapButtonVisible(showBottunsState && !this.endTurn);
                    this.turnButtons.SetCancelButtonVisible(false);
                    this.turnButtons.SetEndTurnVisible(showBottunsState && !this.endTurn);
                    sm.CurrentState.Step = (int)TurnCardState.PlayableSelect;
                }
                break;

            case TurnCardState.PlayableSelectLocation:
                if (tutorialController != null && !tutorialController.TurnCardTick_SelectLocation_Check())
                    break;
                Machikoro.Battle.StageViewModel stage = this.Battle.Stage;
                // The confirmed card is read again every tick. If the player picked a different
                // card, highlights, camera and overlay are rebuilt for it before anything else.
                CardViewModel confirmed = this.enemyInfo.GetConfirmedCard();
                if (confirmed.UniqueId != this.confirmedCard.UniqueId) {
                    int diceValueMin = confirmed.Battle.DiceValueMin;
                    SetPlaceableEffectsForCard(playerIndex, confirmed.UniqueId);
                    this.battleCameraController.SetDiceAreaCamera(diceValueMin - 1);

                    this.BattleStageOverlay.PlayPlaceSelection(playerIndex, confirmed.UniqueId);
                    this.battleInfoWindow.SetText(BattleResources.TextTable.GetText("HelpCardPlacement"));
                }
                this.confirmedCard = confirmed;
                bool isCardFacility = this.confirmedCard.IsFacilityCard;
                bool isCardMagic = this.confirmedCard.IsMagicCard;
                ulong cardId = this.confirmedCard.UniqueId;
                int diceMin = this.confirmedCard.Battle.DiceValueMin - 1;
                int diceMax = this.confirmedCard.Battle.DiceValueMax - 1;
                int itemPrice = this.confirmedCard.BattlePrice;
                // The coin preview is refreshed every tick with the price of the current confirmed
                // card.
                this.enemyInfo.UpdateCoinValues(false, true, -itemPrice);
                if (this.IsTimerDoneOrReqestedAutoPlay(playerIndex)) {
                    this.IsTimeOutInState = true;
                    if(this.waitTimer > 0.0f) break;
                    // On timeout the card goes to the first location the stage reports as
                    // placeable. If there is none, PlaceTurnCard is given card 0 and
                    // InvalidLocation.
                    Machikoro.Battle.Location loc = stage.GetPlaceableLocation(cardId);
                    if (loc.IsValid)
                        this.PlaceTurnCard(playerIndex, cardId, loc);
                    else
                        this.PlaceTurnCard(playerIndex, 0, Machikoro.Battle.Location.InvalidLocation);
                    sm.CurrentState.Step = (int)TurnCardState.PlayableMessageWaiting;
                }
                else if (this.cancelReq) {
                    this.cancelReq = false;
                    this.CheckBack();
                }
                else {
                    // Only stage cards with an active touch effect react, which are the locations
                    // highlighted by SetPlaceableEffectsForCard.
                    BattleStageCard card = this.GetTouchedStageCard(this.GetTouchedCollider(true));
                    if (card != null && card.TouchEffectActive) {
                        AudioManager.PlaySystemSound((int)Sound.SeId.SE_01, 1f, false);
                        // When the tutorial forces a location, a tap anywhere else does nothing
                        // beyond the sound.
                        if (tutorialController != null && tutorialController.ForceLocation != Machikoro.Battle.Location.InvalidLocation && 
                            card.Location != tutorialController.ForceLocation) {
                            break;
                        }
                        int diceValue;
                        // The cost value from CanPlaceOnLocation must not exceed the player's
                        // coins. This is the same test used for highlighting, so any highlighted
                        // location passes it.
                        if (stage.CanPlaceOnLocation(playerIndex, cardId, card.Location, out diceValue) &&
                            diceValue <= this.Battle.Players[playerIndex].Coin) {
                            this.selectedLoc = card.Location;
                            List<Machikoro.Battle.PlacementInfo> overlap = stage.GetOverlapPlacementInfoList(this.confirmedCard.UniqueId, card.Location);
                            // Overlapping existing placements mean the build overwrites them,
                            // which changes the confirmation text. The confirm step then prices
                            // the buyout.
                            this.overwrite = overlap != null && overlap.Count > 0;
                            if (this.overwrite) {
                                this.battleInfoWindow.SetText(BattleResources.TextTable.GetFormatText("HelpOverwriteBuildConfirm"));
                            } else {
                                this.battleInfoWindow.SetText(BattleResources.TextTable.GetFormatText("HelpBuildConfirm"));
                            }
                            this.turnButtons.SetCancelButtonVisible(false);
                            this.enemyInfo.SetAllowCardInput(false);
                            sm.CurrentState.Step = (int)TurnCardState.PlayableConfirmLocation;
                        }
                    }
                }
                break;

            case TurnCardState.PlayableConfirmLocation:
                // One-shot setup for the confirmation: push the camera, place the confirm buttons,
                // highlight only selectedLoc, and preview every player's coin change. Step++ then
                // moves to the next TurnCardState value, which waits for the answer.
                CardViewModel tempConfirmedCard = this.enemyInfo.GetConfirmedCard();
                ulong tempCardUniqueId = tempConfirmedCard.UniqueId;
                BattleStageCard tempConfirmedStageCard = this.battleStage.GetBattleStageCard(selectedLoc);
                // The camera is pushed here so that cancelling back to location selection can pop
                // back to the view that was active before.
                this.battleCameraController.PushCamera();
                if (this.Battle.IsLandmarkCard(tempConfirmedStageCard.BattleCardId)) {
                    this.battleCameraController.SetTurnLandmarkConfirmCamera(tempConfirmedStageCard.BattleCardId);
                }
                this.turnButtons.SetConfirmButtonsVisible(true);
                this.turnButtons.SetConfirmButtonsScale(1.0f);
                this.battleStage.StopAllPlaceableEffect(true);
                this.battleStage.PlayPlaceableEffect(playerIndex, selectedLoc, tempConfirmedCard.Battle.Width);
                this.BattleStageOverlay.PlayPlaceSelection(playerIndex, tempCardUniqueId, selectedLoc);
                // A card wider than one column gets its buttons moved 3.5 units along x from the
                // stage card's base position.
                if(tempConfirmedCard.Battle.Width > 1) {
                    Vector3 p = tempConfirmedStageCard.BasePosition + new Vector3(3.5f,0);
                    this.turnButtons.SetConfirmButtonsPosition(p);
                }
                else {
                    this.turnButtons.SetConfirmButtonsPosition(tempConfirmedStageCard.BasePosition);
                }
                // tempCoinValueList holds one coin change per player. It is zeroed here and then
                // built from the overlaps and the price.
                for(int i=0; i<tempCoinValueList.Length; ++i)
                    this.tempCoinValueList[i] = 0;
                List<Machikoro.Battle.PlacementInfo> overlapList = this.Battle.Stage.GetOverlapPlacementInfoList(tempCardUniqueId, selectedLoc);
                int overlapCount = (overlapList != null) ? overlapList.Count : 0;
                // Every overlapped card owned by a valid player pays its buyout price to its
                // owner, taken from the placing player. For example, player 0 places a card with
                // price 2 over player 1's card with buyout 3, giving list[0] = -5 and list[1] =
                // +3.
                for(int i=0; i<overlapCount; ++i) {
                    var info = overlapList[i];
                    var overlapedCard = this.Battle.GetBattleCard(info.BattleCardId);
                    if (overlapedCard != null) {
                        var value = overlapedCard.BattleBuyoutPrice;
                        if (this.Battle.IsValidPlayerIndex(info.PlayerIndex)) {
                            this.tempCoinValueList[info.PlayerIndex] += value;
                            this.tempCoinValueList[playerIndex] -= value;
                        }
                    }
                }
                this.tempCoinValueList[playerIndex] -= tempConfirmedCard.BattlePrice;
                this.enemyInfo.UpdateCoinValues(false, false, this.tempCoinValueList);
                this.cancelReq = false;
                this.confirmReq = false;
                sm.CurrentState.Step++;
                break;

            case TurnCardState.PlayableConfirmLocationWaiting:
                CardViewModel confirmedCardCheck = this.enemyInfo.GetConfirmedCard();
                // A timeout counts as confirming the current selection. Because cancel is checked
                // first, a cancel on the same tick still takes priority.
                if (this.IsTimerDoneOrReqestedAutoPlay(playerIndex)) {
                    this.confirmReq = true;
                }
                if (this.cancelReq) {
                    this.cancelReq = false;
                    this.turnButtons.SetConfirmButtonsVisible(false);
                    // Cancelling a landmark goes through CheckBack, because it has no location
                    // step to return to. A facility instead goes back to location selection with
                    // its highlights, camera and overlay restored.
                    if (confirmedCardCheck.IsLandmarkCard) {
                        this.CheckBack();
                    }
                    else {
                        this.enemyInfo.SetAllowCardInput(!this.Battle.Settings.IsCardSwapDisabled);
                        this.enemyInfo.LockConfirmHandCardState(true);
                        this.turnButtons.SetCancelButtonVisible(true);
                        SetPlaceableEffectsForCard(playerIndex, confirmedCardCheck.UniqueId);
                        this.battleCameraController.PopCamera();
                        this.battleInfoWindow.SetText(BattleResources.TextTable.GetText("HelpCardPlacement"));
                        this.BattleStageOverlay.PlayPlaceSelection(playerIndex, confirmedCardCheck.UniqueId);
                        sm.CurrentState.Step = (int)TurnCardState.PlayableSelectLocation;
                    }
                }
                else if(this.confirmReq) {
                    this.turnButtons.SetConfirmButtonsVisible(false);
                    this.battleStage.StopAllPlaceableEffect(false);
                    // Once confirmed, the preview is dropped: the simulation is recomputed with
                    // false and saved, and the coin preview is cleared before the command is sent.
                    this.Battle.RefreshDiceSimulation(false, -1, 0, null);
                    this.Battle.SaveDiceSimulations();
                    this.enemyInfo.UpdateCoinValues(false, false, 0);
                    if (confirmedCardCheck.IsLandmarkCard) {
                        // A landmark is activated, not placed, and its touched state is cleared so
                        // the landmark row does not keep it highlighted.
                        this.Battle.CommandActivateLandmark(true, playerIndex, confirmedCardCheck.UniqueId);
                        this.enemyInfo.LandMarkCards.ClearTouchingCard(true);
                        sm.CurrentState.Step = (int)TurnCardState.PlayableMessageWaiting;
                    }
                    else {
                        this.PlaceTurnCard(playerIndex, confirmedCardCheck.UniqueId, this.selectedLoc);
                        sm.CurrentState.Step = (int)TurnCardState.PlayableMessageWaiting;
                    }
                }
                else if(!this.Battle.Settings.IsCardSwapDisabled && !confirmedCardCheck.IsLandmarkCard) {
                    Machikoro.Battle.StageViewModel stageCheck = this.Battle.Stage;
                    BattleStageCard card = this.GetTouchedStageCard(this.GetTouchedCollider(true));
                    if (card != null) {
                        if (tutorialController != null && tutorialController.ForceLocation != Machikoro.Battle.Location.InvalidLocation &&
                            card.Location != tutorialController.ForceLocation) {
                            break;
                        }
                        int diceValue;
                        if (stageCheck.CanPlaceOnLocation(playerIndex, confirmedCardCheck.UniqueId, card.Location, out diceValue) &&
                            diceValue <= this.Battle.Players[playerIndex].Coin) {
                            AudioManager.PlaySystemSound((int)Sound.SeId.SE_01, 1f, false);
                            // Only the old location's effect is stopped, and the new one is then
                            // played, so a single location stays highlighted.
                            this.battleStage.StopPlaceableEffect(this.selectedLoc, true);
                            this.selectedLoc = card.Location;
                            this.battleStage.PlayPlaceableEffect(playerIndex, selectedLoc, confirmedCardCheck.Battle.Width);
                            List<Machikoro.Battle.PlacementInfo> overlap = stageCheck.GetOverlapPlacementInfoList(confirmedCardCheck.UniqueId, card.Location);
                            this.overwrite = overlap != null && overlap.Count > 0;
                            if (this.overwrite) {
                                this.battleInfoWindow.SetText(BattleResources.TextTable.GetFormatText("HelpOverwriteBuildConfirm"));
                            } else {
                                this.battleInfoWindow.SetText(BattleResources.TextTable.GetFormatText("HelpBuildConfirm"));
                            }
                            sm.CurrentState.Step = (int)TurnCardState.PlayableConfirmLocation;
                        }
                    }
                }
                break;

            case TurnCardState.PlayableMessageWaiting:
            case TurnCardState.UnplayableMessageWaiting:
                // These hides run every tick while waiting, which also covers arriving here from
                // the passive path chosen in OnTurnCard_Enter.
                this.turnButtons.SetEndTurnVisible(false);
                this.enemyInfo.SetDeckVisible(playerIndex, false);
                this.enemyInfo.NormalHandCardView(playerIndex);
                this.enemyInfo.SetAllowCardInput(true);

                if (!isClientPlayer)
                    this.TryPrintWaitingLog(this.lastMessage.PlayerIndex);
                // The state is left only after the entry wait time has run out and a message is
                // queued. A message of type None means nothing has arrived yet.
                if (this.waitTimer > 0) {
                    break;
                }
                Machikoro.Battle.BattleMessage nextMessage = this.Battle.PeekMessage();
                if (nextMessage.Type == BattleMessageType.None) {
                    break;
                }
                CloseWaitingLog();
                CloseLog();
                // A timed-out turn with no tap in this state marks a client player as away from
                // the keyboard. OnTurnCard_Enter reads that flag next time to auto-play.
                if(this.IsTimeOutInState && !this.IsTappedInState && this.Battle.IsClientPlayer(this.lastMessage.PlayerIndex)) {
                    this.IsAwayFromKeyboard = true;
                }
                sm.ReserveState((int)State.GameIdle);
                break;
        }

        // Picks the overlay animation for the step after this tick's logic. Selection, map viewing
        // and passive waiting show the dice result, location selection shows the placement, the
        // confirm steps keep the overlay started in PlayableConfirmLocation, and every other step
        // stops it.
        switch ((TurnCardState)sm.CurrentState.Step) {
            case TurnCardState.PlayableSelect:
            case TurnCardState.PlayableViewMap:
            case TurnCardState.UnplayableMessageWaiting:
                if(!this.BattleStageOverlay.IsPlaying) {
                    this.BattleStageOverlay.PlayDiceResult(playerIndex);
                }
                break;

            case TurnCardState.PlayableSelectLocation:
                if(!this.BattleStageOverlay.IsPlaying) {
                    CardViewModel act = this.enemyInfo.GetConfirmedCard();
                    // If no card is confirmed, the placement overlay is started with id 0.
                    ulong add = (act != null ? act.UniqueId : 0UL);
                    this.BattleStageOverlay.PlayPlaceSelection(playerIndex, add);
                }
                break;

            case TurnCardState.PlayableConfirmLocation:
            case TurnCardState.PlayableConfirmLocationWaiting:
                break;

            default:
                if(this.BattleStageOverlay.IsPlaying) {
                    this.BattleStageOverlay.Stop();
                }
                break;
        }
    }

    /// <summary>
    /// Highlights every location where the card can go and the player can afford it. It checks the
    /// columns from DiceValueMin - 1 to DiceValueMax - 1 across all stage rows. Dice range and
    /// width come from the confirmed card in enemyInfo, while the placement test uses battleCardId.
    /// For example, a card with dice values 2 to 3 on a stage with 4 rows gives 8 locations
    /// checked, in columns 1 and 2.
    /// </summary>
    void SetPlaceableEffectsForCard(int playerIndex, ulong battleCardId)
    {
        CardViewModel card = this.enemyInfo.GetConfirmedCard();
        int money = this.Battle.Players[playerIndex].Coin;
        int diceValueMin = card.Battle.DiceValueMin;
        int diceValueMax = card.Battle.DiceValueMax;
        int cardWidth = card.Battle.Width;
        // All previous highlights are cleared first, so a card change does not leave locations of
        // the old card lit.
        this.battleStage.StopAllPlaceableEffect(false);
        for (int diceValue = diceValueMin; diceValue <= diceValueMax; ++diceValue) {
            for (int i = 0; i < this.Battle.Stage.TotalRowCount; ++i) {
                Machikoro.Battle.Location loc = new Machikoro.Battle.Location(diceValue - 1, i);
                // When the tutorial forces a location, every other location is skipped, so only
                // that one can be lit.
                if (tutorialController != null && tutorialController.ForceLocation != Machikoro.Battle.Location.InvalidLocation &&
                    tutorialController.ForceLocation != loc) {
                    continue;
                }
                int value = 0;
                if (this.Battle.Stage.CanPlaceOnLocation(playerIndex, battleCardId, loc, out value)) {
                    if (value > money) {
                        continue;
                    }
                    this.battleStage.PlayPlaceableEffect(playerIndex, loc, cardWidth);
                }
            }
        }
    }

    public void OnActivateTurnCard_Enter(StateMachine sm)
    {
        // Refreshes the winning-placement display before the turn card's activation plays out.
        this.enemyInfo.UpdateWinningPlacements();
    }
    public void OnActivateTurnCard_Exit(StateMachine sm)
    {
        BattleMessage lastMessage = this.Battle.GetMessage();
        // Stops the overlay animation that may still be running from the turn-card states.
        this.BattleStageOverlay.Stop();
    }
}
