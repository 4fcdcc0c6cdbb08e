/*
 * Displays one gacha reward inside a capsule: a building card, coins, diamonds, tickets, a player
 * title or a misc item. Each Set method records the ItemType and any amount, clears every reward
 * view through HideAll, and then enables only the matching view. ShowGacha activates the object
 * and plays the idle capsule animation. OpenGacha then plays the open animation and the sounds
 * and, when asked, adds coins or diamonds on the global status bar. EnableTouch and ButtonClicked
 * send taps either to the building detail window or to the reward button, depending on ItemType.
 */
using Machikoro;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class GachaResult : EngineInitializeBehaviour
    {
        public Animator GachaAnimation;
        public Image CapsuleImage;
        public GameObject BuildingIconPrefab;
        public GameObject BuildingIconRoot;
        /// <summary>
        /// Card icon created in Awake; it stays null when BuildingIconPrefab is unassigned, yet
        /// ShowGacha uses it whenever a card is set.
        /// </summary>
        BuildingIconBase iconBase;

        public GameObject CoinRoot;
        public GameObject DiamondRoot;
        public GameObject TicketRoot;
        public ImageFontValueRoot CountRoot;
        public PlayerTitleGetIcon TitleRoot;
        public GameObject RaidRoot;
        public Image RaidImage;

        public RarityLabel RarityImage;
        public GameObject NewIcon;

        public ButtonBase BuildingButton;
        public ButtonBase RewardButton;

        public Sprite[] RaritySprite;

        CardViewModel card;
        /// <summary>
        /// Set by ShowGacha and cleared by HideGacha, so Initialize can tell whether this result is
        /// already on screen.
        /// </summary>
        bool isShowing = false;
        bool isNewCard = false;
        /// <summary>
        /// Amount from the last SetCoin, SetDiamond or SetTicket; only OpenGacha reads it, and only
        /// for Gold and Diamond.
        /// </summary>
        int addValue = 0;

        private static readonly int AnimationNameHash_GachaCapsuleIdleCapsule = Animator.StringToHash("Base Layer.GachaCapsuleIdleCapsule");
        private static readonly int AnimationNameHash_GachaCapsuleOpen = Animator.StringToHash("Base Layer.GachaCapsuleOpen");

        public CardViewModel CardData { get { return card; } }
        public bool IsNewCard { get { return isNewCard; } }

        public int ItemId { get; private set; }
        public ItemType ItemType { get; private set; }

        void Awake()
        {
            // アイコン取得
            if (BuildingIconPrefab != (GameObject)null)
            {
                // 生成し親を指定する。
                var icon = InstantiatePrefab(BuildingIconPrefab, BuildingIconRoot, false);
                // Index 0 makes the icon the first child of BuildingIconRoot, so the later
                // siblings draw over it.
                icon.transform.SetSiblingIndex(0);

                iconBase = icon.GetComponentInChildren<BuildingIconBase>(true);
            }
        }

        protected override void Initialize()
        {
            base.Initialize();

            // Initialize may run after ShowGacha has already opened this result; hiding only when
            // nothing is showing keeps it open.
            if ( !isShowing )
            {
                HideGacha();
            }
        }

        public void SetGachaData(CardViewModel card, bool isNew)
        {
            ItemType = ItemType.Card;

            // HideAll resets isNewCard, so it must run before the new flag is stored two lines
            // below.
            HideAll();
            this.card = card;
            this.isNewCard = isNew; 

            BuildingIconRoot.SetActive(true);

            // Highest tier is tested first: LegendPlus and above get sprite 0, Legend 1, Epic 2
            // and anything lower 3, so RaritySprite needs at least four entries; an Epic card
            // fails the first two tests and gets RaritySprite[2].
            if (card.Rarity >= BuildingRank.LegendPlus)
            {
                CapsuleImage.overrideSprite = RaritySprite[0];
            }
            else if (card.Rarity >= BuildingRank.Legend)
            {
                CapsuleImage.overrideSprite = RaritySprite[1];
            }
            else if (card.Rarity >= BuildingRank.Epic)
            {
                CapsuleImage.overrideSprite = RaritySprite[2];
            }
            else
            {
                CapsuleImage.overrideSprite = RaritySprite[3];
            }

            // カードの画像をキャッシュしておく
            ResourceManager.PreLoadBundleWithAsset(card.Bid, false, true);

            RarityImage.SetRarity(card.Rarity);
        }

        // コイン
        public void SetCoin(int value)
        {
            ItemType = ItemType.Gold;

            // addValue is stored before HideAll, which does not touch it, so OpenGacha can still
            // read it.
            addValue = value;
            HideAll();
            CoinRoot.SetActive(true);
            CountRoot.gameObject.SetActive(true);
            CountRoot.SetValue(value, 0);
        }

        // ダイヤ
        public void SetDiamond(int value)
        {
            ItemType = ItemType.Diamond;

            addValue = value;
            HideAll();
            DiamondRoot.SetActive(true);
            CountRoot.gameObject.SetActive(true);
            CountRoot.SetValue(value, 0);        
        }

        public void SetTicket(int value)
        {
            ItemType = ItemType.Ticket;

            addValue = value;
            HideAll();
            TicketRoot.SetActive(true);
            CountRoot.gameObject.SetActive(true);
            CountRoot.SetValue(value, 0);
        }

        public void SetTitle(PlayerTitleData data)
        {
            ItemType = ItemType.Flag;

            HideAll();
            // HideAll has just cleared the title with SetData(null); passing the new data here
            // makes the title the only visible reward.
            TitleRoot.SetData(data);
        }

        // アイテム
        public void SetMiscItem( MiscItemData data )
        {
            ItemType = ItemType.Item;
            // A null item still counts as ItemType.Item, with id 0, and shows no icon.
            ItemId = (data != null) ? data.ItemId : 0;

            HideAll();
            if (data == null)
            {
                return;
            }

            // アイテムのアイコンを読み込む
            Sprite sprite = ResourceManager.GetMiscItemIcon(data.ItemId);
            if (sprite != (Sprite)null)
            {
                RaidRoot.SetActive(true);
                RaidImage.sprite = sprite;
            }

            // 取得したアイコンが全てデフォルト画像なら、アイテム扱いとしない。
            if ( ResourceManager.IsDefaultIcon(sprite) )
            {
                ItemType = ItemType.None;
            }
        }

        /// <summary>
        /// 不明なアイテムで表示する
        /// </summary>
        public void SetUnknownItem()
        {
            // ItemId is reset too, so no id from an earlier misc item remains.
            ItemType = ItemType.None;
            ItemId = 0;

            HideAll();

            // Miscitem ID が、 -1 のアイコンは設定してあります。
            Sprite sprite = ResourceManager.GetMiscItemIcon(-1);
            if (sprite != (Sprite)null)
            {
                RaidRoot.SetActive(true);
                RaidImage.sprite = sprite;
            }
        }

        /// <summary>
        /// Turns every reward view off and clears the new flag and its badge; it leaves card,
        /// addValue, ItemType and ItemId alone, so each caller sets those itself.
        /// </summary>
        void HideAll()
        {
            CountRoot.gameObject.SetActive(false);
            BuildingIconRoot.SetActive(false);

            CoinRoot.SetActive(false);
            DiamondRoot.SetActive(false);
            TicketRoot.SetActive(false);

            TitleRoot.SetData(null);

            RaidRoot.SetActive(false);

            isNewCard = false;
            NewIcon.SetActive(false);
        }

        public void ShowGacha()
        {
            isShowing = true;
            gameObject.SetActive(true);
            // The building icon is filled and the buttons under this object are registered only
            // when a card is set; other rewards show just the capsule.
            if ( card != null )
            {
                var cardListData = new CardListItem(card);
                iconBase.SetVisible(true);
                iconBase.SetCardListItem(cardListData);

                RegisterButtons(gameObject);
            }
            GachaAnimation.Play(AnimationNameHash_GachaCapsuleIdleCapsule);
        }

        // ガチャを開く
        public void OpenGacha(bool addToPlayer)
        {
            GachaAnimation.Play(AnimationNameHash_GachaCapsuleOpen);
            // The NEW badge appears only at opening, from the flag stored by SetGachaData.
            NewIcon.SetActive(isNewCard);

            OpenSound();

            // ステータスバーを取得し，加算表示させる
            PlayerStatusRoot status = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi().PlayerStatus;
            // The status bar may be absent, and addToPlayer false opens the capsule without
            // changing displayed totals; only Gold and Diamond/DiamondCharge reach the bar, while
            // tickets, titles and items fall through the switch.
            if ( status != (PlayerStatusRoot)null && addToPlayer)
            {
                switch (ItemType)
                {
                    case ItemType.Gold:
                        status.AddCoinValue(addValue, 0.5f);
                        break;

                    case ItemType.Diamond:
                    case ItemType.DiamondCharge:
                        status.AddDiamondValue(addValue, 0.5f);
                        break;

                }
            }
        }

        public void EnableTouch( bool set )
        {
            // Card results take taps on BuildingButton and every other type on RewardButton;
            // whichever button is unused has enabled turned off in either case.
            if ( ItemType == ItemType.Card )
            {
                BuildingButton.enabled = set;
                BuildingButton.interactable = set;
                RewardButton.enabled = false;
            }
            else
            {
                RewardButton.enabled = set;
                RewardButton.interactable = set;
                BuildingButton.enabled = false;
            }
        }

        public override bool ButtonClicked(ButtonBase buttonPressed)
        {
            // The card check keeps a building tap from opening an empty window; every other button
            // goes to the base handler.
            if ( buttonPressed.ButtonID == EButtonID.Building_Type && card != null)
            {
                var BuildingWindow = EngineSingleton<UIManager>.Instance.GetBuildingWindow();
                BuildingWindow.SetCard(card, isNew:isNewCard);
                BuildingWindow.ShowMenu(CardDetailBase.SoundMode.Result);

                return true;
            }

            return base.ButtonClicked(buttonPressed);
        }

        public void HideGacha()
        {
            isShowing = false;
            gameObject.SetActive(false);
        }

        void OpenSound()
        {
            // Without a card, one sound plays; with a card, two play: one chosen by card.IsNew and
            // one by rarity.
            if (card == null)
            {
                AudioManager.PlaySystemSound((int)Sound.SeId.SE_06, 1.0f);
            }
            else
            {
                //新規か、非新規かで違う音を鳴らします
                if (card.IsNew)
                {
                    AudioManager.PlaySystemSound((int)Sound.SeId.SE_07, 1.0f);
                }
                else
                {
                    AudioManager.PlaySystemSound((int)Sound.SeId.SE_06, 1.0f);
                }

                // Rarityによって音を鳴らし分けます
                if (card.Rarity < BuildingRank.Epic)
                {
                    AudioManager.PlaySystemSound((int)Sound.SeId.SE_24, 1.0f);
                }
                else if (card.Rarity >= BuildingRank.Epic && card.Rarity <= BuildingRank.Legend)
                {
                    AudioManager.PlaySystemSound((int)Sound.SeId.SE_25, 1.0f);
                }
                else
                {
                    AudioManager.PlaySystemSound((int)Sound.SeId.SE_26, 1.0f);
                }
            }
        }
    }
}
