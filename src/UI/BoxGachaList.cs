/*
 * A scrolling list of player rows built on BasicList, using a fixed pool of row objects. Reset
 * copies the given players, resizes the list for their count and refills the visible rows while
 * keeping the scroll place. UpdateObjects binds each pooled row to the player at topIndex plus its
 * slot, or hides the row when there is no player for it.
 */
using UnityEngine;
using System.Collections.Generic;
using Machikoro;
using UI;
using UiScene;

namespace UI
{
	public class BoxGachaList : BasicList
	{
		private FriendListItemRoot[] items;						// リストアイテム
		private List<PlayerListItemViewModel> friendData;       // フレンド情報[View]
		private FriendMenuView.ListState listState;             // 表示している状態

		// リストのリセット
		public void Reset(List<PlayerListItemViewModel> data, FriendMenuView.ListState listState)
		{
			if (data == null)
			{
				friendData = new List<PlayerListItemViewModel>();
			}
			else
			{
				// The data is copied, so later changes to the caller's list don't reach the shown
				// rows; null becomes an empty list and shows no rows.
				friendData = new List<PlayerListItemViewModel>(data);
			}
			this.listState = listState;

			var num = friendData.Count;
			// Scroll offset and rate are saved before ResetList and restored afterwards, so the
			// view keeps its place across the refill.
			var currentScroll = this.currentScroll;
			var rate = GetScrollRate();

			ResetList(num);

			UpdateObjects(0);

			this.currentScroll = currentScroll;
			SetScrollRate(rate);
		}

		protected override void Awake()
		{
			base.Awake();
			// Each pooled row starts hidden, and the row component under each one is cached by
			// slot so UpdateObjects can index it the same way.
			for (var i = 0; i < ObjectListNum; ++i)
			{
				objectList[i].SetActive(false);
			}

			items = new FriendListItemRoot[objectList.Length];
			for (var i = 0; i < items.Length; ++i)
			{
				items[i] = objectList[i].GetComponentInChildren<FriendListItemRoot>();
			}
			UpdateObjects(0);
		}

		protected override void Update()
		{
			base.Update();
		}

		protected override void UpdateScrollInput(Vector2 delta)
		{
			base.UpdateScrollInput(delta);
		}

		protected override void Initialize()
		{
			base.Initialize();
		}

		protected override void UpdateObjects(int topIndex)
		{
			for (var i = 0; i < items.Length; ++i)
			{
				var viewIndex = topIndex + i;
				// Rows past the end of the data or with a null entry are hidden. For example, with
				// 3 players, 5 rows and topIndex 0, rows 3 and 4 are hidden.
				if (friendData == null || friendData.Count <= viewIndex || friendData[viewIndex] == null)
				{
					items[i].gameObject.SetActive(false);
					continue;
				}

				items[i].gameObject.SetActive(true);
				items[i].SetDispData(friendData[viewIndex], listState);
			}
		}
	}

}
