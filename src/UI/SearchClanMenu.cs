/*
 * Runs a text-input page as a three-state machine. StartMenu shows it and waits, the OK button
 * moves it to Inputed, and EndMenu hides and closes it. Callers poll IsInputed and read
 * GetInputName, and RestartInput goes back to waiting so OK counts again.
 */
using UnityEngine;

using UnityEngine.UI;

using UI;

namespace UI
{
    /// <summary>
    /// フレンドメニューのサーチページ
    /// </summary>
    public class SearchClanMenu : EngineBehaviour
    {
        #region // ステート

        /// <summary>ステート</summary>
        private enum EState
        {
            Close,      // 非アクティブ状態
            Wait,       // 入力待ち
            Inputed,    // 入力済み状態
        }

        #endregion

        public InputField InputField;
		EState currentState;

		public string GetInputName()
		{
			return InputField.text;
		}

		public bool IsInputed()
		{
			return (currentState == EState.Inputed);
		}

        void Awake()
        {
            RegisterButtons(gameObject);
        }

		// Use this for initialization
		void Start () {
			// The page starts hidden in Close until StartMenu.
			EndMenu();
		}

		// Update is called once per frame
		void Update () {

		}

		public void StartMenu()
		{
			gameObject.SetActive(true);
			currentState = EState.Wait;
		}

		public void RestartInput()
		{
			currentState = EState.Wait;
		}

		public void EndMenu()
		{
			gameObject.SetActive(false);
			currentState = EState.Close;
		}

        public override bool ButtonClicked(ButtonBase buttonPressed)
        {
            // Outside Wait every click is reported handled and ignored, so a second OK does
            // nothing until RestartInput.
            if (currentState != EState.Wait)
            {
                return true;
            }

            if (base.ButtonClicked(buttonPressed))
            {
                return true;
            }

            switch (buttonPressed.ButtonID)
            {
                case EButtonID.Common_Window_Ok:
                    {
                        // OKボタンが押されたら入力済みにする
                        currentState = EState.Inputed;
                    }
                    break;
            }
            return false;
        }
    }
} // NAMESPACE
