/*
 * Builds and runs the general popup: PopUpInfo describes the label text, font and up to four
 * buttons, and PopUpRoot shows it, routes clicks and closes it. ShowMenu stores the info, shows
 * the window and a background root, fills the button group chosen by the layout and disables the
 * UI beneath; clicks are ignored for the first five frames. A click plays the sound listed for
 * that button and runs its callback, then closes the window unless that button asks not to.
 * CloseMenu hides the window at once, while a coroutine restores the background, IsShowingToUi and
 * the UI beneath two frames later.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace UI {
    public class PopUpInfo {
        public string text;//!< ラベルに表示するテキスト.
        public EPopUpLayout layoutType;//!< ボタン配置の種類.
        public TextAnchor alignment = TextAnchor.MiddleCenter;//!<ラベルのアラインメント. デフォルトはアンカーのデフォルトに合わせて中央.
        public int fontSize = 24;//!< ラベルのフォントサイズを別途指定する場合.
        /// <summary>
        /// Always four entries, matching the largest layout. Entries that a layout does not fill
        /// keep their default values.
        /// </summary>
        public PopUpButtonInfo[] btnInfos = new PopUpButtonInfo[4];//!< ボタンの表示、制御情報.

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        /// <param name="layoutType"></param>
        public PopUpInfo(EPopUpLayout layoutType, string text) {
            // Creates all four button infos with no callback and closing enabled, then fills the
            // first one to four from the built-in text table. Button1 gives OK; Button2 gives
            // Cancel then OK; Button3 gives Cancel, the CommonDialogDontUpdate text with the
            // Cancel ID, then OK; Button4 gives four team choices with the Team1 to Team4 IDs.
            // Index order matters because SetUpButtons copies entry i to button i of the group.
            this.text = text;
            this.layoutType = layoutType;

            for (int i = 0; i < btnInfos.Length; i++) {
                btnInfos[i] = new PopUpButtonInfo();
                btnInfos[i].isDisableClose = false;
                btnInfos[i].callback = null;
            }

            var table = ResourceManager.BuiltInTextTable;
            switch (layoutType) {
            case EPopUpLayout.Button1:
                btnInfos[0].text = table.GetText("CommonDialogOK");
                btnInfos[0].color = EButtonColor.Red;
                btnInfos[0].buttonID = EButtonID.Common_Window_Yes;
                btnInfos[0].soundID = Sound.SeId.SE_03;
                break;
            case EPopUpLayout.Button2:
                btnInfos[0].text = table.GetText("CommonDialogCancel");
                btnInfos[0].color = EButtonColor.Blue;
                btnInfos[0].buttonID = EButtonID.Common_Window_No;
                btnInfos[0].soundID = Sound.SeId.SE_05;

                btnInfos[1].text = table.GetText("CommonDialogOK");
                btnInfos[1].color = EButtonColor.Red;
                btnInfos[1].buttonID = EButtonID.Common_Window_Yes;
                btnInfos[1].soundID = Sound.SeId.SE_04;
                break;
            case EPopUpLayout.Button3:
                btnInfos[0].text = table.GetText("CommonDialogCancel");
                btnInfos[0].color = EButtonColor.Blue;
                btnInfos[0].buttonID = EButtonID.Common_Window_No;
                btnInfos[0].soundID = Sound.SeId.SE_05;

                btnInfos[1].text = table.GetText("CommonDialogDontUpdate");
                btnInfos[1].color = EButtonColor.Blue;
                btnInfos[1].buttonID = EButtonID.Common_Window_Cancel;
                btnInfos[1].soundID = Sound.SeId.SE_05;
                
                btnInfos[2].text = table.GetText("CommonDialogOK");
                btnInfos[2].color = EButtonColor.Red;
                btnInfos[2].buttonID = EButtonID.Common_Window_Yes;
                btnInfos[2].soundID = Sound.SeId.SE_04;
                break;

            case EPopUpLayout.Button4:
                btnInfos[0].text = table.GetText("TeamTypeRelax");
                btnInfos[0].color = EButtonColor.Blue;
                btnInfos[0].buttonID = EButtonID.Common_Window_Team1;
                btnInfos[0].soundID = Sound.SeId.SE_04;
                
                btnInfos[1].text = table.GetText("TeamTypeTrying");
                btnInfos[1].color = EButtonColor.Blue;
                btnInfos[1].buttonID = EButtonID.Common_Window_Team2;
                btnInfos[1].soundID = Sound.SeId.SE_04;
                
                btnInfos[2].text = table.GetText("TeamTypeSerious");
                btnInfos[2].color = EButtonColor.Blue;
                btnInfos[2].buttonID = EButtonID.Common_Window_Team3;
                btnInfos[2].soundID = Sound.SeId.SE_04;
                
                btnInfos[3].text = table.GetText("TeamTypeLifeOrDeath");
                btnInfos[3].color = EButtonColor.Blue;
                btnInfos[3].buttonID = EButtonID.Common_Window_Team4;
                btnInfos[3].soundID = Sound.SeId.SE_04;
                break;
            }
        }
    }

    // 以前使ってた頃データからゲーム内処理を呼びたいときのためのボタン情報ほ保持しておくクラス.
    public class PopUpButtonInfo {
        public string text;
        public EButtonColor color;
        public EButtonID buttonID;
        public Sound.SeId soundID;
        /// <summary>
        /// When true, pressing this button runs its callback but leaves the popup open.
        /// </summary>
        public bool isDisableClose;
        /// <summary>
        /// Run by ButtonClicked before the popup is closed; may be null.
        /// </summary>
        public Action callback;
    }

    /// <summary>
    /// ポップアップのUIなどを一まとめにしたクラス
    /// </summary>
    public class PopUpRoot : EngineInitializeBehaviour {

        public GameObject WindowRoot;
        public PopuUpButtonGroup[] ButtonGroupList;
        public Sprite[] ButtonColors;
        public ButtonBase CloseButton;
        public GameObject CloseButtonShadow;
        public Text TextField;
        public PopUpTextList TextListRoot;
        public PopUpWindowType WindowType;
        public GameObject DummyBGRoot;

        ButtonBase pressedButton;
        public ButtonBase PressedButton {
            get { return pressedButton; }
        }

        /// <summary>
        /// 応急処置: 閉じる処理が終わるまでは真を返す.
        /// </summary>
        public bool IsShowingToUi {
            // Set true by ShowMenu and cleared by the close coroutine two frames after CloseMenu,
            // so unlike IsShowing it stays true while the close finishes.
            get;
            set;
        }

        private PopUpInfo popUpInfo;
        private bool isShowing;
        /// <summary>
        /// Stored from ShowMenu; when true, the close coroutine leaves the UI beneath disabled.
        /// </summary>
        private bool dontEnableButtons;
        /// <summary>
        /// Frames the close coroutine waits before restoring the UI beneath; CloseMenu sets it to
        /// 2.
        /// </summary>
        private int closeWaitFrame;
        /// <summary>
        /// Counts down once per Update from the 5 set in ShowMenu; clicks are swallowed while it is
        /// above zero.
        /// </summary>
        private int openWaitFrame;

        public bool IsShowing {
            get { return isShowing; }
        }

        protected override void Update() {
            base.Update();
            if (openWaitFrame > 0) {
                openWaitFrame--;
            }
            // Escape closes the popup only for the single-button layout, with its own sound 700.
            // The three-button layout handles Escape in ButtonClicked instead.
            if (isShowing && popUpInfo != null && popUpInfo.layoutType == EPopUpLayout.Button1 && Input.GetKeyUp(KeyCode.Escape)) {
                AudioManager.PlaySystemSound(700);
                CloseMenu();
            }
        }

        protected override void Initialize() {
            base.Initialize();
            RegisterButtons(gameObject);
            pressedButton = null;
        }

        /// <summary>
        /// ラベルに表示するテキストを設定する.
        /// </summary>
        /// <param name="text">設定する文字列.</param>
        public void SetText(string text) {
            // With no text field nothing changes. Otherwise the text list is also asked to reset
            // its layout for the new text.
            if (TextField == null) {
                return;
            }

            TextField.text = text;
            if (TextListRoot != null) {
                TextListRoot.UpdateList();
            }
        }

        enum EButtonLocation {
            Location_Left,
            Location_Mid,
            Location_Right,
        }

        public override bool ButtonClicked(ButtonBase buttonPressed) {
            // Returning true without acting marks clicks as handled but drops them during the
            // first frames after ShowMenu and while the base class reports buttons disabled.
            if (openWaitFrame > 0) {
                return true;
            }
            if (IsEnableButton() == false) {
                return true;
            }

            pressedButton = buttonPressed;

            // On Escape in the three-button layout, the pressed button's own ID is rewritten, so
            // the change stays on that button. The switch below reads the new ID because
            // buttonPressed is the same object.
            if (InputManager.GetKeyUp(KeyCode.Escape) && popUpInfo.layoutType == EPopUpLayout.Button3) {
                pressedButton.ButtonID = GetBackButtonIdFromCurrentWindow(pressedButton.ButtonID);
            }

            EButtonID buttonId = buttonPressed.ButtonID;
            switch (buttonId) {
            case EButtonID.Common_Window_Team1:
            case EButtonID.Common_Window_Team2:
            case EButtonID.Common_Window_Team3:
            case EButtonID.Common_Window_Team4:
            case EButtonID.Common_Window_Yes:
            case EButtonID.Common_Window_No:
            case EButtonID.Common_Window_Cancel:
                // Plays the sound of the first button info with this ID. For example, Yes in
                // Button2 plays SE_04 and No plays SE_05.
                for (var i = 0; i < popUpInfo.btnInfos.Length; i++) {
                    if (popUpInfo.btnInfos[i].buttonID == buttonId) {
                        AudioManager.PlaySystemSound((int)popUpInfo.btnInfos[i].soundID);
                        break;
                    }
                }
                break;
            case EButtonID.Common_Window_Close:
                AudioManager.PlaySystemSound(5);
                break;
            }

            // A button not found in the info, such as the close button, gets index -1: no callback
            // runs and the popup always closes.
            var index = GetButtonIndexFromButtonID(buttonPressed.ButtonID);
            StartButtonCallback(index);
            if (IsDisableCloseToButton(index) == false) {
                CloseMenu();
            }

            return true;
        }

        /// <summary>
        /// ボタンのIDから、ボタン配列のインデックス値を返す.
        /// </summary>
        /// <param name="buttonId">ボタンID.</param>
        /// <returns>ボタンが見つからないなら-1.</returns>
        private int GetButtonIndexFromButtonID(EButtonID buttonId) {
            if (popUpInfo == null || popUpInfo.btnInfos == null) {
                return -1;
            }

            for (int i = 0; i < popUpInfo.btnInfos.Length; i++) {
                if (popUpInfo.btnInfos[i].buttonID == buttonId) {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// 指定したインデックス値のボタンを押したときに、ウィンドウを閉じる機能を無効化するかどうかを返す.
        /// 指定のボタンを押してウィンドウを閉じたときに、別に開きたいウィンドウがある場合など無効にしたいケースがあるので.
        /// </summary>
        /// <param name="index"></param>
        /// <returns>無効化するならtrue.</returns>
        private bool IsDisableCloseToButton(int index) {
            if (popUpInfo == null || popUpInfo.btnInfos == null) {
                return false;
            }
            if (index < 0 || index >= popUpInfo.btnInfos.Length) {
                return false;
            }

            return popUpInfo.btnInfos[index].isDisableClose;
        }

        /// <summary>
        /// 指定したインデックス値のボタン用のコールバックを呼ぶ.
        /// </summary>
        /// <param name="index">インデックス値.</param>
        private void StartButtonCallback(int index) {
            if (popUpInfo == null || popUpInfo.btnInfos == null) {
                return;
            }
            if (index < 0 || index >= popUpInfo.btnInfos.Length) {
                return;
            }

            if (popUpInfo.btnInfos[index].callback != null) {
                popUpInfo.btnInfos[index].callback();
            }
        }

        /// <summary>
        /// Returns Common_Window_No when any button info has that ID, unless the incoming ID is
        /// Common_Back, which is kept; with no No entry the ID is unchanged. In the Button3 layout
        /// entry 0 is No, so Escape turns a Cancel or Yes press into No.
        /// </summary>
        private EButtonID GetBackButtonIdFromCurrentWindow(EButtonID currentButtonId) {
            var result = currentButtonId;
            for (var i = 0; i < popUpInfo.btnInfos.Length; i++) {
                if (popUpInfo.btnInfos[i].buttonID == EButtonID.Common_Window_No && result != EButtonID.Common_Back) {
                    result = popUpInfo.btnInfos[i].buttonID;
                }
            }
            return result;
        }

        /// <summary>
        /// ポップアップを表示する.
        /// </summary>
        /// <param name="info">表示情報(テキストなど).</param>
        /// <param name="enableCloseButton">右上のバツボタンを有効にするかどうか.</param>
        /// <param name="dontEnableButtons">ウィンドウを閉じたときに他のボタンを有効化しないかどうか.</param>
        public void ShowMenu(PopUpInfo info, bool enableCloseButton = false, bool dontEnableButtons = false) {
            popUpInfo = info;

            if (DummyBGRoot != null) {
                DummyBGRoot.SetActive(true);
            }

            WindowRoot.SetActive(true);
            // Stopping a pending close coroutine keeps a close made just before this call from
            // later hiding the background or re-enabling the UI beneath under the new popup.
            StopCoroutine("CloseCoroutine");
            openWaitFrame = 5;
            isShowing = true;
            IsShowingToUi = true;

            // TextField and WindowRoot are used without null checks here, so both must be
            // assigned.
            TextField.fontSize = popUpInfo.fontSize;
            TextField.alignment = popUpInfo.alignment;
            SetText(popUpInfo.text);

            SetUpButtons();

            if (CloseButton != null) {
                CloseButton.gameObject.SetActive(enableCloseButton);
            }
            if (CloseButtonShadow != null) {
                CloseButtonShadow.SetActive(enableCloseButton);
            }

            SetOtherButtonsActive(false);

            // Stored last, so it governs only the close that follows this showing.
            this.dontEnableButtons = dontEnableButtons;
        }

        /// <summary>
        /// ポップアップを閉じる.
        /// </summary>
        public void CloseMenu() {
            WindowRoot.SetActive(false);
            // The window hides immediately; the coroutine below waits this many frames before
            // restoring the rest.
            closeWaitFrame = 2;

            if (isShowing) {
                AudioManager.PlaySystemSound(2);
            }

            isShowing = false;

            // Started even when the popup was not showing, so it then also clears IsShowingToUi
            // and, unless dontEnableButtons is set, re-enables the UI beneath.
            StartCoroutine("CloseCoroutine");
        }

        /// <summary>
        /// ボタンの表示モードと、消す動作を設定する
        /// </summary>
        public void SetUpButtons() {
            if (ButtonGroupList == null) {
                return;
            }

            // Hiding every group first leaves only the layout's group visible. Each group's
            // SetActive also makes its buttons interactable again.
            for (var i = 0; i < ButtonGroupList.Length; i++) {
                ButtonGroupList[i].SetActive(false);
            }

            PopuUpButtonGroup buttonGroup = null;

            // Layouts map to groups by position, from Button1 to group 0 up to Button4 to group 3,
            // so the list needs at least four groups for Button4.
            switch (popUpInfo.layoutType) {
            case EPopUpLayout.Button1:
                buttonGroup = ButtonGroupList[0];
                break;
            case EPopUpLayout.Button2:
                buttonGroup = ButtonGroupList[1];
                break;
            case EPopUpLayout.Button3:
                buttonGroup = ButtonGroupList[2];
                break;
            case EPopUpLayout.Button4:
                buttonGroup = ButtonGroupList[3];
                break;
            }

            if (buttonGroup == null) {
                return;
            }

            buttonGroup.SetActive(true);

            //buttons
            var BtnTextCount = buttonGroup.ButtonCount;
            // Fills as many buttons as the group holds, from the info entries in order. The color
            // enum value is used as an index into ButtonColors, so the sprites there must follow
            // the enum order.
            for (var i = 0; i < BtnTextCount; i++) {
                var text = popUpInfo.btnInfos[i].text;
                var buttonIdx = (int)popUpInfo.btnInfos[i].color;
                var sprite = ButtonColors[buttonIdx];
                var bytonId = popUpInfo.btnInfos[i].buttonID;
                
                buttonGroup.SetButtonData(i, bytonId, sprite, text);
            }
        }

        /// <summary>
        /// 指定したボタンの押下を有効、無効にする
        /// </summary>
        /// <param name="btnID"></param>
        /// <param name="set"></param>
        public void EnableButtonType(EButtonID btnID, bool set) {
            // GetComponentsInChildren without includeInactive skips inactive objects, so only
            // active ButtonBase components with the given ID end with interactable equal to set.
            var buttons = this.gameObject.GetComponentsInChildren<ButtonBase>();

            for (var i = 0; i < buttons.Length; i++) {
                if (buttons[i].ButtonID == btnID) {
                    buttons[i].interactable = !set;
                    buttons[i].interactable = set;
                }
            }
        }

        /// <summary>
        /// ウィンドウ表示中に他のボタンを操作できなくする処理. 
        /// </summary>
        /// <param name="set"></param>
        private void SetOtherButtonsActive(bool set) {
            // An error-type popup toggles the PopUp_Window tag; every other type toggles
            // PopUP_Window_Below.
            if (WindowType == PopUpWindowType.Error) {
                UIManager.Instance.SetUIEnableState(EUITag.PopUp_Window, set);
                return;
            }

            UIManager.Instance.SetUIEnableState(EUITag.PopUP_Window_Below, set);
        }

        private IEnumerator CloseCoroutine() {
            // Yields one frame per count, so with closeWaitFrame at 2 the restore below runs two
            // frames after CloseMenu.
            while (closeWaitFrame > 0) {
                closeWaitFrame--;
                yield return null;
            }

            if (DummyBGRoot != null) {
                DummyBGRoot.SetActive(false);
            }

            IsShowingToUi = false;
            if (dontEnableButtons == false) {
                SetOtherButtonsActive(true);
            }

            yield break;
        }
    }
}
