/*
 * Maps the mail tabs to MailMenuMainView.ListState in both directions. GetCurrenTag reads the
 * group's selected button and translates its button id. SetCurrentTag selects the matching tab and
 * moves it to the last sibling, so it renders above the other tabs. A missing group, no selection
 * or an unknown id all yield Invalid.
 */
using UnityEngine;
using UiScene;

namespace UI
{
	public class MailTagList : EngineBehaviour
	{
		public SelectButtonGroup ButtonGroup;
		public ButtonBase TagPresent;
		public ButtonBase TagReception;
		public ButtonBase TagFriend;

		public MailMenuMainView.ListState GetCurrenTag()
		{
			if( ButtonGroup == null )
			{
				return MailMenuMainView.ListState.Invalid;
			}
			
			var selectedButton = ButtonGroup.GetSelectedButton();
			if( selectedButton != null )
			{
				switch( selectedButton.ButtonID )
				{
				case EButtonID.Mail_Tab_Present:
					return MailMenuMainView.ListState.AdminPresent;
				case EButtonID.Mail_Tab_Reception:
					return MailMenuMainView.ListState.Mail;
				
				case EButtonID.Mail_Tab_Frend:
					return MailMenuMainView.ListState.FriendPresent;
				
				default:
					break;
				}
			}
			
			return MailMenuMainView.ListState.Invalid;
		}
		
		public void SetCurrentTag( MailMenuMainView.ListState tag )
		{
			// 現在のタグと一緒だったら何もしない
			var currentMode = GetCurrenTag();
			// Returning early when the tab already matches avoids reselecting and reordering it on
			// every refresh. An Invalid request reaches the default case and does nothing.
			if( currentMode == tag )
			{
				return;
			}
			
			switch( tag )
			{
			case MailMenuMainView.ListState.AdminPresent:
				if( TagPresent != null )
				{
					TagPresent.transform.SetAsLastSibling();
					TagPresent.SetSelected( true );
				}
				break;
				
			case MailMenuMainView.ListState.Mail:
				if( TagReception != null )
				{
					TagReception.transform.SetAsLastSibling();
					TagReception.SetSelected( true );
				}
				break;
				
			case MailMenuMainView.ListState.FriendPresent:
				if( TagFriend != null )
				{
					TagFriend.transform.SetAsLastSibling();
					TagFriend.SetSelected( true );
				}
				break;
				
			default:
				break;
			}
		}
	}
}
