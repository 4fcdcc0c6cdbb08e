/*
 * A friend battle submenu that only shows or hides its own game object.
 */
namespace UI
{
    using UnityEngine;

    public class BattleMenuFriendSubMenu : EngineBehaviour
    {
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
