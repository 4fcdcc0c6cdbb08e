/*
 * Plays the turn-card phase of a battle and the visible side of magic card effects, one frame at a
 * time. OnActivateTurnCard_Tick and OnTurnLandmarkBlocked_Tick are step-based state handlers: each
 * call runs the code for the current Step, often counting the shared waitTimer down by
 * Engine.GameDeltaTime, and advances Step or reserves GameIdle when done. The magic-card path is
 * split over SetupMagicCardEffect, PrepareMagicCardEffect and OnMagicCardEffect. Setup must run
 * first because it fills magicEffectMessage, magicEffectTargetMessages and
 * magicEffectTargetPlayerBits, which the other two read. Card ids are checked with
 * Battle.IsLandmarkCard and BattleContext.IsValidBattleCardId to choose between landmark,
 * placed-card and no-card presentation.
 */
using System.Collections.Generic;
using Machikoro;
using Machikoro.Battle.Message;
using System;
using Machikoro.Battle;
using UnityEngine;
using Object = UnityEngine.Object;

public partial class BattleScene : SceneBase
{
    /// <summary>
    /// Per-frame handler for the turn-card state; each call runs exactly one step of the switch
    /// below, and most steps spend several frames waiting for waitTimer to drop to zero or for the
    /// log to start or finish printing before they move Step forward.
    /// </summary>
    public void OnActivateTurnCard_Tick(StateMachine sm)
    {
        // The player index comes from the message at the head of the queue, while the card data in
        // every step is rebuilt from lastMessage.
        var msg = Battle.PeekMessage();
        var playerIndex = msg.PlayerIndex;
        var controlsPlayer = Battle.ControlsPlayer (playerIndex);
        // Step is cast to ActivateTurnCardState, so moving Step by a raw number (+= 2, = 3)
        // depends on the order of that enum's values.
        switch ((ActivateTurnCardState)(sm.CurrentState.Step)) {
        case ActivateTurnCardState.Initial:
            this.enemyInfo.StopTimer(playerIndex);
            this.battleInfoWindow.HideMenu ();
            
            // Each step rebuilds the ActivateTurnCard view from lastMessage rather than keeping
            // one between frames; the steps rely on lastMessage staying the same until Done.
            var turncard = new Machikoro.Battle.Message.ActivateTurnCard (lastMessage);
            var cardID = turncard.BattleCardId;
            
            if (this.tutorialController != null)
            {
                this.tutorialController.LastActivatedCardID = cardID;
                this.tutorialController.ShowedCombo = false;
            }

            // Landmarks and valid placed cards both get a 0.1 s lead-in; if the id is neither,
            // waitTimer keeps whatever value it already had.
            if(Battle.IsLandmarkCard(cardID))
                waitTimer = 0.1f;
            else if(BattleContext.IsValidBattleCardId(cardID))
                waitTimer = 0.1f;
            
            // Only a valid battle card id takes the full camera path. Any other id sets Step to
            // the raw value 3 instead of incrementing, so the two camera steps after Initial are
            // skipped.
            if(BattleContext.IsValidBattleCardId(cardID))
            {
                // The overwrite-coin effect returns extra seconds, which are added to the 0.1 s
                // lead-in. If it returns 0.4, for example, MoveCamera waits 0.5 s.
                waitTimer += OnOverwriteCoinEffect(lastMessage);
                sm.CurrentState.Step += 1;
            }
            else
                sm.CurrentState.Step = 3;
                
            break;
        case ActivateTurnCardState.MoveCamera:
            // Waits here until the lead-in set in Initial has run out; the code below runs once,
            // on the first frame the timer is no longer positive.
            waitTimer -= Engine.GameDeltaTime;
            if (waitTimer > 0f) {
                break;
            }
            
            // Stops any running coin-count animation and refreshes, then saves, the dice
            // simulation before the camera moves to the card.
            this.enemyInfo.StopCoinChange();
            Battle.RefreshDiceSimulation (false, -1, 0, null);
            Battle.SaveDiceSimulations ();
            
            var turnCard = new Machikoro.Battle.Message.ActivateTurnCard (lastMessage);
            
            var bc = Battle.GetBattleCard (turnCard.BattleCardId);
            // A landmark gets its own spawn camera and loses its construction sign. Any other card
            // gets a camera aimed at its map Location.
            if (Battle.IsLandmarkCard (turnCard.BattleCardId)) {
                this.battleCameraController.SetTurnLandmarkSpawnCamera (turnCard.BattleCardId);
                this.battleStage.HideLandmarkConstructionSign (turnCard.BattleCardId);
            } else {
                var loc = turnCard.Location;
                // カメラ開始処理
                this.battleCameraController.SetTurnCardSpawnCamera(loc, turnCard.BattleCardId);
            }
            
            // Gives the camera 0.25 s to move before the card is shown in WaitCamera.
            waitTimer = 0.25f;
            
            sm.CurrentState.Step += 1;
            break;
        case ActivateTurnCardState.WaitCamera:
            waitTimer -= Engine.GameDeltaTime;
            if (waitTimer > 0f) {
                break;
            }
            
            var turnCard2 = new Machikoro.Battle.Message.ActivateTurnCard (lastMessage);
            var playCard = turnCard2.BattleCardId;
            // A landmark is activated on the stage and held for 3 s, or 1.5 s once the battle has
            // ended. A valid player card is placed with the owner's avatar and held for 1.5 s. Any
            // other id leaves waitTimer at zero or below, so CardDetail moves on at once.
            if (Battle.IsLandmarkCard (playCard)) {
                battleStage.ActivateLandmark(playerIndex, turnCard2.BattleCardId, true);
                
                if (!Battle.IsEnd) {
                    waitTimer = 3.0f;
                } else {
                    waitTimer = 1.5f;
                }

            } else if (BattleContext.IsValidBattleCardId (playCard)) {
                // The enemy and bsc lookups are not used; only the avatar image id feeds
                // PlacePlayerCard.
                var enemy = Battle.Players [playerIndex];
                var avatarImageId = Battle.Players [playerIndex].AvatarImageId;
                this.battleStage.PlacePlayerCard (
                    playerIndex,
                    turnCard2.BattleCardId,
                    turnCard2.Location,
                    avatarImageId,
                    true
                );
                
                var bsc = this.battleStage.GetBattleStageCard (turnCard2.BattleCardId);
                
                waitTimer = 1.5f;
            }
            
            var spotlightPos = new Vector3 (0f, 2f, 0f);
            // The spotlight goes on only when the stage has a model for this card id, and it
            // follows that model's position. The spotlightPos vector above is not used.
            var stageCard = this.battleStage.GetBattleStageCard(turnCard2.BattleCardId);
            if (stageCard != null) {
                battleLight.StartSpotLight(stageCard.ModelPosition);
            }
            sm.CurrentState.Step += 1;
            break;
        case ActivateTurnCardState.CardDetail:
            // These two checks run on every frame while the hold timer counts down, so avatars
            // refresh from 0.9 s left and the card count from 0.75 s left. With a 1.5 s hold,
            // avatars start refreshing about 0.6 s in.
            if (waitTimer < 0.9f) {
                this.battleStage.UpdateStageAvatars();
            }
            
            if (waitTimer < 0.75f) {
                // カードの枚数情報を更新.
                this.enemyInfo.UpdateCards (playerIndex, false);
            }
            
            // The timer is decremented only while it is positive. The frame after it reaches zero
            // or below runs the block below.
            if (waitTimer > 0f) {
                waitTimer -= Engine.GameDeltaTime;
            } else {
                
                this.battleStage.UpdateStageAvatars();
                this.battleStage.UpdateStageEffects();
                
                var turnCard3 = new Machikoro.Battle.Message.ActivateTurnCard (lastMessage);
                var cardID2 = turnCard3.BattleCardId;
                if (BattleContext.IsValidBattleCardId (cardID2) || Battle.IsLandmarkCard (cardID2)){
                    this.BattleStageOverlay.PlayCardInfo();
                    this.BattleStageOverlay.SetZoomScale(true);
                }

                CloseWaitingLog();
                CloseLog();
                // If a log line is still printing, the step stops here and the whole block runs
                // again next frame, including the overlay and log-closing calls, until printing
                // has finished.
                if (IsPrintingLog)
                {
                    break;   
                }

                // Adds the activate-coin effect's time to a timer that is now zero or slightly
                // negative. That sum is the pause CardDetailWaiting counts off.
                waitTimer += OnActivateCoinEffect (lastMessage);
                
                sm.CurrentState.Step++;
                break;
            }
            break;
        case ActivateTurnCardState.CardDetailWaiting:
            // Waits while the timer is zero or above and advances only once it is strictly
            // negative, so even a zero-length coin effect costs at least one frame.
            if (waitTimer >= 0) {
                waitTimer -= Engine.GameDeltaTime;
            } else {
                sm.CurrentState.Step++;
                break;
            }
            break;
        case ActivateTurnCardState.ActivateLog:
            {
                BattleTextId textId;
                //message用：
                string playerName = Battle.GetPlayerName (playerIndex);
                string dice = null;
                string cardName = null;
                int bonus = 0;
                
                var turnCard4 = new Machikoro.Battle.Message.ActivateTurnCard (lastMessage);
                var cardID3 = turnCard4.BattleCardId;
                var battleCard = Battle.GetBattleCard (cardID3);

                // Landmark, valid card and no-card cases each print a different log line. dice
                // stays null and bonus stays 0 unless the no-card branch sets a bonus.
                if (Battle.IsLandmarkCard (cardID3)) {
                    cardName = battleCard.Name;
                    
                    // While the battle goes on, the landmark log adds the card's BattleHelp text
                    // as an extra format argument.
                    if (!Battle.IsEnd) {
                        string cardDesc = battleCard.BattleHelp;
                        
                        textId = BattleTextId.ActivateTurnTableCard;
                        PrintFormatLog (playerIndex, textId, playerName, dice, cardName, bonus, cardDesc);

                        // Takes the number of placement combos for the card and looks up its combo
                        // rate. The combo banner, combo stage effect and combo camera appear only
                        // when that rate's Percent is above zero.
                        var cardCombo = Battle.Stage.GetPlacementComboCount (cardID3);
                        var cardComboRate = Battle.GetCardComboRate (cardCombo);
                        if (cardComboRate.Percent > 0) {
                            this.comboEffect.SetCombo (cardCombo, cardComboRate);
                            this.comboEffect.ShowMenu ();
                            this.battleStage.PlayComboEffect (cardID3, true);
                            if (this.tutorialController != null)
                            {
                                this.tutorialController.ShowedCombo = true;
                            }

                            var turnPos = Battle.Stage.GetLocation (cardID3);
                            this.battleCameraController.SetTurnCardComboCamera(turnPos, cardID3);    
                        }
                    } else {
                        // When the battle has ended, this += 2 plus the shared += 1 at the end of
                        // the step moves Step three places, past the two log-wait steps, with a
                        // zero timer. The result sequence starts if the stage has an actor
                        // manager.
                        waitTimer = 0f;
                        sm.CurrentState.Step += 2;
                        
                        BattleActorManager manager = this.battleStage.ActorManager;
                        if (manager != null)
                        {
                            manager.StartResult();
                        }
                    }
                    

                } else if (BattleContext.IsValidBattleCardId (cardID3)) {
                    var player = Battle.Players [playerIndex];
                    
                    // The overwrite field chooses the "overwrite" wording for a player card's
                    // activation log.
                    if (this.overwrite) {
                        textId = BattleTextId.ActivateOverwriteTurnPlayerCard;
                    } else {
                        textId = BattleTextId.ActivateTurnPlayerCard;
                    }
                    cardName = battleCard.Name;
                    PrintFormatLog (playerIndex, textId, playerName, dice, cardName, bonus);

                    var cardCombo = Battle.Stage.GetPlacementComboCount (cardID3);
                    var cardComboRate = Battle.GetCardComboRate (cardCombo);
                    if (cardComboRate.Percent > 0) {
                        this.comboEffect.SetCombo (cardCombo, cardComboRate);
                        this.comboEffect.ShowMenu ();
                        this.battleStage.PlayComboEffect (cardID3, true);
                        if (this.tutorialController != null)
                        {
                            this.tutorialController.ShowedCombo = true;
                        }

                        var turnPos = Battle.Stage.GetLocation (cardID3);
                        this.battleCameraController.SetTurnCardComboCamera(turnPos, cardID3);
                        
                    }

                } else {
                    // A turn with no activated card prints the not-activation bonus line with its
                    // amount only when that amount is positive; otherwise it prints the plain
                    // not-activated line.
                    if (turnCard4.NotActivationBonus > 0) {
                        textId = BattleTextId.NotActivationBonus;
                        bonus = turnCard4.NotActivationBonus;
                        PrintFormatLog (playerIndex, textId, playerName, dice, cardName, bonus);
                    } else {
                        textId = BattleTextId.NotActivateTurnCard;
                        PrintFormatLog (playerIndex, textId, playerName, dice, cardName, bonus);
                    }
                }
                
                // All three branches then refresh player status, dice simulation and reach markers
                // before advancing.
                this.UpdateUiPlayersStatus (lastMessage);
                
                Battle.RefreshDiceSimulation (false, -1, 0, null);
                // reachのステータスUIを更新.
                this.UpdateReachDisp ();

                sm.CurrentState.Step += 1;
                break;
            }
        case ActivateTurnCardState.ActivateLogWaiting:
            // First waits until the log has started printing, then settles the coin display to its
            // final values in one go.
            if (IsPrintingLog)
            {
                enemyInfo.StopCoinChange();
                enemyInfo.UpdateCoinValues(false, false, 0);
                sm.CurrentState.Step += 1;
            }
            break;
        case ActivateTurnCardState.ActivateLogWaiting2:
            // Then waits until the log has finished before handing over to Done with a zero timer.
            if (!IsPrintingLog) {
                waitTimer = 0f;
                sm.CurrentState.Step += 1;
            }
            break;
        case ActivateTurnCardState.Done:
            // Counts down any remaining timer. Along the normal path it was set to 0, so Done
            // usually finishes on its first frame.
            if (waitTimer > 0f) {
                waitTimer -= Engine.GameDeltaTime;
            } else {
                // A tutorial controller can hold the state here; the check is repeated every frame
                // until it returns true.
                if(tutorialController != null){
                    if(!tutorialController.TurnCardTick_Done_Check()) break;
                }
                if (!Battle.IsEnd) { 
                    this.battleCameraController.SetDefaultCamera(1f);
                    battleLight.EndSpotLight();
                }
                // The player is flagged as away only if this state timed out, the player never
                // tapped during it, and the message's player is one this client controls.
                if (IsTimeOutInState && !IsTappedInState && Battle.ControlsPlayer (lastMessage.PlayerIndex)) {
                    this.IsAwayFromKeyboard = true;
                }
                // Leaves the turn-card state by reserving GameIdle.
                sm.ReserveState ((int)State.GameIdle);
                break;
            }
            break;
        }
    }

    /// <summary>
    /// Sets the reach marker on or off for every player index from 0 to PlayerCount - 1. The
    /// anyPlayerReached result is not used afterwards.
    /// </summary>
    private void UpdateReachDisp ()
    {
        bool anyPlayerReached = false;
        for (int i2 = 0; i2 < Battle.PlayerCount; i2++) {
            bool isPlayerReach = Battle.IsPlayerReach (i2);
            this.enemyInfo.ShowReach (i2, isPlayerReach);
            if (isPlayerReach) {
                anyPlayerReached = true;
            }
        }
    }

    /// <summary>
    /// 魔法カードを利用する.
    /// </summary>
    public void UseMagicCard(int playerIndex, ulong battleCardId){
        // Every public UseMagicCard variant ends in UseMagicCardCore. A card with no target sends
        // zeros for both options.
        UseMagicCardCore(playerIndex,battleCardId, 0, 0);
    }
    public void UseMagicCardWithDiceValue(int playerIndex, ulong battleCardId, int diceValue){
        // The dice value and the target-players value both go into the same option0 slot, so the
        // two overloads send identical commands for the same number.
        UseMagicCardCore(playerIndex,battleCardId, diceValue, 0);
    }
    public void UseMagicCardWithTargetPlayers(int playerIndex, ulong battleCardId, int targetPlayers){
        UseMagicCardCore(playerIndex,battleCardId, targetPlayers, 0);
    }
    public void UseMagicCardWithTargetCard(int playerIndex, ulong battleCardId, ulong targetCardId){
        // Card ids are ulong but are sent as int through the option slots; the swap variant uses
        // both slots, one per card.
        UseMagicCardCore(playerIndex,battleCardId, (int)targetCardId, 0);
    }
    public void UseMagicCardWithSwapCard(int playerIndex, ulong battleCardId, ulong cardId0, ulong cardId1){
        UseMagicCardCore(playerIndex,battleCardId, (int)cardId0, (int)cardId1);
    }
    public void UseMagicCardCore(int playerIndex, ulong battleCardId, int option0, int option1){
        // Sends the command to Battle with the leading flag set to true and the two options
        // unchanged.
        Battle.CommandUseMagicCard(true, playerIndex, battleCardId, option0, option1);
    }

    /// <summary>
    /// Takes the MagicEffect message and every MagicEffectTarget message after it off the queue and
    /// keeps them in fields. It also builds a bitmask of target players and shows decks that the
    /// coming animation needs, setting waitTimer to a short lead-in or to 0.
    /// </summary>
    void SetupMagicCardEffect(){
        // Magicエフェクトのメッセージをストアしておく.
        BattleMessage message = Battle.PeekMessage ();
        // The MagicEffect message is stored before it is consumed. Each later message is read by
        // peeking and then removed with GetMessage.
        magicEffectMessage = new MagicEffect (message);
        Battle.GetMessage ();
        
        magicEffectTargetMessages.Clear ();
        // Consumes target messages until the head is MagicEffectEnd; the end marker itself stays
        // at the head of the queue. Any message that is not the end marker is read as a
        // MagicEffectTarget.
        while (Battle.PeekMessage ().Type != BattleMessageType.MagicEffectEnd) {
            message = Battle.PeekMessage ();
            magicEffectTargetMessages.Add (new MagicEffectTarget (message));
            Battle.GetMessage ();
        }
        
        // Bit i is set when player i is a target. Targets 0 and 2 give 0b101 = 5, and repeated
        // targets for the same player set the same bit only once.
        magicEffectTargetPlayerBits = 0;
        for (int i = 0; i < magicEffectTargetMessages.Count; ++i) {
            int targetPlayerIndex = magicEffectTargetMessages [i].TargetPlayerIndex;
            magicEffectTargetPlayerBits |= (1 << targetPlayerIndex);
        }
        
        var battleCard = Battle.GetBattleCard (magicEffectMessage.Message.BattleCardId);
        var effectData = battleCard.Battle.Effect;
        var effect = effectData.MagicEffect;
        //カードサーチエフェクトのための前処理.

        waitTimer = 0f;

        var playerIndex = magicEffectMessage.Message.PlayerIndex;
        // Destroy and return-hand effects open each target player's deck view, once per target
        // message, and wait 0.3 s.
        switch (effect){
        case CardMagicEffect.DestroyCard:
        case CardMagicEffect.ReturnHandCardAndDraw:
            for (int j = 0; j < magicEffectTargetMessages.Count; ++j) {
                int targetPlayerIndex = magicEffectTargetMessages [j].TargetPlayerIndex;
                this.enemyInfo.SetDeckVisible (targetPlayerIndex, true);
            }
            waitTimer = 0.3f;
            break;
        case CardMagicEffect.TakeCard:
        case CardMagicEffect.RevertCard:
        case CardMagicEffect.RevertAllLowPriceCards:
            for (int k = 0; k < magicEffectTargetMessages.Count; ++k) {
                // Take and revert effects open the caster's deck view only when a target's draw
                // did not succeed. If every draw succeeded, waitTimer stays 0.
                if (magicEffectTargetMessages[k].DrawSuccess == true) {
                    continue;
                }
                
                this.enemyInfo.SetDeckVisible (playerIndex, true);
                waitTimer = 0.3f;
            }
            break;
        }
    }
    /// <summary>
    /// Runs before the main animation for the two effect kinds that need the scene set up first.
    /// Every other effect leaves waitTimer at 0 here.
    /// </summary>
    void PrepareMagicCardEffect(){
        var battleCard = Battle.GetBattleCard (magicEffectMessage.Message.BattleCardId);
        var effectData = battleCard.Battle.Effect;
        var effect = effectData.MagicEffect;
        //カードサーチエフェクトのための前処理.
        
        waitTimer = 0f;

        var playerIndex = magicEffectMessage.Message.PlayerIndex;
        List<CardViewModel> cards = new List<CardViewModel>();
        switch (effect){
        // For each player whose bit is set in magicEffectTargetPlayerBits, every card in hand goes
        // back to the deck. OnMagicCardEffect then draws the replacements.
        case CardMagicEffect.ReturnHandCardAndDraw:
            for (int i = 0; i < PlayerCount; ++i) {
                int bitFlag = 1 << i;
                if ((magicEffectTargetPlayerBits & bitFlag) == 0) {
                    continue;
                }
                
                var player = Battle.Players [i];
                cards = this.enemyInfo.GetAllCardsInHand(i);
                for (int j = 0; j < cards.Count; ++j) {
                    this.enemyInfo.ReturnCardToDeck (cards[j], i, true);
                }
            }
            waitTimer = 0.8f;
            break;
        // Both graveyard-return effects open the dust box 0.4 s before OnMagicCardEffect draws
        // cards out of it.
        case CardMagicEffect.ReturnFacilityCardInCemetery:
        case CardMagicEffect.ReturnCardInCemetery:
            this.enemyInfo.DrawCards.ShowDustBox(true);
            waitTimer = 0.4f;
            break;
        }
    }
    /// <summary>
    /// Prints the effect's log line and plays the animation, status popups and sound for the stored
    /// magic effect. It sets waitTimer to how long the caller should wait before continuing.
    /// </summary>
    void OnMagicCardEffect(){
        var battleCard = Battle.GetBattleCard (magicEffectMessage.Message.BattleCardId);
        var effectData = battleCard.Battle.Effect;
        var effect = effectData.MagicEffect;

        // The message now at the head of the queue is passed by ref, together with the stored
        // MagicEffect message, to build the log text and the coin effects.
        var currentMessage = Battle.PeekMessage ();
        waitTimer = 0f;
        
        var playerIndex = magicEffectMessage.Message.PlayerIndex;
        string text = CreateCardEffectText (ref currentMessage, ref magicEffectMessage.Message);
        this.PrintLog(playerIndex, text);

        var player = Battle.Players [playerIndex];
        switch (effect) {
        case CardMagicEffect.None:
            break;
        // Each target message whose card id resolves to a card shows a draw for that target, with
        // a popup whose text is formatted with the effect's first parameter value.
        case CardMagicEffect.AnotherDraw:
            for (int i = 0; i < magicEffectTargetMessages.Count; ++i) {
                CardViewModel card = Battle.GetBattleCard (magicEffectTargetMessages [i].TargetBattleCardId);
                int targetPlayerIndex = magicEffectTargetMessages [i].TargetPlayerIndex;
                // In every per-target loop here, a target whose card id does not resolve to a card
                // is skipped without an animation or popup.
                if (card == null) {
                    continue;
                }
                
                this.enemyInfo.DrawNormalCard (card, targetPlayerIndex);
                this.enemyInfo.SetDeckVisible (targetPlayerIndex, true);
                
                string status = ResourceManager.BattleTextTable.GetFormatText ("StatusEffDraw", battleCard.Battle.EffectParam.Values[0]);
                var pos = PlayerIndexToPosIndex(targetPlayerIndex);
                this.statusEffect.StartEffectPlayerPos(BattlePrefabs.EffBattlePlus1, pos, status, 0.0f);
                
            }
            waitTimer = 3.0f;
            
            AudioManager.PlaySystemSound (555, 1.0f, false);
            
            break;
        case CardMagicEffect.DestroyCard:
            for (int i = 0; i < magicEffectTargetMessages.Count; ++i) {
                CardViewModel card = Battle.GetBattleCard (magicEffectTargetMessages [i].TargetBattleCardId);
                int targetPlayerIndex = magicEffectTargetMessages [i].TargetPlayerIndex;
                if (card == null) {
                    continue;
                }
                
                // The last argument is true only when the card being returned belongs to this
                // client's primary player.
                this.enemyInfo.ReturnCardToDeck (card, targetPlayerIndex, (targetPlayerIndex == ClientPrimaryPlayerIndex));          // 対象プレイヤが自プレイヤならリターン先情報確認.
                
                string status = ResourceManager.BattleTextTable.GetFormatText ("StatusEffLoseCard");
                var pos = PlayerIndexToPosIndex(targetPlayerIndex);
                this.statusEffect.StartEffectPlayerPos(BattlePrefabs.EffBattleOther1, pos, status, 0.0f);
                
            }
            waitTimer = 2.0f;
            
            AudioManager.PlaySystemSound (547, 1.0f, false);
            
            break;
        case CardMagicEffect.TakeCard:
            for (int i = 0; i < magicEffectTargetMessages.Count; ++i) {
                CardViewModel card = Battle.GetBattleCard (magicEffectTargetMessages [i].TargetBattleCardId);
                int targetPlayerIndex = magicEffectTargetMessages [i].TargetPlayerIndex;
                if (card == null) {
                    continue;
                }
                
                // The card moves from the target player to the caster; the last argument is true
                // when that target's draw did not succeed.
                this.enemyInfo.TakeCardFromPlayer (card, targetPlayerIndex, playerIndex, (magicEffectTargetMessages [i].DrawSuccess == false));
                
                string status = ResourceManager.BattleTextTable.GetFormatText ("StatusEffLoseCard");
                var pos = PlayerIndexToPosIndex(targetPlayerIndex);
                this.statusEffect.StartEffectPlayerPos(BattlePrefabs.EffBattleOther1, pos, status, 0.0f);
                
            }
            waitTimer = 3.0f;

            AudioManager.PlaySystemSound (547, 1.0f, false);
            
            break;
        case CardMagicEffect.ReturnHandCardAndDraw:
            for (int i = 0; i < magicEffectTargetMessages.Count; ++i) {
                CardViewModel card = Battle.GetBattleCard (magicEffectTargetMessages [i].TargetBattleCardId);
                int targetPlayerIndex = magicEffectTargetMessages [i].TargetPlayerIndex;
                if (card == null) {
                    continue;
                }
                
                this.enemyInfo.DrawNormalCard (card, targetPlayerIndex);
            }
            waitTimer = 3.0f;
            
            break;
        // The coin-taking effect decides its own duration, and that value becomes waitTimer as it
        // is.
        case CardMagicEffect.TakeCoin:
            float coinProcessTime = this.PlayTakeCoinEffect(playerIndex, magicEffectTargetPlayerBits, ref currentMessage, ref magicEffectMessage.Message);
            waitTimer = coinProcessTime;
            break;
        // All three coin-gain variants share one income animation and a 0.5 s wait.
        case CardMagicEffect.GetCoin:
        case CardMagicEffect.GetCoinEverySuspendedCard:
        case CardMagicEffect.GetCoinEveryMySuspendedCard:
            this.PlaySystemIncomeEffect (playerIndex, ref currentMessage, ref magicEffectMessage.Message);
            
            AudioManager.PlaySystemSound(122, 1.0f, false);
            waitTimer = 0.5f;
            break;
        // Each reverted card is taken off the map view, then handled by kind: a landmark goes to
        // the landmark handler and any other card is removed from the stage.
        case CardMagicEffect.RevertCard:
            for (int i = 0; i < magicEffectTargetMessages.Count; ++i) {
                var revertCardId = magicEffectTargetMessages [i].TargetBattleCardId;
                CardViewModel card = Battle.GetBattleCard (revertCardId);
                int targetPlayerIndex = magicEffectTargetMessages [i].TargetPlayerIndex;
                if (card == null) {
                    continue;
                }
                
                this.enemyInfo.TakeCardFromMap (card, targetPlayerIndex, (magicEffectTargetMessages [i].DrawSuccess == false));
                if(card.IsLandmarkCard)
                {
                    OnCardMagicEffectRevertTargetLandmark(ref magicEffectMessage);  
                }
                else
                {
                    OnCardMagicEffectRevertTargetCard(revertCardId);    
                }
            }
            waitTimer = 3.0f;
            break;
        // After the per-card animations, the whole map is swept so that any stage card with no
        // valid placement left is removed.
        case CardMagicEffect.RevertAllLowPriceCards:
            for (int i = 0; i < magicEffectTargetMessages.Count; ++i) {
                var revertCardId = magicEffectTargetMessages [i].TargetBattleCardId;
                CardViewModel card = Battle.GetBattleCard (revertCardId);
                int targetPlayerIndex = magicEffectTargetMessages [i].TargetPlayerIndex;
                if (card == null) {
                    continue;
                }
                
                this.enemyInfo.TakeCardFromMap (card, targetPlayerIndex, (magicEffectTargetMessages [i].DrawSuccess == false));
            }
            waitTimer = 3.0f;

            this.OnCardMagicEffectRevertAllLowPriceCards();

            break;
        case CardMagicEffect.ResumeCard:
            this.OnCardMagicEffectResumeCard();
            waitTimer = 0.5f;

            break;
        case CardMagicEffect.SuspendCard:
        case CardMagicEffect.TypeSuspendCard:
            this.OnCardMagicEffectSuspendCard();
            waitTimer = 0.5f;
            
            break;
        // The popup text is chosen by the card type in the effect's first Types entry, and it is
        // formatted with the first Values entry. A type other than the four listed leaves the text
        // empty.
        case CardMagicEffect.TypeIncomeRateBonus://同じカード種別所有者の収入ボーナス
            var valueTypeIncomeBonusText = string.Empty;
            switch ((CardType)battleCard.Battle.EffectParam.Types[0]) {
            case CardType.Blue:
                valueTypeIncomeBonusText = ResourceManager.BattleTextTable.GetFormatText ("StatusEffBlueIncomeBonus", battleCard.Battle.EffectParam.Values[0]);
                break;
            case CardType.Green:
                valueTypeIncomeBonusText = ResourceManager.BattleTextTable.GetFormatText ("StatusEffGreenIncomeBonus", battleCard.Battle.EffectParam.Values[0]);
                break;
            case CardType.Red:
                valueTypeIncomeBonusText = ResourceManager.BattleTextTable.GetFormatText ("StatusEffRedIncomeBonus", battleCard.Battle.EffectParam.Values[0]);
                break;
            case CardType.Purple:
                valueTypeIncomeBonusText = ResourceManager.BattleTextTable.GetFormatText ("StatusEffPurpleIncomeBonus", battleCard.Battle.EffectParam.Values[0]);
                break;
            }
            
            // The popup appears once for each player whose bit is set in the target bitmask.
            for (int i = 0; i < PlayerCount; ++i) {
                int bitFlag = 1 << i;
                if ((magicEffectTargetPlayerBits & bitFlag) == 0) {
                    continue;
                }
                
                var pos = PlayerIndexToPosIndex(i);
                this.statusEffect.StartEffectPlayerPos(BattlePrefabs.EffBattleStatusUp1, pos, valueTypeIncomeBonusText, 0.0f);
            }
            
            AudioManager.PlaySystemSound (553, 1.0f, false);
            waitTimer = 0.5f;
            break;
        // The income-decrease effect uses the same text keys as the bonus case above but shows
        // them with the status-down prefab.
        case CardMagicEffect.TypeIncomeRateOnus://同じカード種別所有者の収入減少デバフ
            var invalueTypeIncomeBonusText = string.Empty;
            switch ((CardType)battleCard.Battle.EffectParam.Types[0]) {
            case CardType.Blue:
                invalueTypeIncomeBonusText = ResourceManager.BattleTextTable.GetFormatText ("StatusEffBlueIncomeBonus", battleCard.Battle.EffectParam.Values[0]);
                break;
            case CardType.Green:
                invalueTypeIncomeBonusText = ResourceManager.BattleTextTable.GetFormatText ("StatusEffGreenIncomeBonus", battleCard.Battle.EffectParam.Values[0]);
                break;
            case CardType.Red:
                invalueTypeIncomeBonusText = ResourceManager.BattleTextTable.GetFormatText ("StatusEffRedIncomeBonus", battleCard.Battle.EffectParam.Values[0]);
                break;
            case CardType.Purple:
                invalueTypeIncomeBonusText = ResourceManager.BattleTextTable.GetFormatText ("StatusEffPurpleIncomeBonus", battleCard.Battle.EffectParam.Values[0]);
                break;
            }
            
            for (int i = 0; i < PlayerCount; ++i) {
                int bitFlag = 1 << i;
                if ((magicEffectTargetPlayerBits & bitFlag) == 0) {
                    continue;
                }
                
                var pos = PlayerIndexToPosIndex(i);
                this.statusEffect.StartEffectPlayerPos(BattlePrefabs.EffBattleStatusDown1, pos, invalueTypeIncomeBonusText, 0.0f);
            }
            
            AudioManager.PlaySystemSound (9, 1.0f, false);
            waitTimer = 0.5f;
            break;
        case CardMagicEffect.CategoryIncomeRateBonus:
            AudioManager.PlaySystemSound(509, 1.0f, false);
            waitTimer = 0.5f;
            break;
        // Card-level income bonuses are shown at each target card's 3D model. A target with no
        // stage card gets no popup, but the sound still plays.
        case CardMagicEffect.CardIncomeRateBonus:
            for (int i = 0; i < magicEffectTargetMessages.Count; ++i) {
                var revertCardId = magicEffectTargetMessages [i].TargetBattleCardId;
                BattleStageCard card = this.battleStage.GetBattleStageCard (revertCardId);
                if (card != null) {
                    string status = ResourceManager.BattleTextTable.GetFormatText ("StatusEffCardIncomeBonus", battleCard.Battle.EffectParam.Values[0]);
                    this.statusEffect.StartEffectWorldPos(BattlePrefabs.EffBattleStatusUp1, card.ModelPosition, status, 0.0f);
                }
            }
            
            AudioManager.PlaySystemSound (509, 1.0f, false);
            waitTimer = 0.5f;
            break;
        case CardMagicEffect.CategoryIncomeRateOnus:
            AudioManager.PlaySystemSound(508, 1.0f, false);
            waitTimer = 0.5f;
            break;
        case CardMagicEffect.CardIncomeRateOnus:
            for (int i = 0; i < magicEffectTargetMessages.Count; ++i) {
                var revertCardId = magicEffectTargetMessages [i].TargetBattleCardId;
                BattleStageCard card = this.battleStage.GetBattleStageCard (revertCardId);
                if (card != null) {
                    string status = ResourceManager.BattleTextTable.GetFormatText ("StatusEffCardIncomeBonus", battleCard.Battle.EffectParam.Values[0]);
                    this.statusEffect.StartEffectWorldPos(BattlePrefabs.EffBattleStatusDown1, card.ModelPosition, status, 0.0f);
                }
            }
            
            AudioManager.PlaySystemSound (508, 1.0f, false);
            waitTimer = 0.5f;
            break;
                
        // Reroll and miracle-probability effects show a popup only over the caster's own position.
        case CardMagicEffect.EnableDiceReroll:
            string reroll = ResourceManager.BattleTextTable.GetFormatText ("StatusEffReroll");

            var rerollPosIndex = this.PlayerIndexToPosIndex(playerIndex);
            this.statusEffect.StartEffectPlayerPos(BattlePrefabs.EffBattlePlus1, rerollPosIndex, reroll, 0.0f);

            AudioManager.PlaySystemSound (555, 1.0f, false);
            waitTimer = 0.5f;
            break;
        case CardMagicEffect.OverwriteMiracleProbability:
            string miracleOverwriteBonus = ResourceManager.BattleTextTable.GetFormatText("StatusEffMiracleBonus", battleCard.Battle.EffectParam.Values[0]);

            var miracleOverwriteBonusPosIndex = this.PlayerIndexToPosIndex(playerIndex);
            this.statusEffect.StartEffectPlayerPos(BattlePrefabs.EffBattlePlus1, miracleOverwriteBonusPosIndex, miracleOverwriteBonus, 0.0f);

            AudioManager.PlaySystemSound (555, 1.0f, false);
            waitTimer = 0.5f;
            break;
        // Cards that resolve are drawn out of the dust box to their target player. The caster's
        // deck view is opened even if no target resolved.
        case CardMagicEffect.ReturnFacilityCardInCemetery:
        case CardMagicEffect.ReturnCardInCemetery:
            for (int i = 0; i < magicEffectTargetMessages.Count; ++i) {
                var targetCardId = magicEffectTargetMessages [i].TargetBattleCardId;
                CardViewModel card = Battle.GetBattleCard (targetCardId);
                int targetPlayerIndex = magicEffectTargetMessages [i].TargetPlayerIndex;
                if (card == null) {
                    continue;
                }
                
                this.enemyInfo.DrawCardFromDustBox(card, targetPlayerIndex, true);
            }
            this.enemyInfo.SetDeckVisible(playerIndex, true);
            
            waitTimer = 3.0f;
            break;
        }
    }

    /// <summary>
    /// カードを裏向きにする
    /// </summary>
    private void OnCardMagicEffectSuspendCard(){
        // Starts from the stage cards not yet shown as suspended and keeps only those the battle
        // stage now reports as suspended. So the popup plays only for cards this effect actually
        // suspended.
        List<BattleStageCard> cards = this.battleStage.GetNotSuspendedCards();
        // The index moves forward only when a card is kept. After RemoveAt the next card shifts
        // into slot i, so no card is skipped.
        for(int i = 0; i < cards.Count;){
            if(this.Battle.Stage.IsSuspendedCard(cards[i].BattleCardId)){
                cards[i].ShowCardSuspendedIndicator(true);
                i++;
            }else{
                //toSuspendにならなかったカードは列から削除
                cards.RemoveAt(i);
            }
        }
        
        //エフェクトの設定
        string suspend = ResourceManager.BattleTextTable.GetFormatText ("StatusEffSuspend");
        for(int i = 0; i < cards.Count; i++){
            this.statusEffect.StartEffectWorldPos(BattlePrefabs.EffBattleStatusDown1, cards[i].ModelPosition, suspend, 0.0f);
        }

        AudioManager.PlaySystemSound (9, 1.0f, false);
    }
    /// <summary>
    /// Mirrors the suspend handler: from the cards shown as suspended, it keeps those the battle no
    /// longer reports as suspended, clears their indicator and plays the cancel popup on each.
    /// </summary>
    private void OnCardMagicEffectResumeCard(){
        List<BattleStageCard> cards = this.battleStage.GetSuspendedCards();
        for(int i = 0; i < cards.Count;){
            if(!this.Battle.Stage.IsSuspendedCard(cards[i].BattleCardId)){
                cards[i].ShowCardSuspendedIndicator(false);
                i++;
            }else{
                cards.RemoveAt(i);
            }
        }
        
        //エフェクトの設定
        string suspend = ResourceManager.BattleTextTable.GetFormatText ("StatusEffUnSuspend");
        for(int i = 0; i < cards.Count; i++){
            this.statusEffect.StartEffectWorldPos(BattlePrefabs.EffBattleCancellation1, cards[i].ModelPosition, suspend, 0.0f);
        }

        AudioManager.PlaySystemSound (556, 1.0f, false);
    }

    /// <summary>
    /// 施設、建築物戻しの魔法効果を演出する.
    /// </summary>
    private void OnCardMagicEffectRevertTargetCard(ulong battleCardId){
        // Removes the card's stage model by id, then refreshes the avatars that stand on the
        // stage.
        this.battleStage.RemovePlayerCard(battleCardId);
        this.battleStage.UpdateStageAvatars();
    }

    private void OnCardMagicEffectRevertTargetLandmark(ref MagicEffect message){
    }
    
    /// <summary>
    /// マップ上の施設、建築物のうち、コストが低いカードを全て戻す.
    /// </summary>
    private void OnCardMagicEffectRevertAllLowPriceCards(){
        // Visits every location on the map, from row 0 up to TotalRowCount - 1 and dice index 0 up
        // to DiceValueCount - 1.
        for(int direction = 0; direction < this.Battle.Stage.TotalRowCount; direction++){
            for (int diceIndex = 0; diceIndex < Battle.Stage.DiceValueCount; diceIndex++){
                var location = new Location (diceIndex, direction);
                PlacementInfo p1 = Battle.Stage.GetPlacementInfo (location);
                // Where the battle data holds no placement, or only an invalid card id, the stage
                // model at that location is removed, so the 3D map again matches the battle data.
                if (p1 == null || !BattleContext.IsValidBattleCardId(p1.BattleCardId)){
                    this.battleStage.RemovePlayerCard(location);
                }
            }
        }

        this.battleStage.UpdateStageAvatars();
    }

    public void OnTurnLandmarkBlocked_Enter(StateMachine sm) {
    }

    public void OnTurnLandmarkBlocked_Exit(StateMachine sm) {
    }

    /// <summary>
    /// Shows the log for a turn whose landmark was blocked, then returns to GameIdle. The log has
    /// to start printing and then finish before Done is reached.
    /// </summary>
    public void OnTurnLandmarkBlocked_Tick(StateMachine sm) {
        var step = (TurnLandmarkBlockedState)sm.CurrentState.Step;
        switch (step) {
        case TurnLandmarkBlockedState.PrintLog:
            var message = Battle.PeekMessage ();
            // Checks that the head message is TurnLandmarkBlocked before its player index and card
            // id are used. The constructed TurnLandmarkBlocked and player values are not used
            // afterwards.
            checkMessage(ref message, BattleMessageType.TurnLandmarkBlocked);
            TurnLandmarkBlocked turnLandmarkBlocked = new TurnLandmarkBlocked (message);
            
            var playerIndex = message.PlayerIndex;
            var cardID = message.BattleCardId;
            
            BattleCardViewModel card = Battle.GetBattleCard (cardID);
            var cardName = card.Name;

            BattleTextId textId = BattleTextId.TurnLandmarkBlocked;
            
            var player = Battle.Players [playerIndex];
            var playerName = Battle.GetPlayerName (playerIndex);
            this.PrintFormatLog (playerIndex, textId, playerName, string.Empty, cardName);
            sm.CurrentState.Step += 1;
            break;
        // Like ActivateLogWaiting, this step first waits for the log to begin printing.
        case TurnLandmarkBlockedState.WaitPrintLog:
            if (this.IsPrintingLog) {
                sm.CurrentState.Step += 1;
            }
            break;
        // Then it waits for the log to finish.
        case TurnLandmarkBlockedState.WaitPrintLogDone:
            if (!this.IsPrintingLog) {
                sm.CurrentState.Step += 1;
            }
            break;
        // Reserves GameIdle. This state itself sets no timer or camera.
        case TurnLandmarkBlockedState.Done:
            sm.ReserveState((int)State.GameIdle);
            break;
        }
    }

    public void OnTurnCardBlocked_Enter(StateMachine sm) {
    }

    public void OnTurnCardBlocked_Exit(StateMachine sm) {
    }
}
