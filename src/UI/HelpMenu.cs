using UnityEngine;

namespace UI
{
	/// <summary>
	/// ヘルプメニュー
	/// </summary>
	public class HelpMenu : EngineBehaviour
	{
		/// <summary>
		/// Close is the first value, so a new instance counts as closed until StartMenu runs.
		/// </summary>
		enum EState
		{
			/// <summary>
			/// メニューを閉じる状況
			/// </summary>
			Close,
			/// <summary>
			/// メニュー停止状況
			/// </summary>
			Wait
		}
		
		HelpMenu.EState currentState;

		void Awake() {
			RegisterButtons(gameObject);
		}

		void Start()
		{
			// The menu starts hidden even if the object was placed in the scene as active.
			HideMenu();
		}
		
		void Update()
		{
		}
		
		/// <summary>
		/// メニュー開始
		/// </summary>
		public void StartMenu()
		{
			ShowMenu();
			currentState = EState.Wait;
		}
		
		/// <summary>
		/// メニュー終了
		/// </summary>
		public void EndMenu()
		{
			HideMenu();
			currentState = EState.Close;
		}
		
		/// <summary>
		/// ヘルプが開いているか
		/// </summary>
		/// <returns><c>true</c> if is opened; otherwise, <c>false</c>.</returns>
		public bool IsOpened()
		{
			return currentState != EState.Close;
		}
		
		void ShowMenu()
		{
			gameObject.SetActive(true);
		}
		
		void HideMenu()
		{
			gameObject.SetActive(false);
		}
		
		public override bool ButtonClicked (ButtonBase buttonPressed)
		{
			// Clicks are ignored unless the menu is open. True is always returned, so the click
			// counts as handled either way.
			if (currentState != EState.Wait)
			{
				return true;
			}

			EButtonID id = buttonPressed.ButtonID;
			switch (id)
			{
			// Only the close button has an effect; every other button ID falls through.
			case EButtonID.Common_Window_Close:
				EndMenu();
				break;

			}
			return true;
		}
	}
}
