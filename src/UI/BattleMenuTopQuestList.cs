/*
 * Scrolling list of quest entries for the battle top menu, built on BasicListSide. Setup stores
 * the data list, and Reset sizes the list to its count and fills the visible buttons from index 0.
 * The base class calls UpdateObjects with a new top index as the view scrolls. A fixed pool of
 * objects in objectList is reused, with one BattleMenuTopQuestButton cached per slot in Awake.
 * Setup alone does not redraw; Reset must follow it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI
{
    /// <summary>
    /// バトルトッ黛陸娃僵萸濃
    /// </summary>
    public class BattleMenuTopQuestList : BasicListSide
    {
		/// <summary>
		/// Parallel to objectList: entry n is the button script found under objectList[n].
		/// </summary>
		private BattleMenuTopQuestButton[]					buttonScriptList;	// ボタンスクリプトのリスト
		private List< UiScene.BattleMenuQuestData >			questList;			// 表示

		/// <summary>
		/// バトルトッ黛砲覆里倭
		/// </summary>
		public void Setup( List< UiScene.BattleMenuQuestData > dataList )
		{
			// Keeps the caller's list itself, not a copy, so later changes to it show on the next
			// redraw.
			this.questList = dataList;
		}

		/// <summary>
		/// Reset this instance.
		/// </summary>
		public void Reset()
		{
			// Nothing happens until Setup has supplied a list.
			if( this.questList == null ){
				return;
			}
			int listNum = this.questList.Count;
			ResetList( listNum );
			UpdateObjects( 0 );
		}

		/// <summary>
		/// Gets the count.
		/// </summary>
		/// <returns>The count.</returns>
		public int GetCount()
		{
			return ObjectListNum;
		}

		/// <summary>
		/// 指定IDのクエストじょぐるーぷが表示されている位置にスクロールを合わせる
		/// </summary>
		/// <param name="id">Identifier.</param>
		public void ResetScrollPosFromQuestGroupId( int id )
		{
			// Falls back to index 0 when the id is not found or no list is set, so the view then
			// centers the first entry.
			int setIndex = 0;
			if( this.questList != null ){
				for( int i=0; i<this.questList.Count; ++i )
				{
					if( this.questList[i].Id == id ){
						setIndex = i;
						break;
					}
				}
			}

			// ターゲットのindex
			float rate = GetScrollRateFromIndex( setIndex, SCROLL_TARGET_POSITION.CENTER );
			SetScrollRate( rate );
		}

		/// <summary>
		/// 表示切替
		/// </summary>
		/// <param name="visible">If set to <c>true</c> visible.</param>
		public void SetVisible( bool visible )
		{
			this.gameObject.SetActive( visible );
		}

		/// <summary>
		/// Awake this instance.
		/// </summary>
		protected override void Awake()
		{
			// 継承先でBasicListSideのAwakeを呼ぶこと
			base.Awake();

// BasicListSIdeでやっているが、objectListを使うタイミングが違うと機能しないのでここでもやる。
			// BattleMenuTopQuestButton
			this.buttonScriptList = new BattleMenuTopQuestButton[ objectList.Length ];
			for (int i = 0; i < objectList.Length; ++i) {
				buttonScriptList[i] = objectList[i].GetComponentInChildren<BattleMenuTopQuestButton>();
			}

			
			// 1要素の横幅
			float halfMargin		= transRect.rect.width;
			// The scroll margin is 5% of this object's rect width; for example, an 800-wide list
			// gets 40.
			ScrollMarginLength		= halfMargin * 0.05f;
		}
		
		/// <summary>
		/// 最大スクロール値の更新
		/// </summary>
		public override void UpdateMaxScroll()
		{
			// 初期化してないものは破棄
			if( this.objectRect == null ){
				// Returns early until objectRect exists, so calls that come before the base setup
				// do nothing.
				return;
			}

			base.UpdateMaxScroll();
		}

		/// <summary>
		/// 指定の位置から要素のオブジェクトを表示する
		/// </summary>
		/// <param name="topIndex">Top index.</param>
		protected override void UpdateObjects( int topIndex )
		{
			if( this.questList == null )
			{
				return;
			}
			
			int loopCnt = 0;
			
			// 表示に使うオブジェクトを切り替える
			for( int i=topIndex, ei=(topIndex+objectList.Length); i<ei; ++i )
			{
				// Example: topIndex 3 with five pooled objects fills data 3 to 7 into slots 0 to
				// 4. Slots past ObjectListNum or past the list's count are hidden.
				if( i >= ObjectListNum || ( this.questList.Count <= i ) )
				{
					// 無いものは非表示
					objectList[ loopCnt ].SetActive( false );
					loopCnt++;
					continue;
				}

				// 表示
				objectList[ loopCnt ].SetActive( true );
				BattleMenuTopQuestButton script = this.buttonScriptList[ loopCnt ];
				UiScene.BattleMenuQuestData data = this.questList[ i ];

				// 情報セット
				script.SetInfo( data.Id, data.PictureType, data.Param, data.FileName, data.IsNew, data.IsClear, data.Title, data.IsBoss, data.HasInfomation );
				
				loopCnt++;
			}
		}
	}
}
