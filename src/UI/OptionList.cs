/*
 * A scrolling list of option rows built on BasicList. Reset sizes the list from
 * OptionDataAccesser.DataCount and fills the rows from index 0. UpdateObjects binds each visible
 * row to the data at topIndex plus the row's position, then raises the optional update callback.
 * Clicks reach the matching row through SetSelectButton, which pairs buttons and rows by option
 * item id.
 */
using UnityEngine;
using Machikoro;

namespace UI
{
	/// <summary>
	/// オプションメニューのリストスクリプト.
	/// </summary>
	public class OptionList : BasicList
	{
		/// <summary>
		/// 選択処理モード
		/// </summary>
		private enum EMode
		{
			Wait = 0,
			Selected = 1,
			End = 2,
		}

		/// <summary>
		/// 「終了した」が発動しているか返す.
		/// </summary>
		/// <returns><c>true</c> if this instance is end; otherwise, <c>false</c>.</returns>
		public bool IsEnd()
		{
			return selectMode == EMode.End ;
		}

		/// <summary>
		/// 「次へ進む」が発動しているか返す.
		/// </summary>
		/// <returns><c>true</c> if this instance is advance; otherwise, <c>false</c>.</returns>
		public bool IsDecided()
		{
			return selectMode == EMode.Selected;
		}
		
		#region Member Vaeiables
		
          /// <summary>
          /// リスト更新時のコールバック
          /// </summary>
          public delegate void ListUpdateCallBack();

		/// <summary>
		/// 現在の遷移先
		/// </summary>
		private EMode selectMode = EMode.Wait;

		/// <summary>
		/// オプションボタンスクリプト
		/// </summary>
		OptionListButtonRoot[] buttonScriptList;

		/// <summary>
		/// リストの先頭に表示されているアイテムの配列上の位置を格納する変数
		/// </summary>
		private int TopIndex;

		private ListUpdateCallBack ListUpdate = null;
		
		#endregion

		/// <summary>
		/// 設定データをリセットしてリストを更新する.
		/// </summary>
		public void Reset ()
		{
			selectMode = EMode.Wait;
			
			OptionDataAccesser dateAccesser = OptionDataAccesser.Instance;
			// DataCount is read from the accesser, so OptionDataAccesser.Setup must have built its
			// list before this call.
			int dataNum = dateAccesser.DataCount;

			ResetList(dataNum);

			UpdateObjects(0);
		}

		/// <summary>
		/// オプションリストの可視状態を設定.
		/// </summary>
		/// <param name="visible">If set to <c>true</c> visible.</param>
		public void SetVisible(bool visible)
		{
			this.gameObject.SetActive(visible);
		}

		/// <summary>
		/// オプションボタンのTOgle状態変更
		/// </summary>
		public void SetSelectButton(OptionListButton button)
		{
			if ((button == null) || (buttonScriptList == null))
			{
				return;
			}

			for (int i = 0; i < buttonScriptList.Length; ++i)
			{
				// Rows are matched by the item id each row received in SetInfo, not by position,
				// so a button only reaches the row currently bound to its item.
				if(buttonScriptList[i].GetDataIndex() == button.GetListId())
				{
					buttonScriptList[i].SetSelectButton(button);
				}
			}
		}
		
		/// <summary>
		/// 処理を始める前に呼び出し.
		/// </summary>
		protected override void Awake ()
		{
			base.Awake ();
			
			// Awake clears the callback, so SetListUpdateCallBack has to be called after Awake for
			// the callback to survive.
			ListUpdate = null;

			// One OptionListButtonRoot is cached per row object, at the same index as in
			// objectList; UpdateObjects relies on that pairing.
			buttonScriptList = new OptionListButtonRoot[objectList.Length];
			for (int i = 0; i < buttonScriptList.Length; ++i)
			{
				buttonScriptList[i] = objectList[i].GetComponentInChildren<OptionListButtonRoot>();
			}
			
			TopIndex = 0;
			
			this.RegisterButtons(this.gameObject);				// オプションメニューボタンの登録
		}

		/// <summary>
		/// 毎フレーム呼び出し.
		/// </summary>
		protected override void Update ()
		{
			base.Update ();
		
			switch (selectMode)
			{
				case EMode.Wait:
					break;
				case EMode.Selected:
					break;
			}
		}

		/// <summary>
		/// 表示データの設定.
		/// </summary>
		protected override void Initialize ()
		{
			base.Initialize ();
		}
		
		/// <summary>
		/// リスト表示項目を更新.
        /// </summary>
        /// <param name="topIndex">Top index.</param>
        protected override void UpdateObjects(int topIndex)
        {
			OptionDataAccesser dataAccesser = OptionDataAccesser.Instance;
			TopIndex = topIndex;
			
			int i = 0;
			// Row i shows data index topIndex + i. With 3 rows, ObjectListNum 5 and topIndex 3,
			// rows 0 and 1 show entries 3 and 4, and row 2 (n = 5) is hidden.
			for (int j = topIndex + objectList.Length, n = topIndex; n < j; n++)
			{
				if (n >= ObjectListNum)
				{
					objectList[i].SetActive(false);

					i++;
					continue;
				}
				else
				{
					objectList[i].SetActive(true);
				}
				OptionListButtonRoot scene = buttonScriptList[i];

				OptionData data = dataAccesser.GetData(n);
				scene.SetInfo(ref data);

				i++;
			}

			if(ListUpdate != null)
			{
				ListUpdate();
			}
        }

          public void SetListUpdateCallBack(ListUpdateCallBack callBack)
          {
               ListUpdate = callBack;
          }

          public OptionListButtonRoot GetOptionButtonData(EOptionItem type)
		{
			if(buttonScriptList != null)
			{
				for(int i = 0; i < buttonScriptList.Length;i++)
				{
					// Returns the first row whose bound item id matches, or null; rows reflect
					// only what UpdateObjects last bound.
					if(buttonScriptList[i].OptionItemId == type)
					{
						return buttonScriptList[i];
					}
				}
			}
			return null;
		}

          public OptionListButtonRoot[] GetOptionButtonList()
          {
               return buttonScriptList;
          }

          public int GetOptionDataNum()
		{
			// Counts row objects, not option entries, so with more entries than rows this is
			// smaller than DataCount.
			int retInt = 0;
			if(buttonScriptList != null)
			{
				retInt = buttonScriptList.Length;
			}
			return retInt;
		}

	}
}
