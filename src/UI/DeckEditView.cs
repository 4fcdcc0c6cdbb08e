/*
 * Shows one deck in the deck editor as three grids of DeckEditSpace slots for character, building
 * and support cards. SetDeck either fills the slots at once or resets deckCardIndex, and then
 * Update places up to three cards per frame from deckBase. AddCard sends each card by type to
 * AddCharaCard, AddSupportCard or AddBuildingCard, and each of these refreshes the labels through
 * UpdateDeckInfo. Building slots form rows of DECK_BUILDING_LINE per dice value, and a wide
 * building fills one slot in each following row. The focus and highlight methods toggle frames and
 * remove labels, while Update eases the building and dice roots toward positions chosen by the
 * focus and edit-mode fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Machikoro;

namespace UI
{
  /// <summary>
  /// デッキの編集ビュー.
  /// </summary>
	public class DeckEditView : EngineBehaviour
  {
    /// <summary>
    /// Plays the seven deck-view states by full-path hash in the Move and Set methods at the end.
    /// It must be assigned, because those methods do not check for null.
    /// </summary>
    public Animator Animation = null;

    public Text DeckNameLable;
    public GameObject DeckNameChangeBtn;
    /// <summary>
    /// UpdateDeckInfo fills this with the deck's card count over the total slot count of all three
    /// grids.
    /// </summary>
    public Text CardNumLable;
    /// <summary>
    /// The start and turn income labels show the player's base, plus the deck's own income, plus
    /// the team bonus.
    /// </summary>
    public Text StartIncomeLable;
    public Text TurnIncomeLable;

    /// <summary>
    /// Position of dice card area.
    /// </summary>
    public RectTransform DiceCardsRoot;
    /// <summary>
    /// Location table of dice cards.
    /// </summary>
    public Vector3[] DiceCardsLocation;

    /// <summary>
    /// Is edit mode?
    /// </summary>
    private bool isDeckEdit = false;

    /// <summary>
    /// Is focus shown?
    /// </summary>
    private bool showingFocus = false;
    /// <summary>
    /// Focus is building list?
    /// </summary>
    private bool isBuildingFocus = false;
    /// <summary>
    /// Index of showing focus.
    /// </summary>
    private int focusIndex = 0;
    /// <summary>
    /// Position of building cards.
    /// </summary>
    public RectTransform BuildingsRoot;
    /// <summary>
    /// Location table of building card.
    /// </summary>
    public Vector3[] BuildingFocusLocations;
    /// <summary>
    /// Location table of other cards.
    /// </summary>
    public Vector3[] OtherFocusLocations;

    /// <summary>
    /// Prefab of building icon.
    /// </summary>
    public GameObject BuildingIconPrefab;

    /// <summary>
    /// Card view space list.
    /// </summary>
    public DeckEditSpace[] charaCards;
    public DeckEditSpace[] buildingCards;
    public DeckEditSpace[] supportCards;
    public GameObject TeamButton;

    public GameObject TeamEmblemRoot;
    public GameObject TeamEmblemPrefab;
    private TeamEmblem teamEmblem;

    private static readonly int AnimationNameHash_DeckViewRightToMid = Animator.StringToHash("Base Layer.DeckViewRightToMid");
    private static readonly int AnimationNameHash_DeckViewLeftToMid  = Animator.StringToHash("Base Layer.DeckViewLeftToMid");
    private static readonly int AnimationNameHash_DeckViewMidToRight = Animator.StringToHash("Base Layer.DeckViewMidToRight");
    private static readonly int AnimationNameHash_DeckViewMidToLeft  = Animator.StringToHash("Base Layer.DeckViewMidToLeft");
    private static readonly int AnimationNameHash_DeckViewRight = Animator.StringToHash("Base Layer.DeckViewRight");
    private static readonly int AnimationNameHash_DeckViewLeft  = Animator.StringToHash("Base Layer.DeckViewLeft");
    private static readonly int AnimationNameHash_DeckViewMid   = Animator.StringToHash("Base Layer.DeckViewMid");

    /// <summary>
    /// 初期化.
    /// </summary>
    private void Awake()
    {
      // Setup hands each slot its array position and category. HighLightCards later uses that
      // Index to find the origin slot in buildingCards, so each building slot must be set up with
      // its own position in the array.
      for (int i = 0; i < charaCards.Length; ++i) {
        charaCards[i].Setup(i, DeckEditSpace.EType.Character, BuildingIconPrefab);
      }

      for (int i = 0; i < buildingCards.Length; ++i) {
        buildingCards[i].Setup(i, DeckEditSpace.EType.Building, BuildingIconPrefab);
      }

      for (int i = 0; i < supportCards.Length; ++i) {
        supportCards[i].Setup(i, DeckEditSpace.EType.Support, BuildingIconPrefab);
      }

      // The emblem is created once, under TeamEmblemRoot. UpdateDeckInfo writes team data into it,
      // so it has to exist before any deck is set.
      GameObject obj = InstantiatePrefab(TeamEmblemPrefab, TeamEmblemRoot, false);
      this.teamEmblem = obj.GetComponent<TeamEmblem>();
    }

    private int deckIndex = 0;
    /// <summary>
    /// The deck currently shown. SetDeck compares it by reference to choose between a full clear
    /// and a difference update. UpdateDeckInfo reads it and needs it to be non-null.
    /// </summary>
    private DeckViewModel deckBase = null;
    /// <summary>
    /// The next position in deckBase.Cards that Update will try to place. It equals Cards.Count
    /// once every card has been handled.
    /// </summary>
    private int deckCardIndex = 0;
    /// <summary>
    /// The fraction of the remaining distance covered each frame when easing the roots. A gap of
    /// 100 shrinks to 60 and then 36, so the motion slows as it nears the target.
    /// </summary>
    private float lerpRate = 0.4f;


    /// <summary>
    /// 更新.
    /// </summary>
    private void Update()
    {
      // デッキに含むカードを装備済みにするアニメーション表示.
      if (deckBase != null) {
        // Spreads placement over frames, with at most three successful placements per frame. Cards
        // with no view model, and slots that already hold the card, are skipped without counting,
        // so one frame may walk past more than three entries.
        int maxProcCount = 3;
        int procCount = 0;

        if (this.deckCardIndex < deckBase.Cards.Count) {
          while (this.deckCardIndex < deckBase.Cards.Count){
            var deckCard = this.deckBase.Cards[this.deckCardIndex];
            var card = MachikoroClient.ViewModel.GetCard(deckCard.id);
            if (card == null) {
              this.deckCardIndex++;
              continue;
            }

            // The index moves on before AddCard is called, so a card that fails to place is not
            // retried on the next frame.
            this.deckCardIndex++;
            if (AddCard(card, deckCard.x, deckCard.y)) {
              procCount++;
            }
            if (procCount >= maxProcCount) {
              break;
            }
          }
        }
      }

      // While no focus is shown, the Hide methods leave isBuildingFocus false and focusIndex 0.
      // The root then rests at OtherFocusLocations[0], so that entry must exist.
      Vector2 currentPos = this.BuildingsRoot.anchoredPosition;
      if (isBuildingFocus) {
        currentPos = Vector3.Lerp(currentPos, BuildingFocusLocations[focusIndex], this.lerpRate);
      }
      else {
        currentPos = Vector3.Lerp(currentPos, OtherFocusLocations[focusIndex], this.lerpRate);
      }
      BuildingsRoot.anchoredPosition = currentPos;

      // Entry 0 of DiceCardsLocation is the edit-mode position and entry 1 the select-mode one, so
      // the table needs at least two entries.
      currentPos = this.DiceCardsRoot.anchoredPosition;
      if (isDeckEdit) {
        currentPos = Vector3.Lerp(currentPos, DiceCardsLocation[0], this.lerpRate);
      }
      else {
        currentPos = Vector3.Lerp(currentPos, DiceCardsLocation[1], this.lerpRate);
      }
      this.DiceCardsRoot.anchoredPosition = currentPos;
    }

    /// <summary>
    /// デッキ情報の設定.
    /// </summary>
    /// <param name="deck">Deck.</param>
    /// <param name="index">Index.</param>
    /// <param name="instant"> インスタント処理かどうか.</param>
    public void SetDeck(DeckViewModel deck, int index, bool instant)
    {
      MachikoroViewModel vm = MachikoroClient.ViewModel;


      // デッキが変わったのなら、すべてのカードを初期化.
      if (deckBase != deck) {
        this.ClearCards();
      }
      // デッキの差分だけ初期化.
      else {
        // For the same deck reference, only slots whose card left the deck or moved are cleared.
        // The rest stay shown, so Update's AddCard calls for them return false and do not use up
        // its per-frame budget.
        this.RemoveDifference(deck);
      }


      deckBase = deck;
      // Restarting at 0 makes Update walk the whole card list again, filling only slots that are
      // empty or hold a different card.
      deckCardIndex = 0;


      // インスタント処理なら、即報デッキ内容を反映する.
      if (instant) {
        for (int i = 0; i < deck.Cards.Count; ++i) {
          var card = vm.GetCard(deck.Cards[i].id);
          if (card == null) {
            continue;
          }
          AddCard(card, deck.Cards[i].x, deck.Cards[i].y);
        }

        // 差分判定をスキップするため、0始まりのindex.
        deckCardIndex = deck.Cards.Count;
      }

      // Labels are refreshed here even when no card was added, as with an empty deck.
      UpdateDeckInfo();
    }

    /// <summary>
    /// Set buttons be able to action.
    /// </summary>
    public void SetInteractive(bool set)
    {
      // Gives every slot in all three grids the same interactivity.
      for (int i = 0; i < buildingCards.Length; ++i) {
        buildingCards[i].SetInteractive(set);
      }
      for (int i = 0; i < charaCards.Length; ++i) {
        charaCards[i].SetInteractive(set);
      }
      for (int i = 0; i < supportCards.Length; ++i) {
        supportCards[i].SetInteractive(set);
      }
    }

    /// <summary>
    /// 参照のデッキとの差分を表示から削除.
    /// </summary>
    /// <param name="deck">Deck.</param>
    private void RemoveDifference(DeckViewModel deck)
    {
      MachikoroViewModel vm = MachikoroClient.ViewModel;

      /// 建物.
      for (int i = 0; i < this.buildingCards.Length; ++i) {
        if (!buildingCards[i].IsActive) {
          continue;
        }

        // デッキにカードがないか？
        if (!vm.IsCardInDeck(deck, buildingCards[i].Card.UniqueId)) {
          buildingCards[i].RemoveCard();
        }
        // それ以外.
        else {
          // Turns a slot index back into deck coordinates, the inverse of AddCard's x *
          // DECK_BUILDING_LINE + y. Subtracting WidthIndex maps an extension slot to its
          // building's origin row. With a line of 4, slot 9 holding part 1 gives x = 2 - 1 = 1 and
          // y = 1.
          int idxWidth = i / Machikoro.Define.DECK_BUILDING_LINE - buildingCards[i].WidthIndex;
          int idxH = i % Machikoro.Define.DECK_BUILDING_LINE;

          // デッキ内でそのカードのポジションが違うか？
          for (int j = 0; j < deck.Cards.Count; ++j) {
            if (deck.Cards[j].id != buildingCards[i].Card.UniqueId){
              continue;
            }

            // Only the first deck entry with this id is compared. If that entry sits elsewhere,
            // the slot is cleared, and Update's next pass places the card at its new position.
            if (deck.Cards[j].x != idxWidth || deck.Cards[j].y != idxH) {
              buildingCards[i].RemoveCard();
            }

            // カテゴリ共通なのに、違うポジションの場合、他は見ない.
            break;
          }
        }
      }

      /// キャラ.
      for (int i = 0; i < this.charaCards.Length; ++i) {
        if (!charaCards[i].IsActive) {
          continue;
        }

        // デッキにカードがないか？
        if (!vm.IsCardInDeck(deck, charaCards[i].Card.UniqueId)) {
          charaCards[i].RemoveCard();
        }
        // それ以外.
        else {
          // Character entries must be at x equal to the slot index and y equal to 10, or the slot
          // is cleared.
          int idxWidth = i;
          int idxH = 10;

          // デッキ内でそのカードのポジションが違うか？
          for (int j = 0; j < deck.Cards.Count; ++j) {
            if (deck.Cards[j].id != charaCards[i].Card.UniqueId){
              continue;
            }

            if (deck.Cards[j].x != idxWidth || deck.Cards[j].y != idxH) {
              charaCards[i].RemoveCard();
            }

            // カテゴリ共通なのに、違うポジションの場合、他は見ない.
            break;
          }
        }
      }

      /// サポート.
      for (int i = 0; i < this.supportCards.Length; ++i) {
        if (!supportCards[i].IsActive) {
          continue;
        }

        // デッキにカードがないか？
        if (!vm.IsCardInDeck(deck, supportCards[i].Card.UniqueId)) {
          supportCards[i].RemoveCard();
        }
        // それ以外.
        else {
          // Support entries must be at x equal to the slot index and y equal to 20, or the slot is
          // cleared.
          int idxWidth = i;
          int idxH = 20;

          // デッキ内でそのカードのポジションが違うか？
          for (int j = 0; j < deck.Cards.Count; ++j) {
            if (deck.Cards[j].id != supportCards[i].Card.UniqueId){
              continue;
            }

            if (deck.Cards[j].x != idxWidth || deck.Cards[j].y != idxH) {
              supportCards[i].RemoveCard();
            }

            // カテゴリ共通なのに、違うポジションの場合、他は見ない.
            break;
          }
        }
      }

    }

    /// <summary>
    /// カードビューを追加.
    /// </summary>
    /// <param name="card">Card.</param>
    /// <param name="x">The x coordinate.</param>
    /// <param name="y">The y coordinate.</param>
    public bool AddCard(CardViewModel card, int x, int y)
    {
      // check type.
      if (card.IsMagicCard) {
        // Magic cards go to the character grid and boost cards to the support grid, both indexed
        // by x alone. All other cards are buildings at slot x * DECK_BUILDING_LINE + y, so x 2 and
        // y 1 with a line of 4 gives slot 9. Returns false when the slot is out of range or
        // already holds the card.
        return AddCharaCard(card, x);
      }
      else if (card.IsBoostCard) {
        return AddSupportCard(card, x);
      }
      else {
        return AddBuildingCard(card, x * Machikoro.Define.DECK_BUILDING_LINE + y);
      }
    }

    /// <summary>
    /// デッキ情報の更新.
    /// </summary>
    public void UpdateDeckInfo()
    {
      MachikoroViewModel vm = MachikoroClient.ViewModel;

      DeckNameLable.text = "" + deckBase.Name;
      // The denominator counts every slot, including building slots that only hold the extra part
      // of a wide card. For example, 12 cards with grids of 40, 3 and 2 slots reads 12/45.
      CardNumLable.text = deckBase.Cards.Count + "/" + (
        (buildingCards.Length + charaCards.Length + supportCards.Length));

      int teamInitialBonus = 0;
      int teamTurnBonus = 0;
      // The team button follows team membership. Both bonuses stay 0 when the player has no team
      // or the team card list is null.
      this.TeamButton.SetActive(vm.IsJoinedTeam);
      if (vm.IsJoinedTeam) {
        teamEmblem.UpdateData(
          vm.MyTeam.Emblem.IconId,
          vm.MyTeam.Emblem.BgId,
          vm.MyTeam.Emblem.FrameId
        );

        var teamList = vm.MyTeam.TeamCardList;
        if (teamList != null) {
          for (int i = 0; i < teamList.Count; ++i) {
            // Team cards at level 0 or below add nothing. Of the rest, only initial-coin and
            // turn-income effects are summed, each adding its Income parameter.
            if (teamList[i].Level <= 0) {
              continue;
            }

            var effect = teamList[i].ReferenceCard.Battle.Effect;
            var param = teamList[i].ReferenceCard.Battle.EffectParam;
            switch (effect.SupportEffect) {
            case CardSupportEffect.InitialCoinBonus:
              teamInitialBonus += param.Income;
              break;
            case CardSupportEffect.TurnIncomeBonus:
              teamTurnBonus += param.Income;
              break;
            }
          }
        }
      }


      // Start income is the player's base plus the deck's income plus the team bonus, so 3 + 2 + 1
      // shows 6.
      StartIncomeLable.text = ""
        + (vm.PlayerInfo.InitialIncome
          + vm.GetDeckInitialIncome(this.deckBase)
          + teamInitialBonus
        );

      TurnIncomeLable.text = ""
        + (vm.PlayerInfo.TurnIncome
          + vm.GetDeckTurnIncome(this.deckBase)
          + teamTurnBonus
        );
    }

    /// <summary>
    /// デッキに含む建物の数を返す.
    /// </summary>
    public int GetBuildingCount()
    {
      int count = 0;
      for (int i = 0, n = buildingCards.Length; i < n; ++i) {
        // Only origin slots (WidthIndex 0) are counted, so a building spanning two rows counts
        // once.
        if (buildingCards[i].IsActive && buildingCards[i].WidthIndex == 0) {
          count++;
        }
      }
      return count;
    }

    /// <summary>
    /// 特定のカードのスロットの枠を光らせる.
    /// </summary>
    public void ShowSpaceFrame(CardViewModel card, bool set)
    {
      // A null card does nothing. Otherwise every active slot in the card's category that holds
      // the same UniqueId gets its frame set.
      if (card == null) {
        return;
      }

      DeckEditSpace[] target = null;
      if (card.IsMagicCard) {
        target = charaCards;
      }
      else if (card.IsBoostCard) {
        target = supportCards;
      }
      else {
        target = buildingCards;
      }

      for (int i = 0; i < target.Length; ++i) {
        if (!target[i].IsActive) {
          continue;
        }
        if (target[i].Card.UniqueId == card.UniqueId){
          target[i].ShowFrame(set);
        }
      }
    }
    /// <summary>
    /// Out-of-range indices are ignored. This method and the two after it frame one slot by
    /// position without checking what the slot holds.
    /// </summary>
    public void ShowBuildingSpaceFrame(bool set, int index)
    {
      if (index < 0 || index >= buildingCards.Length) {
        return;
      }
      buildingCards[index].ShowFrame(set);
    }

    public void ShowCharaSpaceFrame(bool set, int index)
    {
      if (index < 0 || index >= charaCards.Length) {
        return;
      }
      charaCards[index].ShowFrame(set);
    }

    public void ShowSupportSpaceFrame(bool set, int index)
    {
      if (index < 0 || index >= supportCards.Length) {
        return;
      }
      supportCards[index].ShowFrame(set);
    }

    /// <summary>
    /// 建物画面を表示.
    /// </summary>
    public bool ShowBuildingFocus(int diceIndex)
    {
      // An index outside BuildingFocusLocations returns false and leaves the current focus
      // unchanged.
      if (diceIndex < 0 || diceIndex >= this.BuildingFocusLocations.Length) {
        return false;
      }

      this.showingFocus = true;
      this.isBuildingFocus = true;
      this.focusIndex = diceIndex;
      for (int i = 0; i < this.buildingCards.Length; ++i) {
        // The row here is 0-based, unlike GetOpenDiceIndex and HighLightDiceRow, which take a
        // 1-based dice value. The focused row gets frames, every other row loses them, and remove
        // labels are cleared everywhere.
        int cardDice = i / Machikoro.Define.DECK_BUILDING_LINE;

        this.buildingCards[i].ShowFrame(cardDice == diceIndex);
        this.buildingCards[i].ShowRemoveLabel(false);
      }

      return true;
    }

    /// <summary>
    /// ビルディングフォーカスを収める.
    /// </summary>
    public void HideBuildingFocus(bool keepRemove)
    {
      this.showingFocus = false;
      this.isBuildingFocus = false;
      this.focusIndex = 0;
      // With keepRemove true, only the focus state is reset, and frames and remove labels set
      // elsewhere stay as they are.
      if (!keepRemove) {
        for (int i = 0; i < this.buildingCards.Length; ++i) {
          this.buildingCards[i].ShowFrame(false);
          this.buildingCards[i].ShowRemoveLabel(false);
        }
      }
    }

    public int GetMaxBuildingFocus()
    {
      // Valid indices for ShowBuildingFocus run from 0 to this value minus one.
      return this.BuildingFocusLocations.Length;
    }

    /// <summary>
    /// その他画面を表示.
    /// </summary>
    public bool ShowOtherFocus(int typeIndex)
    {
      if (typeIndex < 0 || typeIndex >= this.OtherFocusLocations.Length) {
        return false;
      }

      this.showingFocus = true;
      this.isBuildingFocus = false;
      this.focusIndex = typeIndex;

      // キャラカード.
      for (int i = 0; i < this.charaCards.Length; ++i) {
        // Type 0 frames the character slots and type 1 the support slots. Any other valid index
        // frames neither, and remove labels are cleared in both grids.
        this.charaCards[i].ShowFrame(typeIndex == 0);
        this.charaCards[i].ShowRemoveLabel(false);
      }
      // サポートカード.
      for (int i = 0; i < this.supportCards.Length; ++i) {
        this.supportCards[i].ShowFrame(typeIndex == 1);
        this.supportCards[i].ShowRemoveLabel(false);
      }

      return true;
    }

    /// <summary>
    /// その他フォーカスを収める.
    /// </summary>
    public void HideOtherFocus()
    {
      // Building slots are not touched here.
      this.showingFocus = false;
      this.isBuildingFocus = false;
      this.focusIndex = 0;

      // キャラカード.
      for (int i = 0; i < this.charaCards.Length; ++i) {
        this.charaCards[i].ShowFrame(false);
        this.charaCards[i].ShowRemoveLabel(false);
      }
      // サポートカード.
      for (int i = 0; i < this.supportCards.Length; ++i) {
        this.supportCards[i].ShowFrame(false);
        this.supportCards[i].ShowRemoveLabel(false);
      }
    }

    public int GetMaxOtherFocus()
    {
      return this.OtherFocusLocations.Length;
    }

    /// <summary>
    /// カードがすでに入っているか？
    /// </summary>
    public bool IsCardInDeck(CardViewModel card)
    {
      // Searches only the grid of the card's own category for an active slot with the same
      // UniqueId. It checks what is shown, not deckBase.
      DeckEditSpace[] target = null;
      if (card.IsMagicCard) {
        target = charaCards;
      }
      else if (card.IsBoostCard) {
        target = supportCards;
      }
      else {
        target = buildingCards;
      }

      if (target == null) {
        return false;
      }

      for (int i = 0; i < target.Length; ++i) {
        if (!target[i].IsActive) {
          continue;
        }

        if (target[i].Card.UniqueId != card.UniqueId) {
          continue;
        }

        return true;
      }

      return false;
    }

    /// <summary>
    /// キャラカードを追加.
    /// </summary>
    /// <param name="card">Card.</param>
    /// <param name="index">Index.</param>
    public bool AddCharaCard(CardViewModel card, int index)
    {
      // An index outside the grid, or a slot that already holds this card, returns false. A slot
      // holding a different card is overwritten.
      if (index < 0 || index >= this.charaCards.Length) {
        return false;
      }

      if (this.charaCards[index].IsActive && this.charaCards[index].Card.UniqueId == card.UniqueId) {
        return false;
      }

      this.charaCards[index].SetCard(card, 0);
      UpdateDeckInfo();
      return true;
    }

    /// <summary>
    /// サポートカードを追加.
    /// </summary>
    /// <param name="card">Card.</param>
    /// <param name="index">Index.</param>
    public bool AddSupportCard(CardViewModel card, int index)
    {
      // Uses the same rules as AddCharaCard, applied to the support grid.
      if (index < 0 || index >= this.supportCards.Length) {
        return false;
      }

      if (this.supportCards[index].IsActive && this.supportCards[index].Card.UniqueId == card.UniqueId) {
        return false;
      }

      this.supportCards[index].SetCard(card, 0);
      UpdateDeckInfo();
      return true;
    }

    /// <summary>
    /// 建物カードを追加.
    /// </summary>
    /// <param name="card">Card.</param>
    /// <param name="index">Index.</param>
    public bool AddBuildingCard(CardViewModel card, int index)
    {
      if (index < 0 || index >= this.buildingCards.Length) {
        return false;
      }

      if (this.buildingCards[index].IsActive && this.buildingCards[index].Card.UniqueId == card.UniqueId) {
        return false;
      }

      var cardItem = new CardListItem(card);

      // The origin slot gets part 0. Each further part of a card Width wide goes one row down in
      // the same column, so with a line of 4, slot 5 and width 2 fill slots 5 and 9. The caller
      // must leave room for every part.
      this.buildingCards[index].SetCard(card, 0);
      for (int i = 1; i < card.Battle.Width; ++i) {
        this.buildingCards[index + Machikoro.Define.DECK_BUILDING_LINE * i].SetCard(card, i);
      }

      UpdateDeckInfo();
      return true;
    }

    /// <summary>
    /// 指定ダイスの開いている場所を返す.
    /// </summary>
    public int GetOpenDiceIndex(int diceIndex)
    {
      // diceIndex is 1-based, so value 1 scans slots 0 to DECK_BUILDING_LINE - 1. Returns the
      // first empty slot in that row, or -1 when the row is full.
      int startIdx = (diceIndex - 1) * Machikoro.Define.DECK_BUILDING_LINE;
      int endIdx = diceIndex * Machikoro.Define.DECK_BUILDING_LINE;
      for (int i = startIdx; i < endIdx; ++i) {
        if (!buildingCards[i].IsActive) {
          return i;
        }
      }
      return -1;
    }

    /// <summary>
    /// 特定の建物の場所を検索.
    /// </summary>
    /// <returns>The building card index.</returns>
    /// <param name="card">Card.</param>
    public int GetBuildingCardIndex(CardViewModel card)
    {
      if (!card.IsFacilityCard) {
        return -1;
      }

      // Scans only the rows in the card's dice range, DiceValueMin to DiceValueMax inclusive, as
      // 0-based rows. A range of 2 to 3 scans rows 1 and 2. Non-facility cards give -1.
      int startIdx = card.Battle.DiceValueMin - 1;
      int endIdx = card.Battle.DiceValueMax - 1;
      for (int i = startIdx; i <= endIdx; ++i) {
        for (int j = 0; j < Machikoro.Define.DECK_BUILDING_LINE; ++j) {
          int idx = i * Machikoro.Define.DECK_BUILDING_LINE + j;
          if (!buildingCards[idx].IsActive) {
            continue;
          }
          if (buildingCards[idx].Card.UniqueId == card.UniqueId) {
            return idx;
          }
        }
      }

      return -1;
    }

    /// <summary>
    /// キャラカードの位置を検索.
    /// </summary>
    /// <returns>The character card index.</returns>
    /// <param name="card">Card.</param>
    public int GetCharacterCardIndex(CardViewModel card)
    {
      if (!card.IsMagicCard) {
        return -1;
      }

      // Returns the first active character slot with the same UniqueId, or -1. Non-magic cards
      // always give -1.
      for (int i = 0; i < this.charaCards.Length; ++i) {
        if (this.charaCards[i].IsActive && this.charaCards[i].Card.UniqueId == card.UniqueId) {
          return i;
        }
      }
      return -1;
    }

    /// <summary>
    /// サポートカードの位置を検索.
    /// </summary>
    /// <returns>The support card index.</returns>
    /// <param name="card">Card.</param>
    public int GetSupportCardIndex(CardViewModel card)
    {
      if (!card.IsBoostCard) {
        return -1;
      }

      // Returns the first active support slot with the same UniqueId, or -1. Non-boost cards
      // always give -1.
      for (int i = 0; i < this.supportCards.Length; ++i) {
        if (this.supportCards[i].IsActive && this.supportCards[i].Card.UniqueId == card.UniqueId) {
          return i;
        }
      }
      return -1;
    }

    /// <summary>
    /// ボタンを返す.
    /// </summary>
    public BuildingListButtonRoot GetBuildingButton(CardViewModel card)
    {
      DeckEditSpace[] target = null;
      if (card.IsMagicCard) {
        target = charaCards;
      }
      else if (card.IsBoostCard) {
        target = supportCards;
      }
      else {
        target = buildingCards;
      }

      // Returns the button of the first active slot in the card's category that holds the same
      // UniqueId, or null when the card is not shown.
      for (int i = 0; i < target.Length; ++i) {
        if (!target[i].IsActive) {
          continue;
        }
        if (target[i].Card.UniqueId == card.UniqueId){
          return target[i].CardButton;
        }
      }

      return null;
    }

    /// <summary>
    /// 建物用カードを参照.
    /// </summary>
    public CardViewModel GetBuildingCardAtIndex(int index)
    {
      // index must lie within buildingCards, since it is not range checked. An empty slot gives
      // null.
      if (!buildingCards[index].IsActive) {
        return null;
      }
      return buildingCards[index].Card;
    }

    /// <summary>
    /// 建物用カードの場所.
    /// </summary>
    public int GetBuildingLocationIndex(CardViewModel card)
    {
      if (card == null) {
        return -1;
      }
      // Unlike GetBuildingCardIndex, this scans the whole building grid with no type or dice-range
      // filter.
      for (int i = 0; i < buildingCards.Length; ++i) {
        if (!buildingCards[i].IsActive) {
          continue;
        }
        if (buildingCards[i].Card.UniqueId == card.UniqueId) {
          return i;
        }
      }
      return -1;
    }

    /// <summary>
    /// キャラカードの開いている場所を探す.
    /// </summary>
    public int GetOpenCharacterSlot()
    {
      // Returns the first empty character slot, or -1 when all are filled. GetOpenSupportSlot does
      // the same for the support grid.
      for (int i = 0; i < this.charaCards.Length; ++i) {
        if (!this.charaCards[i].IsActive) {
          return i;
        }
      }
      return -1;
    }

    /// <summary>
    /// サポートカードの開いている場所を探す.
    /// </summary>
    public int GetOpenSupportSlot()
    {
      for (int i = 0; i < this.supportCards.Length; ++i) {
        if (!this.supportCards[i].IsActive) {
          return i;
        }
      }
      return -1;
    }

    /// <summary>
    /// カードと同カテゴリを光らせる.
    /// </summary>
    public void HighLightCardRows(CardViewModel card)
    {
      if (card == null) {
        return;
      }

      List<DeckEditSpace> highlightTarget = new List<DeckEditSpace>();

      // Handles only the character and support categories. Building cards highlight nothing here;
      // HighLightDiceRow covers a dice row instead.
      if (card.IsMagicCard) {
        highlightTarget.AddRange(this.charaCards);
        HighLightCards(highlightTarget);
        return;
      }
      else if (card.IsBoostCard) {
        highlightTarget.AddRange(this.supportCards);
        HighLightCards(highlightTarget);
        return;
      }
    }

    /// <summary>
    /// サイコロと同列を光らせる.
    /// </summary>
    public void HighLightDiceRow(int diceIndex)
    {
      List<DeckEditSpace> highlightTarget = new List<DeckEditSpace>();

      // diceIndex is 1-based, as in GetOpenDiceIndex. Every slot in that row is highlighted, empty
      // or not.
      int startIdx = (diceIndex - 1) * Machikoro.Define.DECK_BUILDING_LINE;
      int endIdx = diceIndex * Machikoro.Define.DECK_BUILDING_LINE;
      for (int i = startIdx; i < endIdx; ++i) {
        highlightTarget.Add(buildingCards[i]);
      }

      HighLightCards(highlightTarget);
    }

    /// <summary>
    /// リストのカードを光らせる.
    /// </summary>
    public void HighLightCards(List<DeckEditSpace> cards)
    {
      if (cards == null || cards.Count == 0) {
        return;
      }

      for (int i = 0; i < cards.Count; ++i) {
        // For an extension slot of a wide building, the origin slot is highlighted instead. Index
        // 9 with WidthIndex 1 and a line of 4 points back to slot 5. This relies on Index being
        // the slot's position in buildingCards.
        int idx = cards[i].Index;
        if (cards[i].IsActive &&
          cards[i].CardType == DeckEditSpace.EType.Building
          && cards[i].WidthIndex != 0
        ) {
          idx -= Machikoro.Define.DECK_BUILDING_LINE * cards[i].WidthIndex;
          this.buildingCards[idx].ShowRemoveLabel(true);
          this.buildingCards[idx].ShowFrame(true);
        }
        else {
          cards[i].ShowRemoveLabel(true);
          cards[i].ShowFrame(true);
        }
      }
    }

    /// <summary>
    /// すべてのカードを光らせるのをやめる.
    /// </summary>
    public void UnHighLightCards()
    {
      // Clears remove labels and frames in all three grids, including frames set by the focus
      // methods or ShowSpaceFrame.
      for (int i = 0; i < this.charaCards.Length; ++i) {
        this.charaCards[i].ShowRemoveLabel(false);
        this.charaCards[i].ShowFrame(false);
      }

      for (int i = 0; i < this.supportCards.Length; ++i) {
        this.supportCards[i].ShowRemoveLabel(false);
        this.supportCards[i].ShowFrame(false);
      }

      for (int i = 0; i < this.buildingCards.Length; ++i) {
        this.buildingCards[i].ShowRemoveLabel(false);
        this.buildingCards[i].ShowFrame(false);
      }
    }

    /// <summary>
    /// カードをすべて削除.
    /// </summary>
    public void ClearCards()
    {
      // Empties every slot without refreshing the labels.
      for (int i = 0; i < this.charaCards.Length; ++i) {
        this.charaCards[i].RemoveCard();
      }
      for (int i = 0; i < this.buildingCards.Length; ++i) {
        this.buildingCards[i].RemoveCard();
      }
      for (int i = 0; i < this.supportCards.Length; ++i) {
        this.supportCards[i].RemoveCard();
      }
    }

    public void SetDeckSelectView()
    {
      // Leaving edit mode makes Update slide the dice cards toward DiceCardsLocation[1] and hides
      // the name change button. Remove labels are cleared, but frames are kept.
      isDeckEdit = false;
      for (int i = 0; i < this.charaCards.Length; ++i) {
        this.charaCards[i].ShowRemoveLabel(false);
      }
      for (int i = 0; i < this.buildingCards.Length; ++i) {
        this.buildingCards[i].ShowRemoveLabel(false);
      }
      for (int i = 0; i < this.supportCards.Length; ++i) {
        this.supportCards[i].ShowRemoveLabel(false);
      }
      DeckNameChangeBtn.SetActive(isDeckEdit);
    }

    public void SetDeckEditView()
    {
      // Edit mode makes Update slide the dice cards toward DiceCardsLocation[0] over the next
      // frames.
      isDeckEdit = true;
      DeckNameChangeBtn.SetActive(isDeckEdit);
    }

    public void MoveMidFromRight()
    {
      // The Move methods play transition states between the middle and a side. The Set methods
      // jump straight to the resting state.
      Animation.Play(AnimationNameHash_DeckViewRightToMid);
    }

    public void MoveMidFromLeft()
    {
      Animation.Play(AnimationNameHash_DeckViewLeftToMid);
    }

    public void MoveRight()
    {
      Animation.Play(AnimationNameHash_DeckViewMidToRight);
    }

    public void MoveLeft()
    {
      Animation.Play(AnimationNameHash_DeckViewMidToLeft);
    }

    public void SetRight()
    {
      Animation.Play(AnimationNameHash_DeckViewRight);
    }

    public void SetLeft()
    {
      Animation.Play(AnimationNameHash_DeckViewLeft);
    }

    public void SetMid()
    {
      Animation.Play(AnimationNameHash_DeckViewMid);
    }
  }
}
