/*
 * Horizontal scrolling list of gacha products on the gacha screen, rebuilt from a product list
 * each time Setup is called. Setup stores the products and the resource manager, then
 * ResetGachaList resizes the list, redraws the rows from the top and scrolls the selected product
 * to the center. Each redraw looks up a product's button images by GachaId and marks the row whose
 * id equals SelectGachaId.
 */
using UnityEngine;

using System.Collections.Generic;
using Machikoro;

namespace UI
{
	/// <summary>
	/// ガチャ画面でスクロールするリスト
	/// 他リストと異なり、ガチャ画面が開かれるたびに要素が再構成される
	/// </summary>
	public class GachaShopGachaList : BasicListSide
	{
		// ボタンスクリプトリスト
		GachaMenuListButtonRoot[] buttonScriptList = null;

		// ガチャ情報を要素とするリスト
		List<GachaProductViewModel> viewModelList;

		GachaResourceManager resourceManager;

		/// <summary>
		/// Id of the highlighted product; rows read it only when UpdateObjects redraws them.
		/// </summary>
		public int SelectGachaId { get; private set; }

		public void UpdateSelectGachaId(int selectGachaId)
		{
			SelectGachaId = selectGachaId;
		}

		#region button setup method

		//setup method
		/// <summary>
		/// Setup the specified viewModelList and resourceManager.
		/// </summary>
		/// <param name="viewModelList">List.</param>
		/// <param name="resourceManager">Resource manager.</param>
		/// <param name="selectGachaId">Selected gacha id.</param>
		public void Setup(List<GachaProductViewModel> viewModelList, GachaResourceManager resourceManager, int selectGachaId)
		{
			this.viewModelList = viewModelList;
			this.resourceManager = resourceManager;
			ResetGachaList(selectGachaId);
		}

		/// <summary>
		/// ガチャ情報から表示を更新する
		/// </summary>
		public void ResetGachaList(int selectGachaId)
		{
			if (viewModelList == null)
			{
				return;
			}

			int datCount = viewModelList.Count;
			ResetList(datCount);
			UpdateSelectGachaId(selectGachaId);
			UpdateObjects(0);

			// Finds the first product with the selected id; if none matches, the scroll position
			// is left as ResetList set it.
			int index = -1;
			for (int i = 0; i < viewModelList.Count; ++i)
			{
				if (viewModelList[i].GachaId == SelectGachaId)
				{
					index = i;
					break;
				}
			}
			if (index >= 0)
			{
				SetScrollRate(GetScrollRateFromIndex(index, SCROLL_TARGET_POSITION.CENTER));
			}

		}

		protected override void Awake ()
		{
			base.Awake ();
			// スクリプトリスト準備
			buttonScriptList = new GachaMenuListButtonRoot[objectList.Length];
			for (int i = 0; i < buttonScriptList.Length; ++i)
			{
				// The true argument makes the search include inactive children, since a slot's
				// button may be hidden.
				buttonScriptList[i] = objectList[i].GetComponentInChildren<GachaMenuListButtonRoot> (true);
			}

			// 位置決めに必要な情報
			float size = (float)this.transRect.rect.width;

			ScrollMarginLength = size * 0.05f;

			RegisterButtons (gameObject);
		}

		#endregion

		protected override void UpdateObjects (int topIndex)
		{
			if (viewModelList == null || resourceManager == null)
			{
				return;
			}
			int i = 0;

			for (int index = topIndex, max = topIndex + objectList.Length; index < max; ++index)
			{
				// A slot without a button script is skipped and keeps whatever active state it
				// had.
				if (buttonScriptList[i] == null)
				{
					i++;
					continue;
				}
				// With 5 slots, topIndex 4 and 7 products, slots 0 to 2 show products 4 to 6, and
				// slots 3 and 4 are hidden.
				if (index >= ObjectListNum) 
				{
					objectList[i].SetActive(false);
					i++;
					continue;
				}
				objectList[i].SetActive(true);
				GachaMenuListButtonRoot buttonScript = buttonScriptList[i];
				int number = viewModelList [index].GachaId;
				Sprite spriteBase = null;
				Sprite spriteIcon = null;
				var materialData = resourceManager.GetMaterialData(number);
				// Missing material data leaves both sprites null instead of skipping the row.
				if(materialData != null)
				{
					spriteBase = materialData.TopButtonBaseImage;
					spriteIcon = materialData.TopButtonIconImage;
				}
				buttonScript.SetInfo(number, spriteBase, spriteIcon);
				buttonScript.SetStartSelectMode(number == SelectGachaId);
				i++;
			}
		}
	}
}
