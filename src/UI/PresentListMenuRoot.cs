/*
 * Window for the present list. ShowMenu activates the window root and reloads the list, HideMenu
 * deactivates it, and Setup sets the caption and which of two button roots is visible. Each step
 * is skipped when the reference it needs is unassigned.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Machikoro;

namespace UI
{
/// <summary>
/// 賞品ウィンドウ
/// </summary>
public class PresentListMenuRoot : EngineBehaviour
{
	public GameObject		WindowRoot;			/// ウィンドウのルート
	public Text				InfoText;			/// タイトル

	public GameObject		Button1Root;		/// ボタン1
	public GameObject		Button2Root;		/// ボタン2
	
	public PresentListMenuList List;			/// リスト


	/// <summary>
	/// 表示中かどうか
	/// </summary>
	public bool IsShowing()
	{
		if ( WindowRoot == null ) {
			return false;
		}
		return WindowRoot.activeSelf;
	}
	
	/// <summary>
	/// リストを表示する
	/// </summary>
	public void ShowMenu(List<UiScene.PresentListViewModel> list)
	{
		if ( WindowRoot == null ) {
			return;
		}
		WindowRoot.SetActive( true );
		if ( List != null ) {
			List.UpdateList(list);
			// UpdateList keeps the old scroll rate, so the rate is set to zero afterwards to open
			// the window at the top.
			List.SetScrollRate( 0 );
		}
	}

	/// <summary>
	/// 非表示
	/// </summary>
	public void HideMenu()
	{
		if ( WindowRoot == null ) {
			return;
		}
		WindowRoot.SetActive( false );
	}

	/// <summary>
	/// ポップアップの更新
	/// </summary>
	public void Setup( int buttonNum, string infoText )
	{
		if ( InfoText != null ) {
			InfoText.text = infoText;
		}

		if ( Button1Root != null ) {
			// Button 1 shows for a count of 0 or 1 and button 2 for 2 or more, so exactly one of
			// them is active.
			Button1Root.SetActive( buttonNum <= 1 );
		}
		if ( Button2Root != null ) {
			Button2Root.SetActive( buttonNum >= 2 );
		}
	}


}

} // namespace UI
