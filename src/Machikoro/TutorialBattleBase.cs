/*
 * Drives a scripted tutorial battle by holding per-battle flags and requests, such as a forced
 * dice value, forced location, requested card and disabled options or chat, and by offering
 * overridable Check hooks that return true by default. Helpers simulate each dice face from 1 to
 * MapWidth to find the income it gives. WinControlPlayer and WinControlOpponent use these
 * simulations, together with the ReachCount and NoIncomeCount counters, to pick RequestedDice.
 * TutorialControlWin builds player 0's starting hand from high-rarity deck cards and picks the
 * dice on every roll. SetBattleContext must run first, because every helper dereferences
 * battleContext.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Machikoro
{
    public class TutorialBattleBase : TutorialBase
    {
        /// <summary>
        /// Never assigned in this class; CanProceed, HideWindow and IsMsgWindowShowing dereference
        /// it with no null check, so a subclass must set it before calling them.
        /// </summary>
        protected UI.TalkMessageWindowRoot talkMsg = null;
        protected Battle.BattleContext battleContext = null;

        public struct SInitialCards
        {
            public string[] cardBiDs;
            public int[] locations;
        }
        public struct SInitialHand
        {
            public string[] cardBiDs;
            public int[] cardIDs;
        }

        public SInitialCards[] InitialCards;
        public SInitialHand[] InitialHand;
        public int[] LandMarkDice;
        public int[] LandMarkLocation;

        /// <summary>
        /// Resets the per-battle requests to neutral values: no dice (0), an invalid location, no
        /// card, no extra miracle rate. It turns ControlMiracle on and options, auto-play and chat
        /// off. Overrides call this first and then change flags, as TutorialControlWin does.
        /// </summary>
        virtual public void SetBattleContext(Battle.BattleContext context, Battle.BattleSettings setting)
        {
            RequestedDice = 0;
            ForceLocation = Battle.Location.InvalidLocation;
            RequestedCard = null;
            ControlMiracle = true;
            MiracleTeaseRateAdd = 0.0f;
            battleContext = context;
            battleSetting = setting;

            NoOptions = true;
            NoAutoPlay = true;
            NoChat = true;
        }
        public virtual void PostSetup() { }

        public bool NoInitialMagicCards { get; set; }
        /// <summary>
        /// 0 means no forced value; WinControlPlayer and WinControlOpponent reset it to 0 and leave
        /// it there when no face qualifies, otherwise it holds a face from 1 to MapWidth.
        /// </summary>
        public int RequestedDice { get; set; }
        public bool NoDiceGauge { get; set; }
        public Battle.Location ForceLocation { get; set; }
        public Battle.Location SelectedLocation { get; set; }
        public CardViewModel RequestedCard { get; set; }
        public bool DontBuildCard { get; set; }
        public bool SkipDice { get; set; }
        public bool SelfPlaceInitialCards { get; set; }
        public bool SkipIntro { get; set; }
        public ulong LastActivatedCardID { get; set; }
        public bool ShowedCombo { get; set; }

        protected Battle.BattleSettings battleSetting = null;

        /// <summary>
        /// Counts consecutive WinControlPlayer calls in which player 0 was in reach; any call where
        /// player 0 is not in reach resets it to 0.
        /// </summary>
        public int ReachCount { get; set; }
        /// <summary>
        /// Counts consecutive rolls in which no player gained income; RollDiceTick_CheckRolledValue
        /// keeps it up to date, and both dice pickers relax their rules once it reaches 2.
        /// </summary>
        public int NoIncomeCount { get; set; }

        public bool ControlMiracle { get; set; }
        public bool GuarenteeMiracle { get; set; }
        public float MiracleTeaseRateAdd { get; set; }

        public bool NoOptions { get; set; }
        public bool NoAutoPlay { get; set; }
        public bool NoChat { get; set; }

        private bool incrementState = false;
        public bool IncrementState { get { return incrementState; } set { incrementState = value; } }
        public bool SuccessState { get; set; }

        /// <summary>
        /// True once the message window has stopped playing its text.
        /// </summary>
        public bool CanProceed()
        {
            return !talkMsg.IsPlaying();
        }

        public void HideWindow()
        {
            talkMsg.HideMenu();
        }

        public bool IsMsgWindowShowing()
        {
            return talkMsg.IsShowing();
        }

        public void ClearNaviagtion()
        {
            UI.ButtonBase.ShowNavigationForButton(false, UI.EButtonID.None, UI.ButtonBase.ENavigationType.Bottom, true, true);
        }

        /// <summary>
        /// Linear search over the player's cards by Id; returns the first match, or null when none
        /// matches.
        /// </summary>
        public CardViewModel GetPlayerCard(int playerIndex, int cardId)
        {
            Battle.PlayerViewModel player = battleContext.Players[playerIndex];
            CardViewModel cardViewModel;
            for (int i = 0; i < player.Cards.Count; i++)
            {
                cardViewModel = player.GetCard(i);
                if (cardViewModel.Id == cardId)
                {
                    return cardViewModel;
                }
            }
            return null;
        }
        /// <summary>
        /// Same search, matched by Bid with ordinal string equality.
        /// </summary>
        public CardViewModel GetPlayerCard(int playerIndex, string cardBid)
        {
            Battle.PlayerViewModel player = battleContext.Players[playerIndex];
            CardViewModel cardViewModel;
            for (int i = 0; i < player.Cards.Count; i++)
            {
                cardViewModel = player.GetCard(i);
                if (cardViewModel.Bid == cardBid)
                {
                    return cardViewModel;
                }
            }
            return null;
        }

        /// <summary>
        /// Finds a card the player has placed on the stage, then resolves its BattleCardId to the
        /// battle card; returns null when nothing placed matches.
        /// </summary>
        public CardViewModel GetStageCard(int playerIndex, int cardId)
        {
            Battle.PlacementInfo result = battleContext.Stage.FindPlacedCard(playerIndex, (card) => card.Id == cardId);
            return result != null ? battleContext.GetBattleCard(result.BattleCardId) : null;
        }
        public CardViewModel GetStageCard(int playerIndex, string cardBid)
        {
            Battle.PlacementInfo result = battleContext.Stage.FindPlacedCard(playerIndex, (card) => card.Bid == cardBid);
            return result != null ? battleContext.GetBattleCard(result.BattleCardId) : null;
        }

        /// <summary>
        /// Returns the face with strictly the highest simulated income, skipping exemptDice. Ties
        /// keep the lower face, and 0 is returned if no face has positive income. Example: incomes
        /// 1:0, 2:3, 3:3, 4:5 with exemptDice 4 gives 2.
        /// </summary>
        public int GetHighestIncomeDice(int dicePlayerIndex, int playerIndex, int exemptDice)
        {
            int value = 0;
            int targetDice = 0;
            for (int dice = 1; dice <= battleContext.Settings.MapWidth; dice++)
            {
                if (dice == exemptDice)
                {
                    continue;
                }

                Battle.DiceValueSimulation sim = battleContext.GetPlayerDiceSimulation(dicePlayerIndex, playerIndex, dice);
                if (sim.Income > value)
                {
                    targetDice = dice;
                    value = sim.Income;
                }
            }
            return targetDice;
        }

        /// <summary>
        /// Returns the first face whose simulated income is exactly 0; if no face qualifies it
        /// falls back to 1, even though face 1 may then earn income.
        /// </summary>
        public int GetZeroIncomeDice(int dicePlayerIndex, int playerIndex)
        {
            for (int dice = 1; dice <= battleContext.Settings.MapWidth; dice++)
            {
                Battle.DiceValueSimulation sim = battleContext.GetPlayerDiceSimulation(dicePlayerIndex, playerIndex, dice);
                if (sim.Income == 0)
                {
                    return dice;
                }
            }
            return 1;
        }

        /// <summary>
        /// Picks a dice value for player 0 from three tiers. Good faces put player 0 in reach when
        /// that wins or blocks a reaching opponent. Reach faces make a reaching opponent lose coins
        /// while player 0 gains. Conservative faces are safe fallbacks. Faces in removeList are
        /// barred from the lower tiers. Each call also updates ReachCount.
        /// </summary>
        public void WinControlPlayer(List<int> removeList = null)
        {
            RequestedDice = 0;
            List<int> goodDice = new List<int>();
            List<int> reachDice = new List<int>();
            List<int> conservativeDice = new List<int>();
            if (removeList == null)
                removeList = new List<int>();
            int playerIndex = 0;
            Battle.PlayerViewModel currentPlayer = battleContext.Players[playerIndex];
            // Player 0 is treated as the controlled player; index i in the other arrays stands for
            // player i + 1.
            Battle.PlayerViewModel[] otherPlayers = new Battle.PlayerViewModel[battleContext.PlayerCount - 1];
            //cond
            CardViewModel landmark = battleContext.GetCheapestInactiveLandmark();
            // Coins still missing for the cheapest unbuilt landmark; 0 or less means it is
            // affordable. Example: price 1000 and 1200 coins gives -200.
            int costForLandmark = landmark.BattlePrice - currentPlayer.Coin;
            bool myReach = battleContext.IsPlayerReach(playerIndex);
            if (myReach)
                ReachCount++;
            else
                ReachCount = 0;

            int[] otherCostForLandmark = new int[battleContext.PlayerCount - 1];
            bool[] otherReach = new bool[battleContext.PlayerCount - 1];
            for (int i = 0; i < battleContext.PlayerCount - 1; i++)
            {
                otherPlayers[i] = battleContext.Players[i + 1];
                otherCostForLandmark[i] = landmark.BattlePrice - otherPlayers[i].Coin;
                otherReach[i] = battleContext.IsPlayerReach(i + 1);
            }

            //first
            for (int dice = 0; dice < battleContext.Settings.MapWidth; dice++)
            {
                // diceSim is player 0's own result from rolling dice + 1; otherDiceSims[i] is what
                // the same roll gives player i + 1.
                Battle.DiceValueSimulation diceSim = battleContext.GetPlayerDiceSimulation(playerIndex, 0, dice + 1);
                Battle.DiceValueSimulation[] otherDiceSims = new Battle.DiceValueSimulation[battleContext.PlayerCount - 1];
                for (int i = 0; i < otherDiceSims.Length; i++)
                {
                    otherDiceSims[i] = battleContext.GetPlayerDiceSimulation(playerIndex, i + 1, dice + 1);
                }

                // Once the landmark is affordable, or player 0 has been in reach for two calls in
                // a row, any face that gives player 0 reach wins a good slot outright.
                if (costForLandmark <= 0 || ReachCount >= 2)
                {
                    if (diceSim.IsReach)
                    {
                        goodDice.Add(dice + 1);
                        continue;
                    }
                }

                // Opponents are checked in order, and the first one that triggers a blocking
                // branch decides this face's tier. The Income < 0 branch must come before the <= 0
                // branch, because it is the narrower case and ranks higher.
                bool isBlocking = false;
                for (int i = 0; i < otherPlayers.Length; i++)
                {
                    if (isBlocking)
                        break;
                    if (otherReach[i] && diceSim.IsReach)
                    {
                        goodDice.Add(dice + 1);
                        isBlocking = true;
                    }
                    else if (otherReach[i] && otherDiceSims[i].Income < 0 && diceSim.Income > 0)
                    {
                        reachDice.Add(dice + 1);
                        isBlocking = true;
                    }
                    else if (otherReach[i] && otherDiceSims[i].Income <= 0 && diceSim.Income > 0)
                    {
                        conservativeDice.Add(dice + 1);
                        isBlocking = true;
                    }
                    else
                    {
                        // What the opponent would still lack after this roll; 300 or less bans the
                        // face without ending the loop. Example: lacking 800 with income 600
                        // leaves 200, so the face is banned.
                        int rest = otherCostForLandmark[i] - otherDiceSims[i].Income;
                        if (rest <= 300)
                        {
                            removeList.Add(dice + 1);
                        }
                        else if (NoIncomeCount >= 2 && diceSim.Income > 0 && otherDiceSims[i].Income <= 0)
                        {
                            reachDice.Add(dice + 1);
                            isBlocking = true;
                        }
                    }
                }
                // After two or more rolls with no income, any face that pays player 0 is
                // acceptable as a fallback.
                if (!isBlocking && NoIncomeCount >= 2 && diceSim.Income > 0)
                {
                    conservativeDice.Add(dice + 1);
                }
            }

            // Bans are removed from the reach and conservative tiers only; goodDice is not
            // filtered here. Then every face that is not banned is added as conservative, so the
            // choice avoids the banned faces.
            if (removeList.Count > 0)
            {
                for (int i = 0; i < removeList.Count; i++)
                {
                    if (reachDice.Contains(removeList[i]))
                    {
                        reachDice.Remove(removeList[i]);
                    }
                    if (conservativeDice.Contains(removeList[i]))
                    {
                        conservativeDice.Remove(removeList[i]);
                    }
                }
                for (int dice = 0; dice < battleContext.Settings.MapWidth; dice++)
                {
                    if (!removeList.Contains(dice + 1) && !conservativeDice.Contains(dice + 1))
                    {
                        conservativeDice.Add(dice + 1);
                    }
                }
            }
            // The conservative tier is used only when it excludes at least one face; covering
            // every face would constrain nothing, so RequestedDice stays 0. Example: MapWidth 6
            // with face 5 banned gives [1,2,3,4,6], and one of those is chosen.
            if (goodDice.Count > 0)
            {
                // Random.Range with int arguments excludes the upper bound, so the index covers
                // the whole list.
                int rand = UnityEngine.Random.Range(0, goodDice.Count);
                RequestedDice = goodDice[rand];
            }
            else if (reachDice.Count > 0)
            {
                int rand = UnityEngine.Random.Range(0, reachDice.Count);
                RequestedDice = reachDice[rand];
            }
            else if (conservativeDice.Count > 0 && conservativeDice.Count < battleContext.Settings.MapWidth)
            {
                int rand = UnityEngine.Random.Range(0, conservativeDice.Count);
                RequestedDice = conservativeDice[rand];
            }
        }

        /// <summary>
        /// Picks a dice value for the current roller, with player 0 as the enemy. It has no reach
        /// tier. Faces that bring the roller within 300 coins of the landmark are banned, so the
        /// roller does not get close to winning.
        /// </summary>
        public void WinControlOpponent(List<int> removeList = null)
        {
            RequestedDice = 0;
            List<int> goodDice = new List<int>();
            List<int> conservativeDice = new List<int>();
            if (removeList == null)
                removeList = new List<int>();
            int playerIndex = battleContext.CurrentPlayerIndex;
            Battle.PlayerViewModel currentPlayer = battleContext.Players[playerIndex];
            Battle.PlayerViewModel enemyPlayer = battleContext.Players[0];
            //cond
            CardViewModel landmark = battleContext.GetCheapestInactiveLandmark();
            int costForLandmark = landmark.BattlePrice - currentPlayer.Coin;
            int costForLandmarkEnemy = landmark.BattlePrice - enemyPlayer.Coin;
            bool myReach = battleContext.IsPlayerReach(playerIndex);
            bool enemyReach = battleContext.IsPlayerReach(0);

            for (int dice = 0; dice < battleContext.Settings.MapWidth; dice++)
            {
                Battle.DiceValueSimulation diceSim = battleContext.GetPlayerDiceSimulation(playerIndex, playerIndex, dice + 1);
                Battle.DiceValueSimulation diceSimEnemy = battleContext.GetPlayerDiceSimulation(playerIndex, 0, dice + 1);

                // If turn income alone already covers the landmark, every face that does not also
                // give reach is good.
                int rest = costForLandmark - currentPlayer.TurnIncome;
                //勝ち
                if (rest <= 0 && !diceSim.IsReach)
                {
                    goodDice.Add(dice + 1);
                }
                else
                {
                    //ターン収入分まで
                    rest = costForLandmark - (diceSim.Income + currentPlayer.TurnIncome);
                    // 負ける残金
                    if (costForLandmark > 300 && rest <= 300)
                    {
                        removeList.Add(dice + 1);
                    }
                    else if (!diceSim.IsReach)
                    {
                        conservativeDice.Add(dice + 1);
                    }
                    else if (NoIncomeCount >= 2)
                    {
                        if (diceSim.Income > 0 || diceSimEnemy.Income > 0)
                        {
                            conservativeDice.Add(dice + 1);
                        }
                    }
                }
            }

            // Unlike WinControlPlayer, this filters goodDice as well as the conservative list.
            if (removeList.Count > 0)
            {
                for (int i = 0; i < removeList.Count; i++)
                {
                    if (goodDice.Contains(removeList[i]))
                    {
                        goodDice.Remove(removeList[i]);
                    }
                    if (conservativeDice.Contains(removeList[i]))
                    {
                        conservativeDice.Remove(removeList[i]);
                    }
                }
                for (int dice = 0; dice < battleContext.Settings.MapWidth; dice++)
                {
                    if (!removeList.Contains(dice + 1) && !conservativeDice.Contains(dice + 1))
                    {
                        conservativeDice.Add(dice + 1);
                    }
                }
            }
            if (goodDice.Count > 0)
            {
                int rand = UnityEngine.Random.Range(0, goodDice.Count);
                RequestedDice = goodDice[rand];
            }
            else if (conservativeDice.Count > 0 && conservativeDice.Count < battleContext.Settings.MapWidth)
            {
                int rand = UnityEngine.Random.Range(0, conservativeDice.Count);
                RequestedDice = conservativeDice[rand];
            }
        }

        /// <summary>
        /// Every hook below returns true or does nothing by default, so a subclass overrides only
        /// the steps it needs to gate or steer.
        /// </summary>
        virtual public void TurnCardLocation_GoBack() { }

        virtual public bool DecicePlayerTurnsTick_Check() { return true; }
        virtual public bool StartGameTick_Check() { return true; }
        virtual public bool RollDiceEnter_Check() { return true; }
        virtual public bool RollDiceTick_SelectDice_Check() { return true; }
        virtual public bool RollDiceTick_WaitSelectDice_Check(int lastDiceNum) { return true; }
        virtual public bool RollDiceTick_SelectMagicCard_Check() { return true; }
        virtual public bool RollDiceTick_WaitSelectDice_MeterStoped_Check(int playerDiceValue) { return true; }
        virtual public bool RollDiceTick_AnimRolled_Check(int lastDiceNum) { return true; }
        /// <summary>
        /// Asks, for each player, what the current roller's lastDiceNum pays them; any positive
        /// income resets NoIncomeCount, otherwise it grows by one. Example: three rolls in a row
        /// that pay nobody leave it at 3.
        /// </summary>
        virtual public void RollDiceTick_CheckRolledValue(int lastDiceNum)
        {
            bool rolled = false;
            for (int index = 0; index < battleContext.PlayerCount; index++)
            {
                Battle.DiceValueSimulation diceSim = battleContext.GetPlayerDiceSimulation(battleContext.CurrentPlayerIndex, index, lastDiceNum);
                if (diceSim.Income > 0)
                {
                    rolled = true;
                    break;
                }
            }

            if (rolled)
                NoIncomeCount = 0;
            else
                NoIncomeCount++;
        }
        virtual public bool RollDiceTick_ShowDiceValue_Check() { return true; }
        virtual public bool RollDiceTick_Reroll_Check() { return true; }
        virtual public bool RollDiceTick_SelectMagicLocation_Check() { return true; }
        virtual public bool RollDiceTick_ConfirmMagicLocation_Check() { return true; }
        virtual public bool RollDiceTick_PostMagicEffect_Check() { return true; }
        virtual public bool TurnCardTick_Select_Check() { return true; }
        virtual public void TurnCardTick_Select_Post() { }
        virtual public bool TurnCardTick_SelectWaiting_Check() { return true; }
        virtual public bool TurnCardTick_SelectWaitingComplete_Check() { return true; }
        virtual public bool TurnCardTick_SelectWaiting_Validate() { return true; }
        virtual public bool TurnCardTick_SelectLocation_Check() { return true; }
        virtual public bool TurnCardTick_Done_Check() { return true; }
        virtual public bool CardEffectTick_PreCamera_Check(Battle.BattleMessage message) { return true; }
        virtual public bool CardEffectTick_Proc_Check(Battle.BattleMessage message, Battle.BattleMessage processedMessage) { return true; }
        virtual public bool PlayerWin_Wait_Check() { return true; }
        virtual public bool RewardTick_Check(UI.BattleResult resultUI) { return true; }


    }

    /// <summary>
    /// Keeps the base defaults but turns chat back on and stops controlling miracles.
    /// </summary>
    public class TutorialControlWin : TutorialBattleBase
    {
        override public void SetBattleContext(Battle.BattleContext context, Battle.BattleSettings setting)
        {
            base.SetBattleContext(context, setting);
            NoChat = false;
            ControlMiracle = false;
        }
        /// <summary>
        /// Builds player 0's starting hand from up to three cards in the deck. The first three
        /// cards fill the slots; each later card replaces the first slot with a lower Rarity value.
        /// Example: rarities [1,2,1] and a new card of rarity 3 give [3,2,1].
        /// </summary>
        override public void PostSetup()
        {
            int cardCount = 3;
            List<CardViewModel> cards = new List<CardViewModel>();
            Battle.PlayerViewModel player = battleContext.Players[0];
            for (int i = 0; i < player.CardsInTalon.Count; i++)
            {
                CardViewModel card = battleContext.GetBattleCard(player.CardsInTalon[i]);
                if (cards.Count < cardCount)
                {
                    cards.Add(card);
                }
                else
                {
                    for (int j = 0; j < cards.Count; j++)
                    {
                        if ((int)cards[j].Rarity < (int)card.Rarity)
                        {
                            cards[j] = card;
                            break;
                        }
                    }
                }
            }
            List<string> bidList = new List<string>() { };
            for (int i = 0; i < cards.Count; i++)
            {
                bidList.Add(cards[i].Bid);
            }
            // Sets only cardBiDs, so cardIDs stays null.
            InitialHand = new SInitialHand[] {
                new SInitialHand(){
                    cardBiDs = bidList.ToArray()
                }
            };
        }

        /// <summary>
        /// WinControlPlayer also advances ReachCount, so calling it here and in RollDiceEnter_Check
        /// counts twice in one turn.
        /// </summary>
        override public bool RollDiceTick_SelectDice_Check()
        {
            WinControlPlayer();
            return true;
        }

        /// <summary>
        /// Uses the player picker on player 0's turn and the opponent picker on every other turn.
        /// </summary>
        override public bool RollDiceEnter_Check()
        {
            if (battleContext.CurrentPlayerIndex == 0)
            {
                WinControlPlayer();
            }
            else
            {
                WinControlOpponent();
            }
            return true;
        }
        override public void RollDiceTick_CheckRolledValue(int lastDiceNum)
        {
            base.RollDiceTick_CheckRolledValue(lastDiceNum);
        }
    };
}
