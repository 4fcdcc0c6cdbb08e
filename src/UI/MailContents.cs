/*
 * Shows or hides the mail body panel and fills its text. After new text is set, the attached
 * scroll list is refreshed and jumped to the top, so a new mail opens at its start.
 */
using UnityEngine;

namespace UI
{
	public class MailContents : EngineBehaviour
	{
		public UnityEngine.UI.Text InfoText;
		public PopUpTextList TextListRoot;
		
		/// <summary>
		/// メール内容メニューを表示。
		/// </summary>
		public void ShowMenu(){
			gameObject.SetActive( true );
		}
		
		/// <summary>
		/// メール内容メニューを非表示
		/// </summary>
		public void HideMenu(){
			gameObject.SetActive( false );
		}
		
		/// <summary>
		/// メール本文をセット。
		/// </summary>
		public void SetInfo( string text ){
			if ( InfoText != null ){
				InfoText.text = text;
			}
			if ( TextListRoot != null ){
				TextListRoot.UpdateList();
				TextListRoot.OnScrollValueChanged( 0 );// 一番上に飛ばす
			}
		}
	}
}
