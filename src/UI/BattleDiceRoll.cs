/*
 * Places, stretches and rotates a RectTransform for the dice roll display, and shows or hides its
 * object.
 */
using UnityEngine;

namespace UI
{
    public class BattleDiceRoll : MonoBehaviour
    {
        public RectTransform Size;

        /// <summary>
        /// Converts a screen point to virtual screen space and subtracts half the virtual size, so
        /// the middle of the screen becomes (0, 0).
        /// </summary>
        public void SetLocation(Vector2 loc)
        {
            Vector2 origin = new Vector2(Engine.ScreenManager.VirtualScreenWidth * 0.5f, Engine.ScreenManager.VirtualScreenHeight * 0.5f);
            Vector2 newPos = EngineSingleton<ScreenManager>.Instance.ScreenPosToVirtualScreenPos(loc) - origin;
            Size.position = newPos;
        }

        public void SetSize(float y)
        {
            Vector2 newSize = Size.sizeDelta;
            newSize.y = y;
            Size.sizeDelta = newSize;
        }

        public void SetDirection(float angle)
        {
            Size.rotation = Quaternion.Euler(0.0f, 0.0f, angle);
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
