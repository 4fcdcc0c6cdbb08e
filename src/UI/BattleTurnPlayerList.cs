/*
 * Shows a timed popup that ranks the battle's players and shows either the rounds played or, near
 * the end, the rounds left. Init builds one BattleTurnPlayerInfo row per anchor in PlayerInfoNulls
 * on first use, and SetBattleContext passes the context to each row. UpdateInfo sorts players by
 * placement and stores the result, so the next call can give each row its player's earlier rank.
 * ShowMenu plays the In animation and starts a countdown. Update hides the list when the countdown
 * ends or input arrives, and HideRoutine deactivates the object once the Out animation is no
 * longer playing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Machikoro.Battle;

namespace UI
{
    public class BattleTurnPlayerList : EngineInitializeBehaviour
    {
        public GameObject PlayerInfoPrefab;

        public GameObject[] PlayerInfoNulls;

        /// <summary>
        /// Rows in display order: UpdateInfo fills index 0 with the best-placed player.
        /// </summary>
        BattleTurnPlayerInfo[] playerInfoList;

        public GameObject TurnPassed;
        public GameObject TurnRemain;
        public ImageFontValueRoot Turns;

        public Animator ListAnimator;

        BattleContext battleContext;

        // Animation Id
        static readonly int AnimationNameHash_In2Player = Animator.StringToHash("Base Layer.In2Player");
        static readonly int AnimationNameHash_In = Animator.StringToHash("Base Layer.In");
        static readonly int AnimationNameHash_Out2Player = Animator.StringToHash("Base Layer.Out2Player");
        static readonly int AnimationNameHash_Out = Animator.StringToHash("Base Layer.Out");

        /// <summary>
        /// One sorted entry: rank is the placement now, prevRank the same player's rank in the
        /// previous UpdateInfo.
        /// </summary>
        struct RankOrder
        {
            public int playerIndex;
            public int rank;
            public int prevRank;
        }
        int[] prevPlacements = new int[4];
        /// <summary>
        /// The sorted list from the last UpdateInfo, searched by player index to fill prevRank.
        /// </summary>
        List<RankOrder> prevRankList = new List<RankOrder>();

        /// <summary>
        /// Seconds the list stays up after ShowMenu; timer counts down from it only while it is
        /// above zero.
        /// </summary>
        float timerDefault = 4f;
        float timer = 0f;

        bool visible;

        public bool IsVisible
        {
            get
            {
                return visible;
            }
        }

        void Awake()
        {
            Init();
        }

        protected override void Update()
        {
            base.Update();

            if (timer > 0f)
            {
                timer -= Engine.GameDeltaTime;
                // Input is ignored for the first 0.2 seconds after opening; after that, any input
                // sets timer to zero and closes the list on this same frame.
                float hideThreshold = 0.2f;
                if (timer <= timerDefault - hideThreshold &&
                    !InputManager.IsInputNone(0, true))
                {
                    timer = 0f;
                }
                if (timer <= 0f)
                {
                    // timer is now zero or below, so the outer check stops this branch and
                    // HideMenu runs once per opening.
                    HideMenu();
                }
            }
        }

        void Init()
        {
            // The null check makes Init run its body once; Awake and SetBattleContext both call
            // it, and whichever comes first builds the rows.
            if (playerInfoList == null)
            {
                playerInfoList = new BattleTurnPlayerInfo[PlayerInfoNulls.Length];
                for (int i = 0; i < PlayerInfoNulls.Length; ++i)
                {
                    GameObject obj = InstantiatePrefab(PlayerInfoPrefab, PlayerInfoNulls[i]);
                    playerInfoList[i] = obj.GetComponentInChildren<BattleTurnPlayerInfo>(true);
                }

                for (int i = 0; i < prevPlacements.Length; ++i)
                {
                    prevPlacements[i] = -1;
                }
            }
        }

        public void SetBattleContext(BattleContext context)
        {
            Init();

            battleContext = context;

            for (int i = 0; i < playerInfoList.Length; ++i)
            {
                playerInfoList[i].SetBattleContext(context);
            }
        }

        public void UpdateInfo()
        {
            // With fewer than 5 rounds left the list shows a countdown of RemainingRound + 1 (0
            // shows 1, 4 shows 5); otherwise it shows the current Round.
            if (battleContext.RemainingRound < 5)
            {
                TurnPassed.SetActive(false);
                TurnRemain.SetActive(true);
                Turns.SetValue(battleContext.RemainingRound + 1);
            }
            else
            {
                TurnPassed.SetActive(true);
                TurnRemain.SetActive(false);
                Turns.SetValue(battleContext.Round);
            }

            for (int i = 0; i < playerInfoList.Length; ++i)
            {
                // All rows are hidden first and one is shown again per player, so rows past
                // PlayerCount stay hidden.
                playerInfoList[i].SetVisible(false);
            }

            // Insertion sort by placement: each player goes before the first entry with a strictly
            // larger placement, so ties keep index order. For placements [1,0,1] the order is
            // players 1, 0, 2.
            List<RankOrder> rankList = new List<RankOrder>();
            for (int i = 0; i < battleContext.PlayerCount; ++i)
            {
                int placement = battleContext.Players[i].GetWinningPlacement();
                bool isInserted = false;
                RankOrder newRank = new RankOrder();
                newRank.playerIndex = i;
                newRank.rank = placement;

                // A player not found in the previous list keeps prevRank at its default of 0.
                for (int j = 0; j < prevRankList.Count; ++j)
                {
                    if (newRank.playerIndex == prevRankList[j].playerIndex)
                    {
                        newRank.prevRank = prevRankList[j].rank;
                    }
                }

                for (int j = 0; j < rankList.Count; ++j)
                {
                    if (placement < rankList[j].rank)
                    {
                        rankList.Insert(j, newRank);
                        isInserted = true;
                        break;
                    }
                }

                if (!isInserted)
                {
                    rankList.Add(newRank);
                }
            }

            bool isTeam = battleContext.IsTeamBattle;
            for (int i = 0; i < rankList.Count; ++i)
            {
                // Needs at least PlayerCount rows in playerInfoList, since rows are indexed by
                // sorted position.
                playerInfoList[i].SetVisible(true);
                playerInfoList[i].SetPlayer(rankList[i].playerIndex, rankList[i].prevRank, isTeam);
            }
            // Stored so the next UpdateInfo can look up this call's ranks as prevRank.
            prevRankList = rankList;
        }

        public void ShowMenu()
        {
            // Stops a pending HideRoutine so a hide still in progress cannot deactivate the list
            // after it reopens.
            StopCoroutine("HideRoutine");
            gameObject.SetActive(true);

            // Animation Setting
            if (battleContext.PlayerCount <= 2)
            {
                // Two-player battles use their own In and Out animations; HideMenu makes the same
                // PlayerCount check.
                ListAnimator.Play(AnimationNameHash_In2Player);
            }
            else
            {
                ListAnimator.Play(AnimationNameHash_In);
            }

            // Restarts the countdown on every ShowMenu, including when the list is already open.
            timer = timerDefault;
            visible = true;
        }

        public void HideMenu()
        {
            // Animation Setting
            int hashValue = 0;
            if (battleContext.PlayerCount <= 2)
            {
                hashValue = AnimationNameHash_Out2Player;
            }
            else
            {
                hashValue = AnimationNameHash_Out;
            }

            ListAnimator.Play(hashValue);
            // Started by name so ShowMenu can cancel it with StopCoroutine("HideRoutine"); the
            // hash tells it which Out state to wait for.
            StartCoroutine("HideRoutine", hashValue);

            visible = false;
        }

        public IEnumerator HideRoutine(int animNameHash)
        {
            // The first wait gives the animator time to enter the Out state before the hash check.
            yield return new WaitForSeconds(0.1f);

            // Wait for finish
            while (ListAnimator.GetCurrentAnimatorStateInfo(0).fullPathHash == (animNameHash))
            {
                // Polls every 0.1 seconds while layer 0 is still in the given Out state, and stops
                // once the state changes.
                yield return new WaitForSeconds(0.1f);
            }

            // Only the object is deactivated; visible was already set to false in HideMenu.
            gameObject.SetActive(false);
        }
    }
}
