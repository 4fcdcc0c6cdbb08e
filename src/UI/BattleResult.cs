/*
 * Callers call SetUp first (and SetPlayerStatus and SetQuestData as needed), then one Show method.
 * Update counts ProductionTime down and unlocks the next button, while the caller polls
 * IsProductionEnd and then IsMenuComplete to move on. Only one page is active at a time. Each Show
 * call restarts the timer and clears any earlier next press.
 */
using System.Collections.Generic;
using Machikoro;
using Machikoro.Battle;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// Result screen after a battle: one page (ranking, raid, team, challenge or reward) plays its
    /// presentation, then the bottom menu's next button closes the screen (its replay save keeps the battle's replay).
    /// </summary>
    public class BattleResult : EngineBehaviour
    {
        public GameObject Root;
        public ResultBottomMenu BottomMenu;
        public GameObject RankingPage;
        public GameObject RaidPage;
        public GameObject TeamPage;
        public GameObject ChallengePage;
        public GameObject RewardPage;
        public GameObject GachaTouch;
        /// <summary>
        /// Seconds each page's presentation runs before the next button unlocks.
        /// </summary>
        public float ProductionTime = 1.5f;

        public ulong BattleId { get; private set; }
        public BattleContext Battle { get; private set; }
        public List<PlayerProfileViewModel> TeamPlayers { get; private set; }
        public PlayerProfileViewModel HelpPlayer { get; private set; }
        public PlayerStatusRoot PlayerStatus { get; private set; }
        public QuestResult QuestResult { get; private set; }
        public float BattleTime { get; private set; }
        public int RankingPlayerIndex { get; private set; }
        public PlayerProfileViewModel[] RankingPlayers { get; private set; }
        public GameObject ShownPage { get; private set; }

        /// <summary>
        /// Counts down from ProductionTime in Update; at or below zero the presentation counts as
        /// ended.
        /// </summary>
        private float productionTimer;
        /// <summary>
        /// Set only by OnNext once the presentation has ended, and cleared by every ShowPage.
        /// </summary>
        private bool isNextPressed;

        public void SetPlayerStatus(PlayerStatusRoot playerStatus)
        {
            PlayerStatus = playerStatus;
        }

        public void SetUp(ulong battleId, BattleContext battle, List<PlayerProfileViewModel> teamPlayers, PlayerProfileViewModel helpPlayer)
        {
            BattleId = battleId;
            Battle = battle;
            TeamPlayers = teamPlayers;
            HelpPlayer = helpPlayer;
            // AddListener adds on every call, so calling SetUp twice registers OnNext and
            // OnReplaySave twice.
            BottomMenu.ButtonNext.onReleased.AddListener(OnNext);
            BottomMenu.ReplaySave.onReleased.AddListener(OnReplaySave);
        }

        public void SetQuestData(QuestResult questResult, float battleTime)
        {
            QuestResult = questResult;
            BattleTime = battleTime;
        }

        public void ShowRanking(int playerIndex, PlayerProfileViewModel[] players)
        {
            // Stored exactly as given, without checking it against the length of players.
            RankingPlayerIndex = playerIndex;
            RankingPlayers = players;
            ShowPage(RankingPage);
        }

        public void ShowRaid() { ShowPage(RaidPage); }
        public void ShowTeam() { ShowPage(TeamPage); }
        public void ShowChallenge() { ShowPage(ChallengePage); }
        public void ShowReward() { ShowPage(RewardPage); }

        /// <summary>
        /// Shows one page and starts its presentation; the next button opens when it ends.
        /// </summary>
        private void ShowPage(GameObject page)
        {
            foreach (GameObject each in new[] { RankingPage, RaidPage, TeamPage, ChallengePage, RewardPage })
            {
                // Null page slots are skipped, so a result layout can leave any of the five unset.
                if (each != null)
                {
                    // Activates only the requested page; passing null or a page outside this set
                    // hides all five.
                    each.SetActive(each == page);
                }
            }
            ShownPage = page;
            // Resetting the timer and the flag means each page needs its own full presentation and
            // its own next press.
            productionTimer = ProductionTime;
            isNextPressed = false;
            BottomMenu.ShowMenu();
            // Stays disabled until Update sees the timer run out.
            BottomMenu.ButtonNext.interactable = false;
        }

        void Update()
        {
            // Stops counting once the timer reaches zero or below, so the unlock below runs once
            // per page.
            if (ShownPage == null || productionTimer <= 0f)
            {
                return;
            }
            productionTimer -= Time.deltaTime;
            // For example, a ProductionTime of 1.5 at 60 fps unlocks after about 90 frames.
            if (productionTimer <= 0f)
            {
                BottomMenu.ButtonNext.interactable = true;
            }
        }

        public bool IsProductionEnd()
        {
            // Returns false before any page is shown, even though the timer field starts at zero.
            return ShownPage != null && productionTimer <= 0f;
        }

        public bool IsMenuComplete()
        {
            // Polled by the caller; stays true until the next ShowPage.
            return isNextPressed;
        }

        public void EnableGachaTouch(bool enable)
        {
            GachaTouch.SetActive(enable);
        }

        /// <summary>
        /// The replay sent with the result is kept in the player's replays (the profile's replay tab), once.
        /// </summary>
        private void OnReplaySave()
        {
            // The interactable flag acts as a once-only guard, so repeated presses send a single
            // save request.
            if (BottomMenu.ReplaySave.interactable)
            {
                BottomMenu.ReplaySave.interactable = false;
                // Issues the request with the BattleId from SetUp; nothing in this method
                // re-enables the button.
                UiScene.AppUiSceneView.ExecWebApi(new WebApi.BattleBattleIdReplaySave(BattleId));
            }
        }

        private void OnNext()
        {
            // Presses that arrive before the presentation ends are ignored.
            if (IsProductionEnd())
            {
                isNextPressed = true;
            }
        }
    }
}
