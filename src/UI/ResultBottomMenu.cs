/*
 * A result screen bottom menu that holds next and replay-save buttons, with show and hide helpers
 * and a gauge flag.
 */
using Machikoro;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class ResultBottomMenu : EngineInitializeBehaviour
    {
        public ButtonBase ButtonNext;
        public ButtonBase ReplaySave;

        private float timer;
        private float TIMER_MAX = 15;

        public bool IsGaugeDone
        {
            get
            {
                // The gauge counts as done once the timer is zero or less.
                return timer <= 0f;
            }
        }

        public void ShowMenu()
        {
            gameObject.SetActive(true);
        }

        public void HideMenu()
        {
            gameObject.SetActive(false);
        }
    }
}
