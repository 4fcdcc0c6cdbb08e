/*
 * Fills a pool of reused list rows with present entries. UpdateList stores the data, resizes the
 * list through BasicList, redraws from index zero and restores the previous scroll rate.
 * UpdateObjects maps each pooled row to a data index counted from the top index.
 */
using UnityEngine;
using UnityEngine.UI;
using Machikoro;
using System.Collections.Generic;

namespace UI
{
/// <summary>
///  賞品リストウィンドウ内のリスト
/// </summary>
public class PresentListMenuList : BasicList
{
	private PresentListMenuListIcon[]	buttonList;						/// ボタンリスト
	private List<UiScene.PresentListViewModel>	dataList = null;		/// データリスト

	
	public void
	UpdateList( List<UiScene.PresentListViewModel> itemList )
	{
		// The scroll rate is read before the list is rebuilt and set again afterwards, so a data
		// refresh keeps the scroll position.
		float scroll_rate = GetScrollRate();
		dataList = itemList;
		int num = dataList.SafeCount();
		ResetList( num );
		UpdateObjects( 0 );
		SetScrollRate( scroll_rate );
	}

	public override void
	UpdateMaxScroll()
	{
		base.UpdateMaxScroll();
		// 余白分を足す
		maxScroll += 16f;
	}


	protected override void
	Awake()
	{
		base.Awake();
		// The icon cache has the same length and order as objectList, and UpdateObjects indexes
		// both with one row number.
		buttonList = new PresentListMenuListIcon[ objectList.Length ];
		for ( int i = 0; i < buttonList.Length; ++i ) {
			buttonList[i] = objectList[i].GetComponentInChildren<PresentListMenuListIcon>();
		}
		RegisterButtons( gameObject );
	}


	protected override void
	UpdateObjects( int topIndex )
	{
		if ( dataList == null ) {
			return;
		}
		// トップインデックスからオブジェクト数化までを表示していく
		int listCnt = topIndex + objectList.Length;
		// Rows past the entry count are hidden. For example, 3 entries and 5 rows from top 0 show
		// rows 0 to 2 and hide rows 3 and 4.
		for ( int i = topIndex, scriptIndex = 0; i < listCnt; ++i ) {
			// リスト数オーバーの場合
			if ( i >= ObjectListNum ) {
				// オブジェクトを非表示に
				objectList[scriptIndex].SetActive( false );
				++scriptIndex;
				continue;
			}
			// オブジェクトを表示に
			objectList[scriptIndex].SetActive( true );
			// ボタンリストを参照したほうが重くなかった
			PresentListMenuListIcon buttonIcon	= buttonList[scriptIndex];
			buttonIcon.SetItemData( dataList[i] );
			++scriptIndex;
		}
	}

}

} // namespace UI
