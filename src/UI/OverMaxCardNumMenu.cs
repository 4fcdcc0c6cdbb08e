/*
 * Shows a message with a scrolling text list and two buttons; SetInfo rebuilds the list and
 * scrolls it back to 0 after each text change, and the count-up button can be made
 * non-interactable.
 */
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	public class OverMaxCardNumMenu : EngineBehaviour
	{
		//========VIEW

		public Text InfoText;

		public PopUpTextList TextListRoot;

		public ButtonBase BoxCountUp;
		public ButtonBase GoAnotherMenu;

		//=======VIEW
		public void ShowMenu()
		{
			this.gameObject.SetActive(true);
		}

		public void HideMenu()
		{
			this.gameObject.SetActive(false);
		}

		public void SetInfo( string text )
		{
			if(InfoText != null)
			{
				InfoText.text = text;
			}
			if(TextListRoot != null)
			{
				TextListRoot.UpdateList();
				TextListRoot.OnScrollValueChanged(0);
			}
		}

		public void SetEnableBoxCountUpButton( bool enable )
		{
			if( BoxCountUp != null )
			{
				BoxCountUp.interactable = enable;
			}
		}
		
	}

}
