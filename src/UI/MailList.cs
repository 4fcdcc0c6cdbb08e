/*
 * Keeps a pooled, scrolling mail list. Reset copies the display data, resizes the list and keeps
 * the user's scroll rate. UpdateObjects, given the index of the first visible row, binds each
 * pooled button to its entry.
 */
using UnityEngine;
using System.Collections.Generic;

//****************************************************************
namespace UI
{
	/// <summary>
	/// メールリスト
	/// </summary>
	public class MailList : BasicList {
		const int noScrollItemNum = 3; // スクロールバーを出さない最低限の個数
		
		MailListButtonRoot[] buttonScriptList;
		List<MailListButtonRoot.DispData> dataList;
		
		
		public void Reset( List<MailListButtonRoot.DispData> data ){
			// A null input becomes an empty list. Any other input is copied, so later changes to
			// the caller's list do not change what is shown.
			if( data == null ){
				dataList = new List<MailListButtonRoot.DispData>();
			} else {
				dataList = new List<MailListButtonRoot.DispData>( data );
			}
			
			// With three or fewer mails no scrollbar is needed, so the list snaps to the top.
			if( dataList.Count <= noScrollItemNum ){
				SetListPosition( 0 );
			}
			int orgToIndex = dataList.Count;
			// The scroll values are saved before ResetList and restored after it, so a refresh
			// keeps the current position.
			float orgScroll = currentScroll;
			float orgRate = GetScrollRate();
			ResetList( orgToIndex );
			UpdateObjects( 0 );
			currentScroll = orgScroll;
			SetScrollRate( orgRate );
		}
		
		public int GetListCount()
		{
			return ObjectListNum;
		}

		public void SetVisible( bool visible ) {
			gameObject.SetActive( visible );
		}
		
		/// <summary>
		/// 初期化
		/// </summary>
		protected override void Awake(){
			base.Awake();
			buttonScriptList = new MailListButtonRoot[ objectList.Length ];
			for ( int i = 0; i < buttonScriptList.Length; i++ ) {
				buttonScriptList[i] = objectList[i].GetComponentInChildren<MailListButtonRoot>();
			}
			
			RegisterButtons( gameObject );
		}
		

		/// <summary>
		/// リストの中身だけ入れ替える。
		/// 見た目の順番が入れ替わらないように整合性を持つ。
		/// </summary>
		protected override void UpdateObjects( int topIndex ){
			// Button i shows entry topIndex + i. For example, topIndex 2 with 5 entries and 4
			// buttons binds entries 2 to 4 and hides the last button.
			for( int i = 0; i < buttonScriptList.Length; i++ ) {
				int index = topIndex + i;
				if ( dataList == null || dataList.Count <= index || dataList[ index ] == null ){
					buttonScriptList[ i ].gameObject.SetActive( false );
				} else {
					buttonScriptList[ i ].gameObject.SetActive( true );
					buttonScriptList[ i ].SetDispData( dataList[ index ] );
				}
			}
		}
	}
}
