/*
 * Runs the turn-order draw. SetContext builds one BattleOrderCard per slot root for two, three or
 * four players, each card with a box design drawn at random. ShowMenu plays the entry animations
 * and starts a ten-second countdown. Update counts the timer down by game delta time and redraws
 * the gauge through SetTimer, which also hands the local human player to the gauge labels. Players
 * claim cards through SelectCard or SelectRandomCard, and a card counts as taken once its
 * PlayerData is set. ShowWinner then plays the win state on the card whose player index matches
 * and the lose state on the rest.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class BattleOrderRoot : EngineBehaviour
    {
        public Animator OrderAnimation;

        public CommonGauge TimeGauge;

        public PlayerLabel[] GaugeColors;

        private float timeMax;

        private float timeCurrent;

        /// <summary>
        /// Also true before ShowMenu, because timeCurrent starts at zero.
        /// </summary>
        public bool IsTimeUp
        {
            get
            {
                return timeCurrent <= 0f;
            }
        }

        public GameObject OrderCardPrefab;

        public GameObject[] TwoPlayerRoots;

        public GameObject[] ThreePlayerRoots;

        public GameObject[] FourPlayerRoots;

        private List<BattleOrderCard> CardList = new List<BattleOrderCard>();

        private Machikoro.Battle.BattleContext battleContext = null;       //<! 現在のバトル情報

        private static readonly int AnimationNameHash_BattleOrderTimerTextOut = Animator.StringToHash("Base Layer.BattleOrderTimerTextOut");
        private static readonly int AnimationNameHash_BattleOrderTimerTextIn = Animator.StringToHash("Base Layer.BattleOrderTimerTextIn");

        void Update()
        {
            // Counting stops at zero. SetTimer clamps the current value, so the stored time never
            // goes negative.
            if (timeCurrent > 0f)
            {
                timeCurrent -= Engine.GameDeltaTime;

                SetTimer(this.timeMax, this.timeCurrent);
            }
        }

        public void SetContext(Machikoro.Battle.BattleContext battle)
        {
            this.battleContext = battle;

            List<int> typeList = new List<int>();
            // Draws an ordering of 0 to 3 by rerolling until it gets a value not yet taken, so all
            // four entries differ, for example 2, 0, 3, 1.
            for (int i = 0; i < 4; ++i)
            {
                //組が絶対被らないためのコード
                int index = 0;
                do
                {
                    index = Random.Range(0, 4);
                } while (typeList.Contains(index));
                typeList.Add(index);
            }

            // A player count other than 2 or 3 uses the four-player layout. Card i goes under root
            // i with design typeList[i], so no root array may exceed four entries. Cards are only
            // ever appended to CardList.
            if (battleContext.PlayerCount == 2)
            {
                for (int i = 0; i < TwoPlayerRoots.Length; ++i)
                {
                    var card = InstantiatePrefab(OrderCardPrefab, TwoPlayerRoots[i]);
                    var cardScript = card.GetComponentInChildren<BattleOrderCard>(true);
                    cardScript.Setup(battleContext, i, typeList[i]);
                    CardList.Add(cardScript);
                }
            }
            else if (battleContext.PlayerCount == 3)
            {
                for (int i = 0; i < ThreePlayerRoots.Length; ++i)
                {
                    var card = InstantiatePrefab(OrderCardPrefab, ThreePlayerRoots[i]);
                    var cardScript = card.GetComponentInChildren<BattleOrderCard>(true);
                    cardScript.Setup(battleContext, i, typeList[i]);
                    CardList.Add(cardScript);
                }
            }
            else
            {
                for (int i = 0; i < FourPlayerRoots.Length; ++i)
                {
                    var card = InstantiatePrefab(OrderCardPrefab, FourPlayerRoots[i]);
                    var cardScript = card.GetComponentInChildren<BattleOrderCard>(true);
                    cardScript.Setup(battleContext, i, typeList[i]);
                    CardList.Add(cardScript);
                }
            }
        }

        /// <summary>
        /// The values are stored even without a context. The player search and gauge update only
        /// run once SetContext has been called.
        /// </summary>
        public void SetTimer(float time, float current)
        {
            this.timeMax = time;
            this.timeCurrent = Mathf.Max(current, 0f);

            if (this.battleContext == null)
            {
                return;
            }

            // Takes the first player who is local and not an NPC. myPlayerData stays null if no
            // such player exists.
            Machikoro.Battle.PlayerViewModel myPlayerData = null;
            for (int i = 0; i < this.battleContext.PlayerCount; ++i)
            {
                if (this.battleContext.Players[i].IsLocalPlayer && !this.battleContext.Players[i].IsNpc)
                {
                    myPlayerData = this.battleContext.Players[i];
                    break;
                }
            }

            // When time left or the maximum is zero, the gauge is left as it was, which also
            // avoids dividing by zero. For example, 4 of 10 seconds left sets a rate of 0.4.
            if (this.timeCurrent > 0f && this.timeMax > 0f)
            {
                for (int i = 0; i < this.GaugeColors.Length; ++i)
                {
                    GaugeColors[i].SetPlayerData(this.battleContext, myPlayerData);
                }

                this.TimeGauge.SetGaugeRate(this.timeCurrent / this.timeMax);
            }
        }

        public void ShowMenu()
        {
            gameObject.SetActive(true);

            OrderAnimation.Play(AnimationNameHash_BattleOrderTimerTextIn);

            foreach (var card in this.CardList)
            {
                card.PlayCardIn();
            }

            // Each ShowMenu restarts the countdown at ten seconds.
            float initTime = 10.0f;
            SetTimer(initTime, initTime);
        }

        public void SelectCard(Machikoro.Battle.PlayerViewModel player, int index)
        {
            // Picking the card this player already holds does nothing. SelectCard itself does not
            // check whether another player holds the card; SelectRandomCard only passes free
            // indices.
            if (this.CardList[index].PlayerData == player)
            {
                return;
            }

            //　ローカルプレイヤーならタイマーの文字を消す
            if (player.IsLocalPlayer && !player.IsNpc)
            {
                OrderAnimation.Play(AnimationNameHash_BattleOrderTimerTextOut);
            }

            //　SEの再生
            AudioManager.PlaySystemSound((int)Sound.SeId.SE_01, 1f);

            this.CardList[index].SetPlayer(player);
            this.CardList[index].PlaySelectCard();
        }

        public bool SelectRandomCard(Machikoro.Battle.PlayerViewModel player)
        {
            // A player who already holds any card gets false, and no sound plays.
            if (this.IsPlayerSelected(player))
            {
                return false;
            }

            //　SEの再生
            AudioManager.PlaySystemSound((int)Sound.SeId.SE_01, 1f);

            // Collects the indices of free cards. If none remain, the call returns false after the
            // sound has already played.
            List<int> tmpCardList = new List<int>();
            for (int i = 0; i < this.CardList.Count; ++i)
            {
                if (!this.IsSelected(i))
                {
                    tmpCardList.Add(i);
                }
            }

            if (tmpCardList.Count <= 0)
            {
                return false;
            }

            // The pick is uniform among free cards. For example, with free indices 1 and 3, each
            // has half the chance.
            int index = tmpCardList[Random.Range(0, tmpCardList.Count)];
            this.SelectCard(player, index);

            return true;
        }

        public bool IsSelected(int index)
        {
            return (this.CardList[index].PlayerData != null);
        }

        public bool IsPlayerSelected(Machikoro.Battle.PlayerViewModel player)
        {
            for (int i = 0; i < this.CardList.Count; ++i)
            {
                // Players are compared by reference, so the same view model object that SetPlayer
                // stored must be passed.
                if (this.CardList[i].PlayerData == player)
                {
                    return true;
                }
            }

            return false;
        }

        public void ShowWinner(int index)
        {
            AudioManager.PlaySystemSound((int)Sound.BattleSeId.SE_39_01, 1f);
            AudioManager.PlayRandomlyVoice(new string[] { "Oneshotvoice_Neko_03a", "Oneshotvoice_Neko_03b", "Oneshotvoice_Neko_03c", "Oneshotvoice_Neko_03d" });

            // index is a player index, not a card index. Every card must have PlayerData here, so
            // all cards need to be taken before this call.
            for (int i = 0; i < this.CardList.Count; ++i)
            {
                if (this.CardList[i].PlayerData.PlayerIndex == index)
                {
                    this.CardList[i].PlayCardWin();
                }
                else
                {
                    this.CardList[i].PlayCardLose();
                }
            }
        }

        public void HideMenu()
        {
            // Deactivating stops Update, so any remaining countdown pauses rather than running
            // out.
            gameObject.SetActive(false);
        }
    }
}
