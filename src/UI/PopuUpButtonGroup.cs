/*
 * Groups the buttons of one popup layout. SetButtonData ignores a missing list or an index outside
 * it. SetActive shows or hides the group and makes every button interactable again, whether
 * showing or hiding.
 */
using UnityEngine;

namespace UI {
    public class PopuUpButtonGroup : EngineBehaviour {
        public PopuUpButton[] ButtonList;

        private void Awake() {
        }

        public int ButtonCount {
            get {
                // Returns 0 when no list is assigned, so no button gets filled.
                return (ButtonList != null) ? ButtonList.Length : 0;
            }
        }

        public void SetButtonData(int index, EButtonID buttonId, Sprite sprite, string text) {
            if (ButtonList == null) {
                return;
            }

            if (index < 0 || ButtonList.Length <= index) {
                return;
            }

            ButtonList[index].SetData(buttonId, sprite, text);
        }

        public void SetActive(bool isActive) {
            gameObject.SetActive(isActive);

            if (ButtonList != null) {
                for (int i = 0; i < ButtonList.Length; i++) {
                    ButtonList[i].SetButtonIteractable(true);
                }
            }
        }
    }
}
