namespace Machikoro.Battle
{
    /// <summary>
    /// Information of one turn of a player.
    /// </summary>
    public class PlayerTurnState
    {
        BattleContext battle;

        public int PlayerIndex;

        /// <summary>
        /// The number of rollable dice.
        /// </summary>
        public int RollableTimes;

        /// <summary>
        /// Does the player roll again because the effect of matches.
        /// </summary>
        public bool IsRollingAgain;

        /// <summary>
        /// The number of rolled dice on the turn.
        /// </summary>
        public int RolledTimes;

        /// <summary>
        /// The number of rolled dice on this roll.
        /// </summary>
        public int RolledDiceNum;

        /// <summary>
        /// The rolled dice values on this roll.
        /// </summary>
        public int[] RollValues = new int[2];

        /// <summary>
        /// The dice value offset the player should add or subtract from the rolled values.
        /// </summary>
        public int DiceValueOffset;

        /// <summary>
        /// The number of turn cards which the player has activated during this turn. 
        /// The player which is not in the turn rolls this value and sees the turn cards which activated on the battle.
        /// </summary>
        public int TurnCardTimes;

        /// <summary>
        /// The maximum number of turn cards which the player can activate during this turn.
        /// </summary>
        public int ActivatableTurnCardTimes;

        private bool RollsAgainIfDiceMatched;
        public PlayerTurnState(BattleContext battle)
        {
            this.battle = battle;
        }

        /// <summary>
        /// Does the player roll.
        /// </summary>
        public bool CanRoll { get { return this.RolledTimes < this.RollableTimes; } }

        /// <summary>
        /// True for exactly one roll, when one roll remains; with RollableTimes of 0 this is never
        /// true.
        /// </summary>
        public bool IsLastRoll { get { return this.RolledTimes == (this.RollableTimes - 1); } }

        /// <summary>
        /// Does a player roll two dice and get a double (both the values is same) on the roll.
        /// </summary>
        public bool IsDiceMatched
        {
            get
            {
                // A double counts only when two dice were rolled, so a one-die roll with leftover
                // equal values never triggers it.
                return this.RolledDiceNum == 2 && this.RollValues[0] == this.RollValues[1];
            }
        }

        /// <summary>
        /// Get the total value of the rolled dice in the turn.
        /// </summary>
        public int RolledTotalDiceValue
        {
            get
            {
                // Only RollValues[0] and RollValues[1] are summed, so a single-die roll relies on
                // the unused slot holding 0; an unset slot of -1 from ResetDiceValues would lower
                // the total by one.
                var value = this.RollValues[0] + this.RollValues[1] + this.DiceValueOffset;
                return value;
            }
        }

        /// <summary>
        /// TRUE if the player should roll again because of the effect of matches.
        /// </summary>
        public bool RollsAgain
        {
            get
            {
                return this.RollsAgainIfDiceMatched && this.IsDiceMatched;
            }
        }

        /// <summary>
        /// Reset the player turn data.
        /// </summary>
        /// <param name="rollableTimes"></param>
        /// <param name="isRollingAgain">Does the player roll again because of the effect of matches.</param>
        public void Reset(int playerIndex,int rollableTimes, bool isRollingAgain)
        {
            this.PlayerIndex = playerIndex;
            this.RollableTimes = rollableTimes;
            this.IsRollingAgain = isRollingAgain;
            this.RolledTimes = 0;
            this.RolledDiceNum = 0;
            // Captured once per turn from the landmark effects, so a rule change mid-turn does not
            // affect doubles until the next Reset.
            this.RollsAgainIfDiceMatched = battle.LandmarkEffect.IsMatchingDiceRuleEnabled;
            this.ResetDiceValues();
            this.TurnCardTimes = 0;
            // Each turn starts with one activatable turn card; raising the limit has to happen
            // after Reset or it is overwritten.
            this.ActivatableTurnCardTimes = 1;
        }
        public void SetRollableTimes(int rollableTimes)
        {
            this.RollableTimes = rollableTimes;
        }

        public void ResetDiceValues()
        {
            for (int i = 0; i < this.RollValues.Length; ++i)
            {
                // -1 marks a die as not rolled, which no real face value can equal.
                this.RollValues[i] = -1;
            }
            this.DiceValueOffset = 0;
        }

        public void SetRollDiceInfo(int diceNum, int dice0, int dice1, int diceValueOffset)
        {
            // Clearing first means an offset from an earlier roll never carries into this one.
            this.ResetDiceValues();
            // Each call uses up one roll, so CanRoll turns false after RollableTimes calls.
            ++this.RolledTimes;
            this.RolledDiceNum = diceNum;
            this.RollValues[0] = dice0;
            this.RollValues[1] = dice1;
            this.DiceValueOffset = diceValueOffset;
        }
    }
}
