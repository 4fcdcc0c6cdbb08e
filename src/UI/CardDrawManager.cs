/*
 * Stages battle cards in a central view row and then sends them to places such as player hands,
 * decks, screen edges or the discard area. Cards come in through AddCard, which spawns a new card
 * at its FromPos, or AddBattleCardToList, which reparents an existing one; both record a ToPos. In
 * View state, Update lays out the row over a limited number of frames requested through
 * RequsetPostionAdjust. In Distribute state, Update sends one card every incrementTime seconds:
 * hand destinations give the card to a CardHandManager, and other destinations tween it there.
 * After a finishTime pause, the cards still listed are destroyed and the state returns to View.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Machikoro;
using Machikoro.Battle;

namespace UI
{
    public class CardDrawManager : EngineBehaviour
    {
        public GameObject BattleCardPrefab;

        public enum EDrawCardPos
        {
            /// <summary>
            /// None marks a missing position; AddCard rejects it for either end.
            /// </summary>
            None = -1,

            /// <summary>
            /// Numeric values index PosParams, and the four hand values (0 to 3) also index
            /// PlayerCards, so both arrays must follow this order.
            /// </summary>
            Player1Hand,
            Player2Hand,
            Player3Hand,
            Player4Hand,

            Player1Deck,
            Player2Deck,
            Player3Deck,
            Player4Deck,

            ScreenTop,
            ScreenRight,
            ScreenBottom,

            DustBox,

            MapLeft,
            MapMid,
            MapRight,

            // Seat 0 (this screen) names used with a location index added.
            Player0Card = Player1Hand,
            /// <summary>
            /// Aliases share values with the seat-one names, so Player0Deck plus a seat index gives
            /// that seat's deck entry.
            /// </summary>
            Player0Deck = Player1Deck,
        }

        public class DrawCardInfo
        {
            public BattleCard Card;

            /// <summary>
            /// Set when a card is sent to a destination other than a hand; hand-bound cards are
            /// removed from the list instead.
            /// </summary>
            public bool isDistributed;

            public EDrawCardPos FromPos = EDrawCardPos.None;
            public EDrawCardPos ToPos = EDrawCardPos.None;

            public ulong UniqueId
            {
                get
                {
                    // With no card attached this gives 0, and RemoveCard and GetBattleCard compare
                    // against it like any other id.
                    return Card == null ? 0 : Card.Card.Card.UniqueId;
                }
            }

            public CardViewModel CardInfo
            {
                get
                {
                    return Card == null ? null : Card.Card.Card;
                }
            }
        }

        /// <summary>
        /// Set on every list change; AdjustCardPositions then calls SortCards and clears it.
        /// </summary>
        bool cardAdded = false;

        List<DrawCardInfo> cards = new List<DrawCardInfo>();

        public int CardCount
        {
            get
            {
                return cards.Count;
            }
        }
        
        public CardHandManager[] PlayerCards;

        public enum EDrawState
        {
            View,
            Distribute
        }

        [Serializable]
        public struct SStateParams
        {
            public GameObject rootPos;
            public float scale;
            public float proximityAdjustment;    // for [View] state
            public bool showBack;
        };

        /// <summary>
        /// Delay between dealing successive cards, and the pause after the last one before
        /// clean-up.
        /// </summary>
        float incrementTime = 0.1f;
        float finishTime = 0.5f;

        EDrawState state;
        float timer = 0.0f;

        /// <summary>
        /// Frames of layout still to run; each AdjustCardPositions pass in View state uses one.
        /// </summary>
        int adjustPositionsCount = 0;

        public EDrawState CurrentState
        {
            get
            {
                return state;
            }
        }

        public int MaxAdjustCount
        {
            get
            {
                // The cap scales with Time.timeScale: 12 at normal speed, 24 at timeScale 2, and 0
                // below one twelfth.
                return (int)(12 * Time.timeScale);
            }
        }

        public GameObject DustBoxRoot;

        public SStateParams ViewParam;
        public SStateParams[] PosParams;

        BattleContext battleContext;

        public void RequsetPostionAdjust(int count = 1)
        {
            // Truncation means count 1 at timeScale 0.5 adds nothing; the total never exceeds
            // MaxAdjustCount.
            int requestCount = (int)(count * Time.timeScale);
            adjustPositionsCount = Mathf.Min(MaxAdjustCount, adjustPositionsCount + requestCount);
        }

        /// <summary>
        /// ChangeState sets this to true when the state actually changes; this class never resets
        /// it.
        /// </summary>
        public bool StateChanged
        {
            get;
            set;
        }

        public void SetBattleContext(BattleContext context)
        {
            battleContext = context;
        }

        public int GetCardsForPlayerFromDeck(int player)
        {
            // Player offset from Player1Deck: player 2 gives Player3Deck.
            EDrawCardPos pos = EDrawCardPos.Player1Deck + player;
            int count = 0;
            for (int i = 0; i < cards.Count; ++i)
            {
                if (cards[i].FromPos == pos)
                {
                    ++count;
                }
            }

            return count;
        }

        public int GetCardsForPlayerToDeck(int player)
        {
            // Returns 0 during Distribute, whatever the listed ToPos values are.
            if (state == EDrawState.Distribute)
            {
                return 0;
            }
            EDrawCardPos pos = EDrawCardPos.Player1Deck + player;
            int count = 0;
            for (int i = 0; i < cards.Count; ++i)
            {
                if (cards[i].ToPos == pos)
                {
                    ++count;
                }
            }

            return count;
        }

        public void AddCard(CardViewModel card, PlayerViewModel player, 
            EDrawCardPos fromPos, EDrawCardPos toPos, bool immediate = false)
        {
            if (card == null || fromPos == EDrawCardPos.None || toPos == EDrawCardPos.None)
            {
                return;
            }

            // The start position and scale come from the FromPos entry of PosParams.
            SStateParams from = PosParams[(int)fromPos];

            // from
            GameObject obj = InstantiatePrefab(BattleCardPrefab, ViewParam.rootPos);
            BattleCard battleCard = obj.GetComponent<BattleCard>();
            battleCard.DeleteObjectsForBattleCard();

            battleCard.SetBattleContext(battleContext, player);
            battleCard.SetCard(card);
            battleCard.SetTargetPos(from.rootPos.transform.position, true);
            battleCard.SetTargetScale(new Vector3(from.scale, from.scale, 1.0f), true);
            battleCard.SetMaxScaleParams(1.5f, 1.8f);

            // A card drawn from the discard pile opens the dust box display; ChangeState hides it
            // again.
            if (fromPos == EDrawCardPos.DustBox)
            {
                ShowDustBox(true);
            }

            DrawCardInfo cardInfo = new DrawCardInfo();
            cardInfo.Card = battleCard;
            cardInfo.FromPos = fromPos;
            cardInfo.ToPos = toPos;

            cards.Add(cardInfo);

            RegisterButtons(obj);

            cardAdded = true;
            RequsetPostionAdjust();

            // When immediate is set, the new last entry is dealt at once, without waiting for
            // Distribute.
            if (immediate)
            {
                DistributeCard(cards.Count - 1);
            }
        }

        /// <summary>
        /// Remove a battlecard
        /// </summary>
        public void RemoveCard(CardViewModel card)
        {
            if (card == null)
            {
                return;
            }

            for (int i = 0; i < cards.Count; ++i)
            {
                // Matches by UniqueId and removes only the first match, destroying its object.
                if (cards[i].UniqueId == card.UniqueId)
                {
                    BattleCard battleCard = cards[i].Card;
                    battleCard.HideCard(0.0f);

                    cards.RemoveAt(i);
                    Destroy(battleCard.gameObject);

                    // Marks the list changed but requests no layout; the row is rearranged on the
                    // next request.
                    cardAdded = true;

                    break;
                }
            }
        }

        public BattleCard GetBattleCard(int index)
        {
            if (index < 0 || index >= CardCount)
            {
                return null;
            }

            return cards[index].Card;
        }

        public BattleCard GetBattleCard(ulong cardID)
        {
            for (int i = 0; i < cards.Count; ++i)
            {
                if (cards[i].UniqueId == cardID)
                {
                    return GetBattleCard(i);
                }
            }
            return null;
        }

        public void AddBattleCardToList(BattleCard card, EDrawCardPos toPos, bool immediate)
        {
            if (card == null)
            {
                return;
            }

            // Sound
            AudioManager.PlaySystemSound(1, 1.0f, false);

            // Move Parent
            card.gameObject.transform.SetParent(ViewParam.rootPos.transform, true);
            DrawCardInfo cardInfo = new DrawCardInfo();
            cardInfo.Card = card;
            cardInfo.ToPos = toPos;

            cards.Add(cardInfo);

            RegisterButtons(card.gameObject);

            cardAdded = true;
            RequsetPostionAdjust();

            if (immediate)
            {
                DistributeCard(cards.Count - 1);
            }
        }

        public void RemoveCardForTransfer(int index)
        {
            if (index < 0 || index >= CardCount)
            {
                return;
            }

            // The entry is dropped without destroying the card, so whoever took the card keeps the
            // object.
            cardAdded = true;

            cards.RemoveAt(index);
            RequsetPostionAdjust();
        }

        public void RemoveCardForTransfer(ulong cardID)
        {
            for (int i = 0; i < cards.Count; ++i)
            {
                if (cards[i].UniqueId == cardID)
                {
                    RemoveCardForTransfer(i);
                    break;
                }
            }
        }

        void Update()
        {
            // Always update transforms
            if (adjustPositionsCount > 0)
            {
                // Requests made during Distribute are not used up, because AdjustCardPositions
                // returns before decrementing outside View.
                AdjustCardPositions();
            }

            if (state == EDrawState.Distribute)
            {
                UpdateDistribute();
            }
        }

        void AdjustCardPositions()
        {
            if (cards.Count <= 0 || state != EDrawState.View)
            {
                return;
            }

            if (cardAdded)
            {
                SortCards();
                cardAdded = false;
            }

            int cardCount = cards.Count;
            // Spacing tightens with more cards: rate = count / 10, and proximity lerps from 0.9
            // toward proximityAdjustment; 5 cards gives the halfway point, and above 10 Mathf.Lerp
            // clamps at proximityAdjustment.
            int maxVariable = 10;
            int minVariable = 0;
            float defaultProximity = 0.9f;
            float proximity = defaultProximity;

            float rate = 0.0f;
            if (cardCount > minVariable)
            {
                rate = (float)(cardCount - minVariable) / (maxVariable - minVariable);
                proximity = Mathf.Lerp(defaultProximity, ViewParam.proximityAdjustment, rate);
            }

            Vector3 basePos = ViewParam.rootPos.transform.position;
            Vector3 baseScale = new Vector3(ViewParam.scale, ViewParam.scale, 1.0f);

            // The first card's width sets the spacing for every card in the row.
            float cardWidth = cards[0].Card.Width * ViewParam.scale * proximity;

            float startPos = 0.0f;
            if (cardCount > 1)
            {
                float movePos = cardWidth / 2.0f;
                // Centres the row on basePos: 3 cards with spacing w sit at -w, 0 and +w.
                startPos = -((cardCount - 1) * movePos);
            }

            Vector3 offsetVector = new Vector3(startPos, 0.0f, 0.0f);

            for (int i = 0; i < cardCount; ++i)
            {
                cards[i].Card.SetTargetPos(basePos + offsetVector, false);
                cards[i].Card.SetTargetScale(baseScale, false);
                cards[i].Card.SetLerpRate(0.2f);

                offsetVector.x += cardWidth;

                // Display Order
                cards[i].Card.transform.SetSiblingIndex(i);

                // Every card in the row uses the ViewParam face or back setting.
                cards[i].Card.ShowCard(ViewParam.showBack);
            }

            --adjustPositionsCount;
        }

        void SortCards()
        {

        }

        public void ShowDustBox(bool set)
        {
            DustBoxRoot.SetActive(set);
        }

        public void ChangeState(EDrawState newState)
        {
            // Even when the state doesn't change, the dust box is hidden (when assigned) and one
            // layout pass is requested.
            if (state != newState)
            {
                StateChanged = true;
            }

            if (DustBoxRoot != null)
            {
                ShowDustBox(false);
            }

            state = newState;

            RequsetPostionAdjust();
        }

        /// <summary>
        /// True for an empty list as well.
        /// </summary>
        bool IsDistributionComplete()
        {
            for (int i = 0; i < cards.Count; ++i)
            {
                if (cards[i].isDistributed == false)
                {
                    return false;
                }
            }

            return true;
        }

        void UpdateDistribute()
        {
            // The countdown starts from 0, so the first card goes out on the first Distribute
            // frame.
            timer -= Engine.GameDeltaTime;

            if (timer > 0.0f)
            {
                return;
            }

            // Deals the first undistributed card in list order and stops; the timer spaces out
            // later cards.
            for (int i = 0; i < cards.Count; ++i)
            {
                if (cards[i].isDistributed == false)
                {
                    DistributeCard(i);
                    return;
                }
            }

            // The --i, ++i pair keeps i at 0, so each pass removes the current first card until
            // the list is empty.
            for (int i = 0; i < cards.Count; --i, ++i)
            {
                RemoveCard(cards[i].CardInfo);
            }

            ChangeState(EDrawState.View);
        }

        public void ForceDitribute()
        {
            // Walks backwards because hand-bound cards are removed from the list during the walk,
            // which would shift indexes not yet visited.
            for (int i = cards.Count - 1; i >= 0; --i)
            {
                if (cards[i].isDistributed == false)
                {
                    DistributeCard(i);
                }
            }

            for (int i = 0; i < cards.Count; --i, ++i)
            {
                RemoveCard(cards[i].CardInfo);
            }

            ChangeState(EDrawState.View);
        }

        void DistributeCard(int index)
        {
            if (index >= cards.Count)
            {
                return;
            }

            SStateParams to = PosParams[(int)cards[index].ToPos];

            // Hand destinations are the values 0 to 3, so ToPos itself is the PlayerCards index.
            if (cards[index].ToPos <= EDrawCardPos.Player4Hand)
            {
                int playerIndex = (int)cards[index].ToPos;
                PlayerCards[playerIndex].AddBattleCardToList(cards[index].Card);

                // The entry leaves this list, so index now points at the next card; this is why
                // UpdateDistribute returns after each deal.
                RemoveCardForTransfer(index);
            }
            else
            {
                cards[index].Card.SetTargetPos(to.rootPos.transform.position, false);
                cards[index].Card.SetTargetScale(new Vector3(to.scale, to.scale, 1.0f), false);
                cards[index].Card.ShowCard(to.showBack);
                cards[index].Card.SetLerpRate(0.2f);
                cards[index].isDistributed = true;
            }

            // When nothing is left to deal, the longer finishTime passes before clean-up;
            // otherwise the next card follows after incrementTime.
            if (IsDistributionComplete())
            {
                timer = finishTime;
            }
            else
            {
                timer = incrementTime;
            }
        }

   

        #region ButtonHandling

	    public override bool ButtonPressed(ButtonBase buttonPressed) 
        {
            // Battle_Card buttons return false here without reaching the base handler; every other
            // button id goes to the base implementation.
            if(buttonPressed.ButtonID == EButtonID.Battle_Card) {
                return false;
            }

            return base.ButtonPressed(buttonPressed);
        }

        public override bool ButtonClicked(ButtonBase buttonPressed) 
        {
            if(buttonPressed.ButtonID == EButtonID.Battle_Card) {
                return false;
            }

            return base.ButtonClicked(buttonPressed);
        }

        public override bool ButtonEntered(ButtonBase buttonPressed)
        {
            if(buttonPressed.ButtonID == EButtonID.Battle_Card) {
                return false;
            }

            return base.ButtonEntered(buttonPressed);
        }

        public override bool ButtonExited(ButtonBase buttonPressed) 
        {
            if(buttonPressed.ButtonID == EButtonID.Battle_Card) {
                return false;
            }

            return base.ButtonExited(buttonPressed);
        }

        #endregion
    }
}
