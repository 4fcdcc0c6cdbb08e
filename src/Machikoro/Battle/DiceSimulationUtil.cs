/*
 * Records, for each dice value, how a roll would change each player's coins without touching the
 * real balances. Clear first resets every player's tables to their current coins. SetCurrent then
 * picks the rolling player and the dice value. The IncCoin, TakeCoin and SetCoin methods and the
 * flag setters write into the roller's PlayerDiceSimulation entry for the affected player at that
 * dice value. FinalizeSimulation runs after those writes and sets IsReach when the roller could
 * afford the cheapest inactive landmark. Every accessor reads DicePlayerIndex and DiceValue, so
 * SetCurrent must come before any recording for a dice value.
 */
using System.Collections.Generic;

namespace Machikoro.Battle
{
    public class DiceSimulationUtil
    {
        private BattleContext Battle;
        /// <summary>
        /// While true, IncCoin, TakeCoin and SetCoin record zero change; ClearUndeterminedCard is
        /// the only shown member that writes this flag.
        /// </summary>
        private bool undeterminedCard = false;

        public DiceSimulationUtil(BattleContext battle)
        {
            this.Battle = battle;
        }

        public int DicePlayerIndex { get; private set; }
        public int DiceValue { get; private set; }
        public bool FullIncomeValues { get; private set; }
        public int SelectingPlayerIndex { get; private set; }
        public ulong SelectedBattleCardId { get; private set; }
        public List<ulong> OverwritingBattleCardIds { get; private set; }

        public void ClearUndeterminedCard()
        {
            this.undeterminedCard = false;
        }

        private DiceValueSimulation GetDiceValueSimulation(int playerIndex)
        {
            // Results are stored under the rolling player, Players[DicePlayerIndex]. playerIndex
            // selects whose coins are affected, and DiceValue indexes the 13-entry array.
            PlayerViewModel player = Battle.Players[DicePlayerIndex];
            PlayerDiceSimulation simulation = player.DiceSimulations[playerIndex];
            var valueInfo = simulation.DiceValues[DiceValue];
            
            return valueInfo;
        }


        public void Clear()
        {
            for (int i = 0; i < Battle.PlayerCount; ++i)
            {
                PlayerViewModel player = Battle.Players[i];
                for (int j = 0; j < player.DiceSimulations.Length; j++)
                {
                    // Index j picks both the table and the coin source, so each affected player's
                    // table starts from that player's real Coin.
                    player.DiceSimulations[j].Clear(Battle.Players[j].Coin);
                }
            }

            // Moves the selection back to player 0 and dice value 0 with no selected card;
            // FullIncomeValues keeps its previous value.
            this.DicePlayerIndex = 0;
            this.DiceValue = 0;
            this.SelectingPlayerIndex = -1;
            this.SelectedBattleCardId = 0;
            this.OverwritingBattleCardIds = null;
        }

        public void SetCurrent(
            int dicePlayerIndex,
            int diceValue,
            bool fullIncomeValues,
            int selectingPlayerIndex = -1,
            ulong selectedBattleCardId = 0,
            List<ulong> overWritingBattleCardIds = null)
        {
            this.DicePlayerIndex = dicePlayerIndex;
            this.DiceValue = diceValue;
            this.FullIncomeValues = fullIncomeValues;
            this.SelectingPlayerIndex = selectingPlayerIndex;
            this.SelectedBattleCardId = selectedBattleCardId;
            this.OverwritingBattleCardIds = overWritingBattleCardIds;
        }

        // 条件によって、受け取るお金が確定しないケース
        public void SetUndetermined(int playerIndex, bool set)
        {
            var valueInfo = GetDiceValueSimulation(playerIndex);
            valueInfo.IsUndetermined = set;
        }

        // 博物館登録済カード取得等の、cardを取得した時にシミュレーションすると強さが変わり過ぎて
        // 期待通りにシミュレーション結果が出ないカードに関して、
        // 期待通りのシミュレーションを行う為の処置。
        // カードID は気にせず常時お金は0で計算する。
        public void IncCoin(int playerIndex, int coin, bool isUnspecified = false)
        {
            var valueInfo = GetDiceValueSimulation(playerIndex);

            if (undeterminedCard) { coin = 0; }

            valueInfo.Income += coin;
            valueInfo.Coins += coin;
            // isUnspecified is ORed in, so once set it stays set until Clear.
            valueInfo.IsUnspecified |= isUnspecified;
        }

        public int TakeCoin(int srcPlayerIndex, int coin, bool isUnspecified = false)
        {
            var valueInfo = GetDiceValueSimulation(srcPlayerIndex);

            if (undeterminedCard) { coin = 0; }

			// Payment is capped by what the payer has in the simulation: a player with 3 coins who
			// owes 5 pays 3. With FullIncomeValues the full 5 is taken and Coins can drop to -2.
			int incomeValue = System.Math.Min(valueInfo.Coins, coin);
			if (FullIncomeValues) { incomeValue = coin; }   // 常にMAXの収入でシミュレーション

            valueInfo.Income -= incomeValue;
            valueInfo.Coins -= incomeValue;
            valueInfo.IsUnspecified |= isUnspecified;

            // Returns the amount actually taken, so the caller can credit the same value to the
            // receiving player.
            return incomeValue;
        }

        public void SetCoin(int playerIndex, int coin, bool isUnspecified = false)
        {
            var valueInfo = GetDiceValueSimulation(playerIndex);

            // Stored as a difference so Income records the change, e.g. Coins 7 set to 2 adds -5
            // to Income.
            int diff = coin - valueInfo.Coins;
            if (undeterminedCard) { diff = 0; }

            valueInfo.Income += diff;
            valueInfo.Coins += diff;
            valueInfo.IsUnspecified |= isUnspecified;
        }

        public int GetCoin(int playerIndex)
        {
            var valueInfo = GetDiceValueSimulation(playerIndex);

            return valueInfo.Coins;
        }

        public void SetIncomeInfo(int playerIndex, int rowIndex, IncomeInfo info)
        {
            var valueInfo = GetDiceValueSimulation(playerIndex);
            valueInfo.IncomeInfos[rowIndex] = info;
        }

        public void SetWarning(int playerIndex, bool set)
        {
            var valueInfo = GetDiceValueSimulation(playerIndex);
            valueInfo.IsWarning = set;
        }

        // シミュレーションしているカードが、上書きカードかどうか。
        public bool IsOverWritingCard(ulong battleCardId)
        {
            // An invalid id or a missing list both give false.
            if(false == BattleContext.IsValidBattleCardId(battleCardId))
            {
                return false;
            }

            if(this.OverwritingBattleCardIds == null)
            {
                return false;
            }

            return this.OverwritingBattleCardIds.Contains(battleCardId);
        }

        public void SetBlockedActivatingLandmark(int playerIndex, bool set)
        {
            var valueInfo = GetDiceValueSimulation(playerIndex);
            valueInfo.IsBlockedAtivatingLandmark = set;
        }

        public void FinalizeSimulation()
        {
            // With no landmark win condition there is nothing to reach, so IsReach stays as Clear
            // left it.
            if (Battle.LandmarksToWin <= 0)
            {
                return;
            }

            if (Battle.IsQuestBattle)
            {
                if (this.Battle.IsSameTeam(this.Battle.LocalPlayerIndex, DicePlayerIndex))
                {
                    // The roller's team must be at most one landmark short of winning; with
                    // LandmarksToWin 4, it needs 3 active.
                    if (this.Battle.Stage.GetTeamLandmarkCount(DicePlayerIndex) < this.Battle.LandmarksToWin - 1)
                    {
                        return;
                    }
                }
                else
                {
                    int teamActiveLandkmarkCount = this.Battle.Stage.GetTeamLandmarkCount(this.Battle.LocalPlayerIndex);
                    int remainingLandmarkToWin = this.Battle.LandmarksToWin - teamActiveLandkmarkCount;
                    int freeLandmarkCount = this.Battle.Stage.GetFreeLandmarkCount();

                    // 残りの必要ランドマーク数が空き地の数より多い場合は判定に回して良い
                    if (freeLandmarkCount > remainingLandmarkToWin && this.Battle.Stage.GetTeamLandmarkCount(DicePlayerIndex) < this.Battle.LandmarksToWin - 1)
                    {
                        return;
                    }
                }
            }
            else
            {
                if (Battle.Stage.GetTeamLandmarkCount(DicePlayerIndex) < Battle.LandmarksToWin - 1)
                {
                    return;
                }
            }

            if (!Battle.IsValidDiceValueForPlayer(DicePlayerIndex, DiceValue))
            {
                return;
            }

            var cheapestInactiveLandark = Battle.GetCheapestInactiveLandmark();
            if (cheapestInactiveLandark == null)
            {
                return;
            }

            int cheapestInactiveLandmarkPrice = cheapestInactiveLandark.BattlePrice;

            PlayerViewModel player = Battle.Players[DicePlayerIndex];
            DiceValueSimulation valueInfo = GetDiceValueSimulation(DicePlayerIndex);
            // Projected coins add the turn income and this dice value's simulated income, e.g. 10
            // + 3 + 5 = 18 reaches a landmark priced 18 or less.
            int newCoin = player.Coin + player.TurnIncome + valueInfo.Income;

            valueInfo.IsReach = (newCoin >= cheapestInactiveLandmarkPrice);
        }

    }

}
