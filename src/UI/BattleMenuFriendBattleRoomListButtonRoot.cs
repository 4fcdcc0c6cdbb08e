/*
 * Wraps a room button and hides its content while the row is off screen. Each frame it compares
 * the row's world y with plus or minus half the virtual game height and toggles ButtonRoot; for
 * example, a height of 1334 gives ±667. SetInfo passes straight through to the button.
 */
using Machikoro;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class BattleMenuFriendBattleRoomListButtonRoot : EngineBehaviour
    {
        public GameObject ButtonRoot;
        public BattleMenuFriendBattleRoomListButton ButtonScript;

        private RectTransform trans;

        private void Update()
        {
            if (trans == null)
            {
                // The RectTransform is fetched on the first Update and cached.
                trans = GetComponent<RectTransform>();
            }

            float HALF_HEIGHT = Engine.ScreenManager.VirtualGameHeight * 0.5f;

            bool isOffScreen = trans.position.y < -HALF_HEIGHT || trans.position.y > HALF_HEIGHT;
            if(isOffScreen)
            {
                ButtonRoot.SetActive(false);
            }
            else if(!isOffScreen)
            {
                ButtonRoot.SetActive(true);
            }
        }

        public void SetInfo(int index, string playerName, int avatarId, int questId)
        {
            ButtonScript.SetInfo(index, playerName, avatarId, questId);
        }
    }
}
