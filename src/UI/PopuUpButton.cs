/*
 * Represents one popup button. SetData sets its ID, background sprite and label, and
 * SetButtonIteractable toggles whether it can be pressed; each part is skipped when its reference
 * is unassigned.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI {
    public class PopuUpButton : EngineBehaviour {
        public Text Text;
        public Image BgImage;
        public ButtonBase Button;

        private void Awake() {
        }

        public void SetData(EButtonID buttonId, Sprite sprite, string text) {
            if (Button != null) {
                Button.ButtonID = buttonId;
            }
            if (BgImage != null) {
                BgImage.sprite = sprite;
            }
            if (Text != null) {
                Text.text = text;
            }
        }

        public void SetButtonIteractable(bool isInteractable) {
            if (Button != null) {
                Button.interactable = isInteractable;
            }
        }
    }
}
