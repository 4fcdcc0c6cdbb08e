/*
 * Yes/no window: ShowMenu opens it with IsOk false, Next closes it with IsOk true and a sound, and
 * Back closes it with IsOk false. IsMenuComplete turns true when it closes.
 */
using UnityEngine;
using UnityEngine.UI;
using Machikoro;

namespace UI
{
	public class BattleConfirmWindow : EngineInitializeBehaviour
	{
		public Text Text;
		private bool menuComplete = true;
		public bool IsMenuComplete { get { return menuComplete; } }

		public bool IsOk { get; private set; }

		protected override void Initialize()
		{
			base.Initialize();
			RegisterButtons(this.gameObject);
		}

		public override bool ButtonClicked(ButtonBase buttonPressed)
		{
			if (base.ButtonClicked(buttonPressed))
			{
				return true;
			}

			// While the window is closed, clicks are consumed and do nothing.
			if (menuComplete)
			{
				return true;
			}

			if (buttonPressed.ButtonID == EButtonID.Common_Next)
			{
				IsOk = true;
				HideMenu();
				AudioManager.PlaySystemSound((int)Sound.SeId.SE_04, 1.0f);
				return true;
			}

			if (buttonPressed.ButtonID == EButtonID.Common_Back)
			{
				IsOk = false;
				HideMenu();
				return true;
			}

			// Any other button is also consumed without closing the window.
			return true;
		}

		public void SetText(string text)
		{
			if (Text != null)
			{
				Text.text = text;
			}
		}

		public void ShowMenu()
		{
			menuComplete = false;
			IsOk = false;
			this.gameObject.SetActive(true);
		}

		public void ShowMenu(string text)
		{
			ShowMenu();
			SetText(text);
		}

		public void HideMenu()
		{
			menuComplete = true;
			this.gameObject.SetActive(false);
		}
	}
}
