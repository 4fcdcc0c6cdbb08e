/*
 * Drives the battle screen's per-player info panels, the local player's landmark card row and the
 * card-draw animation layer, and routes most calls by player index to the panel whose PlayerData
 * matches. Each frame, Update advances several independent timers: the chat button's reappearance,
 * queued coin-change messages that fire once their delay runs out, a turn-order roulette that
 * cycles the highlighted player, and a draw wait that hands in-flight cards over to distribution.
 * Card moves pick source and target positions by offsetting the Player0Deck or Player0Card enum
 * value by a panel's LocationIndex, queue the card on DrawCards and set DrawTimer.
 * SetBattleContext has to run before most methods, and UpdateInfo must bind players to the four
 * seats before any lookup by player index can succeed.
 */
using System.Collections.Generic;
using UnityEngine;
using Machikoro;
using Machikoro.Battle;

namespace UI
{
    public class BattleEnemyInfoRoot : EngineInitializeBehaviour
    {
        /// <summary>
        /// Panels indexed by screen position, not by player. UpdateInfo binds a player to each one,
        /// and several loops index slots 0 to 3 directly, so at least four entries are expected.
        /// </summary>
        public BattleEnemyInfo[] EnemyList;
        /// <summary>
        /// Coin-change popups, also indexed by screen position. UpdateInfo writes each seat's
        /// player index into PlayerIndex so that Update can find the popup for a queued message.
        /// </summary>
        public ChangeCoinList[] ChangeCoins;
        public GameObject PlayersRoot;
        public ButtonBase ChatButton;
        /// <summary>
        /// Counts down while the chat button is hidden on a timer. When it reaches zero, Update
        /// shows the button again. chatHide is the countdown length used by ShowChatButton.
        /// </summary>
        private float chatTimer = 0.0f;
        private float chatHide = 4.0f;

        public CardHandManager LandMarkCards;

        public CardDrawManager DrawCards;
        /// <summary>
        /// Positive while a draw animation is waiting. DrawStartWait is the full wait for the local
        /// seat. Once the timer falls to DrawContinueWait or below, Update switches DrawCards to
        /// Distribute.
        /// </summary>
        private float DrawTimer = 0.0f;
        private float DrawStartWait = 2.0f;
        private float DrawContinueWait = 0.1f;
        /// <summary>
        /// Also stays true during the final DrawContinueWait window, while Update is already
        /// distributing.
        /// </summary>
        public bool IsDrawingCards { get { return DrawTimer > 0.0f; } }

        /// <summary>
        /// Gates the tap-to-skip handling in Update; it has no effect on the wait itself.
        /// </summary>
        public bool AllowDrawSkip { get; set; }

        public bool ShowingLandmarks { get { return LandMarkCards.IsViewing; } }

        BattleContext battleContext;
        BattleScene battleScene;
        SelectButtonGroup btnGroup;

        /// <summary>
        /// Time for one full cycle of the roulette over all players. Each step lasts
        /// rouletIncrement / PlayerCount, e.g. 0.5 / 4 = 0.125 seconds per highlighted player.
        /// </summary>
        readonly float rouletIncrement = 0.5f;
        /// <summary>
        /// Minimum spin duration. The roulette keeps going past it until the highlight lands on
        /// rouletResult.
        /// </summary>
        readonly float totalTime = 2f;
        int rouletIndex;
        int rouletResult;
        float rouletTimer;
        float totalTimer;
        /// <summary>
        /// Duration of the most recent coin update. Update decays it to zero, and
        /// GetHighestDelayTime returns it when no messages are queued.
        /// </summary>
        float lastShowTime = 0f;

        /// <summary>
        /// A pending coin change. delay counts down until the change fires, and time is the
        /// animation length passed to both the popup and the money label.
        /// </summary>
        class SMessageInfo
        {
            public int totalCoins;
            public int changeCoins;
            public int player;
            public float delay;
            public float time;
        }

        /// <summary>
        /// Kept in insertion order. Entries are removed as they fire, and GetHighestDelayTime reads
        /// only the last entry.
        /// </summary>
        List<SMessageInfo> messageList = new List<SMessageInfo>();

        /// <summary>
        /// Done only when the minimum spin time has elapsed and the highlight has reached the
        /// chosen player. Either condition alone keeps the roulette running.
        /// </summary>
        public bool IsRouletDone { get { return totalTimer <= 0f && rouletIndex == rouletResult; } }

        protected override void Update()
        {
            base.Update();

            // chat timer
            if (chatTimer > 0f)
            {
                chatTimer -= Engine.GameDeltaTime;
                // ShowChatButton(true, ...) also resets chatTimer to zero, so the button is
                // reshown only once.
                if (chatTimer <= 0f)
                {
                    ShowChatButton(true, false);
                }
            }

            if (lastShowTime > 0f)
            {
                // Clamped at zero so that GetHighestDelayTime never reports a negative wait.
                lastShowTime = Mathf.Max(lastShowTime - Engine.GameDeltaTime, 0f);
            }

            // Every message whose delay has expired fires and is removed in the same frame. The
            // --i after RemoveAt makes up for the next entry shifting into slot i, so no entry is
            // skipped.
            for (int i = 0; i < messageList.Count; ++i)
            {
                messageList[i].delay -= Engine.GameDeltaTime;
                if (messageList[i].delay <= 0f)
                {
                    int index = 0;
                    // Finds the popup that UpdateInfo assigned to this player. If none matches,
                    // index stays 0 and the message goes to popup slot 0.
                    for (int j = 0; j < 4; ++j)
                    {
                        if (ChangeCoins[j].PlayerIndex == messageList[i].player)
                        {
                            index = j;
                            break;
                        }
                    }

                    ChangeCoins[index].UpdateInfo(messageList[i].changeCoins, messageList[i].time);
                    UpdateTotalCoins(messageList[i].player, messageList[i].totalCoins, messageList[i].time);
                    messageList.RemoveAt(i);
                    --i;
                }
            }

            // simple roulet
            if (totalTimer > 0f || rouletIndex != rouletResult)
            {
                rouletTimer -= Engine.GameDeltaTime;
                if (rouletTimer <= 0f)
                {
                    // Wraps over PlayerCount. The value is used as a player index, since
                    // SetPlayerTurn matches it against PlayerData.PlayerIndex.
                    rouletIndex = (rouletIndex + 1) % battleContext.PlayerCount;
                    SetPlayerTurn(rouletIndex, true);
                    rouletTimer = rouletIncrement / battleContext.PlayerCount;
                }
                totalTimer -= Engine.GameDeltaTime;
            }

            // force change mode while receiving calculations
            if (battleContext != null)
            {
                // Keeps the local hand and the landmark row from both being in Select. When one
                // enters Select, the other is pushed back (the row to View, the hand to Rest).
                // StateChanged is cleared so each change is acted on once. The hand is checked
                // first, so if both changed in the same frame, only the hand's change is handled
                // that frame.
                BattleEnemyInfo info = getEnemyInfo(battleContext.LocalPlayerIndex);
                if (info != null)
                {
                    // While the hand's view state is locked, neither switch is made.
                    if (!info.CardManager.LockViewState)
                    {
                        if (info.CardManager.StateChanged && info.CardManager.CurrentState == CardHandManager.EHandState.Select)
                        {
                            info.CardManager.StateChanged = false;
                            LandMarkCards.ChangeState(CardHandManager.EHandState.View, false, true);
                        }
                        else if (LandMarkCards.StateChanged && LandMarkCards.CurrentState == CardHandManager.EHandState.Select)
                        {
                            LandMarkCards.StateChanged = false;
                            info.ChangeCardState(CardHandManager.EHandState.Rest, false, true);
                        }
                    }
                }
            }

            if (DrawTimer > 0f)
            {
                DrawTimer -= Engine.GameDeltaTime;
                // if input, skip particle timer
                if (InputManager.IsInputBegan(0) && AllowDrawSkip && DrawTimer < DrawStartWait * 0.75f)
                {
                    DrawTimer = DrawContinueWait;
                }
                // change state once the wait is over
                if (DrawTimer <= DrawContinueWait)
                {
                    DrawCards.ChangeState(CardDrawManager.EDrawState.Distribute);
                    UpdateDeckCardsCount();
                }
            }
        }

        protected override void Initialize()
        {
            // Registers the buttons under this object with the scene. The landmark row starts
            // unable to change state until a later call allows it.
            base.Initialize();
            Engine.SceneBase.RegisterButtons(gameObject);
            btnGroup = GetComponentInChildren<SelectButtonGroup>();
            LandMarkCards.SetAllowChangeState(false);
        }




        /// <summary>
        /// Must be called before the routing methods, because most of them dereference
        /// battleContext without a null check.
        /// </summary>
        public void SetBattleContext(BattleContext context, BattleScene scene)
        {
            battleContext = context;
            battleScene = scene; 
            for (int i = 0; i < EnemyList.Length; i++)
            {
                EnemyList[i].SetBattleContext(battleContext);
            }

            // find first player that local controls
            PlayerViewModel localPlayer = null;
            // The first player for whom ControlsPlayer returns true is taken as local for the
            // landmark row. If no player matches, the row is bound with a null player.
            for (int i = 0; i < battleContext.PlayerCount; ++i)
            {
                if (battleContext.ControlsPlayer(i))
                {
                    localPlayer = battleContext.Players[i];
                    break;
                }
            }

            // forward context to card manager
            DrawCards.SetBattleContext(battleContext);
            LandMarkCards.SetBattleContext(battleContext, localPlayer);
            LandMarkCards.ChangeState(CardHandManager.EHandState.View, true, true);
        }

        /// <summary>
        /// Maps the four screen positions to players through the scene. Seats with a negative
        /// player index are hidden and skipped, so their panel and popup keep whatever they were
        /// given before.
        /// </summary>
        public void UpdateInfo()
        {
            if (battleContext == null) return;

            for (int i = 0; i < 4; ++i)
            {
                int playerIndex = battleScene.PosIndexToPlayerIndex(i);
                if (playerIndex < 0)
                {
                    EnemyList[i].gameObject.SetActive(false);
                    continue;
                }

                EnemyList[i].gameObject.SetActive(true);
                // index = pos
                EnemyList[i].SetPlayer(battleContext.Players[playerIndex], i);
                // index = player
                ChangeCoins[i].PlayerIndex = playerIndex;
            }
        }

        /// <summary>
        /// Like most routing methods here, silently does nothing when no panel is bound to the
        /// player.
        /// </summary>
        public void AddPlayerState(int player, BattlePlayerStateIcon.EStateIcon icon, int round, bool positive)
        {
            BattleEnemyInfo info = getEnemyInfo(player);
            if (info != null)
                info.AddPlayerState(icon, round, positive);
        }

        public void ClearPlayerState(int player)
        {
            BattleEnemyInfo info = getEnemyInfo(player);
            if (info != null)
                info.ClearPlayerState();
        }

        public bool IsDeckVisible(int player)
        {
            BattleEnemyInfo info = getEnemyInfo(player);
            // Unknown players report false, not an error.
            if (info != null) return info.IsDeckVisible;
            return false;
        }

        public void ShowDetailCard(bool set, CardViewModel card)
        {
            // true shows the card on the landmark row's detail view; false hides that view
            // regardless of the card argument.
            if (set) LandMarkCards.SetDetailCard(card, true);
            else LandMarkCards.MapDetailCard.HideCard();
        }

        public bool IsDetailCardShowing()
        {
            return LandMarkCards.MapDetailCard.IsShowing;
        }

        public void SetDeckVisible(int player, bool set)
        {
            BattleEnemyInfo info = getEnemyInfo(player);
            if (info != null)
            {
                info.SetDeckVisible(set);
                if (set)
                {
                    // Counts are refreshed only when the deck is being shown, since hidden decks
                    // need no update.
                    UpdateDeckCardsCount();
                }
            }
        }

        /// <summary>
        /// Moves a card from the player's deck to their hand. The enum arithmetic relies on the
        /// per-seat values being consecutive: with LocationIndex 2, Player0Deck + 2 is the third
        /// seat's deck.
        /// </summary>
        public void DrawNormalCard(CardViewModel card, int player)
        {
            AudioManager.PlaySystemSound(1);

            BattleEnemyInfo info = getEnemyInfo(player);
            if (info == null) return;

            CardDrawManager.EDrawCardPos fromPos = CardDrawManager.EDrawCardPos.Player0Deck + info.LocationIndex;
            CardDrawManager.EDrawCardPos toPos = CardDrawManager.EDrawCardPos.Player0Card + info.LocationIndex;

            DrawCards.ChangeState(CardDrawManager.EDrawState.View);
            DrawCards.AddCard(card, info.PlayerData, fromPos, toPos, info.LocationIndex != 0);
            // Only the local seat (LocationIndex 0) starts the draw wait. Other seats' cards are
            // added with the LocationIndex != 0 flag set and start no wait here.
            if (info.LocationIndex == 0) DrawTimer = DrawStartWait;
            // Refreshed right away so that the deck count already excludes the card in flight,
            // which GetCardsForPlayerFromDeck reports.
            UpdateDeckCardsCount();
        }

        public void DrawSpecialCard(CardViewModel card, int player)
        {
            AudioManager.PlaySystemSound(1);

            BattleEnemyInfo info = getEnemyInfo(player);
            if (info == null) return;

            // Special cards enter from the top of the screen, not from a deck, so no deck-count
            // refresh follows.
            CardDrawManager.EDrawCardPos fromPos = CardDrawManager.EDrawCardPos.ScreenTop;
            CardDrawManager.EDrawCardPos toPos = CardDrawManager.EDrawCardPos.Player0Card + info.LocationIndex;

            DrawCards.ChangeState(CardDrawManager.EDrawState.View);
            DrawCards.AddCard(card, info.PlayerData, fromPos, toPos, info.LocationIndex != 0);
            if (info.LocationIndex == 0) DrawTimer = DrawStartWait;
        }

        /// <summary>
        /// Always targets the first locally controlled player and always uses the full wait,
        /// whatever the seat.
        /// </summary>
        public void DrawLandmarkCard(CardViewModel card)
        {
            AudioManager.PlaySystemSound(1);

            PlayerViewModel player = null;
            for (int i = 0; i < battleContext.PlayerCount; ++i)
            {
                if (battleContext.ControlsPlayer(i))
                {
                    player = battleContext.Players[i];
                    break;
                }
            }

            CardDrawManager.EDrawCardPos fromPos = CardDrawManager.EDrawCardPos.ScreenRight;
            CardDrawManager.EDrawCardPos toPos = CardDrawManager.EDrawCardPos.ScreenBottom;

            DrawCards.ChangeState(CardDrawManager.EDrawState.View);
            DrawCards.AddCard(card, player, fromPos, toPos);
            DrawTimer = DrawStartWait;
        }

        public void DrawCardFromDustBox(CardViewModel card, int player, bool toDeck)
        {
            AudioManager.PlaySystemSound(1);

            BattleEnemyInfo info = getEnemyInfo(player);
            if (info == null) return;

            // The card comes out of the discard pile. toDeck redirects it to the player's deck
            // instead of their hand. The wait is three quarters of the full wait, i.e. 1.5
            // seconds.
            CardDrawManager.EDrawCardPos fromPos = CardDrawManager.EDrawCardPos.DustBox;
            CardDrawManager.EDrawCardPos toPos = CardDrawManager.EDrawCardPos.Player0Card + info.LocationIndex;
            if (toDeck) toPos = CardDrawManager.EDrawCardPos.Player0Deck + info.LocationIndex;

            DrawCards.AddCard(card, info.PlayerData, fromPos, toPos);
            DrawTimer = DrawStartWait * 0.75f;
        }

        /// <summary>
        /// The existing hand card object is moved into the draw layer before being removed from the
        /// hand, so the same visual animates to the deck. The call returns early if the card is not
        /// in that hand.
        /// </summary>
        public void ReturnCardToDeck(CardViewModel card, int player, bool immediate)
        {
            AudioManager.PlaySystemSound(1);

            BattleEnemyInfo info = getEnemyInfo(player);
            if (info == null) return;

            CardDrawManager.EDrawCardPos toPos = CardDrawManager.EDrawCardPos.Player0Deck + info.LocationIndex;
            BattleCard battleCard = info.CardManager.GetBattleCard(card.UniqueId);
            if (battleCard == null) return;

            // Immediate moves and non-local seats use DrawContinueWait, so Update starts
            // distributing on the very next frame.
            DrawCards.AddBattleCardToList(battleCard, toPos, immediate || info.LocationIndex != 0);
            info.CardManager.RemoveCardForTransfer(card.UniqueId);
            // hide card immediatly if needed
            if (!immediate && info.LocationIndex == 0) DrawTimer = DrawStartWait * 0.75f;
            else DrawTimer = DrawContinueWait;
        }

        /// <summary>
        /// Sends an existing hand card to the discard pile and waits 1.5 seconds.
        /// </summary>
        public void DiscardCardFromHand(CardViewModel card, int player)
        {
            AudioManager.PlaySystemSound(1);

            BattleEnemyInfo info = getEnemyInfo(player);
            if (info == null) return;

            CardDrawManager.EDrawCardPos toPos = CardDrawManager.EDrawCardPos.DustBox;
            BattleCard battleCard = info.CardManager.GetBattleCard(card.UniqueId);
            if (battleCard == null) return;

            DrawCards.ChangeState(CardDrawManager.EDrawState.View);
            DrawCards.AddBattleCardToList(battleCard, toPos, false);
            info.CardManager.RemoveCardForTransfer(card.UniqueId);
            DrawTimer = DrawStartWait * 0.75f;
        }

        /// <summary>
        /// Both players must have bound panels; otherwise nothing happens. The card object is taken
        /// from the giver's hand and lands in the receiver's hand, or in their deck when toDeck is
        /// set.
        /// </summary>
        public void TakeCardFromPlayer(CardViewModel card, int fromPlayer, int toPlayer, bool toDeck)
        {
            AudioManager.PlaySystemSound(1);

            BattleEnemyInfo fromInfo = getEnemyInfo(fromPlayer);
            BattleEnemyInfo toInfo = getEnemyInfo(toPlayer);
            if (fromInfo == null || toInfo == null) return;

            CardDrawManager.EDrawCardPos toPos = CardDrawManager.EDrawCardPos.Player0Card + toInfo.LocationIndex;
            if (toDeck) toPos = CardDrawManager.EDrawCardPos.Player0Deck + toInfo.LocationIndex;
            BattleCard battleCard = fromInfo.CardManager.GetBattleCard(card.UniqueId);
            if (battleCard == null) return;

            DrawCards.ChangeState(CardDrawManager.EDrawState.View);
            DrawCards.AddBattleCardToList(battleCard, toPos, false);
            fromInfo.CardManager.RemoveCardForTransfer(card.UniqueId);
            DrawTimer = DrawStartWait * 0.75f;
        }

        public void TakeCardFromMap(CardViewModel card, int player, bool toDeck)
        {
            AudioManager.PlaySystemSound(1);

            BattleEnemyInfo info = getEnemyInfo(player);
            if (info == null) return;

            CardDrawManager.EDrawCardPos fromPos = CardDrawManager.EDrawCardPos.MapLeft;
            CardDrawManager.EDrawCardPos toPos = CardDrawManager.EDrawCardPos.Player0Card + info.LocationIndex;
            if (toDeck) toPos = CardDrawManager.EDrawCardPos.Player0Deck + info.LocationIndex;
            // The source area on the map comes from the card's lowest dice value. With MapWidth 6,
            // min 1 comes from the left, 6 from the right and 3 from the middle. With other widths
            // the limits become 4 and 8, so 4 is left, 5 is middle and 9 is right. The MapLeft
            // assignment above is always overwritten.
            int leftDiceValLimit = 1;
            int rightDiceValLimit = 6;
            if (battleContext.Settings.MapWidth != 6)
            {
                leftDiceValLimit = 4;
                rightDiceValLimit = 8;
            }
            if (card.Battle.DiceValueMin <= leftDiceValLimit) fromPos = CardDrawManager.EDrawCardPos.MapLeft;
            else if (card.Battle.DiceValueMin >= rightDiceValLimit) fromPos = CardDrawManager.EDrawCardPos.MapRight;
            else fromPos = CardDrawManager.EDrawCardPos.MapMid;

            DrawCards.ChangeState(CardDrawManager.EDrawState.View);
            DrawCards.AddCard(card, info.PlayerData, fromPos, toPos);
            DrawTimer = DrawStartWait * 0.75f;
        }

        /// <summary>
        /// Returns an empty list rather than null for an unknown player. It walks the hand by
        /// position.
        /// </summary>
        public List<CardViewModel> GetAllCardsInHand(int player)
        {
            BattleEnemyInfo info = getEnemyInfo(player);
            List<CardViewModel> result = new List<CardViewModel>();
            if (info == null) return result;

            for (int i = 0; i < info.CardManager.CardCount; ++i)
            {
                result.Add(info.CardManager.GetBattleCard(i).Card.Card);
            }

            return result;
        }

        public void DistributeCards()
        {
            // Cancels any pending wait and distributes at once.
            DrawTimer = 0f;
            DrawCards.ChangeState(CardDrawManager.EDrawState.Distribute);
            UpdateDeckCardsCount();
        }

        /// <summary>
        /// Loops over player indices, not seats, and skips players with no bound panel.
        /// </summary>
        public void UpdateDeckCardsCount()
        {
            for (int i = 0; i < battleContext.PlayerCount; ++i)
            {
                BattleEnemyInfo info = getEnemyInfo(i);
                if (info != null)
                {
                    int deckCount = info.PlayerData.CardsInTalon.Count;
                    int handCount = info.CardManager.CardCount;
                    int fromDeck = DrawCards.GetCardsForPlayerFromDeck(info.LocationIndex);
                    int toDeck = DrawCards.GetCardsForPlayerToDeck(info.LocationIndex);
                    // Shown deck = cards in the talon + drawn cards not yet in the hand or in
                    // flight. Example: talon 10, drawn 5, hand 3, 1 flying from the deck, 0 flying
                    // to it → 10 + 5 − 4 = 11.
                    deckCount += info.PlayerData.DrawnCards.Count - (handCount + fromDeck + toDeck);
                    info.UpdateDeckCardsCount(deckCount);
                }
            }
        }

        public int GetDrawnCardCount(int player)
        {
            BattleEnemyInfo info = getEnemyInfo(player);
            if (info != null)
            {
                // Counts the hand plus cards still flying from the deck, so a draw counts before
                // it lands.
                return info.CardManager.CardCount + DrawCards.GetCardsForPlayerFromDeck(info.LocationIndex);
            }
            return 0;
        }

        public void UpdateCards(int player, bool forPurchase)
        {
            // Forces in-flight cards to finish distributing before the hand is refreshed, so that
            // the refresh sees them.
            DrawCards.ForceDitribute();
            BattleEnemyInfo info = getEnemyInfo(player);
            if (info != null)
            {
                info.UpdateCards(forPurchase);
            }
            LandMarkCards.UpdatePurchaseStates(forPurchase, false);
        }

        /// <summary>
        /// Applies to every panel. The landmark row always receives false for the magic-card flag.
        /// </summary>
        public void ShowPurchaseStates(bool set, bool magicCards)
        {
            for (int i = 0; i < EnemyList.Length; ++i)
            {
                EnemyList[i].UpdatePurchaseStates(set, magicCards);
            }
            LandMarkCards.UpdatePurchaseStates(set, false);
        }

        /// <summary>
        /// Puts the local hand to Rest and the landmark row into Select, and lets the row change
        /// state. lockState also serves as the flag that turns purchase states on.
        /// </summary>
        public void ShowLandMarkCards(bool lockState)
        {
            BattleEnemyInfo info = getEnemyInfo(battleContext.LocalPlayerIndex);
            if (info != null)
            {
                info.LockConfirmedState(false);
                info.ChangeCardState(CardHandManager.EHandState.Rest, lockState, true);
            }
            LandMarkCards.ChangeState(CardHandManager.EHandState.Select, lockState, true);
            LandMarkCards.SetAllowChangeState(true);
            ShowPurchaseStates(lockState, false);
        }

        /// <summary>
        /// Does the opposite of ShowLandMarkCards: hand in Select, row in Rest with its state
        /// changes disallowed.
        /// </summary>
        public void ShowHandCards(bool lockState, bool magicCards = false)
        {
            BattleEnemyInfo info = getEnemyInfo(battleContext.LocalPlayerIndex);
            if (info != null)
            {
                info.LockConfirmedState(false);
                info.ChangeCardState(CardHandManager.EHandState.Select, lockState, true);
            }
            LandMarkCards.ChangeState(CardHandManager.EHandState.Rest, lockState, true);
            LandMarkCards.SetAllowChangeState(false);
            ShowPurchaseStates(lockState, magicCards);
        }

        public void ShowConfirmedCardOnTouch(bool set)
        {
            BattleEnemyInfo info = getEnemyInfo(battleContext.LocalPlayerIndex);
            if (info != null)
            {
                info.ShowConfirmedCardOnTouch(set);
            }
            // Applied to both the hand and the row so that touch confirmation behaves the same on
            // either.
            LandMarkCards.ShowConfirmOnTouch = set;

        }

        public CardViewModel GetConfirmedCard()
        {
            // A landmark pick (the row shows it in View) is returned even if the hand also holds
            // one.
            if (LandMarkCards.ConfirmedCard != null)
            {
                return LandMarkCards.ConfirmedCard;
            }

            // Reached only when the landmark row has no confirmed card.
            BattleEnemyInfo info = getEnemyInfo(battleContext.LocalPlayerIndex);
            if (info != null)
            {
                return info.GetConfirmedCard();
            }

            return null;
        }

        public CardViewModel GetTouchingCard()
        {
            // The row's touching card is used only while the row is in Select. Otherwise the local
            // hand's touching card is returned.
            if (LandMarkCards.CurrentState == CardHandManager.EHandState.Select)
            {
                return LandMarkCards.TouchingCard;
            }

            BattleEnemyInfo info = getEnemyInfo(battleContext.LocalPlayerIndex);
            if (info != null)
            {
                return info.GetTouchingCard();
            }

            return null;
        }

        public bool IsViewingHandCards()
        {
            if (battleContext == null) return false;

            // True if either the row is in View or the hand reports viewing. The row alone is
            // enough, and it is left in View after SetBattleContext and NormalHandCardView.
            bool result = LandMarkCards.CurrentState == CardHandManager.EHandState.View;
            BattleEnemyInfo info = getEnemyInfo(battleContext.LocalPlayerIndex);
            if (info != null)
            {
                result |= info.IsViewingHandCards();
            }

            return result;
        }

        public bool IsSelectingHandCards()
        {
            if (battleContext == null) return false;

            // True if either the row or the hand is selecting.
            bool result = LandMarkCards.CurrentState == CardHandManager.EHandState.Select;
            BattleEnemyInfo info = getEnemyInfo(battleContext.LocalPlayerIndex);
            if (info != null)
            {
                result |= info.IsSelectingHandCards();
            }

            return result;
        }

        public void SetMagicCardEffectPos(bool set)
        {
            if (battleContext == null) return;

            BattleEnemyInfo info = getEnemyInfo(battleContext.LocalPlayerIndex);
            if (info != null)
            {
                info.SetMagicCardEffectPos(set);
            }
        }

        public bool IsHandCardsLocked()
        {
            if (battleContext == null) return false;

            BattleEnemyInfo info = getEnemyInfo(battleContext.LocalPlayerIndex);
            if (info != null)
            {
                return info.CardManager.LockViewState;
            }

            return false;
        }

        /// <summary>
        /// Resets the player's hand and the landmark row to resting and viewing, allows both to
        /// change state and clears purchase states.
        /// </summary>
        public void NormalHandCardView(int playerIndex)
        {
            BattleEnemyInfo info = getEnemyInfo(playerIndex);
            if (info != null)
            {
                info.LockConfirmedState(false);
                info.ChangeCardState(CardHandManager.EHandState.Rest, false, true);
                info.AllowChangeState(true);
            }
            LandMarkCards.ChangeState(CardHandManager.EHandState.View, false, true);
            LandMarkCards.SetAllowChangeState(true);
            ShowPurchaseStates(false, false);
        }

        /// <summary>
        /// Same reset as NormalHandCardView, except that the hand and the row are not allowed to
        /// change state.
        /// </summary>
        public void LockHandCardView(int playerIndex)
        {
            BattleEnemyInfo info = getEnemyInfo(playerIndex);
            if (info != null)
            {
                info.LockConfirmedState(false);
                info.ChangeCardState(CardHandManager.EHandState.Rest, false, true);
                info.AllowChangeState(false);
            }
            LandMarkCards.ChangeState(CardHandManager.EHandState.View, false, true);
            LandMarkCards.SetAllowChangeState(false);
            ShowPurchaseStates(false, false);
        }

        /// <summary>
        /// Locks the confirmed card, shows the hand in View without allowing changes, rests the
        /// row, and passes lockState on as the purchase-state flag.
        /// </summary>
        public void LockConfirmHandCardState(bool lockState, bool magicCards = false)
        {
            BattleEnemyInfo info = getEnemyInfo(battleContext.LocalPlayerIndex);
            if (info != null)
            {
                info.LockConfirmedState(true);
                info.ChangeCardState(CardHandManager.EHandState.View, lockState, false);
                info.AllowChangeState(false);
            }
            LandMarkCards.ChangeState(CardHandManager.EHandState.Rest, lockState, true);
            LandMarkCards.SetAllowChangeState(false);
            ShowPurchaseStates(lockState, magicCards);
        }

        public void CheckUnConfirmCard()
        {
            // Runs on every panel, not only the local one.
            for (int i = 0; i < EnemyList.Length; ++i)
            {
                EnemyList[i].CheckUnConfirmCard();
            }
        }

        public bool HasPurchasableLandmark()
        {
            return LandMarkCards.HasPurchsableCard();
        }

        public bool HasPurchasableCard(int player)
        {
            // Even for an unknown player, the landmark row is still checked, so the result can be
            // true.
            BattleEnemyInfo info = getEnemyInfo(player);

            bool result = false;
            if (info != null)
            {
                result |= info.HasPurchasableCard();
            }

            result |= LandMarkCards.HasPurchsableCard();

            return result;
        }

        public void SetConfirmCardIconVisible(int player, bool set)
        {
            BattleEnemyInfo info = getEnemyInfo(player);
            if (info != null)
            {
                info.SetConfirmCardIconVisible(set);
            }
        }

        public void SetPlayerConfirmedCard(int player, ulong cardId)
        {
            BattleEnemyInfo info = getEnemyInfo(player);
            if (info != null)
            {
                info.SetPlayerConfirmedCard(cardId);
            }
        }

        public void SetLandmarkConfirmdCard(ulong cardId)
        {
            LandMarkCards.SetPlayerConfirmedCard(cardId);
        }

        public void StartDiscardState(int player, int discardNum)
        {
            BattleEnemyInfo info = getEnemyInfo(player);
            if (info != null)
            {
                info.StartDiscardState(discardNum);
            }
            // During a discard, the landmark row is parked in View and cannot change state.
            LandMarkCards.ChangeState(CardHandManager.EHandState.View, false, true);
            LandMarkCards.SetAllowChangeState(false);
        }

        public void ConfirmDiscard(int player, ulong[] discardList)
        {
            BattleEnemyInfo info = getEnemyInfo(player);
            if (info != null)
            {
                info.ConfirmDiscard(discardList);
            }
        }

        /// <summary>
        /// Unlike GetAllCardsInHand, returns null for an unknown player.
        /// </summary>
        public List<BattleCard> GetDiscardSelection(int player)
        {
            BattleEnemyInfo info = getEnemyInfo(player);
            if (info != null)
            {
                return info.GetDiscardSelection();
            }
            return null;
        }

        public void ShowNavigationCardSelect(Machikoro.CardViewModel card)
        {
            BattleEnemyInfo info = getEnemyInfo(battleContext.LocalPlayerIndex);
            if (info != null)
            {
                info.ShowNavigationCardSelect(card);
            }
        }

        public void AllowHandCardChangeState(bool set)
        {
            BattleEnemyInfo info = getEnemyInfo(battleContext.LocalPlayerIndex);
            if (info != null)
            {
                info.AllowChangeState(set);
            }
        }

        public void SetAllowCardInput(bool set)
        {
            BattleEnemyInfo info = getEnemyInfo(battleContext.LocalPlayerIndex);
            if (info != null)
            {
                info.SetAllowCardInput(set);
            }
            LandMarkCards.AllowInput = set;
        }

        public void UpdateTotalCoins(int player, int totalCoins, float time)
        {
            // Overwrites lastShowTime with this update's duration, even if an earlier, longer one
            // is still running.
            lastShowTime = time;
            BattleEnemyInfo info = getEnemyInfo(player);
            if (info != null)
            {
                // Yellow replaces any orange set by UpdateCoinValues, marking the value as
                // settled.
                info.MoneyLabel.SetColor(EFontValueColor.Yellow);
                info.SetMoneyValue(totalCoins, time);
            }
        }

        /// <summary>
        /// A pending amount applies only to the current player and turns their label orange.
        /// Example: Coin 5 and tempCoin −3 show 2 in orange. With isInitialBuy set, only the
        /// current player's label changes. immediate makes the move time zero.
        /// </summary>
        public void UpdateCoinValues(bool isInitialBuy, bool immediate, int tempCoin = 0)
        {
            for (int i = 0; i < 4; i++)
            {
                int playerIndex = battleScene.PosIndexToPlayerIndex(i);
                if (playerIndex < 0) continue;
                if (isInitialBuy && battleContext.CurrentPlayerIndex != playerIndex) continue;
                int temp = 0;
                if (battleContext.CurrentPlayerIndex == playerIndex)
                {
                    temp = tempCoin;
                }

                if (temp != 0)
                {
                    EnemyList[i].MoneyLabel.SetColor(EFontValueColor.Orange);
                }
                else
                {
                    EnemyList[i].MoneyLabel.SetColor(EFontValueColor.Yellow);
                }
                float moveTime = immediate ? 0 : 1f;
                EnemyList[i].MoneyLabel.SetValue(battleContext.Players[playerIndex].Coin + temp, moveTime);
            }
        }

        public void UpdateCoinValues(bool isInitialBuy, bool immediate, int[] tempCoinList)
        {
            for (int i = 0; i < 4; i++)
            {
                int playerIndex = battleScene.PosIndexToPlayerIndex(i);
                if (playerIndex < 0) continue;
                if (isInitialBuy && battleContext.CurrentPlayerIndex != playerIndex) continue;
                // This array is indexed by player index, not by seat, and is read for each bound
                // seat's player.
                int temp = tempCoinList[playerIndex];

                if (temp != 0)
                {
                    EnemyList[i].MoneyLabel.SetColor(EFontValueColor.Orange);
                }
                else
                {
                    EnemyList[i].MoneyLabel.SetColor(EFontValueColor.Yellow);
                }
                float moveTime = immediate ? 0 : 1f;
                EnemyList[i].MoneyLabel.SetValue(battleContext.Players[playerIndex].Coin + temp, moveTime);
            }
        }

        public void ShowReach(int player, bool set)
        {
            BattleEnemyInfo info = getEnemyInfo(player);
            if (info != null)
            {
                info.SetReachVisible(set);
            }
        }

        /// <summary>
        /// Highlights only the panel whose player matches when set is true. Passing false clears
        /// the highlight on every bound panel.
        /// </summary>
        public void SetPlayerTurn(int player, bool set)
        {
            for (int i = 0; i < 4; i++)
            {
                // not ready yet
                if (EnemyList[i].PlayerData == null) continue;

                if (EnemyList[i].PlayerData.PlayerIndex == player && set)
                {
                    EnemyList[i].SetPlayerTurn(true);
                }
                else
                {
                    EnemyList[i].SetPlayerTurn(false);
                }
            }
        }

        /// <summary>
        /// Starts from player 0 and highlights it at once. Update then steps onward until
        /// IsRouletDone.
        /// </summary>
        public void StartRoulet(int player)
        {
            rouletIndex = 0;
            rouletResult = player;
            rouletTimer = rouletIncrement / battleContext.PlayerCount;
            totalTimer = totalTime;

            SetPlayerTurn(rouletIndex, true);
        }

        public void SetBankrupt(int player)
        {
            BattleEnemyInfo info = getEnemyInfo(player);

            if (info != null)
            {
                info.SetBankrupt();
            }
        }

        public void SetTimer(int player, float time)
        {
            // Does nothing when time limits are off. Both timer arguments receive the same value.
            if (!battleContext.TimerSettings.IsTimeLimitEnabled) return;

            BattleEnemyInfo info = getEnemyInfo(player);
            if (info != null)
            {
                info.SetTimer(time, time);
            }
        }

        public void StopTimer(int player)
        {
            // Setting the time to zero makes IsTimerDone return true afterwards when limits are
            // on.
            SetTimer(player, 0f);
        }

        public bool IsTimerDone(int player)
        {
            // Always false when time limits are off, so callers never time out in that mode.
            if (!battleContext.TimerSettings.IsTimeLimitEnabled) return false;

            BattleEnemyInfo info = getEnemyInfo(player);
            if (info != null)
            {
                return info.TimeCurrent <= 0.0f;
            }
            return false;
        }

        public void UpdateWinningPlacements()
        {
            for (int i = 0; i < 4; ++i)
            {
                EnemyList[i].UpdateWinningPlacement();
            }
        }

        public void ShowChatButton(bool set, bool withTimer)
        {
            // Hiding with a timer schedules the button to reappear after chatHide (4 seconds). Any
            // other call cancels a pending reappearance.
            if (!set && withTimer) chatTimer = chatHide;
            else chatTimer = 0.0f;

            ChatButton.gameObject.SetActive(set);
        }

        public void ShowChatBalloon(int playerIndex, int stampID)
        {
            BattleEnemyInfo enemy = getEnemyInfo(playerIndex);
            if (enemy != null)
                enemy.ShowStamp(stampID);
        }

        public bool IsChatBallonVisible(int playerIndex)
        {
            BattleEnemyInfo enemy = getEnemyInfo(playerIndex);
            if (enemy != null)
                return enemy.IsChatVisbile;
            return false;
        }

        public void ShowMenu()
        {
            PlayersRoot.SetActive(true);
        }

        public void HideMenu()
        {
            PlayersRoot.SetActive(false);
        }

        /// <summary>
        /// Reads only the last queued entry's remaining delay plus its duration, not the maximum
        /// over the queue. Returns lastShowTime when the queue is empty.
        /// </summary>
        public float GetHighestDelayTime()
        {
            if (messageList.Count == 0) return lastShowTime;

            return messageList[messageList.Count - 1].delay + messageList[messageList.Count - 1].time;
        }

        public void PrepareCoinChange()
        {
            for (int i = 0; i < ChangeCoins.Length; ++i)
            {
                ChangeCoins[i].Prepare();
            }
        }

        /// <summary>
        /// Only queues the change. Update applies it to the popup and the money label once the
        /// delay runs out.
        /// </summary>
        public void UpdateCoinChange(int player, int totalCoins, int changeCoins, float delay, float time)
        {
            SMessageInfo info = new SMessageInfo();
            info.player = player;
            info.totalCoins = totalCoins;
            info.changeCoins = changeCoins;
            info.delay = delay;
            info.time = time;
            messageList.Add(info);
        }

        /// <summary>
        /// Returns the largest End value among the popups, or 0 if none is positive.
        /// </summary>
        public float StopCoinChange()
        {
            float maxEnd = 0f;
            for (int i = 0; i < ChangeCoins.Length; ++i)
            {
                float end = ChangeCoins[i].End();
                if (end > maxEnd) maxEnd = end;
            }

            return maxEnd;
        }

        /// <summary>
        /// Linear scan over the four seats, returning the first panel bound to the player. Null
        /// when no panel has that player.
        /// </summary>
        BattleEnemyInfo getEnemyInfo(int playerIndex)
        {
            for (int i = 0; i < 4; ++i)
            {
                if (EnemyList[i] != null)
                {
                    if (EnemyList[i].PlayerData != null)
                    {
                        if (EnemyList[i].PlayerData.PlayerIndex == playerIndex)
                        {
                            return EnemyList[i];
                        }
                    }
                }
            }

            return null;
        }


        /// <summary>
        /// These zoom and attention helpers take a seat index into EnemyList, not a player index.
        /// </summary>
        public void ZoomInInfo(int index)
        {
            EnemyList[index].ZoomIn();
        }

        public void ZoomOutInfo(int index)
        {
            EnemyList[index].ZoomOut();
        }

        public void StartMoneyAttention(int index)
        {
            EnemyList[index].StartMoneyAttention();
        }

        public void EndMoneyAttention(int index)
        {
            EnemyList[index].EndMoneyAttention();
        }

        public void StartIncomeAttention(int index)
        {
            EnemyList[index].StartIncomeAttention();
        }

        public void EndIncomeAttention(int index)
        {
            EnemyList[index].EndIncomeAttention();
        }
    }
}
