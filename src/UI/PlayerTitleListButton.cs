/*
 * Fills one row of the title list from a view model. The shared icon gets the name and rarity, the
 * selection marker follows IsSelect, and the button label switches between the selected and select
 * text keys. A null model is stored but leaves the row's visuals unchanged.
 */
using Machikoro;
using UnityEngine;
using UnityEngine.UI;

namespace UI {
    public class PlayerTitleListButton : EngineBehaviour {
        public PlayerTitleIconBase IconBase;
        public GameObject SelectRoot;
        public Text ButtonText;

        public PlayerTitleViewModel PlayerTitleData { get; private set; }

        private void Awake() {
        }

        public void SetInfo(PlayerTitleViewModel data) {
            PlayerTitleData = data;

            if (data == null) {
                return;
            }

            if (IconBase != null) {
                IconBase.SetInfo(data.TitleName, data.RarityType);
            }

            // Toggled only when its current state differs from IsSelect.
            if (SelectRoot != null && SelectRoot.activeSelf != data.IsSelect) {
                SelectRoot.SetActive(data.IsSelect);
            }

            if (ButtonText != null) {
                if (data.IsSelect) {
                    ButtonText.text = ResourceManager.CommonTextTable.GetText("PlayerTitleSelectButton_Selected");
                } else {
                    ButtonText.text = ResourceManager.CommonTextTable.GetText("PlayerTitleSelectButton_Select");
                }
            }
        }
    }
}
