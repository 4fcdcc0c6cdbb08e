/*
 * Plays the card-effect phase of a battle as a per-frame state machine. Each tick reads
 * sm.CurrentState.Step as a CardEffectState, aims the camera, and then drains queued battle
 * messages from Battle, passing each to a presentation handler until one closes the current effect
 * group. Coin take and get messages are not shown at once: they are buffered in
 * BufferedCardEffectMessages, framed by the camera, and then played together as medal flights
 * whose longest duration sets the wait. The shared waitTimer field carries every delay between
 * steps, and the End step counts it down before reserving GameIdle. The medal helpers rotate
 * through a fixed pool of medal effects, and the turn-card coin methods return how long their
 * animations run.
 */
using System;
using UnityEngine;
using Machikoro.Battle;
using UI;
using Machikoro;

public partial class BattleScene : SceneBase
{
    /// <summary>
    /// Runs once per frame while the card-effect state is active. CoinCamera, CoinEffectStart and
    /// WaitLog advance by adding one to the step, so they assume the enum declares CoinEffectStart,
    /// CoinEffect and WaitLogDone directly after them.
    /// </summary>
    public void OnCardEffect_Tick(StateMachine sm)
    {
        var step = (CardEffectState)sm.CurrentState.Step;
        switch (step)
        {
        case CardEffectState.MoveCamera:
        {
            // When the tutorial check returns false, the step stays at MoveCamera. The same check
            // runs again next frame until the tutorial lets the phase go on.
            if(tutorialController != null && tutorialController.CardEffectTick_PreCamera_Check(Battle.PeekMessage()) == false)
            {
                break;
            }
        
            // A zero timer makes WaitCamera pass on its first tick, because subtracting the frame
            // delta already leaves it at or below zero.
            waitTimer = 0.0f;
            sm.CurrentState.Step = (int)CardEffectState.WaitCamera;
        } break;
        case CardEffectState.WaitCamera:
        {
            // This is the countdown pattern used throughout: subtract the frame's GameDeltaTime
            // and clamp to zero once the timer has expired.
            waitTimer -= Engine.GameDeltaTime;
            if (waitTimer <= 0.0f)
            {
                waitTimer = 0.0f;
                sm.CurrentState.Step = (int)CardEffectState.MoveTurnIncomeCamera;
            }
        } break;
        case CardEffectState.MoveTurnIncomeCamera:
        {
            // PeekMessage does not consume the message, so Proc still receives it later. For turn
            // income, the pushed camera is popped and the default camera is restored.
            if(Battle.PeekMessage().Type == BattleMessageType.GetTurnIncome)
            {
                battleCameraController.PopCamera();
                battleCameraController.SetDefaultCamera(1.0f);
                waitTimer = 0.5f;
            }
            else
            {
                // Coin take and get messages match neither branch. For them the camera is left as
                // it is, and waitTimer keeps the zero set by WaitCamera, so WaitTurnIncomeCamera
                // passes at once.
                if (Battle.PeekMessage().Type == BattleMessageType.CardEffectDeactivateIncome ||
                    Battle.PeekMessage().Type == BattleMessageType.CardEffect ||
                    Battle.PeekMessage().Type == BattleMessageType.CardEffectSuspendCard ||
                    Battle.PeekMessage().Type == BattleMessageType.CardEffectResumeCard ||
                    Battle.PeekMessage().Type == BattleMessageType.CardEffectDeactivateCard ||
                    Battle.PeekMessage().Type == BattleMessageType.CardEffectDeactivateLandmark ||
                    Battle.PeekMessage().Type == BattleMessageType.CardEffectSwapCard ||
                    Battle.PeekMessage().Type == BattleMessageType.CardEffectGiveCard)
                {
                    battleCameraController.PopCamera();
                    // The dice area is indexed from zero, so a fixed roll of 4 selects area 3.
                    // Pushing afterwards lets a later PopCamera drop this view again.
                    battleCameraController.SetDiceAreaCamera(lastFixDiceValueMessage.FixedDiceValue- 1);
                    battleCameraController.PushCamera();
                    waitTimer = 0.5f;
                }
            }
            // The step advances whichever branch ran, even when no camera change was made.
            sm.CurrentState.Step = (int)CardEffectState.WaitTurnIncomeCamera;
        } break;
        case CardEffectState.WaitTurnIncomeCamera:
        {
            waitTimer -= Engine.GameDeltaTime;
            if (waitTimer <= 0.0f)
            {
                waitTimer = 0.0f;
                sm.CurrentState.Step = (int)CardEffectState.Proc;
            }
        } break;
        case CardEffectState.Proc:
        {
            var next = Battle.PeekMessage();
            // processedMessage holds the last message handled by an earlier Proc tick. It lets the
            // tutorial judge the next message in context; returning false retries next frame.
            if(tutorialController != null && tutorialController.CardEffectTick_Proc_Check(next, processedMessage) == false)
            {
                break;
            }
            
            // None means "keep draining". Each case sets nextSeq only when its group ends, so one
            // frame consumes every consecutive message of a group. The loop exits with either
            // CoinCamera or End.
            var nextSeq = CardEffectState.None;
            do
            {
                // GetMessage consumes the message. It is passed by ref to checkCardEffectMessage,
                // which can change it before the dispatch below.
                var message = Battle.GetMessage();
                this.checkCardEffectMessage(ref message);
            
                // The neighbours are captured before any handler runs. Coin diffs are computed
                // against the previous message, and group ends are decided by the next one.
                var prevMessage = Battle.PrevMessage;
                var nextMessage = Battle.PeekMessage();

                processedMessage = message;
                
                switch (message.Type)
                {
                case BattleMessageType.CardEffectTakeCoin:
                case BattleMessageType.CardEffectGetCoin:
                {
                    // The pack keeps the message's neighbours so the later coin steps can still
                    // diff and pair messages after the queue has moved on.
                    BufferedCardEffectMessages.Add(new CardEffectMessagePack(){ Message=message, Prev=prevMessage, Next=nextMessage });
                    // A GetCoin that directly follows a TakeCoin for the same player and card is
                    // consumed without being buffered. OnCardEffectCoin reaches it later through
                    // the pack's Next field.
                    if (message.Type == BattleMessageType.CardEffectTakeCoin && nextMessage.Type == BattleMessageType.CardEffectGetCoin &&
                        nextMessage.PlayerIndex == message.PlayerIndex && nextMessage.BattleCardId == message.BattleCardId)
                    {
                        // After the paired GetCoin is consumed, the next message is peeked again.
                        // This lets isNextEffectEnd judge the message after the pair instead of
                        // the consumed one.
                        Battle.GetMessage();
                        nextMessage = Battle.PeekMessage();
                    }
                    // Worked case: TakeCoin for player 0 on card A is followed by GetCoin for
                    // player 0 on card A, and then GetCoin for player 1. The pair is consumed, the
                    // next message's player differs, and the step goes to CoinCamera with only
                    // player 0's group buffered.
                    bool isNextEffectEnd = (message.PlayerIndex != nextMessage.PlayerIndex) || 
                        (nextMessage.Type != BattleMessageType.CardEffectTakeCoin && 
                         nextMessage.Type != BattleMessageType.CardEffectGetCoin);
                    if (isNextEffectEnd)
                    {
                        nextSeq = CardEffectState.CoinCamera;
                    }
                } break;
                case BattleMessageType.GetTurnIncome:
                {
                    OnTurnIncomeEffect(ref message, ref prevMessage);
                    // The income handlers end the group at once. The timer set here is the delay
                    // the End step waits before returning to idle.
                    waitTimer = 1.0f;
                    nextSeq = CardEffectState.End;
                } break;
                case BattleMessageType.CardEffectDeactivateIncome:
                {
                    OnCardEffectDeactivateIncome(ref message, ref prevMessage);
                    waitTimer = 1.0f;
                    nextSeq = CardEffectState.End;
                } break;
                case BattleMessageType.CardEffect:
                {
                    OnCardEffect(ref message);
                    // Consecutive CardEffect messages are all handled in the same frame. Only the
                    // last one of the run sets the 0.5 second wait and ends the group.
                    if(nextMessage.Type != message.Type)
                    {
                        waitTimer = 0.5f;
                        nextSeq = CardEffectState.End;
                    }
                } break;
                case BattleMessageType.CardEffectSuspendCard:
                {
                    OnCardEffectSuspendCard(ref message);
                    // Suspend and resume continue each other's group, so a mixed run of both is
                    // shown in one frame.
                    if(nextMessage.Type != BattleMessageType.CardEffectSuspendCard &&
                       nextMessage.Type != BattleMessageType.CardEffectResumeCard)
                    {
                        waitTimer = 0.8f;
                        nextSeq = CardEffectState.End;
                    }
                } break;
                case BattleMessageType.CardEffectResumeCard:
                {
                    OnCardEffectResumeCard(ref message);
                    if(nextMessage.Type != BattleMessageType.CardEffectSuspendCard &&
                       nextMessage.Type != BattleMessageType.CardEffectResumeCard)
                    {
                        waitTimer = 0.8f;
                        nextSeq = CardEffectState.End;
                    }
                } break;
                case BattleMessageType.CardEffectDeactivateCard:
                {
                    OnCardEffectDeactivateCard(ref message);
                    if(nextMessage.Type != message.Type)
                    {
                        waitTimer = 0.8f;
                        nextSeq = CardEffectState.End;
                    }
                } break;
                case BattleMessageType.CardEffectDeactivateLandmark:
                {
                    OnCardEffectDeactivateLandmark(ref message);
                    if(nextMessage.Type != message.Type)
                    {
                        waitTimer = 0.8f;
                        nextSeq = CardEffectState.End;
                    }
                } break;
                case BattleMessageType.CardEffectSwapCard:
                {
                    OnCardEffectSwapCard(ref message);
                    if(nextMessage.Type != message.Type)
                    {
                        waitTimer = 0.8f;
                        nextSeq = CardEffectState.End;
                    }
                } break;
                case BattleMessageType.CardEffectGiveCard:
                {
                    OnCardEffectGiveCard(ref message);
                    if(nextMessage.Type != message.Type)
                    {
                        waitTimer = 0.8f;
                        nextSeq = CardEffectState.End;
                    }
                } break;
                }
            }
            while(nextSeq == CardEffectState.None);

            // The enemy info icon is refreshed once, after the whole batch has been applied.
            UpdateEnemyInfoIcon();
            
            sm.CurrentState.Step = (int)nextSeq;
        } break;
        case CardEffectState.CoinCamera:
        {
            // With an empty buffer the camera is not moved, and waitTimer keeps whatever value the
            // previous handler left.
            if (BufferedCardEffectMessages.Count > 0)
            {
                Location minLoc;
                Location maxLoc;
                // The camera is framed to cover the locations of all buffered cards together.
                GetCardEffectMinMaxLoc(BufferedCardEffectMessages, out minLoc, out maxLoc);
                battleCameraController.SetCardEffectCamera(minLoc, maxLoc);
                waitTimer = 0.2f;
            }
            sm.CurrentState.Step += 1;
        } break;
        case CardEffectState.CoinEffectStart:
        {
            // This waits out the 0.2 seconds set by CoinCamera, or any leftover timer, before the
            // start effects play.
            waitTimer -= Engine.GameDeltaTime;
            if (waitTimer > 0.0f)
            {
                break;
            }
            var lst = BufferedCardEffectMessages;
            // This is the first of two passes over the buffer. It shows each card's signed coin
            // amount before any medals move.
            for (int i = 0; i < lst.Count; ++i)
            {
                OnCardEffectCoinForStart(lst[i].Prev, lst[i].Message, lst[i].Next);    
            }
            
            // A fixed 0.625 second gap separates the start effects from the medal flights.
            waitTimer = 0.625f;
            sm.CurrentState.Step += 1;
        } break;
        case CardEffectState.CoinEffect:
        {
            waitTimer -= Engine.GameDeltaTime;
            if (waitTimer > 0.0f)
            {
                break;
            }
            
            float appearTimeMax = 0.0f;
            var lst = BufferedCardEffectMessages;
            for (int i = 0; i < lst.Count; ++i)
            {
                // Each call returns when its own medals finish, and the step waits for the slowest
                // one. For example, times of 1.2 and 0.8 give a wait of 1.2 + 0.5 = 1.7 seconds.
                var appearTime = OnCardEffectCoin(lst[i].Prev, lst[i].Message, lst[i].Next);
                appearTimeMax = Mathf.Max(appearTime, appearTimeMax);
            }
            // The buffer is cleared so the next Proc step starts a fresh coin group.
            BufferedCardEffectMessages.Clear();
            
            float waitTime = 0.5f;
            
            waitTimer = appearTimeMax + waitTime;
            sm.CurrentState.Step = (int)CardEffectState.CoinEffectWait;
        } break;
        case CardEffectState.CoinEffectWait:
        {
            waitTimer -= Engine.GameDeltaTime;
            if (waitTimer <= 0.0f)
            {                
                waitTimer = enemyInfo.StopCoinChange();
                waitTimer = 0.5f;
                sm.CurrentState.Step = (int)CardEffectState.End;
                
                // Reports the finished coin step to AnalysisManager with the quest id and current
                // round, each time this wait completes.
                AnalysisManager.BattleCoin(BattleSettings.QuestId, Battle.Model.Round);
            }
        } break;
        case CardEffectState.WaitLog:
        {
            // WaitLog first waits for log printing to begin. WaitLogDone then waits for it to
            // finish before reusing CoinEffectWait with the longest coin delay from enemyInfo.
            if(IsPrintingLog)
            {
                ++sm.CurrentState.Step;
            }
        } break;
        case CardEffectState.WaitLogDone:
        {
            if(IsPrintingLog == false)
            {
                waitTimer = enemyInfo.GetHighestDelayTime();
                sm.CurrentState.Step = (int)CardEffectState.CoinEffectWait;
            }
        } break;
        case CardEffectState.WaitEffectScene:
        {
            waitTimer -= Engine.GameDeltaTime;
            
            // Skip input zeroes the timer, so the scene wait ends on this same tick.
            if(IsSkipInput() == true)
            {
                waitTimer = 0.0f;
            }
            
            if (waitTimer <= 0.0f)
            {
                waitTimer = enemyInfo.GetHighestDelayTime();
                sm.CurrentState.Step = (int)CardEffectState.CoinEffectWait;
            }
        } break;
        case CardEffectState.End:
        {
            // Stage effects are updated on every tick while End counts down, not just once.
            battleStage.UpdateStageEffects();
            
            waitTimer -= Engine.GameDeltaTime;
            if (waitTimer <= 0.0f)
            {
                // The transition is reserved through the state machine rather than set directly
                // here.
                sm.ReserveState((int)State.GameIdle);
            }
        } break;
        }
    }
    
    void OnCardEffectSuspendCard(ref BattleMessage message)
    {
        // Suspend shows the card's suspended indicator and resume hides it. Both act only on the
        // stage visuals for the card id in the message.
        var targetBattleCardId = message.BattleCardId;
        bool isShow = true;
        battleStage.ShowCardSuspendedIndicator(targetBattleCardId, isShow);
    }
    
    void OnCardEffectResumeCard(ref BattleMessage message)
    {
        var targetBattleCardId = message.BattleCardId;
        bool isShow = false;
        battleStage.ShowCardSuspendedIndicator(targetBattleCardId, isShow);
    }
    
    void PlayCardEffect(ref BattleMessage message)
    {
        // Plays the card's stage animation at its owner's position with a fixed 0.3 second delay.
        // The effect handlers below share this step.
        int pos = message.PlayerIndex;
        ulong cardId = message.BattleCardId;
        float delay = 0.3f;
        this.battleStage.PlayCardEffect(pos, cardId, delay);
    }
    
    void OnCardEffect(ref BattleMessage message)
    {
        var unpacked = new Machikoro.Battle.Message.CardEffect(message);
        PlayCardEffect(ref message);
        
        var battleCard = Battle.GetBattleCard(message.BattleCardId);
        var effectData = battleCard.Battle.Effect;
        
        
        // Only TakeAnotherTurn gets extra presentation. Every other special effect shows just the
        // card animation played above.
        switch (effectData.SpecialEffect)
        {
        case CardSpecialEffect.TakeAnotherTurn:
        {
            var text = ResourceManager.BattleTextTable.GetFormatText("StatusEffAnotherTurn");
            int posIndex = PlayerIndexToPosIndex(message.PlayerIndex);
            // A status label is shown at the screen position mapped from the player index,
            // together with a system sound.
            this.statusEffect.StartEffectPlayerPos(BattlePrefabs.EffBattlePlus1, posIndex, text, 0.0f);
            
            AudioManager.PlaySystemSound(555, 1.0f, false);
            
            // The card preview is shown at half scale, offset 420 units to the right, and then
            // HideCard is called with 1.5.
            var card = EngineSingleton<UIManager>.Instance.GetBattleCard();
            card.SetCard(battleCard);
            card.ShowCard(false);
            card.ShowDeckInfo(false);
            card.SetTargetScale(new Vector3(0.5f, 0.5f, 1.0f), true);
            card.SetTargetPos(new Vector3(420.0f, 0.0f, 0.0f), true);
            card.HideCard(1.5f);
        } break;
        }
    }

    void OnCardEffectDeactivateCard(ref BattleMessage message)
    {
        var unpacked = new Machikoro.Battle.Message.CardEffectDeactivateCard(message);
        PlayCardEffect(ref message);
        
        var targetBattleCardId = unpacked.TargetBattleCardId;

        // Landmarks are not removed from the stage here; they go through
        // OnCardEffectDeactivateLandmark instead. Stage avatars are refreshed in both cases.
        if (!this.Battle.IsLandmarkCard(targetBattleCardId))
        {
            this.battleStage.RemovePlayerCard(targetBattleCardId);
        }
        
        this.battleStage.UpdateStageAvatars();
    }
    
    void OnCardEffectDeactivateLandmark(ref BattleMessage message)
    {
        var unpacked = new Machikoro.Battle.Message.CardEffectDeactivateLandmark(message);
        PlayCardEffect(ref message);
        
        var targetBattleCardId = unpacked.TargetBattleCardId;

        if (this.Battle.IsLandmarkCard(targetBattleCardId))
        {
            this.battleStage.DeactivateLandmark(targetBattleCardId);
        }
        
        this.battleStage.UpdateStageAvatars();
    }
    
    void OnCardEffectSwapCard(ref BattleMessage message)
    {
        var unpacked = new Machikoro.Battle.Message.CardEffectSwapCard(message);
        PlayCardEffect(ref message);
        
        var swapId1 = unpacked.SwapBattleCardId1;
        var swapId2 = unpacked.SwapBattleCardId2;

        // If either card is a landmark, or has no placement, the handler returns before any visual
        // swap, sound or avatar refresh.
        if (this.Battle.IsLandmarkCard(swapId1)) return;
        if (this.Battle.IsLandmarkCard(swapId2)) return;

        // Each card is re-placed at the location and owner that the model's stage reports for it,
        // using that owner's avatar image.
        var placementInfo1 = Battle.Stage.GetPlacementInfo(swapId1);
        var placementInfo2 = Battle.Stage.GetPlacementInfo(swapId2);
        if (placementInfo1 == null) return;
        if (placementInfo2 == null) return;
        
        int ownerIndex1 = placementInfo1.PlayerIndex;
        int ownerIndex2 = placementInfo2.PlayerIndex;
        var location1 = placementInfo1.Location;
        var location2 = placementInfo2.Location;
        var imageId1 = Battle.Players[ownerIndex1].AvatarImageId;
        var imageId2 = Battle.Players[ownerIndex2].AvatarImageId;
            
        this.battleStage.PlacePlayerCard(ownerIndex1, swapId1, location1, imageId1, true);
        this.battleStage.PlacePlayerCard(ownerIndex2, swapId2, location2, imageId2, true);

        var cardInst1 = this.battleStage.GetBattleStageCard(location1);
        var cardInst2 = this.battleStage.GetBattleStageCard(location2);
        var text = ResourceManager.BattleTextTable.GetFormatText("StatusEffSwap");
        // The swap label and effect play at both cards' model positions, so both sides of the
        // exchange are marked.
        this.statusEffect.StartEffectWorldPos(BattlePrefabs.EffBattleOther1, cardInst1.ModelPosition, text, 0.0f);
        this.statusEffect.StartEffectWorldPos(BattlePrefabs.EffBattleOther1, cardInst2.ModelPosition, text, 0.0f);
        
        AudioManager.PlaySystemSound(547, 1.0f, false);
        
        this.battleStage.UpdateStageAvatars();
    }
    
    void OnCardEffectGiveCard(ref BattleMessage message)
    {
        var unpacked = new Machikoro.Battle.Message.CardEffectGiveCard(message);
        PlayCardEffect(ref message);
        
        var giveBattleCardId = unpacked.GiveBattleCardId;

        // A landmark or unplaced card leaves the stage as it is, apart from the card animation
        // already played.
        if (this.Battle.IsLandmarkCard(giveBattleCardId)) return;

        var placementInfo = this.Battle.Stage.GetPlacementInfo(giveBattleCardId);
        if (placementInfo == null) return;
        
        int targetPlayerIndex = unpacked.TargetPlayerIndex;
        var location = placementInfo.Location;
        var imageId = Battle.Players[targetPlayerIndex].AvatarImageId;
            
        // The card keeps the location the model reports for it but is drawn under the receiving
        // player, with that player's avatar image.
        this.battleStage.PlacePlayerCard(targetPlayerIndex, giveBattleCardId, location, imageId, true);
        
        this.battleStage.UpdateStageAvatars();
    }
    
    void OnCardEffectDeactivateIncome(ref Machikoro.Battle.BattleMessage message, ref Machikoro.Battle.BattleMessage prevMessage)
    {
        // Shows the target player's coin change as a gain of TargetPlayerGain with a 0.5 duration,
        // refreshes the winning placements, and logs text built from this message and the previous
        // one.
        var unpacked = new Machikoro.Battle.Message.CardEffectDeactivateIncome(message);
        
        int targetPlayerIndex = unpacked.TargetPlayerIndex;
        ulong targetBattleCardId = unpacked.TargetBattleCardId;
        int targetPlayerGain = unpacked.TargetPlayerGain;
        int  totalCoin = message.GetPlayerCoin(targetPlayerIndex);
        enemyInfo.UpdateCoinChange(targetPlayerIndex, totalCoin, targetPlayerGain, 0.0f, 0.5f);
        enemyInfo.UpdateWinningPlacements();
        
        string text = CreateCardEffectText(ref message, ref prevMessage);
        PrintLog(targetPlayerIndex, text);
    }
    
    /// <summary>
    /// First coin pass. It shows the card's coin amount with a sign at the card, and does not touch
    /// the coin counters.
    /// </summary>
    void OnCardEffectCoinForStart(Machikoro.Battle.BattleMessage prevMessage, Machikoro.Battle.BattleMessage message, Machikoro.Battle.BattleMessage nextMessage)
    {
        int playerIndex = message.PlayerIndex;
        ulong battleCardId = message.BattleCardId;
        int coins = new Machikoro.Battle.Message.CardEffectCoin(message).Coin;
        
        var card = Battle.GetBattleCard(battleCardId);
        if (card != null)
        {
            // Red cards, and take-coin effects aimed at the card's own player, show the amount as
            // a loss. For example, Coin 3 on a red card is displayed as -3.
            if (card.Type == CardType.Red || 
                (card.Battle.Effect.IncomeEffect == CardIncomeEffect.TakeCoin && 
                card.Battle.Effect.Target == CardEffectTarget.CardPlayer))
            {
                coins = -coins;
            }
        }
        float appearTime = 0;
        battleStage.PlayCoinCardEffect(playerIndex, battleCardId, coins, appearTime);
    }
    
    /// <summary>
    /// Second coin pass, in two phases: medals fly from the payers to the card, and then from the
    /// card to the receivers. It returns when the last receiver's medals finish, or 0 if nothing
    /// was received.
    /// </summary>
    float OnCardEffectCoin(Machikoro.Battle.BattleMessage prevMessage, Machikoro.Battle.BattleMessage message, Machikoro.Battle.BattleMessage nextMessage)
    {
        int playerIndex = message.PlayerIndex;
        ulong battleCardId = message.BattleCardId;
        int coins = new Machikoro.Battle.Message.CardEffectCoin(message).Coin;
        
        float medalAppearTime = 0;
        
        var myInfo = this.Battle.Players[playerIndex];
        var card = Battle.GetBattleCard(battleCardId);
        int diceValue = lastFixDiceValueMessage.FixedDiceValue;
        Vector3 cardSpawnCenter;
        battleStage.TryGetMedalEffectPos(playerIndex, battleCardId, out cardSpawnCenter);
        float mayFlyTime = 0;
        
        bool isLoose = false;

        bool isNextEffectGet = true;
        
        if (message.Type == BattleMessageType.CardEffectTakeCoin)
        {
            // Once a card that targets all players and pays all players has played its TakeCoin,
            // later TakeCoin packs return here with no animation while the flag is set.
            if (this.isRedistributeActivated)
            {
                return 0;
            }
            
            if (card.Battle.Effect.Target == CardEffectTarget.All &&
               card.Battle.Effect.Receiver == CardEffectTarget.All)
            {
                this.isRedistributeActivated = true;
            }
            
            isLoose = true;
            
            // If the next message is the paired GetCoin that Proc consumed, the receiving phase
            // continues with it. Otherwise only the payment is shown.
            if (nextMessage.Type == BattleMessageType.CardEffectGetCoin &&
               nextMessage.PlayerIndex == message.PlayerIndex &&
               nextMessage.BattleCardId == message.BattleCardId)
            {
                //nothing
            }
            else
            {
                isNextEffectGet = false;
            }

            var unpacked = new Machikoro.Battle.Message.CardEffectCoin(message);
            // PlayerBits is a bitmask in which bit i marks player i. For example, 0b101 selects
            // players 0 and 2.
            for (int i=0; i<this.Battle.PlayerCount; ++i)
            {
                int bit = 1 << i;
                if((unpacked.PlayerBits & bit) == 0)
                    continue;
            
                int  totalCoin = message.GetPlayerCoin(i);
                // The diff against the previous message is negative for a payer and is negated
                // into a medal count. For example, coins going from 5 to 2 give addCoin -3 and
                // paidCoin 3.
                int  addCoin = message.DiffPlayerCoin(i, ref prevMessage);
                int paidCoin = -addCoin;
            
                float appearTime = BattleMedalEffect.PlayingTime(paidCoin);
                mayFlyTime = Math.Max(appearTime, mayFlyTime);
                
                
                Vector3 from = this.PlayerEffectSpawnPosList[i];
                // Paid medals fly from the player's spawn point to 3 units above the card's medal
                // position.
                Vector3 to = Vector3.up*3.0f;
                
                Vector3 pos = from;
                Vector3 dest = cardSpawnCenter + to;
                Vector3 dir = dest-pos;
                this.PlayerMedalEffect(paidCoin, appearTime, pos, dest, dir, false);
                
                if(this.Battle.IsClientPlayer(i))
                {
                    AudioManager.PlaySystemSound(521, 1.0f, false);
                }
                
                enemyInfo.UpdateCoinChange(i, totalCoin, addCoin, 0.0f, appearTime);
            }
            
            if (isNextEffectGet)
            {
                // The locals are shifted so that the receiving phase diffs the GetCoin against the
                // TakeCoin rather than against the message before it.
                prevMessage = message;
                message = nextMessage;
            }
        }
        
        // Plain GetCoin packs reach this point directly, with isNextEffectGet still true and
        // mayFlyTime at zero.
        if (isNextEffectGet)
        {
            // With no inbound flight, medals fall at once; after a payment they wait one LifeTime.
            // The counter delay adds the delay, the lifetime and the flight time, minus 0.3.
            float fallInterval = mayFlyTime <= 0.0f ? 0.0f : BattleMedalEffect.LifeTime;
            float effectIntervalTime = BattleMedalEffect.DelayTime + (BattleMedalEffect.LifeTime + mayFlyTime) - 0.3f;
        
            var unpacked = new Machikoro.Battle.Message.CardEffectCoin(message);
            for (int i=0; i<this.Battle.PlayerCount; ++i)
            {
                int bit = 1 << i;
                if((unpacked.PlayerBits & bit) == 0)
                    continue;
            
                int  totalCoin = message.GetPlayerCoin(i);
                int  addCoin = message.DiffPlayerCoin(i, ref prevMessage);
                int getCoin = addCoin;
            
                float appearTime = BattleMedalEffect.PlayingTime(getCoin);


                Vector3 to = this.PlayerEffectDestPosList[i];
                Vector3 from = cardSpawnCenter;
                var pos = from;
                var dest = to;
                // Adding Vector3.up to the normalized direction gives the outgoing medals an
                // upward launch.
                var dir = (dest - pos).normalized + Vector3.up;
                this.PlayerMedalEffect(getCoin, appearTime, from, to, dir, true, fallInterval);

                // The receive sound plays only for the client player, and only when medals first
                // flew in.
                if (mayFlyTime > 0.0f && this.Battle.IsClientPlayer(i))
                {
                    AudioManager.PlaySystemSound(522, 1.0f, false);
                }
                
                if (isLoose)
                {
                    // The card's sub effect is timed 0.2 seconds before the medals fall. It is
                    // requested once for each receiving player.
                    this.battleStage.PlayCardEffectSub(battleCardId, fallInterval - 0.2f);
                }
                
                enemyInfo.UpdateCoinChange(i, totalCoin, addCoin, effectIntervalTime+fallInterval, appearTime);
                
                // Each receiver finishes after its fall delay plus its play time, and the maximum
                // over all receivers is returned.
                float myMayEndTime = fallInterval + appearTime;
                medalAppearTime = Mathf.Max(myMayEndTime, medalAppearTime);
            }
        }
        
        
        return medalAppearTime;
    }
    
    float OnOverwriteCoinEffect(Machikoro.Battle.BattleMessage message)
    {
        // Handles only ActivateTurnCard messages. The active player pays the sum of both overwrite
        // prices to the card, and each price then flies on to its overwritten player.
        if (message.Type != BattleMessageType.ActivateTurnCard)
        {
            return 0.0f;
        }
        
        int playerIndex = message.PlayerIndex;
        var turnCard = new Machikoro.Battle.Message.ActivateTurnCard(message);
        // For example, prices 2 and 0 give a payment of 2, and only the first slot sends medals
        // onward. A total of zero or less returns 0 with no effect.
        int coin = turnCard.OverwritePrice1 + turnCard.OverwritePrice2;
        if (coin <= 0)
        {
            return 0.0f;
        }
        
        float medalAppearTime = 0.0f;
        
        var myInfo = this.Battle.Players[playerIndex];
        
        Vector3 cardSpawnCenter;
        battleStage.TryGetMedalEffectPos(turnCard.Location, out cardSpawnCenter);
        float mayFlyTime = 0;

        {
            int totalCoin = message.GetPlayerCoin(playerIndex);
            int addCoin = coin;
            int paidCoin = addCoin;

            float appearTime = BattleMedalEffect.PlayingTime(paidCoin);
            mayFlyTime = Math.Max(appearTime, mayFlyTime);
            
            Vector3 from = this.PlayerEffectSpawnPosList[playerIndex];
            
            
            Vector3 pos = from;
            Vector3 dest = cardSpawnCenter;
            Vector3 dir = dest-pos;
            this.PlayerMedalEffect(paidCoin, appearTime, pos, dest, dir, false);
            
            // The payer's counter drops by the full sum right away, with no delay.
            enemyInfo.UpdateCoinChange(playerIndex, totalCoin, -addCoin, 0.0f, appearTime);
            
            medalAppearTime = Mathf.Max(appearTime, medalAppearTime);
        }
        
        float fallInterval = BattleMedalEffect.LifeTime;
        float effectIntervalTime = BattleMedalEffect.DelayTime + (BattleMedalEffect.LifeTime + mayFlyTime) - 0.3f;

        int[] playerIndices = {turnCard.OverwritedPlayerIndex1, turnCard.OverwritedPlayerIndex2};
        int[] prices = {turnCard.OverwritePrice1, turnCard.OverwritePrice2};
    
        for (int index=0; index<prices.Length; ++index)
        {
            // A slot is skipped when its price is not positive or its player index is negative.
            if (prices[index] <= 0 || playerIndices[index] < 0) 
            {
                continue;
            }
            
            int totalCoin = message.GetPlayerCoin(playerIndex);
            int travelCoin = message.GetPlayerCoin(playerIndices[index]);
            int addCoin = prices[index];
            int getCoin = addCoin;
        
            float appearTime = BattleMedalEffect.PlayingTime(getCoin);


            Vector3 to = this.PlayerEffectSpawnPosList[playerIndices[index]];
            Vector3 from = cardSpawnCenter;
            var pos = from;
            var dest = to;
            var dir = (dest - pos);
            this.PlayerMedalEffect(getCoin, appearTime, from, to, dir, false, BattleMedalEffect.LifeTime);
            
            // Each receiver's counter rises by its own price after effectIntervalTime, shown
            // against that receiver's coin total.
            enemyInfo.UpdateCoinChange(playerIndices[index], travelCoin, prices[index], effectIntervalTime, appearTime);
            
            medalAppearTime = Mathf.Max(appearTime+fallInterval, medalAppearTime);
        }
        
        // The result is the latest medal end, including the fall delay, plus 0.5 seconds of
        // margin.
        return medalAppearTime + 0.5f;
    }
    
    float OnActivateCoinEffect(Machikoro.Battle.BattleMessage message)
    {
        if (message.Type != BattleMessageType.ActivateTurnCard)
        {
            return 0.0f;
        }
        
        int playerIndex = message.PlayerIndex;
        var turnCard = new Machikoro.Battle.Message.ActivateTurnCard(message);
        // A BattleCardId of 0 returns 0 with no effect, and so does a card whose special effect is
        // not a get-coin-on-activate effect.
        if (turnCard.BattleCardId == 0)
        {
            return 0.0f;
        }
        
        var battleCard = this.Battle.GetBattleCard(turnCard.BattleCardId);
        if (!battleCard.Battle.Effect.SpecialEffect.IsGetCoinOnActivateEffect())
        {
            return 0.0f;
        }
        // The coin amount is read from the card's effect parameter values, at the index named by
        // its special effect parameter info.
        int coin = battleCard.Battle.EffectParam.Values[battleCard.Battle.Effect.SpecialEffectParamInfo_.ParamIndex];
        if (coin <= 0)
        {
            return 0.0f;
        }
        
        float medalAppearTime = 0.0f;
        
        var myInfo = this.Battle.Players[playerIndex];
        
        Vector3 cardSpawnCenter;
        battleStage.TryGetMedalEffectPos(turnCard.Location, out cardSpawnCenter);
        float mayFlyTime = 0;

        float fallInterval = BattleMedalEffect.LifeTime;
        // mayFlyTime is still zero here, so the counter delay comes to DelayTime plus LifeTime
        // minus 0.3.
        float effectIntervalTime = BattleMedalEffect.DelayTime + (BattleMedalEffect.LifeTime + mayFlyTime) - 0.3f;

        {
            int totalCoin = message.GetPlayerCoin(playerIndex);
            int addCoin = coin;
            int  getCoin = addCoin;
        
            float appearTime = BattleMedalEffect.PlayingTime(getCoin);
            
            Vector3 from = cardSpawnCenter;
            // Medals fly from the card to the player's spawn position, not to the destination list
            // used by the income effects.
            Vector3 to = this.PlayerEffectSpawnPosList[playerIndex];
            var pos = from;
            var dest = to;
            var dir = (dest - pos);
            this.PlayerMedalEffect(getCoin, appearTime, cardSpawnCenter, to, dir, false, BattleMedalEffect.LifeTime);
            
            enemyInfo.UpdateCoinChange(playerIndex, totalCoin, coin, effectIntervalTime, appearTime);
            
            medalAppearTime = Mathf.Max(appearTime+fallInterval, medalAppearTime);
        }
        
        return medalAppearTime + 0.5f;
    }
    
    void OnTurnIncomeEffect(ref BattleMessage message, ref BattleMessage prevMessage)
    {
        // Plays the income medals and then logs the income text for the same player.
        int playerIndex = message.PlayerIndex;
        
        PlaySystemIncomeEffect(playerIndex, ref message, ref prevMessage);
        
        string text = CreateCardEffectText(ref message, ref prevMessage);
        PrintLog(playerIndex, text);
    }
    
    void PlaySystemIncomeEffect(int playerIndex, ref BattleMessage message, ref BattleMessage prevMessage)
    {
        int  totalCoin = message.GetPlayerCoin(playerIndex);
        
        int  addCoin = message.DiffPlayerCoin(playerIndex, ref prevMessage);
        // For GetTurnIncome, the message's own Coin value replaces the diff against the previous
        // message.
        if (message.Type == BattleMessageType.GetTurnIncome)
        {
            addCoin = new Machikoro.Battle.Message.GetTurnIncome(message).Coin;
        }
        
        // The counter change is delayed by 0.5 and animated over 0.5, and the winning placements
        // are refreshed straight after.
        enemyInfo.UpdateCoinChange(playerIndex, totalCoin, addCoin, 0.5f, 0.5f);
        enemyInfo.UpdateWinningPlacements();
        
        int getCoin = addCoin;
        
        float appearTime = BattleMedalEffect.PlayingTime(addCoin);
        
        // Income medals fall downward from MasterEffectPos into the player. They use dedicated
        // turn-income effects rather than the rotating pool.
        Vector3 from = this.MasterEffectPos;
        Vector3 to = this.PlayerEffectDestPosList[playerIndex];
        Vector3 dir = Vector3.down;
        
        float interval = 0.0f;
        
        this.turnIncomeMedalEffect.Play(getCoin, appearTime, from, to, dir, true, interval);
        this.turnIncomeEffect.Play();
    }
    
    float PlayTakeCoinEffect(int playerIndex, int targetPlayerBits, ref BattleMessage message, ref BattleMessage prevMessage)
    {
        // Each flagged player's medals travel from their far spawn point through the stage center
        // to the taking player. The taker's counter updates once those flights are expected to
        // land.
        float medalAppearTime = 0.0f;
        float mayFlyTime = 0;
            
        Vector3 from = this.PlayerEffectDestPosList[playerIndex];

        for (int i=0; i<this.Battle.PlayerCount; ++i)
        {
            int bit = 1 << i;
            if((targetPlayerBits & bit) == 0)
                continue;
            
            int  totalCoin = message.GetPlayerCoin(i);
            int  addCoin = message.DiffPlayerCoin(i, ref prevMessage);
            int paidCoin = -addCoin;
        
            float appearTime = BattleMedalEffect.PlayingTime(paidCoin);
            mayFlyTime = Math.Max(appearTime, mayFlyTime);
            
            Vector3 spawnPrevPos = this.PlayerEffectFarSpawnPosList[i];
            Vector3 fromPos = this.StageCenterEffectPos;
            
            Vector3 pos = spawnPrevPos;
            Vector3 dest = from;
            Vector3 dioPos = fromPos;
            Vector3 dir = dioPos-pos;
            this.PlayerMedalEffect2(paidCoin, appearTime, pos, dioPos, dest, dir, true, 0);
            
            if(this.Battle.IsClientPlayer(i))
            {
                AudioManager.PlaySystemSound(521, 1.0f, false);
            }
            
            enemyInfo.UpdateCoinChange(i, totalCoin, addCoin, 0.0f, appearTime);
        }
        
        // For example, with a flight time of 0.8 the fall delay is one LifeTime.
        // effectIntervalTime is then LifeTime + DelayTime - 0.3, and the result adds 0.8 plus the
        // 1.0 extra wait.
        float fallInterval = mayFlyTime <= 0.0f ? 0.0f : BattleMedalEffect.LifeTime;
        float effectIntervalTime = fallInterval + BattleMedalEffect.DelayTime - 0.3f;
        
        float extraWait = 1.0f;
        
        {
            int totalCoin = message.GetPlayerCoin(playerIndex);
            int addCoin = message.DiffPlayerCoin(playerIndex, ref prevMessage);
            int getCoin = addCoin;
        
            float interval = effectIntervalTime;
            // The taker gets no medal effect of its own. Only its counter and sound are timed to
            // the longest inbound flight.
            float appearTime = mayFlyTime;
            medalAppearTime = interval + appearTime + extraWait;
            
            if (mayFlyTime > 0.0f && this.Battle.IsClientPlayer(playerIndex))
            {
                AudioManager.PlaySystemSound(522, 1.0f, false);
            }
            
            enemyInfo.UpdateCoinChange(playerIndex, totalCoin, addCoin, interval, appearTime);
        }
        
        return medalAppearTime;
    }
    
    void PlayerMedalEffect(int medals, float medalTime, Vector3 from, Vector3 to, Vector3 dir, bool splashes, float delay = 0.0f)
    {
        // The pool is used round-robin: the index wraps by modulo, so each play reuses the slot
        // that was used medalEffectNum calls earlier.
        medalEffects[medalEffectIndex].Play(medals, medalTime, from, to, dir, splashes, delay);
        medalEffectIndex = ((medalEffectIndex+1) % medalEffectNum);
    }
    
    void PlayerMedalEffect2(int medals, float medalTime, Vector3 from, Vector3 to1, Vector3 to2, Vector3 dir, bool splashes, float delay = 0.0f)
    {
        // This uses the same rotating pool but calls Play2, which takes two waypoints.
        medalEffects[medalEffectIndex].Play2(medals, medalTime, from, to1, to2, dir, splashes, delay);
        medalEffectIndex = ((medalEffectIndex+1) % medalEffectNum);
    }
}
