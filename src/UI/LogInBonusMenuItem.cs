/*
 * Renders one day slot of the login bonus window. Awake instantiates a building card view under
 * Card and computes a scale from Card's rect and local scale. SetIconData sets the day number,
 * turns on one type icon and resets the icon animation. SetLogInBonusItem then fills in the
 * content for that type: count visibility, the card view, title rarity marks or an item sprite.
 * Either method may set ItemType to None when a reward can't be shown as its own type.
 */
using UnityEngine;
using UnityEngine.UI;
using Machikoro;
using Machikoro.Model;

namespace UI
{
	public class LogInBonusMenuItem : EngineBehaviour
	{

		/// <summary>
		/// Values are indexes into ItemTypeIcon. SetIconType turns on only the child whose index
		/// equals the chosen value, so Invalid would turn on none.
		/// </summary>
		public enum ItemIconIndex
		{
			Invalid = -1,
			Gold    =  0,
			Diamond =  1,
			Ticket  =  2,
			Card    =  3,
			Item    =  4,

			PlayerTitle = 5,
		}

		/// <summary>アイコンの日付</summary>
		public GameObject[] DayNumString;
		/// <summary>アイコン数字（２桁）</summary>
		public Image[] DayNum_TwoStr;
		/// <summary>アイコン数字（１桁）</summary>
		public Image DayNum_OneStr;
		/// <summary>数字画像</summary>
		public Sprite[] NumImage;
		/// <summary>アイテム数</summary>
		public Image[] ItemNumImage;
		/// <summary>種類アイコン（ゴールド、ダイヤ、ターンダイス、建物、アイテム、称号）</summary>
		public GameObject[] ItemTypeIcon;
		/// <summary>アイコンアニメーション</summary>
		public Animator IconAnimation;
		/// <summary>アイテム数</summary>
		public ImageFontValueRoot ItemNumber;
		
		public GameObject Card;
		public GameObject BuildingListPrefab;
		public GameObject ItemNumActive;
		/// <summary>称号UI表示ルート</summary>
		public GameObject TitleRoot;
		/// <summary>称号レアリティ表示Icon </summary>
		public GameObject[] TitleRarityList;
		/// <summary>ゲーム内で使用する画像</summary>
		public Image ItemImage;

		private BuildingListButtonRoot cardButtonRoot;
		private ItemType itemType;
		private int itemNum;
		private int cardId;
		private Vector2 buildingCardSize;

		private static readonly int AnimationNameHash_TomorrowReward = Animator.StringToHash("Base Layer.TomorrowReward");
		private static readonly int AnimationNameHash_TomorrowRewardIn = Animator.StringToHash("Base Layer.TomorrowRewardIn");
		private static readonly int AnimationNameHash_Normal1 = Animator.StringToHash("Base Layer.Normal1");
		public int ItemId{ get; private set;}
		public int ItemNum{ get; private set;}
		
		public ItemType ItemType{ get; private set;}

		// 呼ばないで
		public LogInBonusMenuItem(ItemType itemType, int itemNum, int param, bool check, int BGChangeCheck)
		{
			SetLogInBonusItem(itemType, itemNum, param);
		}
		
		void Awake ()
		{
			GameObject prefab = InstantiatePrefab(BuildingListPrefab, Card, false);
			cardButtonRoot = prefab.GetComponentInChildren<BuildingListButtonRoot>();
			cardButtonRoot.SetButtonActive(true);
			
			// Card's local scale divided by 100, times its rect size, gives the scale later
			// applied to the card view. Example: a 200 by 300 rect at local scale 1 gives (2, 3).
			Vector2 adjustSize = new Vector2(Card.transform.localScale.x / 100, Card.transform.localScale.y / 100);
			Rect rect = Card.GetComponent<RectTransform>().rect;
			buildingCardSize = new Vector2(rect.width * adjustSize.x, rect.height * adjustSize.y);
		}
		
		void Start()
		{
		}
		
		void Update()
		{
		}

		public void SetIconData(ItemViewModel setData,int iconNumber,bool isStamp)
		{
			ItemId = setData.ItemId;
			ItemNum = setData.ItemNum;
			ItemType = setData.ItemType;
			SetIconNumber(iconNumber);
			SetIconType(setData.ItemType);
			SetStampState(isStamp);
			ItemNumber.SetValue(setData.ItemNum, 0.0f);
		}

		public void NextGetItemMarkAnim()
		{
			IconAnimation.Play(AnimationNameHash_TomorrowReward);
		}

		public void NextGetItemMarkAnimStart()
		{
			IconAnimation.Play(AnimationNameHash_TomorrowRewardIn);
		}

		public bool IsStartAnimation()
		{
			if(IconAnimation == null)
			{
				return false;
			}
			return IconAnimation.GetCurrentAnimatorStateInfo(0).fullPathHash == AnimationNameHash_TomorrowRewardIn;
		}

		public void SetStampState(bool isStamp)
		{
			// CheckBonusItemsList calls SetIconData before SetNextGetItemMark, so a marker started
			// afterwards replaces this Normal1 state.
			IconAnimation.Play(AnimationNameHash_Normal1);
		}

		/// <summary>
		/// Icons the number.
		/// </summary>
		/// <param name="iconNumber">Icon number.</param>
		private void SetIconNumber(int iconNumber)
		{
			// Both digit groups are hidden first and then one is turned on. Slot 9 uses the second
			// group with no sprite change. Other slots show NumImage[iconNumber + 1], so slot 0
			// shows sprite 1, and slot 8 needs NumImage to have at least 10 entries.
			for (int index = 0 ; index < 2 ;index++)
			{
				DayNumString[index].SetActive(false);
			}
			
			if(iconNumber == 9)
			{
				DayNumString[1].SetActive(true);
			}else
			{
				DayNumString[0].SetActive(true);
				DayNum_OneStr.sprite = NumImage[iconNumber + 1];
			}
		}
		/// <summary>
		/// アイコンの種類をセットする
		/// </summary>
		/// <param name="itemType">Item type.</param>
		private void SetIconType(ItemType itemType)
		{
			ItemIconIndex index = ItemIconIndex.Invalid;
			switch(itemType)
			{
			case ItemType.Gold:
				index = ItemIconIndex.Gold;
				break;
			case ItemType.Diamond:
				index = ItemIconIndex.Diamond;
				break;
			case ItemType.Ticket:
				index = ItemIconIndex.Ticket;
				break;
			case ItemType.Card:
				index = ItemIconIndex.Card;
				break;
			case ItemType.Flag:
				// ItemId here is the value SetIconData stored just before. Only a flag found in
				// the database with PlayerTitle type gets the title icon; any other flag shows the
				// generic item icon and becomes None.
				FlagData flagData = ResourceManager.FlagDatabase.GetData(ItemId);
				if (flagData != null && flagData.Type == FlagType.PlayerTitle)
				{
					index = ItemIconIndex.PlayerTitle;
				}
				else
				{
					index = ItemIconIndex.Item;
					ItemType = ItemType.None;
				}
				break;
				case ItemType.Item:
				index = ItemIconIndex.Item;
				break;
			default:
				index = ItemIconIndex.Item;
				ItemType = ItemType.None;
				break;
			}
			
			for(int count = 0;count < Utils.SafeLength(ItemTypeIcon);count++){
				bool isActive = (int)index == count;
				ItemTypeIcon[count].SetActive(isActive);
			}
		}

		public void SetLogInBonusItem(ItemType itemType, int itemNum,int itemId)
		{
			ItemId = itemId;
			ItemNum = itemNum;
			ItemType = itemType;
			this.itemType = itemType;
			this.itemNum = itemNum;
			cardId = itemId;



			switch (itemType)
			{
			case ItemType.Diamond:
			case ItemType.Gold:
				// The count display appears only for amounts above 1, so a single reward shows
				// just its icon.
				ItemNumActive.SetActive((itemNum > 1));
				break;
				
			case ItemType.Ticket:
				ItemNumActive.SetActive((itemNum > 1));
				break;
				
			case ItemType.Card:
				var card = new CardViewModel( new CardModel() { card_id = itemId });
				if (card != null)
				{
					cardButtonRoot.SetCardListItem(new CardListItem(card));
					cardButtonRoot.SetButtonActive(true);
					cardButtonRoot.SetVisibleInfomation(ECardViewInfo.Rarity);
					// The card view takes the size computed in Awake as its local scale.
					cardButtonRoot.transform.localScale = buildingCardSize;
					cardButtonRoot.GetComponentInChildren<ButtonBase>().ButtonType = EButtonType.Button_Type_Normal;
				}
				else
				{
					// カード情報が見つからない場合
				}
				ItemNumActive.SetActive((itemNum > 1));
				break;
			case ItemType.Flag:
				// GetData's result may be null, as in SetIconType; then no title data is looked up.
				FlagData flagData = ResourceManager.FlagDatabase.GetData(itemId);
				// When there is no flag entry, typeId stays 0 and titleData stays null, so rarity
				// remains None.
				int typeId = flagData != null ? FlagTypeUtils.FlagIdToId(flagData.Type, itemId) : 0;
				PlayerTitleData titleData = flagData != null ? ResourceManager.PlayerTitleDatabase.GetPlayerTitleData(typeId) : null;
				PlayerTitleRarityType rarity = PlayerTitleRarityType.None;
				if (titleData != null)
				{
					rarity = titleData.RarityType;
				}
				for (int count = 0; count < TitleRarityList.Length; count++)
				{
					if (TitleRarityList[count] == null)
					{
						continue;
					}
					// The mark at index count is shown when the rarity value equals count + 1, so
					// rarity 1 lights mark 0; a rarity with no matching index lights no mark.
					TitleRarityList[count].SetActive(count + 1 == (int)rarity);
				}
				break;

			case ItemType.Item:
				if(ItemImage != null){
					ItemImage.sprite = ResourceManager.GetMiscItemIcon(itemId);
					// When ResourceManager.IsDefaultIcon reports overrideSprite as the default
					// icon, the reward is shown but its ItemType becomes None.
					if (ResourceManager.IsDefaultIcon(ItemImage.overrideSprite)) {
						ItemType = ItemType.None;
					}
				}

				ItemNumActive.SetActive((itemNum > 1));
				break;
				default:
				// Unknown types get the icon for id -1; ItemType becomes None only when ItemImage
				// is assigned.
				if(ItemImage != null){
					ItemImage.sprite = ResourceManager.GetMiscItemIcon(-1);
					ItemType = ItemType.None;
				}
				ItemNumActive.SetActive((itemNum > 1));
				break;
			}
		}




		public bool GetCheck()
		{
			return false;
		}
		public void AnimeteGetStamp()
		{
		}
	}
}
