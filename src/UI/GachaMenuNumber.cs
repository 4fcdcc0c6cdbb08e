/*
 * Shows or hides a number label. SetupNumberText makes Root visible and sets the text, while Hide
 * only hides Root and leaves the text. Each reference is skipped when unassigned.
 */
using UnityEngine;
using UnityEngine.UI;
using Machikoro;
using Machikoro.Model;

namespace UI
{
    public class GachaMenuNumber : EngineBehaviour
    {
        public GameObject Root;

        public Text Text;

        public void Hide()
        {
            if (Root != null)
            {
                Root.SetActive(false);
            }
        }

        public void SetupNumberText(string numberText)
        {
            if (Root != null)
            {
                Root.SetActive(true);
            }

            if (Text != null)
            {
                Text.text = numberText;
            }
        }
    }
}
