/*
 * Horizontal scrolling list for story quests on the battle top menu. It is filled like the quest
 * list through Setup, Reset and UpdateObjects. It replaces the base scroll handling:
 * UpdateMaxScroll sizes the range from the number of columns, and OnScrollValueChanged turns the
 * scroll value into a pixel offset. That offset moves ListContainer left of the x position saved
 * in Awake. This saved position is the origin for every scroll step, so Awake must run before any
 * scrolling.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI
{
    /// <summary>
    /// バトルトッ黛砲爐譴りスト
    /// </summary>
    public class BattleMenuTopStoryQuestList : BasicListSide
    {
		private BattleMenuTopQuestButton[]					buttonScriptList;	// ボタンスクリプトのリスト
		private List< UiScene.BattleMenuQuestData >			questList;			// 表示
		/// <summary>
		/// ListContainer's local x when Awake ran; UpdateListContainerPos subtracts scroll offsets
		/// from it.
		/// </summary>
		private float	startScrollPosX;	// 初期スクロール座標


		/// <summary>
		/// バトルトッ黛砲覆里倭
		/// </summary>
		public void Setup( List< UiScene.BattleMenuQuestData > dataList )
		{
			// Stores the list only; call Reset to redraw with it.
			this.questList = dataList;
		}

		/// <summary>
		/// Reset this instance.
		/// </summary>
		public void Reset()
		{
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
			ScrollMarginLength		= halfMargin * 0.05f;


			// Read once here; every later container position is measured from this value.
			this.startScrollPosX = ListContainer.transform.localPosition.x;
		}
		
		/// <summary>
		/// 最大スクロール値の更新
		/// </summary>
		public override void UpdateMaxScroll()
		{
			// 初期化してないものは破棄
			if( this.objectRect == null ){
				// Returns early until objectRect exists, leaving maxScroll unchanged.
				return;
			}

			RectTransform			containerRect	= ListContainer.GetComponent<RectTransform>();
			float					baseRectWidth	= containerRect.rect.width;
			float					objectFullWidth	= objectRect.rect.width + HorizontalMargin;
			// rowIndex is the column count, rounded up. For example, 7 objects with RowNum 2 give
			// 3, then 4 after the remainder check below.
			int						rowIndex		= ( ObjectListNum / RowNum );

			if((ObjectListNum % RowNum) > 0){
				rowIndex++;
			}
			
			// 全体横幅
			float	objectFullListWidth	= objectFullWidth * rowIndex;
			
			// 端を固定するのでスクロールする幅は、-マージン
			float	realListWidth	= baseRectWidth - this.ScrollMarginLength;
			
			// 全体の横幅からスクロールする範囲
			maxScroll = objectFullListWidth - realListWidth;
			
			// 比較幅より全体横幅の方が小さかったらスクロールしない
			if( maxScroll <= 0.0f ){
				// Example: 4 columns of 200 give 800, and a 700-wide container less a 35 margin
				// leaves 665, so maxScroll is 135. A list narrower than the view clamps to 0 and
				// does not scroll.
				maxScroll = 0.0f;
			}
		}

		/// <summary>
		/// 点スクロールバー値の更新
		/// </summary>
		/// <param name="scroll">Scroll.</param>
		public override void OnScrollValueChanged( float scroll ){
			// 初期化してないものは破棄
			if( this.objectRect == null ){
				// Returns early until objectRect exists, as in UpdateMaxScroll.
				return;
			}

			// 入力側で連続入力カウンターを開始させておく
			inputCount = 2;
			
			// 現在のスクロール値
			float	curScroll = maxScroll*scroll;

			// 1つ分のサイズ
			float	eachSize = objectRect.rect.width + HorizontalMargin;

			// 親の一部のサイズ
			float	viewSize = transRect.rect.width;
			
			// 前回の文一名左端に持っていく
			// 新規上端オブジェクトのインデックス
			int		prevIndex = topObjectIndex;
			// curScroll is maxScroll times scroll; for example, 0.5 with maxScroll 135 gives 67.5.
			// The part past the top object's start, eachSize times topObjectIndex, becomes
			// currentScroll, so with topObjectIndex 0 the container moves by the full 67.5.
			int		newIndex = (int)(curScroll / eachSize);


			// 現在の横に持っていく数
			currentScroll = curScroll - eachSize*topObjectIndex;
			
			// 調整する
			UpdateListContainerPos( currentScroll );
		}

		/// <summary>
		/// Updates the list container position.
		/// </summary>
		/// <param name="scrollPosX">Scroll position x.</param>
		private void UpdateListContainerPos( float scrollPosX )
		{
			// スクロールポジションを合わせる
			Vector3 pos = ListContainer.transform.localPosition;
			// Subtracting the offset moves the container left as the scroll grows; for example, a
			// start of 0 with an offset of 67.5 gives x = -67.5.
			pos.x = this.startScrollPosX - scrollPosX;
			
			ListContainer.transform.localPosition = pos;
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
				// Same pooled mapping as the quest list: data index i goes to slot i minus
				// topIndex, and slots without data are hidden.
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
