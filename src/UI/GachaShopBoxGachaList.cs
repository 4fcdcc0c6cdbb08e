/*
 * Scrolling list of box-gacha items built on BasicList. Setup stores the item array, Reset sizes
 * the list to that array and draws from the top, and UpdateObjects fills each pooled row object
 * with the item at its position.
 */
using System.Collections.Generic;
using Machikoro;

namespace UI
{
	public class GachaShopBoxGachaList : BasicList
	{
		//ボタンスクリプトリスト
		GachaBoxDetailIconRoot[] buttonScriptList = null;

		//入力されたリスト
		List<GachaBoxDetailIconRoot> ButtonList;
		BoxGachaListRoot.BoxGachaItemList[] GachaList;

		#region button setup method

		//setup method
		/// <summary>
		/// Setup the specified List.
		/// </summary>
		/// <param name="List">List.</param>
		public void Setup(BoxGachaListRoot.BoxGachaItemList[] List)
		{
			GachaList = List;
		}

		/// <summary>
		/// リスト全体リセット
		/// </summary>
		public void Reset()
		{
			if (GachaList == null)
			{
				return;
			}

			int datCount = GachaList.Length;
			ResetList(datCount);
			UpdateObjects(0);
		}

		/// <summary>
		/// 要素数の取得
		/// </summary>
		/// <returns>要素数</returns>
		public int GetCount()
		{
			return ObjectListNum;
		}

		/// <summary>
		/// 表示/非表示設定
		/// </summary>
		/// <param name="visible"></param>
		public void SetVisible(bool visible)
		{
			gameObject.SetActive(visible);
		}

		protected override void Awake ()
		{
			base.Awake ();
			// スクリプトリスト準備
			buttonScriptList = new GachaBoxDetailIconRoot[objectList.Length];
			for (int i = 0; i < buttonScriptList.Length; ++i)
			{
				// Stores the icon script found under each pooled object, one per slot, in the same
				// order as objectList.
				buttonScriptList[i] = objectList [i].GetComponentInChildren<GachaBoxDetailIconRoot> ();
			}

			// 位置決めに必要な情報
			float size = (float)this.transRect.rect.width;

			// The scroll margin is 5% of the list width, e.g. 30 for a width of 600.
			ScrollMarginLength = size * 0.05f;
		}

		#endregion

		/// <summary>
		/// Maps pooled slot i to item topIndex + i. Every slot is hidden first and shown again only
		/// when its index is within both ObjectListNum and the item array.
		/// </summary>
		protected override void UpdateObjects (int topIndex)
		{
			if (GachaList == null) 
			{
				return;
			}
			int i = 0;
			for (int index = topIndex; index < topIndex + buttonScriptList.Length; ++index) 
			{				
				if (i >= objectList.Length)
				{
					return;
				}
				objectList [i].SetActive (false);
				// With 5 slots, topIndex 3 and 6 items, slots 0 to 2 show items 3 to 5, and slots
				// 3 and 4 stay hidden.
				if (index >= ObjectListNum || GachaList.Length <= index) 
				{
					i++;
					continue;
				}
				GachaBoxDetailIconRoot ButtonScript = buttonScriptList [i];
				objectList [i].SetActive (true);
				ButtonScript.SetInfo (GachaList[index]);
				++i;
			}
		}
	}
}
