/*
 * Shows one mission reward as a currency icon, card, player title, item icon or fallback icon,
 * with an optional count. Awake creates a card view from CardPrefab under CardRoot. SetRewardType
 * then records the reward and turns on only the matching visuals. Tapping the card opens the
 * building detail window when the pressed button carries a GachaResult.
 */
using UnityEngine;
using Machikoro;
using UI;
using UnityEngine.UI;

namespace UI
{
	public class MissionListReward : EngineBehaviour
	{
        /// <summary>
        /// Number of reward slots a mission row fills; MissionListButtonRoot reads it.
        /// </summary>
        public static int kMaxRewardCount = 3;

		public GameObject IconDiamond;
		public GameObject IconCoin;
        public GameObject IconTicket;
        public GameObject CardRoot;
        public GameObject CardPrefab;
        public GameObject TitleRoot;
        public GameObject[] TitleRarityList;
        public GameObject ItemRoot;
        public Image Item;
        public Vector3 CardScale = new Vector3( 0.75f, 0.75f, 1.0f );

		public Text RewardText;

	    private BuildingListButtonRoot CardButtonRoot;

	    public ItemType ItemType { get; private set; }
		public int TitleId       { get; private set; }
	    public int ItemId        { get; private set; }
		public int ItemNum       { get; private set; }

	    void Awake()
        {
            RegisterButtons( gameObject );

            // The card view is created once here and then shown or hidden by SetCardActive, not
            // recreated for each reward.
            var cardObject = InstantiatePrefab( CardPrefab, CardRoot );
            CardButtonRoot = cardObject.GetComponentInChildren<BuildingListButtonRoot>();

	        var buttonList = cardObject.GetComponentsInChildren<ButtonBase>( true );

            // Takes the first ButtonBase found, including inactive ones, so the prefab needs at
            // least one.
            var button = buttonList[0];

	        button.ButtonType = EButtonType.Button_Type_Normal;

            cardObject.transform.localScale = CardScale;
        }

		public void SetActive( bool isActive )
		{
			gameObject.SetActive( isActive );
		}

		public void SetText(string text)
		{
            if (RewardText != null)
            {
                RewardText.text = text;
            }
		}

        public void SetRewardType( ItemType type, int itemId, int itemNum )
        {
            ItemType = type;
            TitleId = 0;
            ItemId = itemId;
            ItemNum = itemNum;

            // Set Num
            if (RewardText != null)
            {
                // The count appears only for more than one unit; a single reward shows just its
                // icon.
                RewardText.gameObject.SetActive( itemNum > 1 );
            }

            // Switch Flags

            bool isDiamond = ( type == ItemType.Diamond );
            bool isCoin    = ( type == ItemType.Gold );
            bool isTicket  = ( type == ItemType.Ticket );
            // A card reward with id 0 is not treated as a card and ends up with the fallback icon.
            bool isCard    = ( type == ItemType.Card ) && ( itemId != 0 );
            bool isItem    = ( type == ItemType.Item );
            bool isPassport = ( type == ItemType.Passport );

            bool isTitle = false;
            bool isNoData = false;

            // A flag reward counts as a title only when the flag exists and its converted id has a
            // player title entry. In that case TitleId holds the converted id; otherwise TitleId
            // stays 0 and the fallback icon is used.
            if( type == ItemType.Flag )
            {
                var flagId = itemId;

                var flagData = ResourceManager.FlagDatabase.GetData( flagId );

                var newId = ( flagData != null ) ? FlagTypeUtils.FlagIdToId( flagData.Type, flagId ) : 0;

                var titleData = ( flagData != null ) ? ResourceManager.PlayerTitleDatabase.GetPlayerTitleData( newId ) : null;

                if( titleData != null )
                {
                    isTitle = true;
                    TitleId = newId;
                }
            }

            // Switch Flags

            if( IconDiamond != null )
            {
                IconDiamond.SetActive( isDiamond );
            }

            if( IconCoin != null )
            {
                IconCoin.SetActive( isCoin );
            }
            
            if( IconTicket != null )
            {
                IconTicket.SetActive( isTicket );
            }

            SetCardActive( isCard );

            if( isCard )
            {
                SetCardId( itemId );
            }

            if ( TitleRoot != null )
            {
                TitleRoot.SetActive( isTitle );
            }
            
            if( isTitle && TitleRarityList != null )
            {
                var titleData = ResourceManager.PlayerTitleDatabase.GetPlayerTitleData( TitleId );
                var raritytype = titleData.RarityType;


                var typeLength = TitleRarityList.Length;

                for( var index = 0; index < typeLength; ++index )
                {
                    if( TitleRarityList[index] == null )
                    {
                        continue;
                    }

                    // Each list entry matches the rarity value one higher than its index, so a
                    // title of rarity 3 lights entry 2 and hides all the others.
                    TitleRarityList[index].SetActive( isTitle && ( ( index + 1 ) == (int)raritytype ) );
                }
            }


            if( ItemRoot != null )
            {
                ItemRoot.SetActive( isItem || isPassport );
            }

            if( Item != null )
            {
                if (isItem)
                {
                    // Item
                    Item.overrideSprite = ResourceManager.GetMiscItemIcon( itemId );

                    // When the item only has the default icon, the ItemType property is set to
                    // None so readers see no valid item; the icon itself stays.
                    if (ResourceManager.IsDefaultIcon( Item.overrideSprite ))
                    {
                        ItemType = ItemType.None;
                    }
                }
                else if (isPassport)
                {
                    Item.overrideSprite = ResourceManager.GetPassportIconSprite();
                }
            }

            // For other types, ItemRoot doubles as the fallback. It shows the icon for id -1 only
            // when no other visual matched, for example for an unknown type or a flag without a
            // title.
            if( !isItem && !isPassport )
            {
                if( Item != null )
                {
                    isNoData = !( isDiamond || isCoin || isCoin || isTicket || isCard || isPassport || isTitle );
                    ItemRoot.SetActive( isNoData );

                    if( isNoData )
                    {
                        Item.overrideSprite = ResourceManager.GetMiscItemIcon( -1 );
                    }
                }
            }
        }

        private void SetCardActive( bool isActive )
        {
            if (CardButtonRoot != null)
            {
                CardButtonRoot.gameObject.SetActive( isActive );
            }
        }

        private void SetCardId(int cardId)
        {
	        if ( CardButtonRoot != null )
            {
                // Wraps cardId in a CardListItem for the shared card view, which then shows its
                // rarity information.
                var listItem = new CardListItem( 0, cardId, 1 );

                CardButtonRoot.SetButtonActive( true );
	            CardButtonRoot.SetCardListItem( listItem );
                CardButtonRoot.SetVisibleInfomation( ECardViewInfo.Rarity );
            }
        }



        /// <summary>
        /// Building_Type presses return true even when no GachaResult is found; any other button
        /// goes to the base handler.
        /// </summary>
        public override bool ButtonClicked(ButtonBase buttonPressed)
        {
            if ( EButtonID.Building_Type == buttonPressed.ButtonID )
            {
                var gachaResult = buttonPressed.GetComponent<GachaResult>();
                        
                if( gachaResult != null )
                {
                    var buildingWindow = EngineSingleton<UIManager>.Instance.GetBuildingWindow();
                    buildingWindow.ShowMenu( UI.CardDetailBase.SoundMode.Anytime );
                    buildingWindow.SetCard( gachaResult.CardData , gachaResult.IsNewCard );
                }

	            return true;
            }

	        return base.ButtonClicked(buttonPressed);
        }
	}
}
