/*
 * Shows a text entry popup with a label and one input field, and reports which button closed it.
 * ShowMenu fills the label from a PopUpInputInfo, clears the field and disables the UI tagged as
 * below popups. Any registered button click records the pressed button, plays a sound for OK or
 * Cancel and closes the popup, which re-enables that UI. Callers then read PressedButton and
 * GetInputText, which passes the typed text through InputTextChecker with the stored limit.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI {
    public class PopUpInputInfo {
        public string text;//!< ラベルに表示するテキスト.
        public int fontSize = 24;//!< ラベルのフォントサイズを別途指定する場合
        /// <summary>
        /// Passed as the limit when the text is read back; the input field itself accepts ten times
        /// as many characters.
        /// </summary>
        public int inputLimit = 10;// 入力できる文字数
        public TextAnchor alignment = TextAnchor.MiddleCenter;//!<ラベルのアラインメント. デフォルトはアンカーのデフォルトに合わせて中央
    }

    public class PopUpInputRoot : EngineInitializeBehaviour {

        public GameObject WindowRoot;
        public GameObject CloseButton;
        public Text TextTitle;
        public InputField TextInput;

        ButtonBase pressedButton;
        public ButtonBase PressedButton {
            get { return pressedButton; }
        }

        bool isShowing;
        public bool IsShowing {
            get { return isShowing; }
        }

        enum EButtonLocation {
            Location_Left,
            Location_Mid,
            Location_Right,
        }

        /// <summary>
        /// Replaced by each ShowMenu call with the info's inputLimit; the 8 is used only if
        /// GetInputText runs before any ShowMenu.
        /// </summary>
        int LimitNum = 8;

        protected override void Update() {
            base.Update();
        }

        protected override void Initialize() {
            base.Initialize();
            RegisterButtons(gameObject);
            // Cleared only here. ShowMenu does not reset it, so PressedButton keeps the last click
            // until a new one arrives.
            pressedButton = null;
        }
        /// <summary>
        /// ラベルに表示するテキストを設定する.
        /// </summary>
        /// <param name="text">設定する文字列.</param>
        public void SetText(string text) {
            if (TextTitle == null) {
                return;
            }

            TextTitle.text = text;
        }

        public override bool ButtonClicked(ButtonBase buttonPressed) {
            // Every click, whatever its ID, is recorded and closes the popup. Only OK and Cancel
            // get their own sounds (3 and 5), played before the close sound.
            pressedButton = buttonPressed;

            EButtonID buttonId = buttonPressed.ButtonID;
            switch (buttonId) {
            case EButtonID.Common_Window_Ok:
                AudioManager.PlaySystemSound(3);
                break;
            case EButtonID.Common_Window_Cancel:
                AudioManager.PlaySystemSound(5);
                break;
            }

            CloseMenu();
            return true;
        }

        /// <summary>
        /// ポップアップを表示する.
        /// </summary>
        /// <param name="info">表示情報(テキストなど).</param>
        /// <param name="enableCloseButton">右上のバツボタンを有効にするかどうか.</param>
        public void ShowMenu(PopUpInputInfo info, bool enableCloseButton) {
            WindowRoot.SetActive(true);
            isShowing = true;

            SetText(info.text);

            // フォントサイズを適用.
            TextTitle.fontSize = info.fontSize;
            // アラインメントを適用.
            TextTitle.alignment = info.alignment;

            TextInput.text = string.Empty;

            LimitNum = info.inputLimit;
            // For example, an inputLimit of 10 lets 100 characters be typed; the stored LimitNum
            // is applied only when the text is read.
            TextInput.characterLimit = info.inputLimit * 10;

            if (CloseButton != null) {
                CloseButton.SetActive(enableCloseButton);
            }

            // Blocks the UI tagged as below popups until CloseMenu turns it back on.
            SetOtherButtonsActive(false);
        }

        /// <summary>
        /// ポップアップを閉じる.
        /// </summary>
        public void CloseMenu() {
            WindowRoot.SetActive(false);

            SetOtherButtonsActive(true);
            // The close sound plays only when the popup was showing, so closing twice plays it
            // once.
            if (isShowing) {
                AudioManager.PlaySystemSound(2);
            }

            isShowing = false;
        }

        /// <summary>
        /// 入力されている文字列を返す
        /// </summary>
        public string GetInputText() {
            // The text is run through InputTextChecker.ToLimitText and then ToLimitNumText with
            // LimitNum. The result is written back, so the field shows exactly what is returned.
            string tmp = TextInput.text;
            tmp = InputTextChecker.ToLimitText(tmp);
            tmp = InputTextChecker.ToLimitNumText(tmp, LimitNum);
            TextInput.text = tmp;

            return tmp;
        }

        /// <summary>
        /// ボタンの位置を設定する.
        /// </summary>
        /// <param name="location">設定する位置.</param>
        /// <param name="btn">設定するボタン.</param>
        private void SetButtonLocation(EButtonLocation location, ButtonBase btn) {
            var rectTransform = btn.GetComponent<RectTransform>();

            switch (location) {
            case EButtonLocation.Location_Left:
                rectTransform.anchorMax = new Vector2(0, 0);
                rectTransform.anchorMin = new Vector2(0, 0);
                rectTransform.anchoredPosition = new Vector3(
                    (rectTransform.sizeDelta.x / 2.0f) + 10.0f,
                    rectTransform.anchoredPosition.y);
                break;
            case EButtonLocation.Location_Mid:
                rectTransform.anchorMax = new Vector2(0.5f, 0);
                rectTransform.anchorMin = new Vector2(0.5f, 0);
                rectTransform.anchoredPosition = new Vector3(
                    0.0f,
                    rectTransform.anchoredPosition.y);
                break;
            case EButtonLocation.Location_Right:
                rectTransform.anchorMax = new Vector2(1, 0);
                rectTransform.anchorMin = new Vector2(1, 0);
                rectTransform.anchoredPosition = new Vector3(
                    -((rectTransform.sizeDelta.x / 2.0f) + 10.0f),
                    rectTransform.anchoredPosition.y);
                break;
            }
        }

        private void SetOtherButtonsActive(bool set) {
            UIManager.Instance.SetUIEnableState(EUITag.PopUP_Window_Below, set);
        }
    }
}
