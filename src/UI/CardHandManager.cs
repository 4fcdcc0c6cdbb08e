/*
 * Keeps the BattleCard objects of one hand and lays them out in a centred row, using the current
 * state's parameters. Any change that moves cards only requests layout frames. Update then runs
 * AdjustCardPositions once a frame until those frames are spent, so the cards keep easing toward
 * their targets. Card buttons report presses and clicks here: a click first opens a resting hand
 * to Select, and a click in Select either toggles a discard pick or confirms the card and moves to
 * View. Picks are held by unique id, so they survive re-layout and hand updates.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Machikoro;
using Machikoro.Battle;

namespace UI
{
    /// <summary>
    /// A player's hand (or the landmark row): lays its battle cards out for the Rest, View and
    /// Select states, tracks the touched and confirmed card, purchase states and the discard pick.
    /// </summary>
    public class CardHandManager : EngineBehaviour
    {
        /// <summary>
        /// Instantiated by AddCard. Its root must carry a BattleCard component.
        /// </summary>
        public GameObject BattleCardPrefab;

        /// <summary>
        /// Num adds a card in whatever state the hand is in.
        /// </summary>
        public enum EHandState
        {
            Rest,
            View,
            Select,

            /// <summary>
            /// Num is also the count of real states. ChangeState treats it as "keep the current
            /// state" and only requests a layout.
            /// </summary>
            Num
        }

        /// <summary>
        /// Serializable so the per-state layouts can be set in the inspector.
        /// </summary>
        [Serializable]
        public struct SStateParams
        {
            /// <summary>
            /// Centre of the card row. When it is null, AdjustCardPositions uses the hand's own
            /// position.
            /// </summary>
            public GameObject rootPos;
            public float scale;
            /// <summary>
            /// Spacing factor reached at ten cards. AdjustCardPositions blends toward it from 0.9.
            /// </summary>
            public float proximityAdjustment;
            /// <summary>
            /// Passed to ShowCard on every layout pass.
            /// </summary>
            public bool showBack;
        };

        // One entry a state (Rest, View, Select)
        public SStateParams[] StateParams;

        // Select layout used while the select root is moved (tutorials)
        public SStateParams MovedSelectParams;

        // Card shown large from the map
        public BattleCard MapDetailCard;

        /// <summary>
        /// List order is the left-to-right layout order and also the sibling order.
        /// </summary>
        List<BattleCard> cards = new List<BattleCard>();
        /// <summary>
        /// Cards picked for discard. ToggleDiscard never lets it hold more than discardNum cards.
        /// </summary>
        List<BattleCard> discardList = new List<BattleCard>();

        BattleContext battleContext;
        PlayerViewModel playerData;

        EHandState state = EHandState.Rest;
        bool allowChangeState = false;
        /// <summary>
        /// Layout frames still to run, capped at MaxAdjustCount.
        /// </summary>
        int adjustPositionsCount = 0;
        /// <summary>
        /// Number of cards the discard pick needs. Zero means the hand is not discarding.
        /// </summary>
        int discardNum = 0;
        /// <summary>
        /// Unique id of the locally picked card. 0 is used as "none".
        /// </summary>
        ulong confirmedCardId = 0;
        /// <summary>
        /// Id whose confirm icon is shown while confirmIconVisible is on.
        /// </summary>
        ulong playerConfirmedCardId = 0;
        bool confirmIconVisible = false;
        /// <summary>
        /// While set, the Select layout switches to MovedSelectParams, provided those have a root.
        /// </summary>
        bool selectRootMoved = false;

        public EHandState CurrentState { get { return state; } }
        /// <summary>
        /// This class only ever sets it to true, in ChangeState, when the state really changes.
        /// </summary>
        public bool StateChanged { get; set; }
        public bool LockViewState { get; private set; }
        public bool AllowInput { get; set; }
        public bool ShowConfirmOnTouch { get; set; }
        public bool LockConfirm { get; set; }
        public bool MagicShowForEffect { get; set; }
        public bool IsViewing { get { return state != EHandState.Rest; } }
        public int CardCount { get { return cards.Count; } }
        public List<BattleCard> DiscardList { get { return discardList; } }
        public bool IsDiscarding { get { return discardNum > 0; } }

        /// <summary>
        /// Set by any press on a card, even when clicks are refused because input is off.
        /// </summary>
        public CardViewModel TouchingCard { get; private set; }

        public CardViewModel ConfirmedCard
        {
            get
            {
                // Looked up by id on each read, so it becomes null once the card leaves the hand.
                BattleCard card = GetBattleCard(confirmedCardId);
                return card == null ? null : card.Card.Card;
            }
        }

        public int MaxAdjustCount
        {
            get
            {
                // Scaled by the time scale, so faster playback gets more layout frames. For
                // example, timeScale 1 gives 12 frames and timeScale 2 gives 24.
                return (int)(12 * Time.timeScale);
            }
        }

        public void RequsetPostionAdjust(int count = 1)
        {
            // The request is scaled the same way but counts at least one frame, and the total is
            // then capped. For example, count 3 at timeScale 0.5 adds 1, while a request of
            // MaxAdjustCount at timeScale 1 sets the count to 12 whatever was pending.
            int requestCount = (int)(count * Time.timeScale);
            adjustPositionsCount = Mathf.Min(MaxAdjustCount, adjustPositionsCount + Mathf.Max(1, requestCount));
        }

        public void SetBattleContext(BattleContext context, PlayerViewModel player)
        {
            // Passed on to every card already held. Cards added later get it in
            // AddBattleCardToList.
            battleContext = context;
            playerData = player;
            for (int i = 0; i < cards.Count; ++i)
            {
                cards[i].SetBattleContext(battleContext, playerData);
            }
        }

        public void SetAllowChangeState(bool set)
        {
            // While this is false, a click on a resting hand does not open Select.
            allowChangeState = set;
        }

        public void ChangeState(EHandState newState, bool lockState, bool clearConfirmed)
        {
            // The lock and the clearing apply even when the state does not change.
            LockViewState = lockState;
            if (clearConfirmed)
            {
                confirmedCardId = 0;
                TouchingCard = null;
            }

            // For Num or the current state there is no state change, but the layout is still
            // re-run.
            if (newState == EHandState.Num || newState == state)
            {
                RequsetPostionAdjust(MaxAdjustCount);
                return;
            }

            state = newState;
            StateChanged = true;
            RequsetPostionAdjust(MaxAdjustCount);
        }

        // ************************ カード追加・削除 ************************
        public void AddCard(CardViewModel card, EHandState showState)
        {
            // A null card, or one whose unique id is already in the hand, is ignored, so a card
            // never appears twice.
            if (card == null || GetBattleCard(card.UniqueId) != null)
            {
                return;
            }

            GameObject obj = InstantiatePrefab(BattleCardPrefab, gameObject);
            BattleCard battleCard = obj.GetComponent<BattleCard>();
            battleCard.SetBattleContext(battleContext, playerData);
            battleCard.SetCard(card, false);
            // For a real state, the card's targets are first set to that state's root and scale
            // with the true flag. Num skips this and leaves the card to the layout alone.
            if (showState != EHandState.Num)
            {
                SStateParams param = GetStateParams(showState);
                if (param.rootPos != null)
                {
                    battleCard.SetTargetPos(param.rootPos.transform.position, true);
                }
                battleCard.SetTargetScale(new Vector3(param.scale, param.scale, 1.0f), true);
            }
            AddBattleCardToList(battleCard);
        }

        public void AddBattleCardToList(BattleCard card)
        {
            if (card == null)
            {
                return;
            }

            // The world position is kept while reparenting, so a card taken from elsewhere moves
            // on from where it was.
            card.gameObject.transform.SetParent(gameObject.transform, true);
            card.SetBattleContext(battleContext, playerData);
            cards.Add(card);
            // Registers the card's buttons with this behaviour. The handlers below match those
            // buttons through each card's CardButton.
            RegisterButtons(card.gameObject);
            RequsetPostionAdjust(MaxAdjustCount);
        }

        public BattleCard GetBattleCard(int index)
        {
            if (index < 0 || index >= cards.Count)
            {
                return null;
            }
            return cards[index];
        }

        public BattleCard GetBattleCard(ulong cardID)
        {
            for (int i = 0; i < cards.Count; ++i)
            {
                // Cards without a view model are skipped.
                if (cards[i].Card != null && cards[i].Card.Card.UniqueId == cardID)
                {
                    return cards[i];
                }
            }
            return null;
        }

        // The card object now belongs to whoever took it and is not destroyed.
        public void RemoveCardForTransfer(ulong cardID)
        {
            BattleCard card = GetBattleCard(cardID);
            if (card == null)
            {
                return;
            }
            // The card is removed from both the hand and any discard pick, and the confirmed pick
            // is dropped if it was this card.
            cards.Remove(card);
            discardList.Remove(card);
            if (confirmedCardId == cardID)
            {
                confirmedCardId = 0;
            }
            RequsetPostionAdjust(MaxAdjustCount);
        }

        /// <summary>
        /// Brings the hand in step with the player's drawn cards: cards no longer held are removed,
        /// new ones added.
        /// </summary>
        public void UpdateCards(PlayerViewModel player, bool forPurchase)
        {
            // The player is stored even when nothing can be updated yet.
            playerData = player;
            if (player == null || battleContext == null)
            {
                return;
            }

            List<ulong> held = player.DrawnCards;
            // The loop walks backwards because RemoveCardForTransfer removes from the list being
            // walked.
            for (int i = cards.Count - 1; i >= 0; --i)
            {
                ulong id = cards[i].Card.Card.UniqueId;
                if (!held.Contains(id))
                {
                    // The reference is taken before removal, since afterwards the card can no
                    // longer be found by id.
                    BattleCard card = cards[i];
                    RemoveCardForTransfer(id);
                    // Unlike a transfer, a card the player no longer holds is destroyed here.
                    Destroy(card.gameObject);
                }
            }
            for (int i = 0; i < held.Count; ++i)
            {
                if (GetBattleCard(held[i]) == null)
                {
                    // New cards come from the battle context and are added with Num. A null from
                    // the context is skipped by AddCard.
                    AddCard(battleContext.GetBattleCard(held[i]), EHandState.Num);
                }
            }
            // Purchase states are then refreshed for every card, with magic cards off.
            UpdatePurchaseStates(forPurchase, false);
        }

        // ************************ カード使用可能状態変更時 ************************
        public void UpdatePurchaseStates(bool set, bool magicCards)
        {
            for (int i = 0; i < cards.Count; ++i)
            {
                cards[i].UpdatePurchaseState(set, magicCards);
            }
        }

        public bool HasPurchsableCard()
        {
            for (int i = 0; i < cards.Count; ++i)
            {
                // A card counts only if it shows a purchase state and is not marked unpurchasable.
                if (cards[i].ShowPurchaseState && !cards[i].Card.UnPurchasable)
                {
                    return true;
                }
            }
            return false;
        }

        // A confirmed card that can no longer be bought is let go.
        public void CheckUnConfirmCard()
        {
            BattleCard card = GetBattleCard(confirmedCardId);
            // While LockConfirm is on, the pick is kept even when the card can no longer be
            // bought.
            if (card != null && card.Card.UnPurchasable && !LockConfirm)
            {
                confirmedCardId = 0;
            }
        }

        // ************************ カード捨て札モード ************************
        public void StartDiscardState(int num)
        {
            // Starts a fresh pick: earlier picks and their marks are cleared. The hand then opens
            // to Select locked, with the confirmed card and the touch cleared.
            discardNum = num;
            discardList.Clear();
            for (int i = 0; i < cards.Count; ++i)
            {
                cards[i].ShowDiscardSelection(false);
            }
            ChangeState(EHandState.Select, true, true);
        }

        public void ConfirmDiscard(ulong[] discardIds)
        {
            // Discard mode ends first, so IsDiscarding is false even when no ids are given.
            discardNum = 0;
            discardList.Clear();
            for (int i = 0; i < cards.Count; ++i)
            {
                cards[i].ShowDiscardSelection(false);
            }
            if (discardIds == null)
            {
                return;
            }
            // Ids not in the hand are skipped. Each card that is found is removed, hidden and
            // destroyed.
            for (int i = 0; i < discardIds.Length; ++i)
            {
                BattleCard card = GetBattleCard(discardIds[i]);
                if (card != null)
                {
                    RemoveCardForTransfer(discardIds[i]);
                    card.HideCard(0.0f);
                    Destroy(card.gameObject);
                }
            }
        }

        void ToggleDiscard(BattleCard card)
        {
            // A second click undoes a pick, and new picks are refused once discardNum cards are
            // chosen. For example, with 2 needed, a third card is ignored until one is unpicked.
            if (discardList.Contains(card))
            {
                discardList.Remove(card);
                card.ShowDiscardSelection(false);
            }
            else if (discardList.Count < discardNum)
            {
                discardList.Add(card);
                card.ShowDiscardSelection(true);
            }
        }

        // ************************ 確定カード ************************
        public void ShowNavigationCardSelect(CardViewModel card)
        {
            for (int i = 0; i < cards.Count; ++i)
            {
                // Only the card with the given id shows help. Passing null hides help on every
                // card.
                cards[i].SetHelpVisible(card != null && cards[i].Card.Card.UniqueId == card.UniqueId);
            }
        }

        public void ClearTouchingCard(bool clearConfirmed)
        {
            TouchingCard = null;
            // TouchingCard is always cleared; the confirmed pick is cleared only on request.
            if (clearConfirmed)
            {
                confirmedCardId = 0;
            }
        }

        public void SetConfirmCardIconVisible(bool set)
        {
            // Remembered so that SetPlayerConfirmedCard can apply it again.
            confirmIconVisible = set;
            for (int i = 0; i < cards.Count; ++i)
            {
                // Only the player-confirmed card shows the icon, and only while the icon is set
                // visible.
                cards[i].SetIconVisible(set && cards[i].Card.Card.UniqueId == playerConfirmedCardId);
            }
        }

        public void SetPlayerConfirmedCard(ulong cardId)
        {
            playerConfirmedCardId = cardId;
            SetConfirmCardIconVisible(confirmIconVisible);
        }

        public void SetDetailCard(CardViewModel card, bool show)
        {
            // Nothing happens without a detail card or a card to show.
            if (MapDetailCard == null || card == null)
            {
                return;
            }
            MapDetailCard.SetBattleContext(battleContext, playerData);
            MapDetailCard.SetCard(card, false);
            if (show)
            {
                MapDetailCard.ShowCard(false);
            }
        }

        // ************************ 配置 ************************
        public void MoveSelectStateRoot(bool set)
        {
            selectRootMoved = set;
            RequsetPostionAdjust(MaxAdjustCount);
        }

        SStateParams GetStateParams(EHandState handState)
        {
            // The moved layout is used only in Select, and only when it has a root. Otherwise the
            // normal table applies.
            if (handState == EHandState.Select && selectRootMoved && MovedSelectParams.rootPos != null)
            {
                return MovedSelectParams;
            }
            int index = (int)handState;
            // A missing table or entry falls back to this object as root, with scale 1, spacing
            // 0.9 and faces shown.
            if (StateParams == null || index >= StateParams.Length)
            {
                return new SStateParams() { rootPos = gameObject, scale = 1.0f, proximityAdjustment = 0.9f, showBack = false };
            }
            return StateParams[index];
        }

        void Update()
        {
            // One layout pass runs each frame while requests remain.
            if (adjustPositionsCount > 0)
            {
                AdjustCardPositions();
            }
        }

        void AdjustCardPositions()
        {
            // The request is spent before the empty check, so an empty hand still uses up its
            // frames.
            --adjustPositionsCount;
            int cardCount = cards.Count;
            if (cardCount <= 0)
            {
                return;
            }

            SStateParams param = GetStateParams(state);
            // Spacing moves from 0.9 toward the state's value as the hand grows and reaches it at
            // ten cards. For example, a value of 0.7 with 5 cards gives 0.8. Lerp clamps its
            // input, so more than ten cards stay at 0.7.
            float proximity = Mathf.Lerp(0.9f, param.proximityAdjustment, (float)cardCount / 10);
            Vector3 basePos = (param.rootPos != null) ? param.rootPos.transform.position : transform.position;
            // The first card's width is used for every card. For example, width 100, scale 1 and
            // spacing 0.8 put 80 between card centres.
            float cardWidth = cards[0].Width * param.scale * proximity;
            // Starts half a row to the left, so the row is centred on basePos. For example, 5
            // cards at 80 apart run from -160 to +160.
            Vector3 offsetVector = new Vector3(-((cardCount - 1) * cardWidth / 2.0f), 0.0f, 0.0f);

            for (int i = 0; i < cardCount; ++i)
            {
                cards[i].SetTargetPos(basePos + offsetVector, false);
                cards[i].SetTargetScale(new Vector3(param.scale, param.scale, 1.0f), false);
                cards[i].SetLerpRate(0.2f);
                // Sibling order follows list order, so later cards draw on top.
                cards[i].transform.SetSiblingIndex(i);
                cards[i].ShowCard(param.showBack);
                // A resting hand takes touches only when input is allowed. Any open state keeps
                // the colliders on.
                cards[i].EnableCollider(AllowInput || state != EHandState.Rest);
                offsetVector.x += cardWidth;
            }
        }

        BattleCard FindCard(ButtonBase button)
        {
            for (int i = 0; i < cards.Count; ++i)
            {
                if (cards[i].CardButton == button)
                {
                    return cards[i];
                }
            }
            return null;
        }

        #region ButtonHandling

        public override bool ButtonPressed(ButtonBase buttonPressed)
        {
            // Presses on buttons that are not cards go to the base handler. A press on a card
            // records it, and with ShowConfirmOnTouch it also confirms the card at once, without
            // waiting for the click.
            BattleCard card = FindCard(buttonPressed);
            if (card == null)
            {
                return base.ButtonPressed(buttonPressed);
            }
            TouchingCard = card.Card.Card;
            if (ShowConfirmOnTouch && !LockConfirm)
            {
                confirmedCardId = card.Card.Card.UniqueId;
            }
            return true;
        }

        public override bool ButtonClicked(ButtonBase buttonPressed)
        {
            BattleCard card = FindCard(buttonPressed);
            if (card == null)
            {
                return base.ButtonClicked(buttonPressed);
            }
            // Card clicks are swallowed while input is off, so the base handler does not see them
            // either.
            if (!AllowInput)
            {
                return true;
            }

            // A resting hand opens first; an open one takes the pick.
            if (state != EHandState.Select)
            {
                // This click only opens the hand. The card is not picked until a click in Select.
                if (allowChangeState && !LockViewState)
                {
                    ChangeState(EHandState.Select, false, false);
                }
                return true;
            }

            // Discard mode takes precedence over confirming.
            if (IsDiscarding)
            {
                ToggleDiscard(card);
            }
            else if (!LockConfirm)
            {
                // The pick is shown in view, where the landmark row's pick is read.
                confirmedCardId = card.Card.Card.UniqueId;
                ChangeState(EHandState.View, LockViewState, false);
            }
            return true;
        }

        #endregion
    }
}
