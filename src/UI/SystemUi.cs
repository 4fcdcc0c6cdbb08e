/*
 * Creates each system-level UI prefab in Awake and exposes the main component of each instance
 * through read-only properties. Each instance's buttons are registered, then its component is
 * looked up. A prefab that yields no instance leaves its property null. The tips, web view,
 * emergency and button-background menus are hidden right after creation.
 */
using UnityEngine;

namespace UI
{
	public class SystemUi : EngineInitializeBehaviour
	{
		public GameObject ConnectingUiPrefab;
		public GameObject PopUpWindowPrefab;
		public GameObject ErrorPopUpWindowPrefab;
		public GameObject TipsMenuPrefab;
		public GameObject WebViewMenuPrefab;
		public GameObject EmergencyWindowPrefab;
		public GameObject PreventableButtonBGPrefab;

		public ConnectingUi ConnectingUi
		{
			get;
			private set;
		}

		public PopUpRoot PopUpWindowUi
		{
			get;
			private set;
		}

		public PopUpRoot ErrorPopUpWindowUi
		{
			get;
			private set;
		}

		public TipsMenu TipsMenuRoot
		{
			get;
			private set;
		}

		public WebViewMenu WebViewMenuRoot
		{
			get;
			private set;
		}

		public EmergencyWindowMenu EmergencyWindowRoot
		{
			get;
			private set;
		}

		public PreventableButtonBGMenu PreventableButtonBG
		{
			get;
			private set;
		}

		private void Awake()
		{
			GameObject ui = null;
			ui = InstantiateSystemUiPrefab(ConnectingUiPrefab);
			if (ui != null)
			{
				RegisterButtons(ui);
				// Without includeInactive, the component is found only if it is active in the new
				// instance.
				ConnectingUi = ui.GetComponentInChildren<ConnectingUi>();
			}
			ui = InstantiateSystemUiPrefab(PopUpWindowPrefab);
			if (ui != null)
			{
				RegisterButtons(ui);
				PopUpWindowUi = ui.GetComponentInChildren<PopUpRoot>();
			}
			ui = InstantiateSystemUiPrefab(ErrorPopUpWindowPrefab);
			if (ui != null)
			{
				RegisterButtons(ui);
				// Both popup properties hold a PopUpRoot, and only the prefab they came from tells
				// them apart.
				ErrorPopUpWindowUi = ui.GetComponentInChildren<PopUpRoot>();
			}
			ui = InstantiateSystemUiPrefab(TipsMenuPrefab);
			if (ui != null)
			{
				RegisterButtons(ui);
				// Passing true finds the menu even when it is stored inactive in the prefab.
				TipsMenuRoot = ui.GetComponentInChildren<TipsMenu>(true);
				TipsMenuRoot.HideMenu();
			}
			ui = InstantiateSystemUiPrefab(WebViewMenuPrefab);
			if (ui != null)
			{
				WebViewMenuRoot = ui.GetComponentInChildren<WebViewMenu>(true);
				RegisterButtons(ui);
				WebViewMenuRoot.HideMenu(true);
			}
			ui = InstantiateSystemUiPrefab(EmergencyWindowPrefab);
			if (ui != null)
			{
				EmergencyWindowRoot = ui.GetComponentInChildren<EmergencyWindowMenu>(true);
				RegisterButtons(ui);
				EmergencyWindowRoot.HideMenu(true);
			}
			ui = InstantiateSystemUiPrefab(PreventableButtonBGPrefab);
			if (ui != null)
			{
				// GetComponent looks only at the instance's root object, not at its children.
				PreventableButtonBG = ui.GetComponent<PreventableButtonBGMenu>();
				RegisterButtons(ui);
				PreventableButtonBG.HideMenu();
			}
		}
	}
}
