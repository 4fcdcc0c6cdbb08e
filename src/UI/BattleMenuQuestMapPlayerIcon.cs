/*
 * Shows the player's avatar marker on the quest map, swapping its sprite by avatar id and placing
 * it at a given position.
 */
using UI;
using UnityEngine;

namespace UI
{
    public class BattleMenuQuestMapPlayerIcon : EngineBehaviour
    {
        public UnityEngine.UI.Image PlayerIcon;

        public void SetActive(bool isActive)
        {
            if (gameObject.activeSelf != isActive)
            {
                gameObject.SetActive(isActive);
            }
        }

        public void SetAvatar(int avatarId)
        {
            if (PlayerIcon != null)
            {
                // Uses the avatar's stand image with the normal face, set as overrideSprite so the
                // Image's assigned sprite is kept.
                PlayerIcon.overrideSprite = ResourceManager.GetAvatarStandImage(avatarId, Machikoro.TalkFaceType.normal);
            }
        }

        public void SetPosition(Vector3 pos)
        {
            // The position is in world space, not relative to the parent.
            gameObject.transform.position = pos;
        }
    }
}
