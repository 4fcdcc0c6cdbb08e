/*
 * Drives one team setting entry: its label, a pair of on and off button objects, an optional
 * badge, and queries for the label's height.
 */
using UnityEngine;

namespace UI
{
    public class TeamSettingButton : EngineBehaviour
    {
        [SerializeField]
        ButtonBase ButtonOn;
        [SerializeField]
        ButtonBase ButtonOff;
        [SerializeField]
        UnityEngine.UI.Text textItem;

        [SerializeField]
        GameObject badgeIconRoot;

        public TeamSettingMenuRoot.SettingItem type;

        void Awake()
        {
        }

        public void SetText(string text)
        {
            if (textItem == null)
            {
                return;
            }
            textItem.text = text;
        }

        public void SetSelected(bool isOn)
        {
            // Afterwards exactly one of the pair is active; if either is unassigned, nothing
            // changes.
            if (ButtonOn == null || ButtonOff == null)
            {
                return;
            }
            ButtonOn.gameObject.SetActive(isOn);
            ButtonOff.gameObject.SetActive(!isOn);

        }

        public float GetTextHeight()
        {
            // Returns the height the text's rect currently has, which can differ from
            // GetTextPreferredHeight, the height its content would need.
            return textItem.rectTransform.rect.height;
        }

        // 描画状態の1ラインの大きさを取得
        public float GetTextPreferredHeight()
        {
            return textItem.preferredHeight;
        }

        public void UpdateBadgeIcon(bool active)
        {
            if (badgeIconRoot != null)
            {
                badgeIconRoot.SetActive(active);
            }
        }
    }
}
