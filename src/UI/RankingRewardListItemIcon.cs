/*
 * Shows one reward item as an icon: a currency icon with an amount, a building card, a player
 * title with rarity, or a fallback icon. Awake instantiates the card prefab and works out the card
 * scale once. SetImage then clears every part and turns on only those that fit the item type.
 * ShowMenu and HideMenu toggle the whole object.
 */
using UnityEngine;
using Machikoro;
using Machikoro.Model;

namespace UI
{
    public class RankingRewardListItemIcon : EngineBehaviour
    {
        public GameObject DiamondIcon;
        public GameObject GoldIcon;
        public GameObject TicketIcon;
        public GameObject Card;
        public GameObject Number;
        public ImageFontValueRoot NumberSet;
        public GameObject PlayerTitleRoot;
        public GameObject[] PlayerTitleList;
        public GameObject BuildingListPrefab;
        private BuildingListButtonRoot CardButtonRoot;
        private Vector2 BuildingCardSize;
        public GameObject DefaultIcon;
        
        /// <summary>
        /// アイテムの情報
        /// </summary>
        public ItemModelEx ItemData { get; private set; }


        public void Awake()
        {
            var card = EngineBehaviour.InstantiatePrefab(BuildingListPrefab, Card, false);
            CardButtonRoot = card.GetComponentInChildren<BuildingListButtonRoot>();
            CardButtonRoot.SetButtonActive(true);

            // Card size is the Card rect scaled by a hundredth of its localScale: a 200 by 300
            // rect at scale 1 gives (2, 3), which SetCardIcon later applies as the card's scale.
            var CardPosition = new Vector2(Card.transform.localScale.x / 100f, Card.transform.localScale.y / 100f);
            var rect = Card.GetComponent<RectTransform>().rect;
            BuildingCardSize = new Vector2(rect.width * CardPosition.x, rect.height * CardPosition.y);
        }

        /// <summary>
        /// メニューを閉じる
        /// </summary>
        public void HideMenu()
        {
            gameObject.SetActive(false);
        }

        public void ShowMenu()
        {
            gameObject.SetActive(true);
        }
        
        public void SetImage(ItemModelEx itemData)
        {
            ItemData = itemData;
            // ItemIconReset does not touch DefaultIcon, so on the null return below it keeps
            // whatever state the previous item left.
            ItemIconReset();
            if (itemData == null)
            {
                return;
            }
            bool isDefault = false;
            switch (itemData.item_type)
            {
                case ItemType.Diamond:
                    DiamondIcon.SetActive(true);
                    Number.SetActive(true);
                    // The three currency types share one layout: their icon plus Number showing
                    // itemData.num.
                    NumberSet.SetValue(itemData.num, 0);
                    break;
                case ItemType.Gold:
                    GoldIcon.SetActive(true);
                    Number.SetActive(true);
                    NumberSet.SetValue(itemData.num, 0);
                    break;
                case ItemType.Ticket:
                    TicketIcon.SetActive(true);
                    Number.SetActive(true);
                    NumberSet.SetValue(itemData.num, 0);
                    break;
				case ItemType.Card:
					Card.SetActive(true);
                    SetCardIcon(itemData); 
					break;
				case ItemType.Flag:
					// フラグリストより称号取得
					var id = itemData.id;
					FlagData flagData = ResourceManager.FlagDatabase.GetData(id);
					// Only flags of PlayerTitle type are shown; a missing flag or any other flag
					// type falls back to DefaultIcon.
					if (flagData != null &&
						flagData.Type == FlagType.PlayerTitle)
					{
						int playerTitleID = FlagTypeUtils.FlagIdToId( flagData.Type, id );
						PlayerTitleData playerTitle = ResourceManager.PlayerTitleDatabase.GetPlayerTitleData(playerTitleID);
						// A PlayerTitle flag whose title data is missing hides the title root
						// without setting the fallback, so the icon shows none of its parts.
						bool isVisible = (playerTitle != null);
						if( PlayerTitleRoot != null )   PlayerTitleRoot.SetActive(isVisible);
						if( isVisible && PlayerTitleList != null )
						{
							for (int i = 0; i < PlayerTitleList.Length; i++)
							{
								// Element i is shown when i + 1 equals the rarity value: rarity 3
								// shows only PlayerTitleList[2].
								PlayerTitleList[i].SetActive((i + 1) == ((int)playerTitle.RarityType));
							}
						}
					}
					else
					{
						// フラグ取得失敗
						isDefault = true;
					}
					break;

                default:
                    isDefault = true;
                    break;
            }

            // Set for every non-null item, so a previous fallback is cleared when a known type
            // follows.
            DefaultIcon.SetActive(isDefault);
		}

		private void ItemIconReset()
		{
            // Turns off every part SetImage may enable, except DefaultIcon, which SetImage sets
            // itself.
            if( DiamondIcon != null ) DiamondIcon.SetActive(false);
			if( GoldIcon != null ) GoldIcon.SetActive(false);
			if( TicketIcon != null ) TicketIcon.SetActive(false);
			if( Card != null ) Card.SetActive(false);
			if( Number != null ) Number.SetActive(false);
			if( PlayerTitleRoot != null ) PlayerTitleRoot.SetActive(false);

			if( PlayerTitleList != null )
			{
				for( int i = 0; i < PlayerTitleList.Length; i++ )
				{
					PlayerTitleList[i].SetActive(false);
				}
			}

		}

        private void SetCardIcon(ItemModelEx data)
        {
            // Only card_id is filled in. The card view built from it shows rarity, uses the normal
            // button type and takes the scale computed in Awake.
            var viewData = new Machikoro.Model.CardModel() { card_id = data.id };
            var cardViewModel = new Machikoro.CardViewModel(viewData);

            if (cardViewModel != null)
            {
                CardButtonRoot.SetCardListItem(new Machikoro.CardListItem(cardViewModel));
                CardButtonRoot.SetButtonActive(true);
                CardButtonRoot.SetVisibleInfomation(ECardViewInfo.Rarity);
                CardButtonRoot.transform.localScale = BuildingCardSize;
                CardButtonRoot.GetComponentInChildren<ButtonBase>().ButtonType = EButtonType.Button_Type_Normal;
            }
        }
    }
}
