/*
 * Shows one player title in a window animated in and out, with a small state machine deciding when
 * the object is really hidden. ShowMenu fills the icon and rarity label and plays In. HideMenu
 * either deactivates at once or plays Out; after that, Update moves StartClose to Closing a frame
 * later and deactivates the object once layer 0's clip ends. IsOpened and IsClosed are both false
 * while a close is under way.
 */
using Machikoro;
using UnityEngine;
using UnityEngine.UI;

namespace UI {
    public class PlayerTitleDetailWindowMenu : EngineBehaviour {
        public Animator Animator;
        public PlayerTitleIconBase TitleIcon;
        public Text RarityTypeName;

        enum State {
            None,
            View,
            StartClose,
            Closing,
        }
        State currentState = State.None;

        public static readonly int AnimationHashTag_In = Animator.StringToHash("Base Layer.In");
        public static readonly int AnimationHashTag_Out = Animator.StringToHash("Base Layer.Out");

        public bool IsOpened() {
            return currentState == State.View;
        }

        public bool IsClosed() {
            return currentState == State.None;
        }

        public void ShowMenu(int titleId) {
            gameObject.SetActive(true);
            Setup(titleId);

            if (Animator != null) {
                Animator.Play(AnimationHashTag_In);
            }
            currentState = State.View;
        }

        /// <summary>
        /// Forcing hides the object at once in any state, which also cuts short an animated close.
        /// Otherwise only a call in View starts a close, so repeated calls never restart the Out
        /// animation.
        /// </summary>
        public void HideMenu(bool isForce = false) {
            if (isForce) {
                gameObject.SetActive(false);
                currentState = State.None;
                return;
            }
            if (currentState == State.StartClose || currentState == State.Closing || currentState == State.None) {
                return;
            }

            if (Animator != null) {
                Animator.Play(AnimationHashTag_Out);
            }
            currentState = State.StartClose;
        }

        public override bool ButtonClicked(ButtonBase buttonPressed) {
            // If the base class handles the click, Back is not processed here.
            if (base.ButtonClicked(buttonPressed)) {
                return true;
            }

            EButtonID buttonId = buttonPressed.ButtonID;
            switch (buttonId) {
            case EButtonID.Common_Back:
                AudioManager.PlaySystemSound(5);
                HideMenu();
                return true;
            }

            return false;
        }

        private void Update() {
            switch (currentState) {
            case State.None:
                break;
            case State.View:
                break;
            // One frame in StartClose gives the Animator an update after Play(Out) before its
            // progress is checked.
            case State.StartClose:
                currentState = State.Closing;
                break;
            // Waits while normalized time is below 1. Without an Animator that check is false, so
            // the close ends at once. A ShowMenu call meanwhile sets View and drops this close.
            case State.Closing:
                if (IsPlayingAnimation()) {
                    break;
                }
                gameObject.SetActive(false);
                currentState = State.None;
                break;
            }
        }

        bool IsPlayingAnimation() {
            if (Animator != null) {
                return Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f;
            }
            return false;
        }

        void Setup(int titleId) {
            // An unknown title id leaves the icon and label showing their previous content.
            var titleData = ResourceManager.PlayerTitleDatabase.GetPlayerTitleData(titleId);
            if (titleData == null) {
                return;
            }

            if (TitleIcon != null) {
                TitleIcon.SetInfo(titleData.Name, titleData.RarityType);
            }

            if (RarityTypeName != null) {
                // Each known rarity maps to a fixed common text key; any other value clears the
                // label.
                switch (titleData.RarityType) {
                case PlayerTitleRarityType.Bronze:
                    RarityTypeName.text = ResourceManager.CommonTextTable.GetText("PlayerTitleRarityTypeBronze");
                    break;
                case PlayerTitleRarityType.Silver:
                    RarityTypeName.text = ResourceManager.CommonTextTable.GetText("PlayerTitleRarityTypeSilver");
                    break;
                case PlayerTitleRarityType.Gold:
                    RarityTypeName.text = ResourceManager.CommonTextTable.GetText("PlayerTitleRarityTypeGold");
                    break;
                case PlayerTitleRarityType.Miracle:
                    RarityTypeName.text = ResourceManager.CommonTextTable.GetText("PlayerTitleRarityTypeMiracle");
                    break;
                default:
                    RarityTypeName.text = string.Empty;
                    break;
                }
            }
        }
    }
}
