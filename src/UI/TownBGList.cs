/*
 * Runs the scrolling list of town backgrounds the player can pick, built on BasicList with a small
 * pool of reused row objects. The rows display entries of AvailableTownBgList starting at a top
 * index. MapType holds the chosen map type and is read back from the selected button whenever the
 * list scrolls. SetMapType resets MapType to 0, resizes the list to the available count, and
 * redraws from the top.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using Machikoro;

namespace UI
{
	public class TownBGList : BasicList
	{
		/// <summary>
		/// ゲーム開始用リスト
		/// </summary>

		public SelectButtonGroup ButtonGroup;
		public int MapType { get; set; }

		protected override void Update()
		{
			base.Update();
		}

		/// <summary>
		/// The initial size comes from the database's background count; SetMapType later resizes to
		/// the available list instead.
		/// </summary>
		protected override void Initialize()
		{
			var mapNum = ResourceManager.TownBaseDatabase.GetTownBGNum();
			ResetList(mapNum);
			UpdateObjects(0);

			// エンジン側のボタンリストに通知
			if(Engine.SceneBase != null) {
				Engine.SceneBase.RegisterButtons(gameObject);
			}
		}
		/// <summary>
		/// 街背景の選択.
		/// </summary>
		public void SetMapType()
		{
			// With MapType at 0, the redraw preselects the row whose map type is 0, if that row is
			// shown.
			MapType = 0;
			List<int> bgList = MachikoroClient.ViewModel.AvailableTownBgList;
			ResetList(bgList.Count);
			SetScrollRate(0.0f);		// スクロールをリセット
			UpdateObjects(0);
		}
		/// <summary>
		/// リストのスクロールのハンドル
		/// </summary>
		/// <param name="scroll">Scroll.</param>
		public override void OnScrollValueChanged(float scroll)
		{
			// The selection is captured before the base class handles the scroll.
			ButtonBase selectedButton = buttonGroup.GetSelectedButton();
			if(selectedButton != null) {
				TownBGButton bgButton = selectedButton.GetComponentInChildren<TownBGButton>();
				if(bgButton != null) {
					MapType = bgButton.MapType;
				}
			}
			base.OnScrollValueChanged(scroll);
		}

		protected override void UpdateObjects(int topIndex)
		{
			int j = 0;
			// Pooled rows map to list positions from topIndex onward. For example, with 5 rows,
			// topIndex 3 and 6 backgrounds, i runs from 3 to 7: rows 0–2 show bgList[3..5] and
			// rows 3–4 are hidden.
			int listLength = topIndex + objectList.Length;
			List<int> bgList = MachikoroClient.ViewModel.AvailableTownBgList;
			for(int i = topIndex; i < listLength; i++) {
				if(i >= bgList.Count || i >= ObjectListNum) {
					objectList[j].SetActive(false);
					j++;
					continue;
				}
				int mapType = bgList[i];
				objectList[j].SetActive(true);
				TownBGButton button = objectList[j].GetComponentInChildren<TownBGButton>();
				if(button != null) {
					button.SetBGType(mapType);
					ButtonBase bgButton = button.GetComponentInChildren<ButtonBase>();
					//　現在選択中がソートしていて再度開いたときに選択ボタンが追加されない問題対応：166949
					if(mapType == MapType && bgButton.IsSelected == false) {
						bgButton.SetSelected(true, false, false);
					}
				}
				j++;
			}
		}
		/// <summary>
		/// Builds one ButtonBase per pooled row, in the same order, and returns false when there is
		/// no pool.
		/// </summary>
		protected override bool CreateButtonList()
		{
			if(objectList == null) {
				return false;
			}
			int objectCount = objectList.Length;
			objectButtonList = new ButtonBase[objectCount];
			for(int i = 0; i < objectList.Length; i++) {
				objectButtonList[i] = (objectList[i].GetComponentInChildren<ButtonBase>());
			}
			return true;
		}
	}
}
