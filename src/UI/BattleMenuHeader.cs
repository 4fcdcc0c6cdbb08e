/*
 * A battle menu header that exposes back and home buttons for other code to wire up, and can show
 * or hide itself.
 */
namespace UI
{
    using UnityEngine;
    using UnityEngine.UI;

    public class BattleMenuHeader : EngineBehaviour
    {
        public ButtonBase BackButton;
        public ButtonBase HomeButton;

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
