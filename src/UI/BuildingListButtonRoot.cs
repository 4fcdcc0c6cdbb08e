/*
 * Displays one card in a scrolling list: its icon, dice range, rarity, level, price, material exp,
 * awaken rate and a set of status labels, with a child BuildingListButton for input.
 * SetCardListItem fills every widget from the card, then reapplies the display flags remembered
 * from earlier calls (new icon, protect status, info type, icon width). Those flags are stored
 * even when no card is set, so they can be set in any order before or after the card. Favorite and
 * in-deck state come from the global client view model, and a coroutine re-reads the favorite flag
 * while the object is active.
 */
using UnityEngine;
using Machikoro;
using System.Collections;
using System.Collections.Generic;

namespace UI
{
    public class BuildingListButtonRoot : EngineInitializeBehaviour
    {
        public GameObject Root;

        public GameObject BuildingIconPrefab;
        private BuildingIconBase iconBase;
        public ImageFontValueDigit DiceSingle;
        public ImageFontValueDigit DiceLow;
        public GameObject DiceTilde;
        public GameObject DicePlus;
        public ImageFontValueDigit DiceHigh;

        public RarityLabel RarityImage;

        public GameObject CostRoot;
        public ImageFontValueRoot CostValue;
        public ImageFontValueRoot LevelNumValue;
        public GameObject ExpRoot;
        public ImageFontValueRoot ExpValue;
        public GameObject AwakenRoot;
        public UnityEngine.UI.Text AwakenValue;

        public GameObject ButtonRoot;
        public BuildingListButton ButtonScript;

        public GameObject DiceWideRoot;
        public GameObject DiceSingleRoot;

        public GameObject AddedLabel;
        public GameObject AddLabel;
        public GameObject RemoveLabel;
        public GameObject SelectLabel;
        public GameObject SelectedLabel;

        /// <summary>
        /// Gates both the favorite/in-use refresh and IsProtected; while false, the in-use label
        /// and IsProtected both report nothing.
        /// </summary>
        private bool showProtectStatus = false;
        public GameObject UsingLabel;
        public UnityEngine.UI.Image InvalidMask;
        bool isPurchased = false;
        bool isNotEnoughCoin = false;
        bool isUnplaceable = false;

        /// <summary>
        /// Mask opacity for ordinary cards is about 0.57; magic cards use the lighter
        /// invalidCharaAlpha of about 0.33.
        /// </summary>
        float invalidAlpha = 145.0f / 255.0f;
        float invalidCharaAlpha = 85.0f / 255.0f;

        public GameObject NewIcon;
        bool showNewIcon = false;

        public GameObject FavoriteRoot;
        /// <summary>
        /// True only while protect status is on and the card is in some deck; it makes the invalid
        /// mask stay visible regardless of showInvalid.
        /// </summary>
        bool showInUse = false;

        bool showInvalid = false;

        bool isEnabled = false;

        CardListItem cardListItem = null;
        private ECardViewInfo showInfoType;

        private RectTransform trans;

        private bool showInDeck = false;

        /// <summary>
        /// When true, the root is stretched horizontally by the card's battle width and its child
        /// widgets are squashed back to normal width.
        /// </summary>
        private bool setToIconWidth = false;

        public bool ShowsNewIcon { get { return showNewIcon; } }

        public TeamCardViewModel TeamCard { get; private set; }

        public void SetTransform(Vector3 set)
        {
            // Cached lazily because this can be called before Initialize has stored the
            // RectTransform.
            if (trans == null) trans = GetComponent<RectTransform>();
            trans.localPosition = set;
        }

        public bool IsSelected()
        {
            if (ButtonScript.GetButton() == null) return false;

            return ButtonScript.GetButton().IsSelected;
        }

        public void SetSelected(bool set, bool soundOn = false, bool refresh = false)
        {
            if (ButtonScript.GetButton() == null) return;
            ButtonScript.GetButton().SetSelected(set, soundOn, refresh);
        }
        /// <summary>
        /// The icon is created under the button's own object and moved to sibling index 0 so that
        /// UGUI draws it behind the button's other children. The first BuildingIconBase found,
        /// inactive children included, is kept; the prefab must contain one.
        /// </summary>
        void Awake()
        {
            if (BuildingIconPrefab != null)
            {
                var icon = EngineBehaviour.InstantiatePrefab(BuildingIconPrefab, ButtonScript.GetButton().gameObject, false);
                icon.transform.SetSiblingIndex(0);
                iconBase = icon.GetComponentsInChildren<BuildingIconBase>(true)[0];
            }
        }

        protected override void Initialize()
        {
            base.Initialize();
            if (trans==null) trans = GetComponent<RectTransform>();
        }

        /// <summary>
        /// A fresh CardListItem is always created here, so the same-item early return in
        /// SetCardListItem never skips it.
        /// </summary>
        public void SetTeamCard(TeamCardViewModel card)
        {
            TeamCard = card;
            CardListItem cardItem = new CardListItem(TeamCard.ReferenceCard);
            SetCardListItem(cardItem);
        }

        public void SetCardListItem(CardListItem item)
        {
            // Repeating the same reference refreshes nothing. A null item clears the stored
            // reference but leaves the widgets showing the previous card.
            if (cardListItem == item) return;
            cardListItem = item;
            if (cardListItem == null) return;

            if (iconBase != null)
            {
                iconBase.SetVisible(true);
                iconBase.SetCardListItem(item);
            }
            ButtonScript.SetCardItem(cardListItem);

            // Dice display cases, traced: min 3 and width 2 gives a count of 2, shown as "3+4" (3
            // + 2 - 1). Min 2 and max 5 with width 1 gives "2~5". Min 4, max 4 and width 1 gives a
            // single 4. A minimum of 0 with a maximum of 0 hides both dice roots.
            int diceShowCount = 0;
            CardViewModel card = cardListItem.Card;
            CardBattleData battle = card.Battle;
            if (battle.DiceValueMin > 0)
            {
                ++diceShowCount;
                if (battle.Width > 1) ++diceShowCount;
            }

            if (diceShowCount > 1)
            {
                DiceSingleRoot.SetActive(false);
                DiceWideRoot.SetActive(true);
                DiceLow.SetValue(battle.DiceValueMin);
                DiceTilde.SetActive(false);
                DicePlus.SetActive(true);
                DiceHigh.SetValue(battle.DiceValueMin + battle.Width - 1);
            }
            else if (battle.DiceValueMin != battle.DiceValueMax)
            {
                DiceSingleRoot.SetActive(false);
                DiceWideRoot.SetActive(true);
                DiceLow.SetValue(battle.DiceValueMin);
                DiceTilde.SetActive(true);
                DicePlus.SetActive(false);
                DiceHigh.SetValue(battle.DiceValueMax);
            }
            else if (diceShowCount == 1)
            {
                DiceSingleRoot.SetActive(true);
                DiceWideRoot.SetActive(false);
                DiceSingle.SetValue(battle.DiceValueMin);
            }
            else
            {
                DiceSingleRoot.SetActive(false);
                DiceWideRoot.SetActive(false);
            }

            // Reapplies the stored flags to the new card, because ShowNewIcon, ShowProtectLabel
            // and SetVisibleInfomation may have been called before any card was assigned.
            RarityImage.SetRarity(card.Rarity);
            LevelNumValue.SetValue(card.Level);
            ShowNewIcon(showNewIcon);

            ShowProtectLabel(showProtectStatus);

            SetVisibleInfomation(showInfoType);

            // Sets the cost again, duplicating the value SetVisibleInfomation just wrote, so the
            // cost widget matches the chosen price type.
            if (showInfoType == ECardViewInfo.SellPrice)
            {
                CostValue.SetValue(card.SellPrice);
            }
            else
            {
                CostValue.SetValue(card.BattlePrice);
            }
            ExpValue.SetValue(card.MaterialExp);

            // Awaken Rate
            if (card.IsMagicCard)
            {
                // "0.##" keeps at most two decimals and drops trailing zeros: 12.5 stays "12.5",
                // 10 becomes "10". The awaken text is left untouched for non-magic cards.
                var awakenRateStr = ResourceManager.CommonTextTable.GetFormatText("CardAwakenPercent", string.Format("{0:0.##}", card.AwakenRate));
                AwakenValue.text = awakenRateStr;
            }

            // This path uses the card's width directly and, unlike AdjustIconWidthToBuilding, does
            // not check whether the card is a facility.
            if (setToIconWidth) AdjustIconWidth(cardListItem.Card.Battle.Width);

            Root.SetActive(true);
        }

        public void AdjustIconWidthToBuilding(bool set)
        {
            // Stores the flag even when no card is set yet, so SetCardListItem can apply the width
            // later; turning it off scales with 1, restoring normal width.
            if (set == setToIconWidth) return;
            setToIconWidth = set;
            if (cardListItem == null) return;
            if (!cardListItem.Card.IsFacilityCard) return;


            float multiplier = 1.0f;
            if (set)
            {
                multiplier = cardListItem.Card.Battle.Width;
            }
            AdjustIconWidth(multiplier);
        }

        private void AdjustIconWidth(float multiplier)
        {
            // Worked numbers: with multiplier 2 the root's x scale becomes 2 and each
            // counter-scaled child gets 0.5, so its net width is unchanged. The dice roots get
            // 0.2025, keeping their net 0.405. Multipliers below 1, such as width 0, are ignored.
            if (multiplier < 1.0f) return;

            gameObject.transform.localScale = new Vector3(1f * multiplier, 1f);
            CostRoot.transform.localScale = new Vector3(1f / multiplier, 1f);
            ExpRoot.transform.localScale = new Vector3(1f / multiplier, 1f);
            AwakenRoot.transform.localScale = new Vector3(1f / multiplier, 1f);
            DiceSingleRoot.transform.localScale = new Vector3(0.405f / multiplier, 0.405f);
            DiceWideRoot.transform.localScale = new Vector3(0.405f / multiplier, 0.405f);
            RemoveLabel.transform.localScale = new Vector3(1f / multiplier, 1f);

            iconBase.AdjustIconWidthToBuilding(multiplier);
        }

        /// <summary>
        /// The flag is kept, and the icon appears only when the flag is on and the card is also
        /// marked new.
        /// </summary>
        public void ShowNewIcon(bool set)
        {
            showNewIcon = set;
            if(cardListItem == null) return;
            if (showNewIcon)
            {
                if (cardListItem.Card.IsNew)
                {
                    NewIcon.SetActive(true);
                }
                else
                {
                    NewIcon.SetActive(false);
                }
            }
            else
            {
                NewIcon.SetActive(false);
            }
        }

        /// <summary>
        /// Remembers the mode even without a card and hides all info widgets in that case. Each
        /// mode shows at most one widget group. Rarity is hidden for landmarks in Rarity mode, and
        /// level is hidden for magic cards.
        /// </summary>
        public void SetVisibleInfomation(ECardViewInfo type)
        {
            showInfoType = type;
            if (cardListItem == null)
            {
                RarityImage.gameObject.SetActive(false);
                CostRoot.SetActive(false);
                ExpRoot.SetActive(false);
                AwakenRoot.SetActive(false);
                LevelNumValue.gameObject.SetActive(false);
                return;
            }

            switch(type)
            {
                case ECardViewInfo.Rarity:
                    if (cardListItem.Card.Type == CardType.Landmark)
                    {
                        RarityImage.gameObject.SetActive(false);
                    }
                    else
                    {
                        RarityImage.gameObject.SetActive(true);
                    }
                    CostRoot.SetActive(false);
                    LevelNumValue.gameObject.SetActive(false);
                    ExpRoot.SetActive(false);
                    AwakenRoot.SetActive(false);
                    break;
                case ECardViewInfo.Level:
                    RarityImage.gameObject.SetActive(false);
                    CostRoot.SetActive(false);
                    LevelNumValue.gameObject.SetActive(!cardListItem.Card.IsMagicCard);
                    ExpRoot.SetActive(false);
                    AwakenRoot.SetActive(false);
                    break;
                case ECardViewInfo.Price:
                case ECardViewInfo.SellPrice:
                    RarityImage.gameObject.SetActive(false);
                    CostRoot.SetActive(true);
                    if (type == ECardViewInfo.SellPrice) CostValue.SetValue(cardListItem.Card.SellPrice);
                    else CostValue.SetValue(cardListItem.Card.BattlePrice);
                    LevelNumValue.gameObject.SetActive(false);
                    ExpRoot.SetActive(false);
                    AwakenRoot.SetActive(false);
                    break;
                case ECardViewInfo.Category:
                    RarityImage.gameObject.SetActive(true);
                    CostRoot.SetActive(false);
                    LevelNumValue.gameObject.SetActive(false);
                    ExpRoot.SetActive(false);
                    AwakenRoot.SetActive(false);
                    break;
                case ECardViewInfo.ExpGain:
                    RarityImage.gameObject.SetActive(false);
                    CostRoot.SetActive(false);
                    LevelNumValue.gameObject.SetActive(false);
                    ExpRoot.SetActive(true);
                    AwakenRoot.SetActive(false);
                    break;
                case ECardViewInfo.Awaken:
                    RarityImage.gameObject.SetActive(false);
                    CostRoot.SetActive(false);
                    LevelNumValue.gameObject.SetActive(false);
                    ExpRoot.SetActive(false);
                    AwakenRoot.SetActive(true);
                    break;
            }
        }

        /// <summary>
        /// Kept in showInDeck so that SetButtonActive can restore the label after the button root
        /// is reactivated.
        /// </summary>
        public void SetInDeckState(bool set)
        {
            showInDeck = set;
            if (AddedLabel != null)
            {
                AddedLabel.SetActive(showInDeck);
            }
        }
        public void ShowAddLabel(bool set)
        {
            AddLabel.SetActive(set);
        }

        public bool IsAddLabelShowing()
        {
            return AddLabel.activeSelf;
        }

        public void ShowRemoveLabel(bool set)
        {
            RemoveLabel.SetActive(set);
        }

        public bool IsRemoveLabelShowing()
        {
            return RemoveLabel.activeSelf;
        }

        public void ShowSelectLabel(bool set)
        {
            // Guarded so SetActive is called only when the state actually changes.
            if (SelectLabel.activeSelf != set)
            {
                SelectLabel.SetActive(set);
            }
        }

        public bool IsSelectLabelShowing()
        {
            return SelectLabel.activeSelf;
        }

        public void ShowSelectedLabel(bool set)
        {
            SelectedLabel.SetActive(set);
        }

        public bool IsSelectedLabelShowing()
        {
            return SelectedLabel.activeSelf;
        }

        /// <summary>
        /// Refreshes the favorite and in-use views, then restarts the polling coroutine.
        /// StopAllCoroutines keeps a single copy running, and the active check is needed because
        /// Unity cannot start coroutines on an inactive object; OnEnable covers that case later.
        /// </summary>
        public void ShowProtectLabel(bool set)
        {
            showProtectStatus = set;
            UpdateProtectedLabel();
            UpdateInDeckView();
            if (gameObject.activeInHierarchy)
            {
                StopAllCoroutines();
                StartCoroutine("FavoriteCoroutine");
            }
        }

        void UpdateProtectedLabel()
        {
            // The favorite marker is hidden first and shown again only when the current view-model
            // card matches this card's UniqueId and Bid, so a stale or replaced card shows no
            // marker.
            if (FavoriteRoot != null)
            {
                FavoriteRoot.SetActive(false);
            }
            if (cardListItem != null)
            {
                CardViewModel card = MachikoroClient.ViewModel.GetCard(cardListItem.Card.UniqueId);
                if (card != null && card.Bid == cardListItem.Card.Bid)
                {
                    FavoriteRoot.SetActive(card.IsFavorite);
                }
            }
        }

        void UpdateInDeckView()
        {
            // The in-deck lookup runs only while protect status is on; otherwise the in-use label
            // is hidden.
            if (!showProtectStatus || cardListItem == null)
            {
                showInUse = false;
            }
            else
            {
                showInUse = MachikoroClient.ViewModel.IsCardInAnyDeck(cardListItem.Card.UniqueId);
            }

            UsingLabel.SetActive(showInUse);
            float alpha = invalidAlpha;
            if (cardListItem != null && cardListItem.Card.IsMagicCard)
            {
                alpha = invalidCharaAlpha;
            }

            if (InvalidMask != null)
            {
                Color color = InvalidMask.color;
                color.a = alpha;
                InvalidMask.color = color;

                // When the card is neither in use nor invalid, the mask is hidden. When it is
                // invalid but not in use, its current visibility is left as it was.
                if (showInUse)
                {
                    InvalidMask.gameObject.SetActive(true);
                }
                else if (!showInvalid)
                {
                    InvalidMask.gameObject.SetActive(false);
                }
            }
        }

        IEnumerator FavoriteCoroutine()
        {
            // Each run picks a random interval between 1 and 2 seconds and reuses it for every
            // poll. The loop ends once the card item is cleared.
            float waitTime = UnityEngine.Random.Range(1.0f, 2.0f);
            WaitForSeconds waitForSeconds = new WaitForSeconds(waitTime);

            while(cardListItem != null)
            {
                UpdateProtectedLabel();
                yield return waitForSeconds;
            }

        }

        /// <summary>
        /// The in-use state takes precedence, so clearing the invalid flag does not hide the mask
        /// while the card is in a deck.
        /// </summary>
        public void ShowInvalidMask(bool set)
        {
            showInvalid = set;

            float alpha = invalidAlpha;
            if (cardListItem != null && cardListItem.Card.IsMagicCard)
            {
                alpha = invalidCharaAlpha;
            }

            if (InvalidMask != null)
            {
                Color color = InvalidMask.color;
                color.a = alpha;
                InvalidMask.color = color;
                if (showInUse)
                {
                    InvalidMask.gameObject.SetActive(true);
                }
                else
                {
                    InvalidMask.gameObject.SetActive(showInvalid);
                }
            }
        }

        /// <summary>
        /// Protected means the protect status is on and the card is a favorite, sits in any deck,
        /// or is a helper card. This assumes a card is set whenever protect status is on.
        /// </summary>
        public bool IsProtected()
        {
            if (!showProtectStatus) return false;

            if (cardListItem.Card.IsFavorite) return true;

            if (MachikoroClient.ViewModel.IsCardInAnyDeck(cardListItem.Card.UniqueId)) return true;

            if (MachikoroClient.ViewModel.IsHelperCard(cardListItem.Card.UniqueId)) return true;

            return false;
        }

        public bool IsFavoriteLabelShowing()
        {
            // Refreshes from the view model first, so the result reflects current favorite data
            // rather than the last poll.
            UpdateProtectedLabel();
            return FavoriteRoot.activeSelf;
        }

        public int GetBuildingID()
        {
            return cardListItem.Card.Id;
        }

        public CardListItem GetCardItem()
        {
            return cardListItem;
        }

        public CardViewModel GetCard()
        {
            return cardListItem != null ? cardListItem.Card : null;
        }

        public void SetButtonCallbackParent(EngineBehaviour parent)
        {
            ButtonScript.SetButtonCallbackParent(parent);
        }

        public void SetButtonActive(bool set)
        {
            ButtonRoot.SetActive(set);

            // Reasserts the in-deck label from the stored flag whenever the button root is shown
            // again.
            if (set)
            {
                SetInDeckState(showInDeck);
            }
        }

        public bool IsActive()
        {
            return ButtonRoot.activeSelf;
        }

        public void SetButtonEnabled(bool set)
        {
            ButtonScript.SetEnabled(set);
        }

        public bool IsButtonActive()
        {
            return ButtonRoot.activeSelf;
        }

        public bool IsPurchased()
        {
            return isPurchased;
        }

        public bool NotEnoughCoin()
        {
            return isNotEnoughCoin;
        }

        /// <summary>
        /// Only records a flag read by IsButtonEnabled; it does not change the button's
        /// interactable state, which SetButtonEnabled does.
        /// </summary>
        public void EnableButton(bool set)
        {
            isEnabled = set;
        }

        public bool IsButtonEnabled()
        {
            return isEnabled;
        }

        /// <summary>
        /// Restarts the favorite polling whenever the object becomes active, since ShowProtectLabel
        /// skips starting it while inactive.
        /// </summary>
        void OnEnable()
        {
            ShowProtectLabel(showProtectStatus);
        }

        /// <summary>
        /// Sets the label and the mask directly from the argument and does not update showInUse or
        /// consult showInvalid. A later ShowInvalidMask or ShowProtectLabel can override what this
        /// sets.
        /// </summary>
        public void ShowUsingLabel(bool set)
        {
            if (UsingLabel != null)
            {
                UsingLabel.SetActive(set);
            }

            float alpha = invalidAlpha;
            if (cardListItem != null && cardListItem.Card.IsMagicCard)
            {
                alpha = invalidCharaAlpha;
            }

            if (InvalidMask != null)
            {
                Color color = InvalidMask.color;
                color.a = alpha;
                InvalidMask.color = color;

                InvalidMask.gameObject.SetActive(set);
            }
        }

        public void SetButtonType(EButtonType type)
        {
            if (ButtonScript != null)
            {
                ButtonScript.SetButtonType(type);
            }
        }

    }
}
