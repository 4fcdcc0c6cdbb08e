/*
 * Fills one item-box row from an ItemBoxItemViewModel: the use button, the held count, the name,
 * the icon and an optional limit text. SetItemData keeps the model in BaseData and applies each
 * part through small setters that skip unassigned UI fields. When the looked-up icon is the
 * default one, the model's type is reset to None so the detail window works from the same reduced
 * data as the row.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{

	public class ItemBoxListIcon : EngineBehaviour
	{

		// アイテム名
		public Text ItemName;
		// アイテム所持数ルート
		public GameObject ItemNumRoot;
		// アイテム所持数
		public Text ItemNum;
		// アイテム画像
		public Image ItemImage;
		// 使用ボタン
		public GameObject UseButton;
		// 制限ルート
		public GameObject ItemLimitRoot;
		// 制限テキスト
		public Text ItemLimitText;


		// アイテムデータ
		public ItemBoxItemViewModel BaseData { get; private set; }


		//--------------------------------
		// パブリック 
		//--------------------------------

		// [アイテムデータ設定]
		public void SetItemData( ItemBoxItemViewModel itemData )
		{
			BaseData = itemData;

			// 使用ボタンを設定する
			SetUseButton( itemData.CanUseItem );

			// 所持数を設定する
			SetItemNum( itemData.ItemNum, itemData.ItemNumText );

			// 名称を設定する
			SetItemName(itemData);
			
			// アイコンを設定する
			// ※アイコンからタイプを出す場合なので注意
			var spr = GetIconSprite( itemData.ItemType, itemData.ItemId, itemData.Param );
			SetItemImage( spr );
			// Runs after SetItemImage, so the default sprite is still shown even though the model
			// type changes.
			if (ResourceManager.IsDefaultIcon(spr))
			{
				// 表示上は画像を取っているのだけど、
				// DetailWindowでは加工前のデータが使われる形なので、
				// ここで加工を統一させる
				BaseData.SetType(Machikoro.MiscItemType.None);
			}

			// 制限数
            if (ItemLimitRoot != null)
            {
                ItemLimitRoot.SetActive(itemData.HasLimit);
            }
            if (itemData.HasLimit)
            {
                // The text is the common text "ItemDataLimit" formatted with the model's
                // ItemLimitText. It is skipped when HasLimit is false.
                string limit = ResourceManager.CommonTextTable.GetFormatText("ItemDataLimit", itemData.ItemLimitText );
                SetItemLimitText( limit );
            }
		}


		// [アイテム画像設定]
        public void SetItemImage(Sprite sprite)
        {
			// A null sprite keeps whatever image is already set.
			if (ItemImage != null && sprite != null)
			{
				ItemImage.sprite = sprite;
			}
		}

		// [アイテム名設定]
		public void SetItemName( ItemBoxItemViewModel itemData ) 
		{
			if( itemData != null )
			{
				ItemName.text = itemData.ItemName;
			}
		}


		// [使用ボタン表示設定]
		void SetUseButton( bool isUseButton )
		{
			if ( UseButton != null )
			{
				UseButton.SetActive( isUseButton );
			}
		}


		// [所持数設定】
		void SetItemNum( int itemNum, string itemNumText )
		{
			// 所持数文字は0の時は非表示にする
			bool isNumZero = itemNum > 0;

			// 所持数が０の場合は全て非表示にする
			if ( ItemNumRoot != null )
			{
				// A count of 0 or less hides the count root and leaves the text unchanged. For
				// example, a count of 3 shows the root and writes ItemNumText rather than the
				// number itself.
				ItemNumRoot.SetActive( isNumZero );
			}

			if ( !isNumZero ) {
				return;
			}

			// 所持数を設定する
			if( ItemNum != null )
			{
				ItemNum.text = itemNumText;
			}
		}


		// [制限テキスト設定]
		void SetItemLimitText( string text )
		{
			if ( ItemLimitText != null )
			{
				ItemLimitText.text = text;
			}
		}


		// [アイコン画像セット]
		// @param		アイテムタイプ
		// @param		識別ＩＤ
		// @param		設定用パラメータ
		// @return		アイコン画像
		Sprite GetIconSprite(Machikoro.MiscItemType itemType, int itemId, int param )
		{
			// The lookup uses only itemId; the type and param don't affect the result.
			return ResourceManager.GetMiscItemIcon(itemId);            
		}
	}

}
