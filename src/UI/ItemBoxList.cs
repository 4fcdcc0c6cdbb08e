/*
 * Shows a scrolling list of item entries by reusing the fixed set of row objects from BasicList.
 * UpdateList stores the items, resizes the list and redraws from index 0, and UpdateObjects fills
 * each row from the item at its offset. ItemBoxItemViewModel holds one row's data.
 */
namespace UI
{
	using UnityEngine;
	using System.Collections.Generic;
	using Machikoro;

	public class ItemBoxList : BasicList
	{
		/// <summary>
		/// アイテム使用の際に表示領域外のクリックをブロックする必要があるため、親のCanvasGroupを触る必要がある
		/// </summary>
		public CanvasGroup ParentCanvasGroupComponent;

		private List<ItemBoxItemViewModel> ItemList;
		private ItemBoxListIcon[] ButtonList;
		
		public void UpdateList( List<ItemBoxItemViewModel> itemList ){
			
			//スクロール位置だけ保存しておく
			float scroll = GetScrollRate();

			ItemList = itemList;

			int count = Utils.SafeCount(ItemList);
			ResetList( count );
			UpdateObjects(0);

			SetScrollRate( scroll );

		}

		protected override void Awake()
		{
			base.Awake ();

			// Caches one icon per pooled row, matched to objectList by index.
			ButtonList = new ItemBoxListIcon[objectList.Length];

			for(int i = 0 ; i < ButtonList.Length ; i ++){
				ButtonList[i] = objectList[i].GetComponentInChildren<ItemBoxListIcon>();
			}

			RegisterButtons(gameObject);
		}


		protected override void UpdateObjects( int topIndex ){
			int listCount = Utils.SafeCount(ItemList);

			for( int i = 0 ; i < objectList.Length ; i ++ ){
				int index = topIndex + i; 
				// Row i shows item topIndex + i: with 10 items, 6 rows and topIndex 7, rows 0 to 2
				// show items 7 to 9 and rows 3 to 5 are hidden.
				bool isActive = index < listCount;
				objectList[i].SetActive( isActive );

				if( isActive ){

					var listItem = ButtonList[i];
					var item = ItemList[index];
					listItem.SetItemData( item );
				}
			}
		}

	}


	public class ItemBoxItemViewModel
	{
		public int ItemId { get; private set; }
		public MiscItemType ItemType { get; private set; }
		public string ItemName { get; private set; }
		public int ItemNum { get; private set; }
		public string ItemNumText { get; private set; }
		public Sprite ItemImageSprite { get; private set; }
		public bool HasLimit { get; private set; }
		public string ItemLimitText { get; private set; }
		public bool CanUseItem { get; private set; }
		public int Param { get; private set; }

		public void Setup(
			int itemId, 
			MiscItemType type, 
			string itemName, 
			int itemNum, 
			string itemNumText,
			string limitText,
			bool isUseButton,
			int param )
		{
			ItemId = itemId;
			ItemType = type;
			ItemName = itemName;
			ItemNum = itemNum;
			ItemNumText = itemNumText;
			// Any non-null limit text, even an empty one, counts as a limit.
			HasLimit = (limitText != null)? true : false;
			ItemLimitText = limitText;
			CanUseItem = isUseButton;
			Param = param;
		}

		public void SetType(MiscItemType type)
		{
			ItemType = type;
		}
	}
}
