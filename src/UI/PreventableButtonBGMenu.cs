/*
 * Shows or hides its GameObject only when its own active flag would change, and reports that flag.
 */
using UnityEngine;

namespace UI
{

	public class PreventableButtonBGMenu : EngineBehaviour
	{
		//=======VIEW
		public void ShowMenu()
		{
			if(gameObject.activeSelf == true)
			{
				return;
			}
			this.gameObject.SetActive(true);
		}

		public void HideMenu()
		{
			if(gameObject.activeSelf == false)
			{
				return;
			}
			this.gameObject.SetActive(false);
		}

		public bool IsActive()
		{
			return gameObject.activeSelf;
		}
		
	}

}
