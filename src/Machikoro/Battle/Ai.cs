/*
 * Decides the choices for one computer-controlled player in a battle. These are how many dice to
 * roll and whether to reroll, which hand card to buy and where to place it, and which landmark to
 * activate. They also cover which magic card to play and which player, card, landmark or dice
 * value a card effect should target. It also queues emoticons in reaction to battle messages. Each
 * instance is bound to one BattleContext and one player index, and reads board, coins, dice
 * simulations and card data through the private wrappers at the end. Options are scored with
 * shared helpers such as GetCardScorePermil, GetWeightingPoint and GetExpectedPoint. Target
 * choices refill the shared targetOrderWork list through UpdateTargetOrder, and card buying fills
 * the aiWorks table before ranking its rows, so both scratch stores must be read right after they
 * are built.
 */
using System.Collections.Generic;
using UnityEngine;
using Machikoro.Battle;
using Message = Machikoro.Battle.Message;

namespace Machikoro.Battle
{
    public class Ai
    {
        /// <summary>
        /// Battle state that every decision reads: settings, stage, players, dice simulations,
        /// rules and randomness.
        /// </summary>
        private BattleContext game;
        /// <summary>
        /// Player this instance decides for. Helpers such as GetCardScorePermil, GetWeightingAPoint
        /// and the target searches read this field directly rather than taking a player argument.
        /// </summary>
        private int playerIndex;

        /// <summary>
        /// Set to -1 by the constructor and exposed through InitialCard.
        /// </summary>
        private int initialCard;
        /// <summary>
        /// Row count of aiWorks. ThinkActivatingPlayerCard writes one row per buyable hand card, so
        /// the number of buyable hand cards must stay within this count or the row write goes out
        /// of range.
        /// </summary>
        private static int PLAYER_CARDS_MAX = 70;
        /// <summary>
        /// Column indices into aiWorks, one per stored attribute of a candidate card. Max is not a
        /// column; it is the column count used to size the table and to clear it.
        /// </summary>
        enum AiWorksIndex {
            BattleCardId,
            DiceValueMax,
            CardPrice,
            CardIncome,
            PlaceScore,
            PlaceableDiceValue,
            Max
        };

        /// <summary>
        /// Scratch list of candidate target player indices, cleared and refilled by each
        /// UpdateTargetOrder call. Callers read it right after that call, so a later call
        /// overwrites what an earlier one built.
        /// </summary>
        private List<int> targetOrderWork;
        /// <summary>
        /// Scratch table with one row per buyable hand card and one column per AiWorksIndex value.
        /// It is filled by ThinkActivatingPlayerCard and read by ThinkSelectCardIdAiWorks and
        /// GetDiceScore.
        /// </summary>
        private Fixed[,] aiWorks;

        public Ai(BattleContext game, int playerIndex)
        {
            this.game = game;
            this.playerIndex = playerIndex;
            initialCard = -1;

            targetOrderWork = new List<int>();
            // Allocated once. ThinkActivatingPlayerCard resets every cell to -1 before each use,
            // so stale rows from an earlier turn never mix with new ones.
            aiWorks = new Fixed[PLAYER_CARDS_MAX, (int)(AiWorksIndex.Max)];
        }
        
        /// <summary>
        /// Probability of each dice total, indexed as [number of dice][total]. Row 1 puts 1/6 on
        /// totals 1 to 6. Row 2 puts ways/36 on totals 2 to 12; total 7 can be rolled 6 ways, so it
        /// holds 6/36. Row 0 is empty and index 0 of each row is zero, so only totals reachable
        /// with that many dice carry weight.
        /// </summary>
        private Fixed[][] DiceValueRatePermilTable = new Fixed[][]{
            new Fixed[0],
            new Fixed[]{Fixed.Zero, Fixed.FromInt(1) / Fixed.FromInt(6), Fixed.FromInt(1) / Fixed.FromInt(6), Fixed.FromInt(1) / Fixed.FromInt(6), Fixed.FromInt(1) / Fixed.FromInt(6), Fixed.FromInt(1) / Fixed.FromInt(6), Fixed.FromInt(1) / Fixed.FromInt(6), Fixed.Zero, Fixed.Zero, Fixed.Zero, Fixed.Zero, Fixed.Zero, Fixed.Zero},
            new Fixed[]{Fixed.Zero, Fixed.Zero / Fixed.FromInt(36), Fixed.FromInt(1) / Fixed.FromInt(36), Fixed.FromInt(2) / Fixed.FromInt(36), Fixed.FromInt(3) / Fixed.FromInt(36), Fixed.FromInt(4) / Fixed.FromInt(36), Fixed.FromInt(5) / Fixed.FromInt(36), Fixed.FromInt(6) / Fixed.FromInt(36), Fixed.FromInt(5) / Fixed.FromInt(36), Fixed.FromInt(4) / Fixed.FromInt(36), Fixed.FromInt(3) / Fixed.FromInt(36), Fixed.FromInt(2) / Fixed.FromInt(36), Fixed.FromInt(1) / Fixed.FromInt(36)}
        };

        #region color importance
        /// <summary>
        /// Colour weights used by CardColorImportancePermil for the EarnMoney and BuyLand types.
        /// The row is PlayerCount - 2, covering two, three or four players. Columns follow card
        /// colour in the order blue, green, red, purple. Blue and red gain weight as the player
        /// count rises.
        /// </summary>
        private static Fixed[,] ColorImportancePermil1 = {
            // blue, green, red, purple //
            {Fixed.FromInt(2), Fixed.One, Fixed.One, Fixed.One},
            {Fixed.FromInt(3), Fixed.One, Fixed.FromInt(2), Fixed.One},
            {Fixed.FromInt(4), Fixed.One, Fixed.FromInt(3), Fixed.One},
        };
        /// <summary>
        /// Same layout, used by the Conserve type. Its blue column is built with FromPercent, where
        /// the other tables use whole numbers.
        /// </summary>
        private static Fixed[,] ColorImportancePermil2 = {
            // blue, green, red, purple //
            {Fixed.FromPercent(250), Fixed.One, Fixed.One, Fixed.One},
            {Fixed.FromPercent(350), Fixed.One, Fixed.FromInt(2), Fixed.One},
            {Fixed.FromPercent(450), Fixed.One, Fixed.FromInt(3), Fixed.One},
        };
        /// <summary>
        /// Same layout, used by the Hinder type. Red rises with the player count like blue, and
        /// purple holds at 2 where the other tables keep it at 1.
        /// </summary>
        private static Fixed[,] ColorImportancePermil3 = {
            // blue, green, red, purple //
            {Fixed.FromInt(2), Fixed.One, Fixed.FromInt(2), Fixed.FromInt(2)},
            {Fixed.FromInt(3), Fixed.One, Fixed.FromInt(3), Fixed.FromInt(2)},
            {Fixed.FromInt(4), Fixed.One, Fixed.FromInt(4), Fixed.FromInt(2)},
        };
        #endregion

        public int InitialCard {
            get {
                return initialCard;
            }
        }

        #region dice
        /// <summary>
        /// Returns 1 or 2 dice for PlayerIndex; an argument of 0 resolves to this AI's own index.
        /// When only one count is allowed by the game, that count is returned. When both are
        /// allowed, aiData.AIDiceSelectType picks among a coin flip, a reach-driven choice, fixed
        /// one or two dice, and an expected-income comparison.
        /// </summary>
        public int ThinkDiceNum(AIData aiData, int PlayerIndex = 0) {
            if (PlayerIndex == 0) PlayerIndex = playerIndex;

            bool can1 = game.CanPlayerRollDices(PlayerIndex, 1);
            bool can2 = game.CanPlayerRollDices(PlayerIndex, 2);
            if (can1 && can2) {

                if (aiData.AIDiceSelectType == AiDiceSelectType.Random)
                {
                    // An odd random result picks one die and an even one picks two.
                    if (game.RandomInt(1, 100) % 2 == 1)
                    {
                        return 1;
                    }
                    else
                    {
                        return 2;
                    }
                }
                else if (aiData.AIDiceSelectType == AiDiceSelectType.Reach)
                {// isReach //

                    // For a player who has reached, the totals from GetReachedDiceValueList
                    // decide. If every total is 6 or lower, one die is used; if every total is
                    // above 6, two dice are used. Mixed totals, or an empty list, fall through to
                    // the expected-income comparison below.
                    if (IsPlayerReach(PlayerIndex))
                    {
                        bool isLowDice = false;
                        bool isHighDice = false;
                        List<int> valueList = GetReachedDiceValueList(playerIndex);
                        for (int i = 0; i < valueList.Count; i++)
                        {
                            if (valueList[i] <= 6)
                            {// low dice //
                                isLowDice = true;
                            }
                            else
                            {// hight dice //
                                isHighDice = true;
                            }
                        }
                        if (isLowDice && !isHighDice)
                        {// isLowDice && not isHightDice //
                            return 1;
                        }
                        if (!isLowDice && isHighDice)
                        {// not isLowDice && isHighDice //
                            return 2;
                        }
                    }

                    // One die wins only when its expected income is strictly higher, so ties go to
                    // two dice.
                    Fixed val1 = GetExpectedPoint(aiData, PlayerIndex, 1);
                    Fixed val2 = GetExpectedPoint(aiData, PlayerIndex, 2);
                    return (val1 > val2) ? 1 : 2;
                }
                else if (aiData.AIDiceSelectType == AiDiceSelectType.OneDice)
                {
                    return 1;
                }
                else if (aiData.AIDiceSelectType == AiDiceSelectType.TwoDice)
                {
                    return 2;
                }
                else
                {// HighValue //
                    // HighValue and any type not matched above use the same strict expected-income
                    // comparison, again giving ties to two dice.
                    Fixed val1 = GetExpectedPoint(aiData, PlayerIndex, 1);
                    Fixed val2 = GetExpectedPoint(aiData, PlayerIndex, 2);
                    return (val1 > val2) ? 1 : 2;
                }
            }
            else if (can2) {
                return 2;
            }
            else {
                return 1;
            }
        }
        #endregion
        #region target
        /// <summary>
        /// Scans dice totals upward from diceNum and keeps the one whose simulated income is
        /// highest. Income is looked up at the total plus the game's dice offset, but the unshifted
        /// total is returned. The first total is always taken because resultValue starts at -1.
        /// Later totals replace it only when strictly better, so ties keep the lower total.
        /// </summary>
        public int ThinkBestDiceValue(AIData aiData, int diceNum) {

            int rollDiceMin = diceNum * 1;
            int rollDiceMax = diceNum * 6;

            int resultValue = -1;
            int maxVal = 0;
            for (int checkingValue = rollDiceMin; checkingValue < rollDiceMax; checkingValue++) {
                int val = GetSimulationPoint(aiData, playerIndex, checkingValue + game.GetDiceValueOffset());
                if (maxVal < val || resultValue < 0) {
                    resultValue = checkingValue;
                    maxVal = val;
                }
            }

            return resultValue;
        }

        /// <summary>
        /// Returns true when rolling again is expected to pay more than keeping the current roll.
        /// The kept value is the simulated income at the rolled total. The alternative is the best
        /// GetExpectedPoint among the dice counts the player may use. Returns false whenever the
        /// turn state does not allow a roll.
        /// </summary>
        public bool ThinkRerollsDice(AIData aiData) {
            if (!game.PlayerTurnState.CanRoll) {
                return false;
            }

            int val = game.PlayerTurnState.RolledTotalDiceValue;
            int val1 = GetSimulationPoint(aiData, playerIndex, val);

            Fixed val2;
            bool can1 = game.CanPlayerRollDices(playerIndex, 1);
            bool can2 = game.CanPlayerRollDices(playerIndex, 2);
            if (can1 && can2) {
                Fixed val3 = GetExpectedPoint(aiData, 1);
                Fixed val4 = GetExpectedPoint(aiData, 2);
                // The larger of the two expectations is picked through their Permil values and
                // rebuilt with FromPermil.
                val2 = Fixed.FromPermil(Mathf.Max(val3.Permil, val4.Permil));
            }
            else if (can2) {
                val2 = GetExpectedPoint(aiData, 2);
            }
            else {
                val2 = GetExpectedPoint(aiData, 1);
            }

            // Equal values keep the current roll.
            return val2 > val1;
        }

        /// <summary>
        /// Chooses the target of the effect of the card hit by the current roll. The card sits at
        /// column DiceValue - 1 in the rolled row, and its SelectingTarget picks a helper. The
        /// returned int is a player index, a card id cast to int, a column index from the dice
        /// helpers, or a packed pair for swap and give effects. It is 0 when the cell has no valid
        /// card or the effect needs no target.
        /// </summary>
        public int ThinkCardEffectTarget(AIData aiData) {
            // card //
            BattleContext.RollResultContext rr = game.RollResult;
            ulong battleCardId = GetBattleCardId(new Location(rr.DiceValue - 1, rr.StageRowIndex));
            if (!BattleContext.IsValidBattleCardId(battleCardId)) {
                return 0;
            }
            PlacementInfo battleCardInfo = GetBattleCardInfo(battleCardId);
            CardViewModel battleCardData = GetBattleCardData(battleCardId);
            // Missing card data is treated as an effect without a target.
            CardEffectSelectingTarget selectingTarget = battleCardData != null ? battleCardData.Battle.Effect.SelectingTarget : CardEffectSelectingTarget.None;
            
            switch (selectingTarget) {
            case CardEffectSelectingTarget.None: { // nop //
                return 0;
            }
            // Both attack-on-player cases return ThinkAttackPlayerTarget's index, which is -1 when
            // no candidate exists.
            case CardEffectSelectingTarget.AnyPlayerForAttack: {
                return ThinkAttackPlayerTarget(battleCardId, aiData);
            }
            case CardEffectSelectingTarget.OtherPlayerForAttack: {
                return ThinkAttackPlayerTarget(battleCardId, aiData);
            }
            // Saving effects on a player always target the AI's own index.
            case CardEffectSelectingTarget.AnyPlayerForSave: {
                return playerIndex;
            }
            case CardEffectSelectingTarget.MyPlayerForSave: {
                for (int i = 0; i < game.PlayerCount; i++) {
                    if (i == playerIndex) return i;
                }
                return playerIndex;
            }
            // Card, landmark and suspended-card cases cast the chosen id to int, where 0 means
            // nothing qualified.
            case CardEffectSelectingTarget.AnyonesCardForAttack: {
                return (int)ThinkAttackCardTarget(battleCardId, aiData, false);
            }
            case CardEffectSelectingTarget.OthersCardForAttack: {
                return (int)ThinkAttackCardTarget(battleCardId, aiData, false);
            }
            case CardEffectSelectingTarget.AnyonesCardForSave: {
                return (int)ThinkSaveCardTarget(aiData, false);
            }
            case CardEffectSelectingTarget.MyCardForSave: {
                return (int)ThinkSaveCardTarget(aiData, false);
            }
            case CardEffectSelectingTarget.AnyonesLandmarkForAttack: {
                return (int)ThinkAttackLandmarkTarget(battleCardId, aiData);
            }
            case CardEffectSelectingTarget.OthersLandmarkForAttack: {
                return (int)ThinkAttackLandmarkTarget(battleCardId, aiData);
            }
            case CardEffectSelectingTarget.MyLandmarkForAttack: {
                return (int)ThinkSaveLandmarkTarget();
            }
            case CardEffectSelectingTarget.AnyonesLandmarkForSave: {
                return (int)ThinkSaveLandmarkTarget();
            }
            case CardEffectSelectingTarget.MyLandmarkForSave: {
                return (int)ThinkSaveLandmarkTarget();
            }
            // Dice-value cases search columns for totals 1 to 12 and return a column index rather
            // than a total.
            case CardEffectSelectingTarget.AnyonesDiceValueForAttack: {
                return ThinkAttackDiceValue(aiData, 1, 12);
            }
            case CardEffectSelectingTarget.OthersDiceValueForAttack: {
                return ThinkAttackDiceValue(aiData, 1, 12);
            }
            case CardEffectSelectingTarget.AnyonesDiceValueForSave: {
                return ThinkSaveDiceValue(aiData, 1, 12, false);
            }
            case CardEffectSelectingTarget.MyDiceValueForSave: {
                return ThinkSaveDiceValue(aiData, 1, 12, false);
            }
            // Packs the low 16 bits of the card to take and of the card to give into one int.
            // Taking card 5 and giving card 3 gives 5 | (3 << 16) = 196613, which GetTarget and
            // GetTarget2 split back into 5 and 3. If either id is invalid, 0 is returned.
            case CardEffectSelectingTarget.SwapCard: {
                ulong target1 = ThinkSwapTakeCardTarget(battleCardId, aiData, false);
                ulong target2 = ThinkSwapGiveCardTarget(battleCardId, aiData, false);
                if (!BattleContext.IsValidBattleCardId(target1) || !BattleContext.IsValidBattleCardId(target2)) {
                    return 0;
                }
                ulong combinedTarget = (target1 & 0xFFFF) | ((target2 & 0xFFFF) << 16);
                return (int)combinedTarget;
            }
            // Packs the card to give in the low half and the receiving player index in the high
            // half. Only the card id is checked for validity.
            case CardEffectSelectingTarget.GiveFacility: {
                ulong target1 = ThinkSwapGiveCardTarget(battleCardId, aiData, false);
                ulong target2 = (ulong)ThinkAttackPlayerTarget(battleCardId, aiData);
                if (!BattleContext.IsValidBattleCardId(target1)) {
                    return 0;
                }
                ulong combinedTarget = (target1 & 0xFFFF) | ((target2 & 0xFFFF) << 16);
                return (int)combinedTarget;
            }
            case CardEffectSelectingTarget.AnyonesSuspendedCard: {
                return (int)ThinkSuspendedCardTarget(aiData, false);
            }
            case CardEffectSelectingTarget.MySuspendedCard: {
                return (int)ThinkSuspendedCardTarget(aiData, false);
            }
            default: {
                return 0;
            }
            }
        }

        /// <summary>
        /// Low 16 bits of a packed target: the first id of a SwapCard or GiveFacility result.
        /// </summary>
        public int GetTarget(int combinedTarget) {
            return combinedTarget & 0xFFFF;
        }
        /// <summary>
        /// High 16 bits of a packed target: the second card id, or the player index of
        /// GiveFacility.
        /// </summary>
        public int GetTarget2(int combinedTarget) {
            return (combinedTarget >> 16) & 0xFFFF;
        }

        // card functions //

        private void UpdateTargetOrder(AIData aiData, CardEffectData effect, CardEffectParam effectParam, bool permitEmpty = false) {
            // initial work //
            targetOrderWork.Clear();
            // Builds targetOrderWork in up to three passes, each run only if the earlier ones
            // added nothing. The first adds the local player, when the AI is set to attack only
            // that player. The second adds every living non-teammate whose bit is set in the
            // selectable mask. The third, unless permitEmpty, adds every living selectable player
            // including teammates. The list is then sorted so preferred targets come first.
            int targetCountWork = 0;

            // Bit i set means player i may be chosen under the effect's target condition. GeqCoin
            // and LeqCoin pass the first effect value as the coin threshold. Conditions not listed
            // in the switch leave the mask at 0, so every pass adds nothing and the list stays
            // empty.
            int targetableBits = 0;
            switch (effect.TargetCondition) {
                case CardEffectTargetCondition.None: {
                    targetableBits = game.GetCardSelectingTargetSelectablePlayerBits(playerIndex, effect.SelectingTarget, CardEffectTargetCondition.None, 0);
                }
                break;
                case CardEffectTargetCondition.Reach: {
                    targetableBits = game.GetCardSelectingTargetSelectablePlayerBits(playerIndex, effect.SelectingTarget, effect.TargetCondition, 0);
                }
                break;
                case CardEffectTargetCondition.GeqCoin:
                case CardEffectTargetCondition.LeqCoin: {
                    targetableBits = game.GetCardSelectingTargetSelectablePlayerBits(playerIndex, effect.SelectingTarget, effect.TargetCondition, effectParam.Values[0]);
                }
                break;
            }

            // In quest battles outside team mode, the local player is put first when they are an
            // alive, selectable player of another team.
            if (aiData.OnlyAttackPlayer) {
                int myIndex = game.GetMyPlayerIndex();
                if (game.IsQuestBattle && !BattleUtils.IsTeamBattle(game.BattleMode) && !IsSameTeam(playerIndex, myIndex) && game.IsPlayerAlive(myIndex)) {
                    // The selectable-bits test here checks the local player's index bit, which is
                    // the index added to the list.
                    int targetPlayerIndexBit = 1 << myIndex;
                    if ((targetableBits & targetPlayerIndexBit) != 0) {
                        targetOrderWork.Add(myIndex);
                        targetCountWork++;
                    }
                }
            }

            // Second pass: living players of other teams allowed by the mask, in index order.
            if (targetCountWork == 0) {
                // set target order worker //
                for (int targetIndex = 0; targetIndex < game.PlayerCount; targetIndex++) {
                    if (game.IsPlayerAlive(targetIndex)) {
                        int targetPlayerIndexBit = 1 << targetIndex;
                        if (!IsSameTeam(playerIndex, targetIndex) && (targetableBits & targetPlayerIndexBit) != 0) {
                            targetOrderWork.Add(targetIndex);
                            targetCountWork++;
                        }
                    }
                }
            }
            // Fallback pass that also admits teammates. permitEmpty skips it, so the list may stay
            // empty.
            if (targetCountWork == 0 && !permitEmpty) {
                // set target order worker //
                for (int targetIndex = 0; targetIndex < game.PlayerCount; targetIndex++) {
                    if (game.IsPlayerAlive(targetIndex)) {
                        int targetPlayerIndexBit = 1 << targetIndex;
                        if ((targetableBits & targetPlayerIndexBit) != 0) {
                            targetOrderWork.Add(targetIndex);
                            targetCountWork++;
                        }
                    }
                }
            }
            // sort //
            for (int i = 0; i < targetOrderWork.Count; i++) {
                for (int j = i + 1; j < targetOrderWork.Count; j++) {
                    int targetIndex1 = targetOrderWork[i];
                    int targetIndex2 = targetOrderWork[j];
                    int num1 = GetPlayerLandmarkCount(targetIndex1);
                    int num2 = GetPlayerLandmarkCount(targetIndex2);
                    int coin1 = GetPlayerCoin(targetIndex1);
                    int coin2 = GetPlayerCoin(targetIndex2);
                    bool switchFlag = false;
                    if (!IsPlayerAlive(targetIndex1) && IsPlayerAlive(targetIndex2)) {
                        switchFlag = true;
                    }
                    else if (num1 < num2) {
                        switchFlag = true;
                    }
                    else if (coin1 < coin2) {
                        switchFlag = true;
                    }
                    if (switchFlag) {
                        int temp = targetOrderWork[i];
                        targetOrderWork[i] = targetOrderWork[j];
                        targetOrderWork[j] = temp;
                    }
                }
            }
        }

        /// <summary>
        /// Returns a player index taken from the refreshed target order, or -1 for an invalid card
        /// or an empty order. Income comes from the card's effect parameters, or from the coin
        /// argument when the card has none. With no positive income, in two-player games, or with
        /// one candidate, the first entry is returned.
        /// </summary>
        private int ThinkAttackPlayerTarget(ulong battleCardId, AIData aiData, int coin = 0) {
            if (!BattleContext.IsValidBattleCardId(battleCardId)) {
                return -1;
            }
            CardViewModel card = GetBattleCardData(battleCardId);
            UpdateTargetOrder(aiData, card.Battle.Effect, card.Battle.EffectParam, false);
            if (targetOrderWork.Count == 0) {
                return -1;
            }

            int income = (card.Battle.EffectParam != null ) ? card.Battle.EffectParam.Income : coin;
            if (income <= 0) {
                // Reads index 0. An empty order has already returned -1 above.
                return targetOrderWork[0];
            }

            int coin1 = GetPlayerCoin(targetOrderWork[0]);
            if (game.PlayerCount <= 2 || targetOrderWork.Count <= 1) {
                return targetOrderWork[0];
            }
            int coin2 = GetPlayerCoin(targetOrderWork[1]);
            // 70% of the income is compared in double arithmetic. For income 1000 the mark is 700.
            // If the first candidate has 500 coins and the second 900, the second is picked, since
            // only they can cover it.
            if (income * 0.7 > coin1 && income * 0.7 < coin2) {
                return targetOrderWork[1];
            }
            // coin3 is -1 when the third candidate is not counted, so it can never be the largest.
            // It is counted only outside team battles, with more than three players and at least
            // three candidates.
            int coin3 = (!game.IsTeamBattle && game.PlayerCount > 3 && targetOrderWork.Count > 2) ? GetPlayerCoin(targetOrderWork[2]) : -1;
            if (income * 0.7 > coin1 && income * 0.7 > coin2) {
                // When the first two candidates are both below the 70% mark, the richest of the
                // counted candidates wins, with equal coins favouring the earlier entry.
                if (coin1 >= coin2 && coin1 >= coin3) {
                    return targetOrderWork[0];
                }
                if (coin2 >= coin1 && coin2 >= coin3) {
                    return targetOrderWork[1];
                }
                if (coin3 > coin1 && coin3 > coin2) {
                    return targetOrderWork[2];
                }
            }
            // Any other case, such as the first candidate already being able to pay, falls back to
            // the top of the order.
            return targetOrderWork[0];
        }


        /// <summary>
        /// Returns the column index whose cards score highest in total, scanning indices
        /// minDiceValue - 1 to maxDiceValue - 1. Each occupied cell adds GetCardScorePermil, except
        /// that with friendlyFire the AI team's own cards subtract. A column wins only if it
        /// strictly beats the best so far and passes the dice limits. Index 1 is skipped when one
        /// die cannot be rolled, and indices 7 and up when two dice cannot. Returns 0 if no column
        /// qualifies.
        /// </summary>
        private int ThinkAttackDiceValue(AIData aiData, int minDiceValue, int maxDiceValue, bool friendlyFire = false) {
            int bestValue = 0;
            Fixed bestPoint = Fixed.FromInt(-10000);

            bool can1 = game.CanPlayerRollDices(playerIndex, 1);
            bool can2 = game.CanPlayerRollDices(playerIndex, 2);

            for (int value = minDiceValue-1; value < maxDiceValue; value++) {
                Fixed point = Fixed.Zero;

                for (int row = 0; row < GetMapRow(); row++) {
                    Location loc = new Location(value, row);
                    if (IsSameTeam(GetLocationPlayerIndex(loc), playerIndex)) {
                        if (friendlyFire) {
                            point -= GetCardScorePermil(aiData, loc);
                        }
                        else {
                            point += GetCardScorePermil(aiData, loc);
                        }
                    }
                    else {
                        point += GetCardScorePermil(aiData, loc);
                    }
                }

                if (bestPoint < point) {
                    if ((can1 || (!can1 && value != 1)) && (can2 || (!can2 && value < 7))) {
                        bestValue = value;
                        bestPoint = point;
                    }
                }
            }
            return bestValue;
        }

        /// <summary>
        /// Works like ThinkAttackDiceValue, but scans indices minDiceValue to maxDiceValue - 1 with
        /// no dice-count limits. With enemyHit, cards outside the AI's team subtract, so columns
        /// holding mostly own cards win. Ties keep the lower index.
        /// </summary>
        private int ThinkSaveDiceValue(AIData aiData, int minDiceValue, int maxDiceValue, bool enemyHit = false) {
            int bestValue = 0;
            Fixed bestPoint = Fixed.FromInt(-10000);
            for (int value = minDiceValue; value < maxDiceValue; value++) {
                Fixed point = Fixed.Zero;

                for (int row = 0; row < GetMapRow(); row++) {
                    Location loc = new Location(value, row);
                    if (IsSameTeam(GetLocationPlayerIndex(loc), playerIndex)) {
                        point += GetCardScorePermil(aiData, loc);
                    }
                    else if (enemyHit) {
                        point -= GetCardScorePermil(aiData, loc);
                    }
                    else {
                        point += GetCardScorePermil(aiData, loc);
                    }
                }

                if (bestPoint < point) {
                    bestValue = value;
                    bestPoint = point;
                }
            }
            return bestValue;
        }

        /// <summary>
        /// Picks the opponents' card that is worth most to hit. Each primary, non-landmark card
        /// owned by a candidate in targetOrderWork scores GetCardScorePermil times (PlayerCount -
        /// its owner's position in the order). With four players, the first candidate's cards count
        /// four times and the second's three times. For magic use, cards barriered against magic
        /// are skipped. Returns 0 for an invalid card id or when nothing qualifies.
        /// </summary>
        private ulong ThinkAttackCardTarget(ulong battleCardId, AIData aiData, bool isMagicCard) {
            if (!BattleContext.IsValidBattleCardId(battleCardId)) {
                return 0;
            }
            CardViewModel card = GetBattleCardData(battleCardId);
            UpdateTargetOrder(aiData, card.Battle.Effect, card.Battle.EffectParam, false);

            ulong resultBattleCardId = 0;
            Fixed resultPoint = Fixed.FromInt(-10000);
            for (int targetOrderCount = 0; targetOrderCount < targetOrderWork.Count; targetOrderCount++) {
                int targetIndex = targetOrderWork[targetOrderCount];
                for (int diceValueIndex = 0; diceValueIndex < GetMapWidth(); diceValueIndex++) {
                    for (int row = 0; row < GetMapRow(); row++) {
                        Location loc = new Location(diceValueIndex, row);
                        if (!IsFreeSpace(loc) && GetLocationPlayerIndex(loc) == targetIndex && !IsLandmark(loc)
                            && GetBattleCardInfo(loc).IsPrimary
                            ) {
                            if (isMagicCard && GetPlayer(targetIndex).IsBarrieredCardByMagicEffect(GetBattleCardId(loc))) {
                                continue;
                            }
                            else {
                                Fixed point = GetCardScorePermil(aiData, loc) * (game.PlayerCount - targetOrderCount);
                                if (resultPoint < point) {
                                    resultPoint = point;
                                    resultBattleCardId = GetBattleCardId(loc);
                                }
                            }

                        }
                    }
                }
            }
            return resultBattleCardId;
        }

        /// <summary>
        /// Returns the AI's own primary, non-landmark card with the highest score, skipping
        /// barriered cards for magic use, or 0 when none qualifies. Free cells drop out because
        /// GetBattleCardInfo returns null for them.
        /// </summary>
        private ulong ThinkSaveCardTarget(AIData aiData, bool isMagicCard) {
            ulong resultBattleCardId = 0;
            Fixed resultPoint = Fixed.FromInt(-10000);
            for (int diceValueIndex = 0; diceValueIndex < GetMapWidth();
                diceValueIndex++) {
                for (int row = 0; row < GetMapRow(); row++) {
                    Location loc = new Location(diceValueIndex, row);
                    PlacementInfo target = GetBattleCardInfo(loc);
                    if (target != null && target.PlayerIndex == this.playerIndex
                        && target.IsPrimary && !IsLandmark(loc)
                        ) {
                        if (isMagicCard && GetPlayer(playerIndex).IsBarrieredCardByMagicEffect(GetBattleCardId(loc))) {
                            continue;
                        }
                        else {
                            Fixed point = GetCardScorePermil(aiData, loc);
                            if (resultPoint < point) {
                                resultBattleCardId = target.BattleCardId;
                                resultPoint = point;
                            }
                        }
                    }
                }
            }

            return resultBattleCardId;
        }

        /// <summary>
        /// Same search as ThinkSaveCardTarget, limited to suspended cards. The score is taken with
        /// ignoreSuspended set, which is passed to the income calculation in GetCardScorePermil.
        /// </summary>
        private ulong ThinkSuspendedCardTarget(AIData aiData, bool isMagicCard)
        {
            ulong resultBattleCardId = 0;
            Fixed resultPoint = Fixed.FromInt(-10000);
            for (int diceValueIndex = 0; diceValueIndex < GetMapWidth();
                diceValueIndex++)
            {
                for (int row = 0; row < GetMapRow(); row++)
                {
                    Location loc = new Location(diceValueIndex, row);
                    PlacementInfo target = GetBattleCardInfo(loc);
                    if (target != null && target.PlayerIndex == this.playerIndex
                        && target.IsPrimary && !IsLandmark(loc)
                        && target.IsSuspended
                        )
                    {
                        if (isMagicCard && GetPlayer(playerIndex).IsBarrieredCardByMagicEffect(GetBattleCardId(loc)))
                        {
                            continue;
                        }
                        else
                        {
                            Fixed point = GetCardScorePermil(aiData, loc, true);
                            if (resultPoint < point)
                            {
                                resultBattleCardId = target.BattleCardId;
                                resultPoint = point;
                            }
                        }
                    }
                }
            }

            return resultBattleCardId;
        }

        /// <summary>
        /// Walks candidates in target order and stops at the first one who owns any landmark. It
        /// returns that candidate's first activated landmark in the game's landmark list order, or
        /// 0 when none is found. Candidates with a zero landmark count are skipped without scanning
        /// the list.
        /// </summary>
        private ulong ThinkAttackLandmarkTarget(ulong battleCardId, AIData aiData) {
            if (!BattleContext.IsValidBattleCardId(battleCardId)) {
                return 0;
            }
            CardViewModel card = GetBattleCardData(battleCardId);
            UpdateTargetOrder(aiData, card.Battle.Effect, card.Battle.EffectParam, false);

            ulong resultLandmarkBattleCardId = 0;
            int targetIndex = 0;
            for (int workIndex = 0; workIndex < targetOrderWork.Count; workIndex++) {
                targetIndex = targetOrderWork[workIndex];
                int num = GetPlayerLandmarkCount(targetIndex);

                if (num > 0) {
                    for (int landmarkCount = 0; landmarkCount < game.LandmarkCount; landmarkCount++) {
                        CardViewModel landmarkCardData = game.GetLandmarkCard(landmarkCount);
                        if (landmarkCardData != null) {
                            ulong landmarkBattleCardId = landmarkCardData.UniqueId;
                            PlacementInfo target = GetBattleCardInfo(landmarkBattleCardId);

                            if (target != null) {
                                // Only landmarks that are activated and owned by the current
                                // candidate count.
                                if (target.IsActivated && target.PlayerIndex == targetIndex) {
                                    resultLandmarkBattleCardId = landmarkBattleCardId;
                                    return resultLandmarkBattleCardId;// found //
                                }
                            }
                        }
                    }
                }
            }

            return resultLandmarkBattleCardId;
        }

        /// <summary>
        /// Makes two passes in player-index order: teammates' activated landmarks first, then those
        /// of any player. The first match is returned at once, and 0 means no activated landmark
        /// was found.
        /// </summary>
        private ulong ThinkSaveLandmarkTarget() {
            ulong resultLandmarkBattleCardId = 0;

            for (int targetIndex = 0; targetIndex < game.PlayerCount; targetIndex++) {
                if (IsSameTeam(playerIndex, targetIndex)) {
                    int num = GetPlayerLandmarkCount(targetIndex);
                    if (num > 0) {
                        for (int landmarkCount = 0; landmarkCount < game.LandmarkCount; landmarkCount++) {
                            CardViewModel landmarkCardData = game.GetLandmarkCard(landmarkCount);
                            if (landmarkCardData != null) {
                                ulong landmarkBattleCardId = landmarkCardData.UniqueId;
                                PlacementInfo target = GetBattleCardInfo(landmarkBattleCardId);

                                if (target != null) {
                                    if (target.IsActivated && target.PlayerIndex == targetIndex) {
                                        resultLandmarkBattleCardId = landmarkBattleCardId;
                                        return resultLandmarkBattleCardId;
                                        // found //
                                    }
                                }
                            }
                        }
                    }

                }
            }

            // Reached only when the team pass found nothing, since a match there returns directly.
            if (0 == resultLandmarkBattleCardId) {
                for (int targetIndex = 0; targetIndex < game.PlayerCount; targetIndex++) {
                    int num = GetPlayerLandmarkCount(targetIndex);
                    if (num > 0) {
                        for (int landmarkCount = 0; landmarkCount < game.LandmarkCount; landmarkCount++) {
                            CardViewModel landmarkCardData = game.GetLandmarkCard(landmarkCount);
                            if (landmarkCardData != null) {
                                ulong landmarkBattleCardId = landmarkCardData.UniqueId;
                                PlacementInfo target = GetBattleCardInfo(landmarkBattleCardId);

                                if (target != null) {
                                    if (target.IsActivated && target.PlayerIndex == targetIndex) {
                                        resultLandmarkBattleCardId = landmarkBattleCardId;
                                        return resultLandmarkBattleCardId;
                                        // found //
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return resultLandmarkBattleCardId;
        }

        /// <summary>
        /// Returns the AI's own primary, non-landmark card with the lowest score, skipping
        /// barriered cards for magic use, or 0 when none qualifies. resultPoint starts at 10000, so
        /// the first card scored below that becomes the first pick.
        /// </summary>
        private ulong ThinkSwapGiveCardTarget(ulong battleCardId, AIData aiData, bool isMagicCard) {
            if (!BattleContext.IsValidBattleCardId(battleCardId)) {
                return 0;
            }
            CardViewModel card = GetBattleCardData(battleCardId);
            UpdateTargetOrder(aiData, card.Battle.Effect, card.Battle.EffectParam, false);

            ulong resultBattleCardId = 0;
            Fixed resultPoint = Fixed.FromInt(10000);
            for (int diceValueIndex = 0; diceValueIndex < GetMapWidth();
                diceValueIndex++) {
                for (int row = 0; row < GetMapRow(); row++) {
                    Location loc = new Location(diceValueIndex, row);
                    if (GetLocationPlayerIndex(loc) == playerIndex && !IsLandmark(loc)
                        && GetBattleCardInfo(loc).IsPrimary
                        ) {
                        if (isMagicCard && GetPlayer(playerIndex).IsBarrieredCardByMagicEffect(GetBattleCardId(loc))) {
                            continue;
                        }
                        else {
                            Fixed point = GetCardScorePermil(aiData, loc);
                            if (point < resultPoint) {
                                resultPoint = point;
                                resultBattleCardId = GetBattleCardId(loc);
                            }
                        }
                    }
                }
            }

            return resultBattleCardId;
        }

        /// <summary>
        /// Returns the highest-scoring primary, non-landmark card held by a player outside the AI's
        /// team. Each card scores GetCardScorePermil times (the placement weight for the AI at that
        /// cell / 2 + 5). A weight of 11 gives 11/2 + 5 = 10 by integer division. Barriered cards
        /// are skipped for magic use, and 0 means none qualified.
        /// </summary>
        private ulong ThinkSwapTakeCardTarget(ulong battleCardId, AIData aiData, bool isMagicCard) {
            if (!BattleContext.IsValidBattleCardId(battleCardId)) {
                return 0;
            }
            CardViewModel card = GetBattleCardData(battleCardId);
            UpdateTargetOrder(aiData, card.Battle.Effect, card.Battle.EffectParam, false);

            ulong resultBattleCardId = 0;
            Fixed resultPoint = Fixed.FromInt(-10000);
            for (int diceValueIndex = 0; diceValueIndex < GetMapWidth();
                diceValueIndex++) {
                for (int row = 0; row < GetMapRow(); row++) {
                    Location loc = new Location(diceValueIndex, row);
                    if (!IsFreeSpace(loc) && !IsLandmark(loc)) {
                        int targetIndex = GetLocationPlayerIndex(loc);
                        if (isMagicCard && GetPlayer(targetIndex).IsBarrieredCardByMagicEffect(GetBattleCardId(loc))) {
                            continue;
                        }
                        else if (!IsSameTeam(GetLocationPlayerIndex(loc), playerIndex) && GetBattleCardInfo(loc).IsPrimary)
                        {
                            ulong locBattleCardId = GetBattleCardId(loc);
                            Fixed point = GetCardScorePermil(aiData, loc) * (GetWeightingPoint(aiData, playerIndex, loc, locBattleCardId)/2 + 5);
                            if (resultPoint < point) {
                                resultPoint = point;
                                resultBattleCardId = locBattleCardId;
                            }
                        }
                    }
                }
            }

            return resultBattleCardId;
        }

        #endregion

        #region activating landmark card
        /// <summary>
        /// Returns the landmark card id to activate this turn, or 0 to wait. It considers the
        /// cheapest inactive landmark: if it is unaffordable, it returns 0; if the player is
        /// already in reach, it buys at once. Under the bankrupt rule, or when that landmark
        /// carries the bankrupt effect, the purchase is weighed against the bankruptcy risk after
        /// paying. Without the bankrupt rule, the cheapest landmark lacking the bankrupt effect is
        /// bought when affordable.
        /// </summary>
        public ulong ThinkActivatingLandmark(AIData aiData) {
            PlayerViewModel player = GetPlayer(playerIndex);

            int coin = GetPlayerCoin(playerIndex);

            // include bankorupt facility //
            CardViewModel landmarkCard = GetCheapestInactiveLandmark();

            if (landmarkCard != null) {
                int price = landmarkCard.BattlePrice;
                ulong battleCardId = landmarkCard.UniqueId;

                if (coin < price) {
                    return 0;
                }
                if (IsPlayerReach(playerIndex)) {
                    return battleCardId;
                }
                // score //
                Fixed[] scorePermils = new Fixed[game.PlayerCount];
                Fixed totalScorePermils = Fixed.Zero;
                for (int i = 0; i < game.PlayerCount; i++) {
                    scorePermils[i] = GetBunkruptPermil(i);
                    totalScorePermils += scorePermils[i];
                }
                totalScorePermils /= (scorePermils.Length - 1);

                Fixed score = GetBunkruptPermil(playerIndex, price);
                if (IsBunkruptRule() || (landmarkCard.Battle.Effect != null && landmarkCard.Battle.Effect.LandmarkEffect == CardLandmarkEffect.Bunkrupt)) {
                    // Buy when the risk after paying stays below 250 permil.
                    if (score < Fixed.FromPermil(250)) {
                        return battleCardId;
                    }
                    // Also buy when the risk after paying is under 400 permil and every player's
                    // current risk is at least 333 permil.
                    bool isAllLow = score < Fixed.FromPermil(400);
                    for (int i = 0; i < scorePermils.Length; i++) {
                        if (scorePermils[i] < Fixed.FromPermil(333)) {
                            isAllLow = false;
                            break;
                        }
                    }
                    if (isAllLow) {
                        return battleCardId;
                    }
                    // Also buy when paying the price leaves the AI's risk exactly as it was.
                    if (score == scorePermils[playerIndex]) {
                        return battleCardId;
                    }
                    // When the risk after paying is under 600 permil, buy if any player is in
                    // reach.
                    if (score < Fixed.FromPermil(600)) {
                        for (int i = 0; i < game.PlayerCount; i++) {
                            if (IsPlayerReach(i)) {
                                return battleCardId;
                            }
                        }
                    }
                }
                // Under the bankrupt rule nothing else is tried and 0 is returned. Otherwise the
                // cheapest landmark without the bankrupt effect is bought if the coins cover it.
                if(!IsBunkruptRule()) {
                    CardViewModel landmarkCard2 = GetCheapestInactiveLandmark(true);
                    if(landmarkCard2 != null && coin >= landmarkCard2.BattlePrice) {
                        return landmarkCard2.UniqueId;
                    }
                }
            }
            return 0;
        }

        #endregion
        #region activating player card

        /// <summary>
        /// Returns the hand card to buy, or 0. Every aiWorks cell is reset to -1. Each buyable hand
        /// card then fills one row, in hand order, with its id, highest dice value, price, expected
        /// income, best placement score over its range and the 1-based column of a placeable spot.
        /// ThinkSelectCardIdAiWorks then ranks the first i2 rows.
        /// </summary>
        public ulong ThinkActivatingPlayerCard(AIData aiData) {

            for (int i = 0; i < PLAYER_CARDS_MAX; i++) {
                for (int j = 0; j < (int)(AiWorksIndex.Max); j++) {
                    aiWorks[i, j] = Fixed.FromInt(-1);
                }
            }

            int playerCardCount = GetPlayerCardsCount(playerIndex);

            int i2 = 0; // work //
            for (int handCardIndex = 0; handCardIndex < playerCardCount;
                handCardIndex++) {
                ulong battleCardId = GetPlayerCard(playerIndex, handCardIndex);
                CardViewModel card = GetBattleCardData(battleCardId);

                // Rows are written only for buyable cards and packed from row 0 up, so i2 ends as
                // the row count. The id is stored through int into a Fixed and is read back with
                // .Int and cast to ulong.
                if (CanBuyCard(aiData, playerIndex, battleCardId)) {
                    // setup ai work //
                    aiWorks[i2, (int)(AiWorksIndex.BattleCardId)] = Fixed.FromInt((int)battleCardId);
                    aiWorks[i2, (int)(AiWorksIndex.DiceValueMax)] = Fixed.FromInt(GetDiceValueMax(battleCardId));
                    aiWorks[i2, (int)(AiWorksIndex.CardPrice)] = Fixed.FromInt(GetCardPrice(battleCardId));
                    aiWorks[i2, (int)(AiWorksIndex.CardIncome)] = GetCardExpectedIncomePermil(aiData, battleCardId);
                    aiWorks[i2, (int)(AiWorksIndex.PlaceScore)] =
                        Fixed.FromInt(ThinkSetCardPlaceScore(aiData, battleCardId, GetDiceValueMin(battleCardId), GetDiceValueMax(battleCardId)));
                    aiWorks[i2, (int)(AiWorksIndex.PlaceableDiceValue)] = Fixed.FromInt(GetPlaceableLocation(playerIndex, battleCardId).DiceValueIndex + 1);
                    i2++;
                }
            }

            return ThinkSelectCardIdAiWorks(aiData, i2);
        }

        /// <summary>
        /// Ranks the filled aiWorks rows. AIType None picks a random row. Otherwise the highest
        /// GetDiceScore wins, and ties keep the earlier row. When two dice cannot be rolled, only
        /// cards whose highest dice value is at most 6 are tried first; all rows are tried only if
        /// that pass found no id. Returns 0 when there are no rows.
        /// </summary>
        private ulong ThinkSelectCardIdAiWorks(AIData aiData, int aiWorkCount) {
            ulong resultBattleCardId = 0;
            int maxDiceScore = int.MinValue;
            bool can1 = game.CanPlayerRollDices(playerIndex, 1);
            bool can2 = game.CanPlayerRollDices(playerIndex, 2);

            if (aiData.AIType == PlayerAiType.None && aiWorkCount > 0) {
                return (ulong)aiWorks[game.RandomInt(0, aiWorkCount), (int)AiWorksIndex.BattleCardId].Int;
            }

            if (!can2) {
                for (int i = 0; i < aiWorkCount; i++) {
                    // DiceValueMax - 1 < 6 keeps cards whose range ends at 6 or lower.
                    if (aiWorks[i, (int)AiWorksIndex.DiceValueMax] - 1 < 6) {
                        int index = GetDiceScore(aiData, i);
                        if (maxDiceScore < index) {
                            maxDiceScore = index;
                            resultBattleCardId = (ulong)aiWorks[i, (int)AiWorksIndex.BattleCardId].Int;
                        }
                    }
                }
            }
            // maxDiceScore carries over from the first pass, but that pass found nothing when this
            // loop runs after it, so the value is still int.MinValue.
            if (can2 || resultBattleCardId == 0) {
                for (int i = 0; i < aiWorkCount; i++) {
                    int index = GetDiceScore(aiData, i);
                    if (maxDiceScore < index) {
                        maxDiceScore = index;
                        resultBattleCardId = (ulong)aiWorks[i, (int)AiWorksIndex.BattleCardId].Int;
                    }
                }
            }
            return resultBattleCardId;
        }

        /// <summary>
        /// Scores aiWorks row dice by AI type. EarnMoney uses (price + income) × (placeScore + 10)
        /// / 10; price 300, income 100 and score 20 give 400 × 3 = 1200. BuyLand uses price +
        /// income. Conserve uses (price + income + 500) / 500 × placeScore; 300 + 200 and 20 give 2
        /// × 20 = 40. Hinder uses placeScore alone. Random gives 0, so the first row wins. Any
        /// other type follows the EarnMoney form with 20 in place of 10.
        /// </summary>
        private int GetDiceScore(AIData aiData, int dice) {
            int i = dice;
            int resultDiceScore = 0;
            
            switch (aiData.AIType) {
            case PlayerAiType.EarnMoney: {
                    Fixed tempDiceScore = (aiWorks[i, (int)AiWorksIndex.CardPrice] + aiWorks[i, (int)AiWorksIndex.CardIncome]) *
                                                ((aiWorks[i, (int)AiWorksIndex.PlaceScore] + 10) / 10);
                    resultDiceScore = tempDiceScore.Int;
                }
                break;
            case PlayerAiType.BuyLand: {
                    Fixed tempDiceScore = (aiWorks[i, (int)AiWorksIndex.CardPrice] + aiWorks[i, (int)AiWorksIndex.CardIncome]);
                    resultDiceScore = tempDiceScore.Int;
                }
                break;
            case PlayerAiType.Conserve: {
                    Fixed tempDiceScore = (aiWorks[i, (int)AiWorksIndex.CardPrice] + aiWorks[i, (int)AiWorksIndex.CardIncome] + 500) /
                                                    500 * aiWorks[i, (int)AiWorksIndex.PlaceScore];
                    resultDiceScore = tempDiceScore.Int;
                }
                break;
            case PlayerAiType.Hinder: {
                    resultDiceScore = aiWorks[i, (int)AiWorksIndex.PlaceScore].Int;
                }
                break;
            case PlayerAiType.Random: {
                }
                break;
            default: {
                    resultDiceScore = ((aiWorks[i, (int)AiWorksIndex.CardPrice] + aiWorks[i, (int)AiWorksIndex.CardIncome]) *
                                                    ((aiWorks[i, (int)AiWorksIndex.PlaceScore] + 20) / 20)).Int;
                }
                break;
            }

            return resultDiceScore;
        }

        /// <summary>
        /// Placement score of a card over its dice range: the best GetWeightingPoint over every
        /// cell of columns diceIndexMin - 1 to diceIndexMax - 1. It is floored at 0 because
        /// resultScore starts there. A bonus is added when the hand holds at least as many
        /// overlapping cards as there are spots left for the last of them: 2 when overwriting is
        /// allowed, 8 when not. 20 is taken off when one die cannot be rolled and the range ends at
        /// total 1 after the offset.
        /// </summary>
        private int ThinkSetCardPlaceScore(AIData aiData, ulong setBattleCardId, int diceIndexMin, int diceIndexMax) {
            int resultScore = 0;
            int sameNumCount = 0;
            for (int diceIndex = diceIndexMin - 1; 
                diceIndex <= diceIndexMax - 1; diceIndex++) {
                for (int row = 0; row < GetMapRow(); row++) {
                    int point = GetWeightingPoint(aiData, playerIndex, new Location(diceIndex, row), setBattleCardId);
                    if (point > resultScore) {
                        resultScore = point;
                    }
                }
            }

            PlayerViewModel player = GetPlayer(playerIndex);
            ulong battleCardId = 0;
            ulong sameNumberBattleCardId = 0;

            for (int i = 0; i < GetPlayerCardsCount(playerIndex); i++) {
                battleCardId = GetPlayerCard(playerIndex, i);
                int min = GetDiceValueMin(battleCardId);
                int max = GetDiceValueMax(battleCardId);
                // A hand card overlaps when its range contains either end of the new card's range.
                // When called from ThinkActivatingPlayerCard, the candidate is itself in the hand
                // and counts too.
                if ((min <= diceIndexMin && diceIndexMin <= max) || (min <= diceIndexMax && diceIndexMax <= max)) {
                    sameNumberBattleCardId = battleCardId;
                    sameNumCount++;
                }
            }
            // sameNumberBattleCardId is the last overlapping hand card. When LastCanSetLocation
            // returns -1 for missing card data, the count test passes.
            if (sameNumCount >= LastCanSetLocation(aiData, sameNumberBattleCardId)) {
                resultScore += aiData.EnableFacilityOverwrite ? 2 : 8;
            }
            if (!game.CanPlayerRollDices(playerIndex, 1) && (diceIndexMax + GetDiceValueOffset()) == 1 ) {
                resultScore -= 20;
            }
            return resultScore;
        }

        /// <summary>
        /// Counts the cells in a card's dice range where CanPlaceOnLocation accepts it. With
        /// overwriting allowed, a cell counts when its total price fits the player's coins. Without
        /// it, a cell counts only when the total price equals the card's own price. Returns -1 when
        /// the card has no data.
        /// </summary>
        private int LastCanSetLocation(AIData aiData, ulong battleCardId) {
            if (GetBattleCardData(battleCardId) == null) {
                return -1;
            }
            int num = 0;

            for (int value = GetDiceValueMin(battleCardId); value <= GetDiceValueMax(battleCardId); value++) {
                for (int row = 0; row < GetMapRow(); row++) {
                    int price = 0;
                    Location loc = new Location(value - 1,row);
                    if (CanPlaceOnLocation(playerIndex,battleCardId, loc, ref price)) {
                        if (aiData.EnableFacilityOverwrite) {
                            if(price <= GetPlayerCoin(playerIndex)) {
                                num++;
                            }
                        }
                        else if(price == GetCardPrice(battleCardId)) {
                            num++;
                        }
                    }
                }
            }
            return num;
        }

        /// <summary>
        /// Returns the cell to place a card at: the highest GetWeightingPoint among cells in its
        /// dice range that CanPlaceOnLocation accepts and the player can pay for. The cells the
        /// card spans, its width going right, must hold no teammate card, landmark or blocked cell.
        /// Without overwriting, every spanned cell must also be free. If no cell qualifies, the
        /// stage's GetPlaceableLocation is used. An invalid player or card gives InvalidLocation.
        /// </summary>
        public Location ThinkActivatingPlayerCardLocation(AIData aiData, ulong battleCardId) {
            if (playerIndex < 0 || !BattleContext.IsValidBattleCardId(battleCardId)) {
                return Location.InvalidLocation;
            }
            int resultMaxWeight = int.MinValue;
            Location resultLocation = Location.InvalidLocation;
            Location validLocation = Location.InvalidLocation;
            BattleCardViewModel cardData = GetBattleCardData(battleCardId);
            if (cardData != null) {
                for (int diceValue = GetDiceValueMin(battleCardId) - 1; diceValue < GetDiceValueMax(battleCardId); diceValue++) {
                    for (int row = 0; row < GetMapRow(); row++) {
                        Location checkingLocation = new Location(diceValue, row);
                        bool flag = true;

                        if (!aiData.EnableFacilityOverwrite) {
                            // search for all spaces //
                            for (int i = 0; i < cardData.Battle.Width; i++) {
                                if (!IsFreeSpace(checkingLocation + new Location(i, 0))) {
                                    flag = false;
                                }
                            }
                        }

                        // creditCheck //
                        int price = 0;
                        if (CanPlaceOnLocation(playerIndex, battleCardId, checkingLocation, ref price)) {
                            // Cells the player cannot pay for are skipped before the weight is
                            // computed.
                            if (GetPlayerCoin(playerIndex) < price) {
                                continue;
                            }

                            // flag check //
                            for (int i = 0; i < cardData.Battle.Width; i++) {
                                int index = GetLocationPlayerIndex(checkingLocation + new Location(i, 0));
                                if (IsSameTeam(index, playerIndex) || IsLandmark(checkingLocation + new Location(i, 0))
                                    || IsBlockActivatingEffect(checkingLocation + new Location(i, 0))
                                    ) {
                                    flag = false;
                                }
                            }
                            int weight = GetWeightingPoint(aiData, playerIndex, checkingLocation, battleCardId);
                            // flag also carries the free-space check made earlier when overwriting
                            // is off. Ties keep the first cell found.
                            if (flag && weight > resultMaxWeight) {
                                resultLocation = checkingLocation;
                                resultMaxWeight = weight;
                            }
                        }
                    }
                }
            }
            validLocation = resultLocation;
            // Fallback when no scored cell qualified: the stage's own choice, which may also be
            // invalid.
            if (validLocation == Location.InvalidLocation) {
                validLocation = GetPlaceableLocation(battleCardId);
            }

            return validLocation;
        }
        #endregion

        #region diceCalculations

        /// <summary>
        /// Income stored in the player's own dice simulation for diceValue, or 0 when diceValue - 1
        /// is not a valid dice index.
        /// </summary>
        private int GetSimulationPoint(AIData aiData, int player, int diceValue) {
            if (!game.IsValidDiceValueIndex(diceValue - 1)) {
                return 0;
            }
            return GetPlayer(player).DiceSimulations[player].DiceValues[diceValue].Income;
        }

        private Fixed GetExpectedPoint(AIData aiData, int diceNum) {
            return GetExpectedPoint(aiData, playerIndex, diceNum);
        }

        /// <summary>
        /// Expected income from rolling diceNum dice. For each total from diceNum to 6 × diceNum,
        /// the table probability of that total is multiplied by the simulated income at total +
        /// offset. Shifted totals outside 1 to 12 are skipped. With one die, no offset and income
        /// 600 at every total, six terms of 600 × 1/6 sum to 600. diceNum must be 1 or 2 to index
        /// the table.
        /// </summary>
        private Fixed GetExpectedPoint(AIData aiData, int PlayerIndex, int diceNum) {
            int offset = GetDiceValueOffset();
            Fixed[] table = DiceValueRatePermilTable[diceNum];
            Fixed result = Fixed.Zero;

            int j = diceNum;
            for (int i = diceNum * 6, count = j; count <= i; count++) {
                int diceValue = count + offset;

                if (diceValue < 1 || diceValue > 12) {
                    continue;
                }

                // The probability is read at the unshifted total, while the income is read at the
                // shifted one.
                Fixed rate = table[count];

                result += GetSimulationPoint(aiData,PlayerIndex, diceValue) * rate;
            }
            return result;
        }
        #endregion

        #region card placement
        /// <summary>
        /// Placement weight of a cell for PlayerIndex, starting at 10. If the cell already holds a
        /// card and the AI type is not None, every cell that card spans is checked, and either an
        /// overwrite is refused or its cost and value are added. If battleCardId names the card
        /// being placed, peripheral income effects at the cell and the card's own peripheral effect
        /// adjust the weight. Edge penalties, two-dice odds on wide maps and neighbour patterns are
        /// then added.
        /// </summary>
        private int GetWeightingPoint(AIData aiData, int PlayerIndex, Location loc, ulong battleCardId = 0) {
            int weight = 10; // 10 is default //


            BattleCardViewModel cardData = GetBattleCardData(loc);
            if (cardData != null) {
                // set card to location //

                int width = cardData.Battle.Width;

                if(aiData.AIType != PlayerAiType.None) {

                    for(int x = 0; x < width; x++) {
                        Location switching = new Location(x, 0);
                        PlacementInfo placement = GetBattleCardInfo(loc + switching);
                        // A landmark, a cell blocked by a peripheral effect, a teammate's card, or
                        // a rule against overwriting each make the cell unusable, reported as -1.
                        if (!IsFreeSpace(loc + switching) && placement != null) {
                            if (IsLandmark(loc + switching)) {
                                return -1;
                            }
                            // block activating effect //
                            if (IsBlockActivatingEffect(loc + switching)) {
                                return -1;
                            }
                            if (IsSameTeam(placement.PlayerIndex, PlayerIndex)) {
                                return -1;
                            }
                            if (!aiData.EnableFacilityOverwrite) {
                                return -1;
                            }
                            // Overwriting costs 1 for the Hinder type and 7 otherwise.
                            if (IsHinderAi(aiData)) {
                                weight--;
                            }
                            else {
                                weight -= 7;
                            }

                            int placedPlayerIndex = GetLocationPlayerIndex(loc + switching);
                            // The cell's value for its current owner is taken with AIData.None and
                            // card id 0, so the card block is skipped; a seventh of it is added,
                            // plus half the combo count.
                            int locationWorkScore = GetWeightingPoint(AIData.None, placedPlayerIndex, loc + switching, 0);
                            weight += aiData.EnableFacilityOverwrite ? (locationWorkScore / 7) : 0;

                            int comboCount = GetComboCount(loc + switching);
                            weight += aiData.EnableFacilityOverwrite ? (comboCount / 2) : 0;

                            // Income of the cell's column for its owner, both when the AI player
                            // rolls and when the owner rolls, from saved simulations. If the
                            // larger exceeds 1200, 12 is added, or 4 without overwriting.
                            int income1 = GetBuildingIncome(placedPlayerIndex, PlayerIndex, (loc + switching).DiceValueIndex);
                            int income2 = GetBuildingIncome(placedPlayerIndex, placedPlayerIndex, (loc + switching).DiceValueIndex);
                            int maxIncome = Mathf.Max(income1, income2);

                            weight += (maxIncome > 1200) ? (aiData.EnableFacilityOverwrite ? 12 : 4) : 0;

                            // This handles an owner who is in reach but cannot yet pay for the
                            // cheapest inactive landmark. If their coins plus this card's buyout
                            // price plus 250 would cover it, the cell is refused with -1; with
                            // price 2200, coins 1500 and buyout 500, 2250 ≥ 2200 gives -1.
                            // Otherwise the cell earns 25 (3 without overwriting) when its dice
                            // value is one of their reached totals.
                            bool isReach = IsPlayerReach(placedPlayerIndex);
                            if (isReach) {
                                int buyOutPrice = GetBattleBuyoutPrice(GetBattleCardId(loc + switching));
                                int price = game.GetCheapestInactiveLandmark().BattlePrice;
                                if (price > GetPlayerCoin(placedPlayerIndex)) {
                                    if (price <= (GetPlayerCoin(placedPlayerIndex) + buyOutPrice) + 250) {
                                        return -1;
                                    }
                                    else if (IsPlayerTargetDiceValueReach(placedPlayerIndex, (loc + switching).DiceValue)) {
                                        weight += aiData.EnableFacilityOverwrite ? 25 : 3;
                                    }
                                }

                            }
                        }
                    }
                }
            }
            if (battleCardId != 0) {
                CardViewModel targetCardData = GetBattleCardData(battleCardId);

                // peripheral effect percent of category //

                Fixed categoryPeripheralPercentCalcResult = GetIncomePeripheralEffectPercentOfCardCategory(loc, targetCardData.Category);
                Fixed cardTypePeripheralPercentCalcResult = GetIncomePeripheralEffectPercentOfCardType(loc, targetCardData.Type);
                
                // The summed category and type percentages from surrounding effects at the cell
                // decide this adjustment: a net gain adds 20 and a net loss takes 15.
                if(categoryPeripheralPercentCalcResult + cardTypePeripheralPercentCalcResult > 0) {
                    weight += 20;
                }
                else if(categoryPeripheralPercentCalcResult + cardTypePeripheralPercentCalcResult < 0) {
                    weight -= 15;
                }
                
                // For a card that itself boosts neighbours, its first effect value is the bonus
                // and its Types or Categories list names whom it affects. The checks record
                // whether any matching card of a teammate, and of a non-teammate, sits inside its
                // area.
                if(targetCardData.Battle.Effect != null && targetCardData.Battle.Effect.PeripheralEffect != CardPeripheralEffect.None) {
                    CardPeripheralEffectArea effectArea = targetCardData.Battle.Effect.PeripheralEffectArea;

                    int calcValueSum = 0;
                    List<CardType> cardTypes = new List<CardType>();
                    if(targetCardData.Battle.Effect.PeripheralEffect == CardPeripheralEffect.IncomeBonusOfCardType) {
                        calcValueSum = targetCardData.Battle.EffectParam.Values[0];
                        for (int i = 0; i < targetCardData.Battle.EffectParam.Types.Length; i++) {
                            cardTypes.Add(targetCardData.Battle.EffectParam.Types[i]);
                        }
                    }

                    List<CardCategory> cardCategories = new List<CardCategory>();
                    if(targetCardData.Battle.Effect.PeripheralEffect == CardPeripheralEffect.IncomeBonusOfCardCategory) {
                        calcValueSum = targetCardData.Battle.EffectParam.Values[0];
                        for (int i = 0; i < targetCardData.Battle.EffectParam.Categories.Length; i++) {
                            cardCategories.Add(targetCardData.Battle.EffectParam.Categories[i]);
                        }
                    }

                    bool allyCardCheck = false;
                    bool enemyCardCheck = false;
                    for (int i = 0; i < cardTypes.Count; i++) {
                        if(GetMachCardEffectArea(PlayerIndex, false, loc, effectArea, cardTypes[i]) > 0) {
                            allyCardCheck = true;
                        }
                        if (GetMachCardEffectArea(PlayerIndex, true, loc, effectArea, cardTypes[i]) > 0) {
                            enemyCardCheck = true;
                        }

                    }
                    for (int i = 0; i < cardCategories.Count; i++) {
                        if(GetMachCardEffectArea(PlayerIndex, false, loc, effectArea, cardCategories[i]) > 0) {
                            allyCardCheck = true;
                        }
                        if(GetMachCardEffectArea(PlayerIndex, true, loc, effectArea, cardCategories[i]) > 0) {
                            enemyCardCheck = true;
                        }
                    }
                    // A positive bonus favours cells near matching allied cards (+25) and away
                    // from enemy ones (-12). A negative bonus turns this around: -8 near allies
                    // and +15 near enemies.
                    if (calcValueSum > 0) {
                        if(allyCardCheck) {
                            weight += 25;
                        }
                        if (enemyCardCheck) {
                            weight -= 12;
                        }
                    }
                    else if(calcValueSum < 0) {
                        if (allyCardCheck) {
                            weight -= 8;
                        }
                        if (enemyCardCheck) {
                            weight += 15;
                        }
                    }
                }
            }

            // Edge columns and edge rows each cost 1, so a corner costs 2.
            if (loc.DiceValueIndex == 0 || loc.DiceValueIndex == GetMapWidth() - 1) {
                weight -= 1;
            }
            if (loc.RowIndex == 0 || loc.RowIndex == GetMapRow() - 1) {
                weight -= 1;
            }


            // On maps wider than 6 columns, the two-dice odds of the cell's total add 3 per way of
            // rolling it. Total 7 has 6 ways of 36, so it adds 6 × 3 = 18. Totals outside 1 to 12
            // add nothing.
            if (GetMapWidth() > 6) {
                int diceValue = loc.DiceValue + GetDiceValueOffset();
                if (diceValue >= 1 && diceValue <= 12) {
                    Fixed diceChance = DiceValueRatePermilTable[2][diceValue];
                    weight += (diceChance * 36).Int * 3;
                }
            }

            // The four orthogonal neighbours add their GetWeightingAPoint value.
            weight += GetWeightingAPoint(aiData, loc + new Location(-1, 0), false);
            weight += GetWeightingAPoint(aiData, loc + new Location(1, 0), false);
            weight += GetWeightingAPoint(aiData, loc + new Location(0, -1), false);
            weight += GetWeightingAPoint(aiData, loc + new Location(0, 1), false);

            // Owners of the left, right, row -1 and row +1 neighbours, with -1 for free cells.
            // These four values are reused by the pattern tests below.
            int PlayerIndex7 = GetLocationPlayerIndex(loc + new Location(-1, 0));
            int PlayerIndex8 = GetLocationPlayerIndex(loc + new Location(1, 0));
            int PlayerIndex9 = GetLocationPlayerIndex(loc + new Location(0, -1));
            int PlayerIndex10 = GetLocationPlayerIndex(loc + new Location(0, 1));

            // A diagonal neighbour counts at the slanting rate only when it and the two orthogonal
            // owners tested with it all equal PlayerIndex.
            if (GetLocationPlayerIndex(loc + new Location(-1, -1)) == PlayerIndex && PlayerIndex10 == PlayerIndex && PlayerIndex7 == PlayerIndex) {
                weight += GetWeightingAPoint(aiData, loc + new Location(-1, -1), true);
            }

            if (GetLocationPlayerIndex(loc + new Location(1, -1)) == PlayerIndex && PlayerIndex10 == PlayerIndex && PlayerIndex8 == PlayerIndex) {
                weight += GetWeightingAPoint(aiData, loc + new Location(1, -1), true);
            }

            if (GetLocationPlayerIndex(loc + new Location(-1, 1)) == PlayerIndex && PlayerIndex9 == PlayerIndex && PlayerIndex7 == PlayerIndex) {
                weight += GetWeightingAPoint(aiData, loc + new Location(-1, 1), true);
            }

            if (GetLocationPlayerIndex(loc + new Location(1, 1)) == PlayerIndex && PlayerIndex9 == PlayerIndex && PlayerIndex8 == PlayerIndex) {
                weight += GetWeightingAPoint(aiData, loc + new Location(1, 1), true);
            }

            // When a horizontal and a vertical neighbour share a team and the diagonal tested with
            // them has a different owner, 6 is added (3 for Hinder) if that team is PlayerIndex's.
            // Otherwise 2 is added (6 for Hinder).
            if (IsSameTeam(PlayerIndex7, PlayerIndex10) && PlayerIndex7 != GetLocationPlayerIndex(loc + new Location(-1, -1))) {
                if (IsSameTeam(PlayerIndex, PlayerIndex7)) {
                    weight += IsHinderAi(aiData) ? 3 : 6;
                }
                else {
                    weight += IsHinderAi(aiData) ? 6 : 2;
                }
            }

            if (IsSameTeam(PlayerIndex8, PlayerIndex10) && PlayerIndex8 != GetLocationPlayerIndex(loc + new Location(1, -1))) {
                if (IsSameTeam(PlayerIndex, PlayerIndex8)) {
                    weight += IsHinderAi(aiData) ? 3 : 6;
                }
                else {
                    weight += IsHinderAi(aiData) ? 6 : 2;
                }
            }

            if (IsSameTeam(PlayerIndex7, PlayerIndex9) && PlayerIndex7 != GetLocationPlayerIndex(loc + new Location(-1, 1))) {
                if (IsSameTeam(PlayerIndex, PlayerIndex7)) {
                    weight += IsHinderAi(aiData) ? 3 : 6;
                }
                else {
                    weight += IsHinderAi(aiData) ? 6 : 2;
                }
            }

            if (IsSameTeam(PlayerIndex8, PlayerIndex9) && PlayerIndex8 != GetLocationPlayerIndex(loc + new Location(1, 1))) {
                if (IsSameTeam(PlayerIndex, PlayerIndex8)) {
                    weight += IsHinderAi(aiData) ? 3 : 6;
                }
                else {
                    weight += IsHinderAi(aiData) ? 6 : 2;
                }
            }

            // Opposite neighbours of one team, left with right or the two vertical ones, add 8 (3
            // for Hinder) when that team is PlayerIndex's, and 2 (6 for Hinder) otherwise.
            if (IsSameTeam(PlayerIndex7, PlayerIndex8)) {
                if (IsSameTeam(PlayerIndex, PlayerIndex7)) {
                    weight += IsHinderAi(aiData) ? 3 : 8;
                }
                else {
                    weight += IsHinderAi(aiData) ? 6 : 2;
                }
            }

            if (IsSameTeam(PlayerIndex10, PlayerIndex9)) {
                if (IsSameTeam(PlayerIndex, PlayerIndex10)) {
                    weight += IsHinderAi(aiData) ? 3 : 8;
                }
                else {
                    weight += IsHinderAi(aiData) ? 6 : 2;
                }
            }

            // A same-team card two columns away adds 2. Without overwriting, this applies only
            // when the cell between is free.
            if (IsSameTeam(PlayerIndex, GetLocationPlayerIndex(loc + new Location(-2, 0)))) {
                if (aiData.EnableFacilityOverwrite || (!aiData.EnableFacilityOverwrite && IsFreeSpace(loc + new Location(-1, 0)))) {
                    weight += 2;
                }
            }

            if (IsSameTeam(PlayerIndex, GetLocationPlayerIndex(loc + new Location(2, 0)))) {
                if (aiData.EnableFacilityOverwrite || (!aiData.EnableFacilityOverwrite && IsFreeSpace(loc + new Location(1, 0)))) {
                    weight += 2;
                }
            }
            return weight;
        }

        /// <summary>
        /// Category-only form: CardType.None is passed so only the category filter counts.
        /// </summary>
        private int GetMachCardEffectArea(int player, bool isEnemy, Location loc, CardPeripheralEffectArea area, CardCategory cate) {
            return GetMachCardEffectArea(player, isEnemy, loc, area, CardType.None, cate);
        }

        /// <summary>
        /// Counts the cells around loc that hold a card of the given type or category on the chosen
        /// side. Adjacent checks the four orthogonal cells, and Surroundings adds the four
        /// diagonals. One filter therefore gives at most 4 or 8, and type and category together at
        /// most 16. Returns 0 when area is None or both filters are None.
        /// </summary>
        private int GetMachCardEffectArea(int player, bool isEnemy, Location loc, CardPeripheralEffectArea area, CardType type, CardCategory cate = 0) {
            if(type == CardType.None && cate == CardCategory.None) {
                return 0;
            }

            if(area == CardPeripheralEffectArea.None) {
                return 0;
            }
            int num = 0;

            if(type != CardType.None) {
                if(area == CardPeripheralEffectArea.Adjacent || area == CardPeripheralEffectArea.Surroundings) {
                    num += GetLocationCardTypeEquals(player, isEnemy, loc + new Location(1, 0), type) ? 1 : 0;
                    num += GetLocationCardTypeEquals(player, isEnemy, loc + new Location(-1, 0), type) ? 1 : 0;
                    num += GetLocationCardTypeEquals(player, isEnemy, loc + new Location(0, 1), type) ? 1 : 0;
                    num += GetLocationCardTypeEquals(player, isEnemy, loc + new Location(0, -1), type) ? 1 : 0;
                }
                if(area == CardPeripheralEffectArea.Surroundings) {
                    num += GetLocationCardTypeEquals(player, isEnemy, loc + new Location(1, 1), type) ? 1 : 0;
                    num += GetLocationCardTypeEquals(player, isEnemy, loc + new Location(-1, 1), type) ? 1 : 0;
                    num += GetLocationCardTypeEquals(player, isEnemy, loc + new Location(-1, -1), type) ? 1 : 0;
                    num += GetLocationCardTypeEquals(player, isEnemy, loc + new Location(1, -1), type) ? 1 : 0;
                }
            }

            if(cate != CardCategory.None) {
                if(area == CardPeripheralEffectArea.Adjacent || area == CardPeripheralEffectArea.Surroundings) {
                    num += GetLocationCardCategoryEquals(player, isEnemy, loc + new Location(1, 0), cate) ? 1 : 0;
                    num += GetLocationCardCategoryEquals(player, isEnemy, loc + new Location(-1, 0), cate) ? 1 : 0;
                    num += GetLocationCardCategoryEquals(player, isEnemy, loc + new Location(0, 1), cate) ? 1 : 0;
                    num += GetLocationCardCategoryEquals(player, isEnemy, loc + new Location(0, -1), cate) ? 1 : 0;
                }
                if (area == CardPeripheralEffectArea.Surroundings) {
                    num += GetLocationCardCategoryEquals(player, isEnemy, loc + new Location(1, 1), cate) ? 1 : 0;
                    num += GetLocationCardCategoryEquals(player, isEnemy, loc + new Location(-1, 1), cate) ? 1 : 0;
                    num += GetLocationCardCategoryEquals(player, isEnemy, loc + new Location(-1, -1), cate) ? 1 : 0;
                    num += GetLocationCardCategoryEquals(player, isEnemy, loc + new Location(1, -1), cate) ? 1 : 0;
                }
            }


            return num;
        }

        private bool GetLocationCardTypeEquals(int playerindex, bool isEnemy, Location loc, CardType type) {
            if (!IsLocation(loc)) {
                return false;
            }

            BattleCardViewModel targetCardData = GetBattleCardData(loc);
            if (targetCardData == null) {
                return false;
            }
            if(targetCardData.Type == type) {
                bool result = IsSameTeam(playerindex, GetLocationPlayerIndex(loc));

                // Same team XOR isEnemy: a teammate's card matches when isEnemy is false, and a
                // card of another team matches when isEnemy is true.
                if(result ^ isEnemy) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Category version of the same test: on the map, holding a card of the category, with the
        /// team relation selected by isEnemy.
        /// </summary>
        private bool GetLocationCardCategoryEquals(int playerindex, bool isEnemy, Location loc, CardCategory cate) {
            if (!IsLocation(loc)) {
                return false;
            }

            BattleCardViewModel targetCardData = GetBattleCardData(loc);
            if (targetCardData == null) {
                return false;
            }
            if (targetCardData.Category == cate) {
                bool result = IsSameTeam(playerindex, GetLocationPlayerIndex(loc));

                if (result ^ isEnemy) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Value of a neighbouring cell to the AI's own player; 0 when it is off the map or free. A
        /// teammate's card adds its combo count × 3.5 orthogonally or × 2 diagonally, truncated, so
        /// combo 3 gives 10 or 6. Another player's card adds combo × 2, or × 1 diagonally, for the
        /// Hinder type, and a flat 1 for other types.
        /// </summary>
        private int GetWeightingAPoint(AIData aiData, Location loc, bool slanting) {
            int weight = 0;
            if (!IsLocation(loc)) {
                return 0;
            }
            if (!IsFreeSpace(loc)) {
                int index = GetLocationPlayerIndex(loc);
                if (IsSameTeam(playerIndex, index)) {
                    weight += (int)((slanting ? 2.0f : 3.5f) * GetComboCount(loc));
                }
                else if (index != playerIndex && index >= 0) {
                    if (aiData.AIType == PlayerAiType.Hinder) {
                        weight += (slanting ? 1 : 2) * GetComboCount(loc);
                    }
                    else {
                        weight += 1;
                    }
                }
            }
            return weight;
        }

        /// <summary>
        /// Colour weight of a card for this AI type and player count. AIType None or an invalid id
        /// gives One. Colours outside the four listed use column 0. Types other than EarnMoney,
        /// BuyLand, Conserve and Hinder get Zero. PlayerCount must be 2 to 4 to index the rows.
        /// </summary>
        private Fixed CardColorImportancePermil(AIData aiData, ulong battleCardId) {
            if (aiData.AIType == PlayerAiType.None || !BattleContext.IsValidBattleCardId(battleCardId)) {
                return Fixed.One;
            }
            CardType type = GetBattleCardData(battleCardId).Type;
            int importanceIndex = 0;
            switch (type) {
            case CardType.Blue: {
                    importanceIndex = 0;
                }
                break;
            case CardType.Green: {
                    importanceIndex = 1;
                }
                break;
            case CardType.Red: {
                    importanceIndex = 2;
                }
                break;
            case CardType.Purple: {
                    importanceIndex = 3;
                }
                break;
            }

            switch (aiData.AIType) {
            case PlayerAiType.EarnMoney:
            case PlayerAiType.BuyLand:
                // Rows run from two players at index 0 to four players at index 2.
                return ColorImportancePermil1[game.PlayerCount - 2, importanceIndex];
            case PlayerAiType.Conserve:
                return ColorImportancePermil2[game.PlayerCount - 2, importanceIndex];
            case PlayerAiType.Hinder:
                return ColorImportancePermil3[game.PlayerCount - 2, importanceIndex];
            }

            return Fixed.Zero;
        }

        /// <summary>
        /// A card is buyable when it has data, passes the same-card rule, has a placeable spot and
        /// costs no more than the player's coins. With overwriting allowed, the player-aware
        /// GetPlaceableLocation is used; without it, the form taking only the card.
        /// </summary>
        private bool CanBuyCard(AIData aiData, int PlayerIndex, ulong battleCardId) {
            CardViewModel card = GetBattleCardData(battleCardId);
            if (card == null) {
                return false;
            }
            // With DisablePlaceSameCard on, a non-landmark card whose Id is already placed
            // anywhere on the stage is refused.
            if (game.LandmarkEffect.DisablePlaceSameCard && !card.IsLandmarkCard) {
                if (game.Stage.GetPlacedCardCount(card.Id) > 0) {
                    return false;
                }
            }

            bool hasPlaceableLocation;
            if (aiData.EnableFacilityOverwrite) {
                // search something to place //
                hasPlaceableLocation = GetPlaceableLocation(PlayerIndex, battleCardId).IsValid;
            }
            else {
                // search vacated location to place //
                hasPlaceableLocation = GetPlaceableLocation(battleCardId).IsValid;
            }

            if (hasPlaceableLocation) {
                int price = GetCardPrice(battleCardId);
                if (price <= GetPlayerCoin(PlayerIndex)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Value of the card at loc, read from the AI's dice simulation for that column. Without
        /// income info for the row, it estimates (price + income) × colour weight × combo rate.
        /// With income info, it uses the simulated income plus price × (combo rate - 1) / 4, so a
        /// rate of 5 adds the full price. Free cells score 0, and the penalties below keep that at
        /// 0.
        /// </summary>
        private Fixed GetCardScorePermil(AIData aiData, Location loc, bool ignoreSuspended = false) {
            Fixed total = Fixed.Zero;
            if (!IsFreeSpace(loc)) {

                ulong battleCardId = GetBattleCardId(loc);
                // income //
                
                DiceValueSimulation simulation = game.GetPlayerDiceSimulation(playerIndex, loc.DiceValueIndex);

                // Each missing link, from the simulation to the row's entry, selects the estimate
                // instead of the simulated income.
                if (simulation == null || simulation.IncomeInfos == null || simulation.IncomeInfos[loc.RowIndex] == null) { // effect info doesn't exist //
                    total = (GetCardPrice(battleCardId) + GetCardIncome(battleCardId)) * CardColorImportancePermil(aiData, battleCardId) *
                            GetComboRatePermil(loc);
                }
                else { // income calculate //
                    int checkresult = 0;
                    if (simulation.IncomeInfos[loc.RowIndex] != null) {
                        checkresult = simulation.IncomeInfos[loc.RowIndex].CalcEffectedIncome(ignoreSuspended);
                    }
                    total = checkresult + GetCardPrice(battleCardId) * ((GetComboRatePermil(loc) - 1) / 4);
                }
            }
            int diceValue = GetDiceValueOffset();
            bool can1 = game.CanPlayerRollDices(playerIndex, 1);
            if (!can1 && (loc.DiceValueIndex + diceValue) <= 1) {
                // When one die cannot be rolled and the column's shifted total is at most 1, the
                // value is scaled by FromPercent(20) for combos under 3 and FromPercent(80)
                // otherwise.
                total *= GetComboCount(loc) < 3 ? Fixed.FromPercent(20) : Fixed.FromPercent(80);
            }
            bool can2 = game.CanPlayerRollDices(playerIndex, 2);
            // When two dice cannot be rolled, columns above total 6 with combos under 3 are scaled
            // by FromPercent(70).
            if (!can2 && (loc.DiceValueIndex + diceValue) > 6 && GetComboCount(loc) < 3) {
                total *= Fixed.FromPercent(70);
            }
            return total;
        }
        #endregion
        #region prediction calculation

        /// <summary>
        /// Estimated chance that PlayerIndex ends at or below zero coins across every player's
        /// roll, after paying payCoin. The dice count comes from ThinkDiceNum for PlayerIndex.
        /// Returns -1 as soon as a needed simulation is missing.
        /// </summary>
        private Fixed GetBunkruptPermil(int PlayerIndex, int payCoin = 0) {
            Fixed rate = Fixed.Zero;
            for (int i = 0; i < game.PlayerCount; i++) {
                int diceNum = 0;
                diceNum = ThinkDiceNum(AIData.None, PlayerIndex);

                Fixed permilRate = Fixed.Zero;

                // Totals run from 1 to 6 × diceNum. The table gives 0 for totals that cannot be
                // rolled, such as 1 with two dice.
                for (int offset = 1; offset <= diceNum * 6; offset++) {
                    DiceValueSimulation simulation = game.GetPlayerDiceSimulation(i, PlayerIndex, offset);

                    if (simulation == null) {
                        return Fixed.FromInt(-1);
                    }

                    int income = simulation.Income;
                    int coin = simulation.Coins;

                    // A total counts when both hold: the simulated coins minus payCoin are at or
                    // below 0, and the current coins plus the simulated income are at or below 0.
                    if (coin - payCoin <= 0 && income + GetPlayerCoin(PlayerIndex) <= 0) {
                        permilRate += DiceValueRatePermilTable[diceNum][offset];
                    }
                }
                // Combines each roll's chance p as rate + (1 - rate) × p. Two rolls at 0.5 each
                // give 0.5 and then 0.75.
                rate += (Fixed.One - rate) * permilRate;
            }
            return rate;
        }

        /// <summary>
        /// Combines, over every other player, the table odds of totals for which PlayerIndex's
        /// expected income plus coins exceeds the price of the cheapest inactive landmark. Each is
        /// folded in as rate + (1 - rate) × p. Returns 0 when no inactive landmark is left.
        /// </summary>
        private Fixed GetRevolutionRatePermil(int PlayerIndex) {
            Fixed rate = Fixed.Zero;
            CardViewModel landmarkCard = GetCheapestInactiveLandmark();

            if (landmarkCard != null) {
                int landmarkCardPrice = landmarkCard.BattlePrice;

                for (int targetIndex = 0; targetIndex < game.PlayerCount; targetIndex++) {
                    if (targetIndex == PlayerIndex) {
                        continue;
                    }
                    int diceNum = 0;

                    diceNum = ThinkDiceNum(AIData.None, PlayerIndex);

                    Fixed permilRate = Fixed.Zero;

                    for (int offset = 0; offset < 6 * diceNum; offset++) {

                        Fixed expectedPoint = GetExpectedPoint(AIData.None, PlayerIndex, diceNum);
                        if (expectedPoint + GetPlayerCoin(PlayerIndex) > landmarkCardPrice) {
                            permilRate += DiceValueRatePermilTable[diceNum][offset];
                        }
                    }
                    rate += (Fixed.One - rate) * permilRate;
                }
            }
            return rate;
        }

        /// <summary>
        /// Situation score at one dice total, summed over every pair of simulations. A teammate's
        /// income adds, scaled by FromPercent(150) when it reaches. Others' income subtracts,
        /// scaled by FromPercent(75) when reaching and FromPercent(50) otherwise. The sum is then
        /// mapped toward 0 to 100 using the cheapest inactive landmark's price.
        /// </summary>
        private Fixed GetTauticalSituationDiceScorePermil(int PlayerIndex, int DiceIndex) {
            Fixed result = Fixed.Zero;

            for (int i = 0; i < game.PlayerCount; i++) {
                for (int j = 0; j < game.PlayerCount; j++) {
                    PlayerDiceSimulation simulations = game.Players[i].DiceSimulations[j];

                    int point = simulations.DiceValues[DiceIndex].Income;
                    if (IsSameTeam(j, PlayerIndex)) {
                        result += (simulations.DiceValues[DiceIndex].IsReach ? point * Fixed.FromPercent(150) : Fixed.FromInt(point));
                    }
                    else {
                        result -= (simulations.DiceValues[DiceIndex].IsReach ? point * Fixed.FromPercent(75) : point * Fixed.FromPercent(50));
                    }
                }
            }

            CardViewModel landmarkCard = GetCheapestInactiveLandmark();
            if (landmarkCard != null) {
                int landmarkPrice = landmarkCard.BattlePrice;
                // (sum + price) × 100 / (2 × price). With price 1000, a sum of 0 gives 50, +1000
                // gives 100 and -1000 gives 0.
                result = ((result + landmarkPrice) * Fixed.FromInt(100)) / (landmarkPrice * Fixed.FromInt(2));
            }
            // Clamped to 0..100 through integer parts, including when no landmark was left to
            // scale by.
            result = Fixed.FromInt(Mathf.Min(result.Int, 100));
            result = Fixed.FromInt(Mathf.Max(result.Int, 0));
            return result;
        }

        /// <summary>
        /// Sums situation scores over totals 1 to 6 × dice count and divides by num. num counts
        /// each total once, plus once more for each zero score under the bankrupt rule.
        /// </summary>
        private int GetTacticalSituation(int PlayerIndex)
        {
            Fixed resultdiceScorePermil = Fixed.Zero;

            int diceNum = ThinkDiceNum(AIData.None, PlayerIndex);

            Fixed[] diceScorePermiles = new Fixed[GetMapWidth()];

            string log = string.Empty;
            int num = 0;

            for (int i = 0; i < diceNum * 6; i++)
            {
                diceScorePermiles[i] = GetTauticalSituationDiceScorePermil(PlayerIndex, i + 1);
                resultdiceScorePermil += diceScorePermiles[i];

                if (IsBunkruptRule() && diceScorePermiles[i] == 0)
                {
                    num++;
                }
                log += " " + ((diceScorePermiles[i] - 50) * 2).Int;
                num++;
            }

            resultdiceScorePermil /= num;

            return resultdiceScorePermil.Int;
        }

        /// <summary>
        /// Average situation of the AI's team minus that of the opponents. The local playerIndex
        /// counts teammates and shadows the field, so the AI's own index is read as
        /// this.playerIndex.
        /// </summary>
        public int GetTacticalSituationScore()
        {
            int enemyScore = 0;
            int enemyIndex = 0;

            int playerScore = 0;
            int playerIndex = 0;

            for (int i = 0; i < game.PlayerCount; i++)
            {
                if (IsSameTeam(this.playerIndex, i))
                {
                    playerScore += GetTacticalSituation(i);
                    playerIndex++;
                    continue;
                }

                enemyScore += GetTacticalSituation(i);
                enemyIndex++;

            }

            int resultTacticalSituationScore = (playerScore / playerIndex) - (enemyScore / enemyIndex);

            return resultTacticalSituationScore;
        }

        #endregion
        #region item action

        // magic card //

        public bool ThinkIsUseMagicCard(AIData aiData) {
            // A magic card may be played only when magic use is enabled and the player model
            // reports a usable one.
            if (!aiData.EnableMagicCard) {
                return false;
            }
            return HasUsableMagicCard(playerIndex);
        }

        /// <summary>
        /// Counts placed buildings whose colour equals the first type in the card's effect
        /// parameters. The count is taken once for each player on the side chosen by isEnemy, which
        /// means teammates of PlayerIndex when it is false.
        /// </summary>
        private int GetMagicEffectColorCount(ulong battleCardid, int PlayerIndex, bool isEnemy = false) {
            BattleCardViewModel card = GetBattleCardData(battleCardid);
            int count = 0;
            for (int targetPlayerIndex = 0; targetPlayerIndex < game.PlayerCount; targetPlayerIndex++) {
                if (IsSameTeam(PlayerIndex, targetPlayerIndex) == !isEnemy) {
                    List<BattleCardViewModel> cardList = GetPlayerBuildingList(PlayerIndex);
                    for (int i = 0; i < cardList.Count; i++) {
                        CardType type = cardList[i].Type;
                        if (type == card.Battle.EffectParam.Types[0]) {
                            count++;
                        }
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Returns the id of the first usable magic card, in drawn order, whose trigger conditions
        /// all hold, with its targets written to option and option1. Returns 0 when magic is off,
        /// nothing is usable, nothing triggers, or target selection fails.
        /// </summary>
        public ulong ThinkUseMagicCard(AIData aiData, out int option, out int option1) {
            option = 0;
            option1 = 0;

            if (!aiData.EnableMagicCard) {
                return 0;
            }

            ulong cardId = 0;
            if (!HasUsableMagicCard(playerIndex))
            {
                return 0;
            }
            List<ulong> usableCardIdList = GetUsableMagicCards();
            if (usableCardIdList.Count <= 0)
            {
                return 0;
            }
            for (int i = 0; i < usableCardIdList.Count; i++)
            {
                BattleCardViewModel targetCard = GetBattleCardData(usableCardIdList[i]);
                if (targetCard == null)
                {
                    continue;
                }
                cardId = targetCard.UniqueId;
                if (CheckMagicCardTriggers(targetCard.MagicCardTrigger))
                {
                    break;
                }
                // Reset so that a card which failed its trigger is not returned when the loop ends
                // without a break.
                cardId = 0;
            }

            if (cardId != 0) {
                if(!GetMagicTargetOption(aiData, cardId, out option, out option1)) {
                    cardId = 0;
                }
            }
            return cardId;
        }
        
        /// <summary>
        /// Every condition must hold. A card with no condition list always triggers.
        /// </summary>
        private bool CheckMagicCardTriggers(MagicCardTriggerData triggerData
            )
        {
            if (triggerData.Conditions == null)
            {
                return true;
            }
            for (int i = 0; i < triggerData.Conditions.Length; i++)
            {
                if (!CheckMagicCardTrigger(triggerData.Conditions[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Evaluates one trigger condition, with thresholds taken from Params[0] and compared
        /// inclusively. Enemy-team conditions hold when any living player of another team meets the
        /// threshold, and team counts add up living teammates. None always holds and NotUse never
        /// does. MyFacilityCountOver and unknown types fall through to false.
        /// </summary>
        private bool CheckMagicCardTrigger(MagicCardTriggerCondition condition)
        {
            switch (condition.Condition)
            {
                case MagicCardTriggerConditionType.None:
                    {
                        return true;
                    }
                default:
                    break;
                case MagicCardTriggerConditionType.NotUse:
                    {
                        return false;
                    }
                case MagicCardTriggerConditionType.EnemyTeamReach:
                    {
                        for (int i = 0; i < game.PlayerCount; i++)
                        {
                            if (IsSameTeam(playerIndex, i))
                            {
                                continue;
                            }
                            bool isReach = IsPlayerReach(i);
                            if (isReach)
                            {
                                return true;
                            }
                        }
                    }
                    break;
                case MagicCardTriggerConditionType.MyReach:
                    {
                        bool isReach = IsPlayerReach(playerIndex);
                        return isReach;
                    }
                case MagicCardTriggerConditionType.EnableBankrupt:
                    {
                        bool isEnabled = IsBunkruptRule();
                        return isEnabled;
                    }
                case MagicCardTriggerConditionType.DisableBankrupt:
                    {
                        bool isDisabled = !IsBunkruptRule();
                        return isDisabled;
                    }
                case MagicCardTriggerConditionType.MyHandCardCountOver:
                    {
                        int targetCount = condition.Params[0];
                        int handCardsCount = GetPlayerCardsCount(playerIndex);
                        return handCardsCount >= targetCount;
                    }
                case MagicCardTriggerConditionType.MyHandCardCountUnder:
                    {
                        int targetCount = condition.Params[0];
                        int handCardsCount = GetPlayerCardsCount(playerIndex);
                        return handCardsCount <= targetCount;
                    }
                case MagicCardTriggerConditionType.EnemyTeamHandCardCountOver:
                    {
                        for (int i = 0; i < game.PlayerCount; i++)
                        {
                            if (IsSameTeam(playerIndex, i) || !IsPlayerAlive(i))
                            {
                                continue;
                            }
                            int targetCount = condition.Params[0];
                            int handCardsCount = GetPlayerCardsCount(i);
                            if (handCardsCount >= targetCount)
                            {
                                return true;
                            }
                        }
                    }
                    break;
                case MagicCardTriggerConditionType.EnemyTeamHandCardCountUnder:
                    {
                        for (int i = 0; i < game.PlayerCount; i++)
                        {
                            if (IsSameTeam(playerIndex, i) || !IsPlayerAlive(i))
                            {
                                continue;
                            }
                            int targetCount = condition.Params[0];
                            int handCardsCount = GetPlayerCardsCount(i);
                            if (handCardsCount <= targetCount)
                            {
                                return true;
                            }
                        }
                    }
                    break;
                case MagicCardTriggerConditionType.MyCoinOver:
                    {
                        int targetCoin = condition.Params[0];
                        int coin = GetPlayerCoin(playerIndex);
                        return coin >= targetCoin;
                    }
                case MagicCardTriggerConditionType.MyCoinUnder:
                    {
                        int targetCoin = condition.Params[0];
                        int coin = GetPlayerCoin(playerIndex);
                        return coin <= targetCoin;
                    }
                case MagicCardTriggerConditionType.EnemyTeamCoinOver:
                    {
                        for (int i = 0; i < game.PlayerCount; i++)
                        {
                            if (IsSameTeam(playerIndex, i) || !IsPlayerAlive(i))
                            {
                                continue;
                            }
                            int targetCoin = condition.Params[0];
                            int coin = GetPlayerCoin(i);
                            if (coin >= targetCoin)
                            {
                                return true;
                            }
                        }
                    }
                    break;
                case MagicCardTriggerConditionType.EnemyTeamCoinUnder:
                    {
                        for (int i = 0; i < game.PlayerCount; i++)
                        {
                            if (IsSameTeam(playerIndex, i) || !IsPlayerAlive(i))
                            {
                                continue;
                            }
                            int targetCoin = condition.Params[0];
                            int coin = GetPlayerCoin(i);
                            if (coin <= targetCoin)
                            {
                                return true;
                            }
                        }
                    }
                    break;
                case MagicCardTriggerConditionType.MyTeamSuspendCountOver:
                    {
                        int suspentedCount = 0;
                        for (int i = 0; i < game.PlayerCount; i++)
                        {
                            if (!IsSameTeam(playerIndex, i) || !IsPlayerAlive(i))
                            {
                                continue;
                            }
                            suspentedCount += GetSuspendedCardCount(i);
                        }
                        int targetCount = condition.Params[0];
                        return suspentedCount >= targetCount;
                    }
                case MagicCardTriggerConditionType.RoundOver:
                    {
                        int targetRound = condition.Params[0];
                        return game.Round >= targetRound;
                    }
                case MagicCardTriggerConditionType.MyColorFacilityCountOver:
                    {
                        int targetCount = condition.Params[0];
                        int count = game.Stage.GetPlacedCardCount(this.playerIndex, condition.Color);
                        return count >= targetCount;
                    }
                case MagicCardTriggerConditionType.EnemyTeamColorFacilityCountOver:
                    {
                        int count = 0;
                        for (int i = 0; i < game.PlayerCount; i++)
                        {
                            if (IsSameTeam(playerIndex, i) || !IsPlayerAlive(i))
                            {
                                continue;
                            }
                            count += game.Stage.GetPlacedCardCount(i, condition.Color);
                        }
                        int targetCount = condition.Params[0];
                        return count >= targetCount;
                    }
                case MagicCardTriggerConditionType.MyCategoryFacilityCountOver:
                    {
                        int targetCount = condition.Params[0];
                        int count = game.Stage.GetPlacedCardCount(this.playerIndex, condition.Category);
                        return count >= targetCount;
                    }
                case MagicCardTriggerConditionType.EnemyTeamCategoryFacilityCountOver:
                    {
                        int count = 0;
                        for (int i = 0; i < game.PlayerCount; i++)
                        {
                            if (IsSameTeam(playerIndex, i) || !IsPlayerAlive(i))
                            {
                                continue;
                            }
                            count += game.Stage.GetPlacedCardCount(i, condition.Category);
                        }
                        int targetCount = condition.Params[0];
                        return count >= targetCount;
                    }
                case MagicCardTriggerConditionType.MyFacilityCountOver:
                    break;
                case MagicCardTriggerConditionType.MyCardInCemetaryCountOver:
                    {
                        int targetCount = condition.Params[0];
                        int count = GetPlayerCardCountInCemetery(playerIndex);
                        return count >= targetCount;
                    }
                case MagicCardTriggerConditionType.MyCardInTalonCountOver:
                    {
                        int targetCount = condition.Params[0];
                        int count = GetPlayerTalonCount(playerIndex);
                        return count >= targetCount;
                    }
            }
            return false;
        }

        /// <summary>
        /// Fills option, and option1 for swaps, from a magic card's SelectingTarget. Player choices
        /// become bit masks (1 &lt;&lt; index), cards and landmarks become ids cast to int, and
        /// dice choices become column indices. Returns false only for id 0, missing data or a
        /// non-magic card. An unhandled target type leaves both options at 0 and still returns
        /// true.
        /// </summary>
        private bool GetMagicTargetOption(AIData aiData, ulong battleCardId, out int option, out int option1) {
            option = 0;
            option1 = 0;

            BattleCardViewModel cardData = GetBattleCardData(battleCardId);
            if (battleCardId == 0 || cardData == null || !cardData.IsMagicCard) {
                return false;
            }
            CardEffectSelectingTarget selectingTarget = cardData.Battle.Effect.SelectingTarget;
            switch (selectingTarget) {
            case CardEffectSelectingTarget.None: { // nop //
            }
            break;
            case CardEffectSelectingTarget.AnyPlayerForAttack: {
                    int target = ThinkAttackPlayerTarget(battleCardId, aiData);
                    option = (1 << target);
                }
                break;
            case CardEffectSelectingTarget.OtherPlayerForAttack: {
                    int target = ThinkAttackPlayerTarget(battleCardId, aiData);
                    option = (1 << target);
                }
                break;
            case CardEffectSelectingTarget.AnyPlayerForSave: {
                    option = (1 << playerIndex);
                }
                break;
            case CardEffectSelectingTarget.MyPlayerForSave: {
                    option = (1 << playerIndex);
                }
                break;
            case CardEffectSelectingTarget.AnyonesCardForAttack: {
                    option = (int)ThinkAttackCardTarget(battleCardId, aiData, true);
                }
                break;
            case CardEffectSelectingTarget.OthersCardForAttack: {
                    option = (int)ThinkAttackCardTarget(battleCardId, aiData, true);
                }
                break;
            case CardEffectSelectingTarget.AnyonesCardForSave: {
                    option = (int)ThinkSaveCardTarget(aiData, true);
                }
                break;
            case CardEffectSelectingTarget.MyCardForSave: {
                    option = (int)ThinkSaveCardTarget(aiData, true);
                }
                break;
            case CardEffectSelectingTarget.AnyonesLandmarkForAttack: {
                    option = (int)ThinkAttackLandmarkTarget(battleCardId, aiData);
                }
                break;
            case CardEffectSelectingTarget.OthersLandmarkForAttack: {
                    option = (int)ThinkAttackLandmarkTarget(battleCardId, aiData);
                }
                break;
            case CardEffectSelectingTarget.AnyonesLandmarkForSave: {
                    option = (int)ThinkSaveLandmarkTarget();
                }
                break;
            case CardEffectSelectingTarget.MyLandmarkForSave: {
                    option = (int)ThinkSaveLandmarkTarget();
                }
                break;
            case CardEffectSelectingTarget.AnyonesDiceValueForAttack: {
                    int minDice = 1;
                    int maxDice = GetMapWidth();
                    // Attack searches the whole map width, as column indices 0 to width - 1.
                    option = ThinkAttackDiceValue(aiData, minDice,maxDice);
                }
                break;
            case CardEffectSelectingTarget.OthersDiceValueForAttack: {
                    int minDice = 1;
                    int maxDice = GetMapWidth();
                    option = ThinkAttackDiceValue(aiData, minDice, maxDice);
                }
                break;
            case CardEffectSelectingTarget.AnyonesDiceValueForSave: {
                    // Save searches column indices 0 to 11.
                    option =  ThinkSaveDiceValue(aiData, 0, 12);
                }
                break;
            case CardEffectSelectingTarget.MyDiceValueForSave: {
                    option = ThinkSaveDiceValue(aiData,0,12);
                }
                break;
            case CardEffectSelectingTarget.SwapCard: {
                    // Swap fills both outputs: the card to take in option and the card to give in
                    // option1.
                    option = (int)ThinkSwapTakeCardTarget(battleCardId, aiData, true);
                    option1 = (int)ThinkSwapGiveCardTarget(battleCardId, aiData, true);
                }
                break;
            case CardEffectSelectingTarget.AnyonesSuspendedCard: {
                    option = (int)ThinkSuspendedCardTarget(aiData, true);
                }
                break;
            case CardEffectSelectingTarget.MySuspendedCard: {
                    option = (int)ThinkSuspendedCardTarget(aiData, true);
                }
                break;
            default: {
            }
            break;
            }
            return true;
        }

        /// <summary>
        /// Drawn magic cards priced strictly below the player's coins that the game reports as
        /// usable, in drawn order.
        /// </summary>
        private List<ulong> GetUsableMagicCards() {
            List<ulong> cardList = new List<ulong>();
            if (GetPlayerCardsCount(playerIndex) > 0) {
                for (int i = 0; i < GetPlayer(playerIndex).DrawnCards.Count; i++) {
                    CardViewModel card = GetPlayer(playerIndex).GetDrawnCard(i);
                    if (card != null && card.IsMagicCard) {
                        if (card.BattlePrice < GetPlayerCoin(playerIndex) && game.CanUseMagicCard(playerIndex, card.UniqueId) == ECardUnusuableType.None) {
                            cardList.Add(card.UniqueId);
                        }
                    }
                }
            }
            return cardList;
        }

        /// <summary>
        /// Returns false for an index above PlayerCount, then asks the player model.
        /// </summary>
        private bool HasUsableMagicCard(int PlayerIndex) {
            if (PlayerIndex > game.PlayerCount) {
                return false;
            }
            return GetPlayer(PlayerIndex).HasUsableMagicCard();
        }
        #endregion


        #region quick wrapping functions

        // stages info //
        private int GetMapWidth() {
            return game.Settings.MapWidth;
        }

        private int GetMapRow() {
            return game.Settings.MapRow;
        }

        private PlayerViewModel GetPlayer(int playerIndex) {
            return game.Players[playerIndex];
        }

        private Location GetPlaceableLocation(int player, ulong battleCardId) {
            return game.Stage.GetPlaceableLocation(player, battleCardId);
        }

        private Location GetPlaceableLocation(ulong battleCardId) {
            return game.Stage.GetPlaceableLocation( battleCardId);
        }

        private int GetDiceValueOffset() {
            return game.GetDiceValueOffset();
        }

        private bool IsBunkruptRule() {
            return game.LandmarkEffect.IsBunkruptRuleEnabled;
        }

        //landmark //
        private int GetPlayerLandmarkCount(int playerIndex) {
            return game.Stage.GetPlayerLandmarkCount(playerIndex);
        }
        /// <summary>
        /// Without isBankreptOk, the game's own choice is used. With it, the scan returns the
        /// cheapest landmark that is placed but not activated and has no bankrupt effect, ties
        /// keeping the earlier one, or null when none qualifies.
        /// </summary>
        private CardViewModel GetCheapestInactiveLandmark(bool isBankreptOk = false) {
            if (!isBankreptOk) {
                return game.GetCheapestInactiveLandmark();
            }
            CardViewModel result = null;
            for (int i = 0; i < game.LandmarkCount; i++) {
                CardViewModel landmarkCardData = game.GetLandmarkCard(i);
                PlacementInfo target = game.Stage.GetPlacementInfo(landmarkCardData.UniqueId);

                if (target != null) {
                    if (!target.IsActivated) {
                        if (landmarkCardData.Battle.Effect == null ||
                            (landmarkCardData.Battle.Effect != null && landmarkCardData.Battle.Effect.LandmarkEffect != CardLandmarkEffect.Bunkrupt)) {
                            if (result == null || result.BattlePrice > landmarkCardData.BattlePrice) {
                                result = landmarkCardData;
                            }
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Refuses when the cell at loc belongs to the player's team, then asks the stage, which
        /// also writes the total price through totalPrice.
        /// </summary>
        private bool CanPlaceOnLocation(int playerIndex, ulong battleCardId, Location loc, ref int totalPrice) {
            BattleCardViewModel targetCard = GetBattleCardData(battleCardId);

            if (targetCard == null) {
                return false;
            }
            for (int i = 0; i < targetCard.Battle.Width; i++) {
                if (IsSameTeam(playerIndex, GetLocationPlayerIndex(loc))) {
                    return false;
                }
            }
            return game.Stage.CanPlaceOnLocation(playerIndex, battleCardId, loc, out totalPrice);
        }
        /// <summary>
        /// True when some row of column diceValue - 1 accepts the card at a total price the player
        /// can pay.
        /// </summary>
        private bool CanPlaceOnDiceValue(int playerIndex, ulong battleCardId, int diceValue) {
            BattleCardViewModel card = GetBattleCardData(battleCardId);
            if (card == null) {
                return false;
            }
            for (int row = 0; row < GetMapRow(); row++) {
                Location loc = new Location(diceValue - 1, row);
                int totalPrice = 0;
                if (CanPlaceOnLocation(playerIndex, battleCardId, loc, ref totalPrice)) {
                    if (totalPrice <= GetPlayerCoin(playerIndex)) {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// True only for cells inside the map's width and row count.
        /// </summary>
        private bool IsLocation(Location loc) {
            if (loc.DiceValueIndex < 0 || loc.DiceValueIndex >= GetMapWidth() ||
                loc.RowIndex < 0 || loc.RowIndex >= GetMapRow()) {
                return false;
            }
            return true;
        }
        /// <summary>
        /// -1 for a free cell, since GetBattleCardInfo returns null there.
        /// </summary>
        private int GetLocationPlayerIndex(Location loc) {
            PlacementInfo info = GetBattleCardInfo(loc);
            if (info == null) {
                return -1;
            }
            return info.PlayerIndex;
        }
        /// <summary>
        /// Off-map cells count as not free, so callers that need a real card also check the card
        /// info or ownership.
        /// </summary>
        private bool IsFreeSpace(Location loc) {
            if (!IsLocation(loc)) {
                return false;
            }
            return game.Stage.IsFreeSpace(loc);
        }
        private bool IsBlockActivatingEffect(Location loc) {
            return game.Stage.IsBlockActivatingCardByPeripheralEffect(loc);
        }
        /// <summary>
        /// -1 for unknown ids.
        /// </summary>
        private int GetCardIncome(ulong battleCardId) {
            CardViewModel card = GetBattleCardData(battleCardId);
            if (card == null) {
                return -1;
            }
            return card.Income;
        }
        /// <summary>
        /// Best expected income over the card's dice values where it can be placed. At each such
        /// value, the per-column values over the card's width (value, value + 1, and so on) are
        /// summed, and the largest sum is kept. Returns 0 when the card cannot be placed anywhere
        /// in its range.
        /// </summary>
        private Fixed GetCardExpectedIncomePermil(AIData aiData, ulong battleCardId) {
            Fixed result = Fixed.Zero;
            BattleCardViewModel cardData = game.GetBattleCard(battleCardId);

            for (int diceValue = cardData.Battle.DiceValueMin; diceValue <= cardData.Battle.DiceValueMax; diceValue++) {
                if (!CanPlaceOnDiceValue(playerIndex, battleCardId, diceValue)) {
                    continue;
                }
                Fixed point = Fixed.Zero;

                for (int i = 0; i < cardData.Battle.Width; i++) {
                    point += GetCardExpectedIncomePermil(aiData, battleCardId, diceValue + i);
                }

                if (result < point) {
                    result = point;
                }
            }

            return result;
        }

        /// <summary>
        /// Per-column expected income: income × colour weight × probability of the shifted total ×
        /// 6. With one die, income 100 and weight 1, any total from 1 to 6 gives 100. With two
        /// dice, total 7 gives 100 × 6/36 × 6 = 100 and total 2 about 17.
        /// </summary>
        private Fixed GetCardExpectedIncomePermil(AIData aiData, ulong battleCardId, int diceValue) {
            Fixed expectedIncome = Fixed.Zero;
            int offset = GetDiceValueOffset();
            
            // Shifted totals outside 1 to the map width give 0.
            if((diceValue + offset) > GetMapWidth() || (diceValue + offset) < 1) {
                return expectedIncome;
            }
            // Two-dice odds are used whenever the player may roll two dice.
            int diceNum = game.CanPlayerRollDices(playerIndex, 2) ? 2 : 1;
            expectedIncome = GetCardIncome(battleCardId) * CardColorImportancePermil(aiData, battleCardId) *
                    DiceValueRatePermilTable[diceNum][diceValue + offset] * 6;
            return expectedIncome;
        }

        /// <summary>
        /// The card's BattlePrice, or -1 for unknown ids.
        /// </summary>
        private int GetCardPrice(ulong battleCardId) {
            BattleCardViewModel card = game.GetBattleCard(battleCardId);
            if (card == null) {
                return -1;
            }
            int result = game.GetBattleCardPrice(card);
            return card.BattlePrice;
        }
        /// <summary>
        /// Landmark test for the card at a cell; false for free cells.
        /// </summary>
        private bool IsLandmark(Location loc) {
            PlacementInfo battleCardInfo = GetBattleCardInfo(loc);
            if (battleCardInfo != null) {
                return game.IsLandmarkCard(battleCardInfo.BattleCardId);
            }
            return false;
        }
        private bool IsLandmark(ulong battleCardId) {
            PlacementInfo battleCardInfo = GetBattleCardInfo(battleCardId);
            if (battleCardInfo != null) {
                return game.IsLandmarkCard(battleCardId);
            }
            return false;
        }
        /// <summary>
        /// 1 for off-map or free cells; otherwise the stage's combo count for the placed card.
        /// </summary>
        private int GetComboCount(Location loc) {
            if (!IsLocation(loc)) {
                return 1;
            }
            int result = 1;
            PlacementInfo target = GetBattleCardInfo(loc);
            if (target == null) {
                return 1;
            }
            result = game.Stage.GetPlacementComboCount(target.BattleCardId);

            return result;
        }
        private Fixed GetComboRatePermil(int comboCount) {
            return game.GetCardComboRate(comboCount);
        }
        private Fixed GetComboRatePermil(Location loc) {
            return GetComboRatePermil( GetComboCount(loc) );
        }
        /// <summary>
        /// Sum of FromPercent of each peripheral income effect on this card type at the cell, or 0
        /// when the stage returns null.
        /// </summary>
        private Fixed GetIncomePeripheralEffectPercentOfCardType(Location loc, CardType type) {
            List<CardPeripheralEffectItemModel> allCardEffectItems = game.Stage.GetIncomePeripheralEffectOfCardType(loc, type);
            if (allCardEffectItems == null) {
                return Fixed.Zero;
            }

            Fixed effectWork = Fixed.Zero;
            for(int i = 0; i < allCardEffectItems.Count; i++) {
                effectWork += Fixed.FromPercent(allCardEffectItems[i].Effect);
            }
            return effectWork;

        }
        /// <summary>
        /// Same sum for a card category.
        /// </summary>
        private Fixed GetIncomePeripheralEffectPercentOfCardCategory(Location loc, CardCategory category) {
            List<CardPeripheralEffectItemModel> allCardEffectItems = game.Stage.GetIncomePeripheralEffectOfCardCategory(loc, category);
            if (allCardEffectItems == null) {
                return Fixed.Zero;
            }

            Fixed effectWork = Fixed.Zero;
            for(int i = 0; i < allCardEffectItems.Count; i++) {
                effectWork += Fixed.FromPercent(allCardEffectItems[i].Effect);
            }
            return effectWork;
        }
        /// <summary>
        /// Cards of every cell owned by playerIndex, gathered column by column.
        /// </summary>
        private List<BattleCardViewModel> GetPlayerBuildingList(int playerIndex) {
            List<BattleCardViewModel> list = new List<BattleCardViewModel>();
            for (int diceValueIndex = 0; diceValueIndex < GetMapWidth(); diceValueIndex++) {
                for (int row = 0; row < GetMapRow(); row++) {
                    Location loc = new Location(diceValueIndex, row);
                    if (GetLocationPlayerIndex(loc) == playerIndex) {
                        BattleCardViewModel card = GetBattleCardData(loc);
                        list.Add(card);
                    }
                }
            }
            return list;
        }
        private bool IsSameTeam(int playerIndex1, int playerIndex2) {
            return game.IsSameTeam(playerIndex1, playerIndex2);
        }
        /// <summary>
        /// Hand cards are the player's DrawnCards, indexed in draw order.
        /// </summary>
        private ulong GetPlayerCard(int playerIndex, int cardIndex) {
            PlayerViewModel player = GetPlayer(playerIndex);
            return player.DrawnCards[cardIndex];
        }
        private int GetPlayerCardsCount(int playerIndex) {
            PlayerViewModel player = GetPlayer(playerIndex);
            return player.DrawnCards.Count;
        }
        private bool IsPlayerAlive(int playerIndex) {
            return game.IsPlayerAlive(playerIndex);
        }
        private int GetPlayerCoin(int playerIndex) {
            return game.GetPlayerCoin(playerIndex);
        }
        private int GetPlayerTalonCount(int playerIndex) {
            return game.Players[playerIndex].CardsInTalon.Count;
        }
        private int GetPlayerCardCountInCemetery(int playerIndex) {
            return game.Players[playerIndex].CardsInCemetery.Count;
        }
        /// <summary>
        /// -1 for unknown ids.
        /// </summary>
        private int GetDiceValueMin(ulong battleCardId) {
            CardViewModel card = GetBattleCardData(battleCardId);
            if (card == null) {
                return -1;
            }
            return card.Battle.DiceValueMin;
        }
        private int GetDiceValueMax(ulong battleCardId) {
            CardViewModel card = GetBattleCardData(battleCardId);
            if (card == null) {
                return -1;
            }
            return card.Battle.DiceValueMax;
        }
        /// <summary>
        /// 0 for a free cell.
        /// </summary>
        private ulong GetBattleCardId(Location loc) {
            PlacementInfo placementInfo = GetBattleCardInfo(loc);
            if (placementInfo == null) {
                return 0;
            }
            return placementInfo.BattleCardId;
        }
        private BattleCardViewModel GetBattleCardData(Location loc) {
            BattleCardViewModel result = game.GetBattleCard(GetBattleCardId(loc));
            return result;
        }
        /// <summary>
        /// null for an invalid id, without asking the game.
        /// </summary>
        private BattleCardViewModel GetBattleCardData(ulong battleCardId) {
            if (!BattleContext.IsValidBattleCardId(battleCardId)) {
                return null;
            }
            BattleCardViewModel result = game.GetBattleCard(battleCardId);
            return result;
        }
        private PlacementInfo GetBattleCardInfo(ulong battleCardId) {
            PlacementInfo result = game.Stage.GetPlacementInfo(battleCardId);
            return result;
        }
        /// <summary>
        /// null for a free cell, so callers must handle a missing placement.
        /// </summary>
        private PlacementInfo GetBattleCardInfo(Location loc) {
            if (IsFreeSpace(loc)) {
                return null;
            }
            return game.Stage.GetPlacementInfo(loc);
        }
        private bool IsHinderAi(AIData aiData) {
            return aiData.AIType == PlayerAiType.Hinder;
        }
        /// <summary>
        /// False for negative indices, indices above PlayerCount and dead players.
        /// </summary>
        private bool IsPlayerReach(int player) {
            if (player < 0 || game.PlayerCount < player || !IsPlayerAlive(player)) {
                return false;
            }
            return game.IsPlayerReach(player);
        }
        /// <summary>
        /// Also false when diceValue is outside 1 to the map width.
        /// </summary>
        private bool IsPlayerTargetDiceValueReach(int player, int diceValue) {
            if (player < 0 || game.PlayerCount < player || !IsPlayerAlive(player)) {
                return false;
            }
            if (diceValue < 1 || GetMapWidth() < diceValue) {
                return false;
            }
            return game.IsPlayerTargetDiceValueReach(player, diceValue);
        }
        /// <summary>
        /// Every dice value from 1 to the map width that the player has reached. Empty for invalid
        /// or dead players.
        /// </summary>
        private List<int> GetReachedDiceValueList(int player) {
            List<int> result = new List<int>();
            if (player < 0 || game.PlayerCount < player || !IsPlayerAlive(player)) {
                return result;
            }
            for (int diceValue = 1; diceValue <= GetMapWidth(); diceValue++) {
                if (IsPlayerTargetDiceValueReach(player, diceValue)) {
                    result.Add(diceValue);
                }
            }
            return result;
        }
        /// <summary>
        /// 0 when the card is unknown.
        /// </summary>
        private int GetBattleBuyoutPrice(ulong battleCardId) {
            BattleCardViewModel card = game.GetBattleCard(battleCardId);
            if (card != null) {
                return card.BattleBuyoutPrice;
            }
            return 0;
        }
        /// <summary>
        /// Income from the saved simulation of dicePlayerIndex rolling diceIndex, as seen by
        /// playerIndex. Returns -1 when an argument is out of range or no simulation exists.
        /// </summary>
        private int GetBuildingIncome(int dicePlayerIndex, int playerIndex, int diceIndex) {
            if (dicePlayerIndex < 0 || game.PlayerCount < dicePlayerIndex) {
                return -1;
            }
            if (playerIndex < 0 || game.PlayerCount < playerIndex) {
                return -1;
            }
            if (diceIndex < 0 || GetMapWidth() < diceIndex) {
                return -1;
            }
            DiceValueSimulation simulation = game.GetSavedPlayerDiceSimulation(dicePlayerIndex, playerIndex, diceIndex);
            if (simulation == null) {
                return -1;
            }

            int income = simulation.Income;

            return income;
        }
        private int GetSuspendedCardCount(int player) {
            return game.Stage.GetSuspendedCardCount(player);
        }

        #endregion

        #region npc 吹き出し関係
        /// <summary>
        /// A queued emoticon request: the ids to show plus the state id and step at which it is
        /// due. IsInstant makes it match any state.
        /// </summary>
        private class EmoticonTimingModel
        {
            public int[] EmoticonIds;
            public int StateId;
            public int StepId;
            public bool IsInstant;

            public EmoticonTimingModel(int[] emoticonIds, int stateId, int stepId, bool isInstant = false)
            {
                EmoticonIds = emoticonIds;
                StateId = stateId;
                StepId = stepId;
                IsInstant = isInstant;
            }

        }
        /// <summary>
        /// Pending emoticon requests, consumed by CheckDispEmoticon.
        /// </summary>
        private List<EmoticonTimingModel> emoticonList = new List<EmoticonTimingModel>();
        // battle message list for while card effect //
        private List<BattleMessage> cardEffectMessageList = new List<BattleMessage>();

        /// <summary>
        /// Reacts to a battle message when NPC chat is on. Card-effect messages are buffered for
        /// PayOffCardEffectMessage. Turn starts, card activations, bankruptcies, wins and
        /// controlled rolls queue emoticons, chosen by whether the acting player is this AI, a
        /// teammate or an opponent and by who is in reach. Other message types are ignored.
        /// </summary>
        public void PushBattleMessage(BattleMessage message)
        {
            if (!game.IsNpcChatEnabled)
            {
                return;
            }
            switch (message.Type)
            {
                case BattleMessageType.CardEffectNotImplmented:
                case BattleMessageType.CardEffect:
                case BattleMessageType.CardEffectSuspendCard:
                case BattleMessageType.CardEffectResumeCard:
                case BattleMessageType.CardEffectDeactivateCard:
                case BattleMessageType.CardEffectDeactivateLandmark:
                case BattleMessageType.CardEffectSwapCard:
                case BattleMessageType.CardEffectGiveCard:
                case BattleMessageType.CardEffectDeactivateIncome:
                case BattleMessageType.CardEffectTakeCoin:
                case BattleMessageType.CardEffectGetCoin:
                    cardEffectMessageList.Add(message);
                    break;
                // When another player starts a turn in reach, the choice depends on their team and
                // on whether this AI is in reach too.
                case BattleMessageType.StartPlayerTurn:
                    if (message.PlayerIndex == playerIndex)
                    {
                        if (game.IsPlayerReach(playerIndex))
                        {
                            emoticonList.Add(new EmoticonTimingModel(new int[] { 2 }, 11, 1));
                        }
                    }
                    else
                    {
                        if (game.IsPlayerReach(message.playerIndex))
                        {
                            if (game.IsSameTeam(playerIndex, message.playerIndex))
                            {
                                emoticonList.Add(new EmoticonTimingModel(new int[] { 1 }, 11, 1));
                            }
                            else
                            {
                                if (game.IsPlayerReach(playerIndex))
                                {
                                    emoticonList.Add(new EmoticonTimingModel(new int[] { 0 }, 11, 1));
                                }
                                else
                                {
                                    emoticonList.Add(new EmoticonTimingModel(new int[] { 6 }, 11, 1));
                                }
                            }
                        }
                    }
                    break;
                // Landmark activations get a reaction whoever activated them. Other cards get one
                // when this AI activated them, or when another player did and the rarity is S or
                // higher.
                case BattleMessageType.ActivateTurnCard:
                    Message.ActivateTurnCard msg = new Message.ActivateTurnCard(message);
                    if (!BattleContext.IsValidBattleCardId(msg.BattleCardId))
                    {
                        return;
                    }
                    CardViewModel card = game.GetBattleCard(msg.BattleCardId);
                    if (card.IsLandmarkCard)
                    {
                        if (message.PlayerIndex != playerIndex)
                        {
                            if (game.IsSameTeam(playerIndex, message.playerIndex))
                            {
                                emoticonList.Add(new EmoticonTimingModel(new int[] { 1 }, 24, 1));
                            }
                            else
                            {
                                emoticonList.Add(new EmoticonTimingModel(new int[] { 6 }, 24, 1));
                            }
                        }
                        else
                        {
                            emoticonList.Add(new EmoticonTimingModel(new int[] { 1 }, 24, 1));
                        }
                    }
                    else if (message.PlayerIndex == playerIndex)
                    {
                        if (card.Rarity >= CardRarity.S)
                        {
                            emoticonList.Add(new EmoticonTimingModel(new int[] { 2 }, 24, 1));
                        }
                        else
                        {
                            emoticonList.Add(new EmoticonTimingModel(new int[] { 5 }, 24, 1));
                        }
                    }
                    else
                    {
                        if (card.Rarity >= CardRarity.S)
                        {
                            if (game.IsSameTeam(playerIndex, message.playerIndex))
                            {
                                emoticonList.Add(new EmoticonTimingModel(new int[] { 1 }, 24, 1));
                            }
                            else
                            {
                                emoticonList.Add(new EmoticonTimingModel(new int[] { 6 }, 24, 1));
                            }
                        }
                    }
                    break;
                // A teammate's bankruptcy and this AI's own bankruptcy queue instant entries; an
                // opponent's bankruptcy queues nothing.
                case BattleMessageType.PlayerBankrupted:
                    if (message.PlayerIndex != playerIndex)
                    {
                        if (game.IsSameTeam(playerIndex, message.playerIndex))
                        {
                            emoticonList.Add(new EmoticonTimingModel(new int[] { 3 }, 0, 0, true));
                        }
                    }
                    else
                    {
                        emoticonList.Add(new EmoticonTimingModel(new int[] { 6, 6, 6 }, 0, 0, true));
                    }
                    break;
                // A win by this AI or a teammate and a win by an opponent queue different triple
                // entries, both instant.
                case BattleMessageType.PlayerWin:
                    if (message.PlayerIndex == playerIndex || game.IsSameTeam(playerIndex, message.playerIndex))
                    {
                        emoticonList.Add(new EmoticonTimingModel(new int[] { 5, 5, 5 }, 0, 0, true));
                    }
                    else
                    {
                        emoticonList.Add(new EmoticonTimingModel(new int[] { 3, 3, 3 }, 0, 0, true));
                    }
                    break;
                // Only rolls flagged IsDiceControlled get a reaction, which depends on whether the
                // roller is on this AI's team.
                case BattleMessageType.RolledDiceValue:
                    Machikoro.Battle.Message.RolledDiceValue rolledMsg = new Machikoro.Battle.Message.RolledDiceValue(message);
                    if (rolledMsg.IsDiceControlled)
                    {
                        if (game.IsSameTeam(playerIndex, message.playerIndex))
                        {
                            emoticonList.Add(new EmoticonTimingModel(new int[] { 2 }, 13, 30));
                        }
                        else
                        {
                            emoticonList.Add(new EmoticonTimingModel(new int[] { 4 }, 13, 30));
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Tallies the buffered card-effect coin messages, clears the buffer and queues at most one
        /// instant emoticon. TakeCoin adds its coin to myCoin when the acting player is this AI or
        /// a teammate. It also adds the coin once per flagged player, to otherCoin for other teams
        /// or teamCoin for this team. GetCoin adds once per flagged player, to enemyCoin or myCoin.
        /// </summary>
        public void PayOffCardEffectMessage()
        {
            int myCoin = 0;
            int teamCoin = 0;
            int enemyCoin = 0;
            int otherCoin = 0;
            for (int i = 0; i < cardEffectMessageList.Count; i++)
            {
                BattleMessage msg = cardEffectMessageList[i];
                switch (msg.Type)
                {
                    case BattleMessageType.CardEffectTakeCoin:
                        {
                            Message.CardEffectCoin effectMsg = new Message.CardEffectCoin(msg);
                            if (msg.PlayerIndex == playerIndex || game.IsSameTeam(playerIndex, msg.playerIndex))
                            {
                                myCoin += effectMsg.Coin;
                            }
                            int bits = effectMsg.PlayerBits;
                            for (int t = 0; t < game.PlayerCount; t++)
                            {
                                int bit = 1 << t;
                                if ((bits & bit) != 0)
                                {
                                    if (!game.IsSameTeam(playerIndex, t))
                                    {
                                        otherCoin += effectMsg.Coin;
                                    }
                                    else
                                    {
                                        teamCoin += effectMsg.Coin;
                                    }
                                }
                            }
                        }
                        break;
                    case BattleMessageType.CardEffectGetCoin:
                        {
                            Message.CardEffectCoin effectMsg = new Message.CardEffectCoin(msg);
                            int bits = effectMsg.PlayerBits;
                            for (int t = 0; t < game.PlayerCount; t++)
                            {
                                int bit = 1 << t;
                                if ((bits & bit) != 0)
                                {
                                    if (!game.IsSameTeam(playerIndex, t))
                                    {
                                        enemyCoin += effectMsg.Coin;
                                    }
                                    else
                                    {
                                        myCoin += effectMsg.Coin;
                                    }
                                }
                            }
                            break;
                        }
                }
            }
            cardEffectMessageList.Clear();

            // Example: enemyCoin 500, otherCoin 100, myCoin 600 and teamCoin 0 give 400 < 600, so
            // the first branch's entry is queued. Otherwise, myCoin above teamCoin or a gap of at
            // most 200 picks the second branch, and anything else the third. Without enemy gains,
            // myCoin against teamCoin decides, and equal values queue nothing.
            if (enemyCoin > otherCoin)
            {
                if (enemyCoin - otherCoin < myCoin - teamCoin)
                {
                    emoticonList.Add(new EmoticonTimingModel(new int[] { 1 }, 0, 0, true));
                }
                else if (myCoin > teamCoin || enemyCoin - otherCoin <= 200)
                {
                    emoticonList.Add(new EmoticonTimingModel(new int[] { 0 }, 0, 0, true));
                }
                else
                {
                    emoticonList.Add(new EmoticonTimingModel(new int[] { 6 }, 0, 0, true));
                }
            }
            else if (myCoin > teamCoin)
            {
                emoticonList.Add(new EmoticonTimingModel(new int[] { 1 }, 0, 0, true));
            }
            else if (myCoin < teamCoin)
            {
                emoticonList.Add(new EmoticonTimingModel(new int[] { 3 }, 0, 0, true));
            }
        }


        /// <summary>
        /// Removes every queued entry that is instant or matches the state's id and step. The index
        /// advances only when nothing was removed, because RemoveAt shifts the next entry into slot
        /// i.
        /// </summary>
        public void CheckDispEmoticon(StateMachine.State state)
        {
            for (int i = 0; i < emoticonList.Count;)
            {
                EmoticonTimingModel timing = emoticonList[i];
                if (timing.IsInstant || ((timing.StateId == state.StateId) && (timing.StepId == state.Step)))
                {
                    emoticonList.RemoveAt(i);
                    continue;
                }
                i++;
            }
        }
        #endregion
    }
}
