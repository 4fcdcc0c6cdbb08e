/*
 * A scrolling friend list on BasicList that reuses a fixed pool of row objects. Reset copies the
 * player data and list state, rebuilds the list for the new count, and refills the rows while
 * keeping the scroll offset and rate. UpdateObjects fills each row from the data at topIndex plus
 * its slot. Awake hides the pool, caches each row's item root and registers the object's buttons.
 */
using UnityEngine;
using System.Collections.Generic;
using Machikoro;
using UI;
using UiScene;

namespace UI
{
	public class FriendList : BasicList
	{
		private FriendListItemRoot[] items;						// リストアイテム
		private List<PlayerListItemViewModel> friendData;       // 情報達[View]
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
				// Copying the list keeps later changes to the caller's list out of the rows; null
				// data gives an empty list.
				friendData = new List<PlayerListItemViewModel>(data);
			}
			this.listState = listState;

			var num = friendData.Count;
			// Saved before ResetList and restored after the refill, so updating the data does not
			// move the view.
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

			for (var i = 0; i < ObjectListNum; ++i)
			{
				objectList[i].SetActive(false);
			}

			items = new FriendListItemRoot[objectList.Length];
			for (var i = 0; i < items.Length; ++i)
			{
				// Items are cached by slot, matching objectList, so UpdateObjects can reach row i
				// directly.
				items[i] = objectList[i].GetComponentInChildren<FriendListItemRoot>();
			}
			UpdateObjects(0);

            RegisterButtons(this.gameObject);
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
				// Missing or null entries hide the row; with 2 players and topIndex 1, only slot 0
				// shows data.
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
