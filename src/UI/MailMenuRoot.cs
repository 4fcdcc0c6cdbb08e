/*
 * Drives the mail menu panel. It shows or hides its GameObject, hands a list of DispData to
 * MailList, and refreshes the caption, empty-state panel, bottom buttons, counters and selected
 * tab for the current list state. UpdateDisp is the main refresh entry: it builds the info text,
 * picks which per-tab object is visible, enables the bottom buttons only when the list has rows,
 * and then calls SetMailCount, UpdateCounter and the tag list in that order.
 */
using UnityEngine;
using System.Collections.Generic;
using UI;
using UiScene;
using DG.Tweening;
using Machikoro;

namespace UI
{
	public	class	MailMenuRoot : EngineBehaviour
	{
		public MailList mailList;
		public MailTagList tagList;
		public UnityEngine.UI.Text Infomation;
		public UnityEngine.UI.Text Count;
		
		public GameObject EmptyInfoObj;

		public GameObject AdminPresentCounter;
		public UnityEngine.UI.Text AdminPresentCounterText;
		public GameObject FriendPresentCounter;
		public UnityEngine.UI.Text FriendPresentCounterText;
		public GameObject MailCounter;
		public UnityEngine.UI.Text MailCounterText;
		
		public GameObject BottomButtonRoot;
		public GameObject FriendPresentObject;
		public GameObject AdminPresentObject;
		public GameObject MailObject;
		
		public ButtonBase WithoutBuildingButton;
		
		[SerializeField]
		private ManagedUI managedUI = null;
		
		
		#region Public
		/// <summary>
		/// Reports the object's own active flag, not whether it is active in the hierarchy.
		/// </summary>
		public bool IsDisp()
		{
			return this.gameObject.activeSelf;
		}
		#endregion
		
		public void ShowMenu()
		{
			this.gameObject.SetActive(true);
		}
		

		public void HideMenu()
		{
			this.gameObject.SetActive(false);
		}
		
		
		public void StartAnimation()
		{
		}
		
		
		public void CloseAnimation()
		{
		}
		
		public bool IsPlayingAnimation()
		{
			return false;
		}
		
		public void UpdateList( List<MailListButtonRoot.DispData> dataList )
		{
			// Replaces the list contents with the given records as a whole.
			mailList.Reset( dataList );
		}
		
		/// <summary>
		/// dataCount drives the empty panel and the bottom button state, maxDataCount goes into the
		/// caption and the count label, and the three per-kind counts feed the tab badges.
		/// </summary>
		public void UpdateDisp( MailMenuMainView.ListState listState, int dataCount, bool isInOtherItem, int maxDataCount, int adminPresentCount, int friendPresentCount, int mailCount )
		{
			// The Mail state, and any state other than the two present tabs, leaves this empty,
			// which clears the caption.
			string text = string.Empty;
			var keepDay = MachikoroClient.GameConfig.present_box_keep_days;
			// 情報テキスト
			if( listState == MailMenuMainView.ListState.AdminPresent)
			{
				// Both present tabs get the same two-line caption: the keep-days notice from the
				// game config, then the capacity notice with maxDataCount.
				text = ResourceManager.CommonTextTable.GetFormatText("MailCautionaryStatement",keepDay);
				text += "\n";
				text += ResourceManager.CommonTextTable.GetFormatText("MailInfomation",maxDataCount);
			}
			else if( listState == MailMenuMainView.ListState.FriendPresent)
			{
				text = ResourceManager.CommonTextTable.GetFormatText("MailCautionaryStatement",keepDay);
				text += "\n";
				text += ResourceManager.CommonTextTable.GetFormatText("MailInfomation",maxDataCount);
			}
			SetInfomationText( text );
			
			// 空リスト情報
			if( EmptyInfoObj != null )
			{
				// All three tab objects are hidden first, so at most one is active after the
				// switch; any state outside the three cases leaves all three hidden.
				FriendPresentObject.SetActive (false);
				AdminPresentObject.SetActive (false);
				MailObject.SetActive (false);
				switch (listState)
				{
				case MailMenuMainView.ListState.AdminPresent:
					EmptyInfoObj.GetComponent<UnityEngine.UI.Text>().text = ResourceManager.CommonTextTable.GetText("PresentEmpty") ;
					AdminPresentObject.SetActive (true);
					break;
				case MailMenuMainView.ListState.FriendPresent:
					EmptyInfoObj.GetComponent<UnityEngine.UI.Text>().text = ResourceManager.CommonTextTable.GetText("PresentEmpty") ;
					FriendPresentObject.SetActive (true);
					break;
				case MailMenuMainView.ListState.Mail:
					EmptyInfoObj.GetComponent<UnityEngine.UI.Text>().text = ResourceManager.CommonTextTable.GetText("MailEmpty") ;
					MailObject.SetActive (true);
					break;
				}
				
				// Example: dataCount 0 shows the empty message and disables every ButtonBase under
				// BottomButtonRoot, while dataCount 3 hides the message and enables those buttons.
				EmptyInfoObj.SetActive( dataCount <= 0 );
				ButtonBase[] buttons = BottomButtonRoot.GetComponentsInChildren<ButtonBase>();
				foreach( var button in buttons )
				{
					button.interactable = dataCount > 0;
				}
				// This button follows isInOtherItem instead of the row count. Because it is set
				// after the loop, its value wins if it sits under BottomButtonRoot.
				WithoutBuildingButton.interactable = isInOtherItem;
			}
			
			// カウンタ
			SetMailCount( dataCount, maxDataCount );
			UpdateCounter( adminPresentCount, friendPresentCount, mailCount );
			
			// TAGCHANGE
			tagList.SetCurrentTag( listState );
		}
		
		/// <summary>
		/// A count of exactly zero hides a badge; any other value, including a negative one, shows
		/// its number.
		/// </summary>
		public void UpdateCounter( int adminPresentCount, int friendPresentCount, int mailCount )
		{
			// プレゼント数を反映
			if( adminPresentCount == 0 )
			{
				AdminPresentCounter.SetActive( false );
			}
			else
			{
				AdminPresentCounter.SetActive( true );
				AdminPresentCounterText.text = adminPresentCount.ToString();
			}
			// フレンドプレゼント数を反映
			if( friendPresentCount == 0 )
			{
				FriendPresentCounter.SetActive( false );
			}
			else
			{
				FriendPresentCounter.SetActive( true );
				FriendPresentCounterText.text = friendPresentCount.ToString();
			}
			// メール数を反映
			if( mailCount == 0 )
			{
				MailCounter.SetActive( false );
			}
			else
			{
				MailCounter.SetActive( true );
				MailCounterText.text = mailCount.ToString();
			}
			
		}
		
		public void SetInfomationText( string text )
		{
			if( Infomation != null )
			{
				Infomation.text = text;
			}
		}
		
		public void SetMailCount( int count, int maxCount )
		{
			if( Count != null )
			{
				// Example: count 12 and maxCount 100 are passed as the two arguments of the
				// MailCount format text.
				Count.text = ResourceManager.CommonTextTable.GetFormatText( "MailCount", count, maxCount );
			}
		}
		
		
		public void SetEnableInput( bool enable )
		{
			// Only the list's input flag changes; the tabs and bottom buttons are left as they
			// are.
			mailList.AllowInput = enable;
		}
		
		
		public void SetAllButtonInterracterble( bool flg )
		{
			managedUI.SetButtonsEnable( flg );
		}
	}
	
};
