/*
 * Wraps a lock icon on the quest map; it reports the icon's width and shows or hides it only when
 * the state changes.
 */
using UI;
using UnityEngine;

namespace UI
{
    public class BattleMenuQuestMapLockIcon : EngineBehaviour
    {
        public RectTransform Transform;

        /// <summary>
        /// Returns 0 when no RectTransform is assigned.
        /// </summary>
        public float GetWidth()
        {
            if (Transform == null)
            {
                return 0.0F;
            }

            return Transform.rect.width;
        }

        public void SetActive(bool isActive)
        {
            if (gameObject.activeSelf != isActive)
            {
                gameObject.SetActive(isActive);
            }
        }

    }
}
