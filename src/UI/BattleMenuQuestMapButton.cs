/*
 * Drives one quest point on the quest map. It chooses between a normal and a boss-style level
 * button, and it hides itself when it lies outside a visible rect. SetInfo decides the button type
 * and either fills it or shows it locked; StartUnclokEvent and IsUnclokEvent pass the unlock
 * animation to whichever button SetInfo chose. SetActive records whether the point should exist,
 * and UpdateViewInRect shows it only when that flag is set and the point overlaps the given rect.
 */
using UnityEngine;

namespace UI
{
    public class BattleMenuQuestMapButton : EngineBehaviour
    {
        /// <summary>
        /// This is the visibility asked for through SetActive; gameObject.activeSelf can differ
        /// because UpdateViewInRect hides points outside the rect.
        /// </summary>
        private bool isActive = false;
        /// <summary>
        /// Set by SetInfo when data is present and used by the unlock calls to pick a button; a
        /// SetInfo call with null data leaves the previous value.
        /// </summary>
        private bool isButtonTypeNormal;

        public BattleMenuQuestMapButtonLevel LevelButtonNormal;
        public BattleMenuQuestMapButtonLevel LevelButtonBoss;
        public RectTransform BaseRect;
        private Rect myRect;

        public UiScene.BattleMenuQuestData QuestData { get; private set; }

        public void SetActive(bool isActive)
        {
            this.isActive = isActive;

            if (gameObject.activeSelf != isActive)
            {
                gameObject.SetActive(isActive);
            }
        }

        /// <summary>
        /// Reports the GameObject's state, which includes rect culling, not the flag stored by
        /// SetActive.
        /// </summary>
        public bool IsActive()
        {
            return gameObject.activeSelf;
        }

        public void SetInfo(UiScene.BattleMenuQuestData questData, int currentDifficulty)
        {
            QuestData = questData;
            // With no data, the point shows a locked normal button and hides the boss button.
            if (questData == null)
            {
                if (LevelButtonNormal != null)
                {
                    LevelButtonNormal.SetActive(true);
                    LevelButtonNormal.SetTypeLocked();
                }

                if (LevelButtonBoss != null)
                {
                    LevelButtonBoss.SetActive(false);
                }

                return;
            }

            bool isTutorial = (questData.PictureType == UiScene.QuestPictureType.Tutorial);
            bool isBoss = questData.IsBoss;

            // Tutorial and boss quests both use LevelButtonBoss; all other quests use
            // LevelButtonNormal. A quest that is not unlocked gets the locked look instead of its
            // data.
            isButtonTypeNormal = (!isTutorial && !isBoss);
            if (LevelButtonNormal != null)
            {
                LevelButtonNormal.SetActive(isButtonTypeNormal);
                if (isButtonTypeNormal)
                {
                    if (!questData.IsUnlock)
                    {
                        LevelButtonNormal.SetTypeLocked();
                    }
                    else
                    {
                        LevelButtonNormal.SetInfo(questData, isTutorial, currentDifficulty);
                    }
                }
            }

            if (LevelButtonBoss != null)
            {
                LevelButtonBoss.SetActive(!isButtonTypeNormal);
                if (!isButtonTypeNormal)
                {
                    if (!questData.IsUnlock)
                    {
                        LevelButtonBoss.SetTypeLocked();
                    }
                    else
                    {
                        LevelButtonBoss.SetInfo(questData, isTutorial, currentDifficulty);
                    }
                }
            }
        }

        public void StartUnclokEvent()
        {
            if (isButtonTypeNormal)
            {
                if (LevelButtonNormal != null)
                {
                    LevelButtonNormal.StartUnlock();
                }
            }
            else
            {
                if (LevelButtonBoss != null)
                {
                    LevelButtonBoss.StartUnlock();
                }
            }
        }

        public bool IsUnclokEvent()
        {
            if (isButtonTypeNormal)
            {
                if (LevelButtonNormal != null)
                {
                    return LevelButtonNormal.IsUnlocking();
                }
            }
            else
            {
                if (LevelButtonBoss != null)
                {
                    return LevelButtonBoss.IsUnlocking();
                }
            }

            return false;
        }

        public void UpdateViewInRect(Rect targetRect)
        {
            bool rectIn = IsInRect(targetRect);

            // The overlap is checked first and then the stored flag, so the point never shows
            // while SetActive(false) is in force.
            if (rectIn)
            {
                rectIn = isActive;
            }

            if (gameObject.activeSelf != rectIn)
            {
                gameObject.SetActive(rectIn);
            }
        }

        /// <summary>
        /// Keeps the rect's size; IsInRect reuses its width and height and only moves its origin.
        /// </summary>
        void Awake()
        {
            if (BaseRect != null)
            {
                myRect = BaseRect.rect;
            }
        }

        private bool IsInRect(Rect targetRect)
        {
            if (BaseRect == null)
            {
                return false;
            }

            // The transform position is treated as the centre, so subtracting half the size gives
            // the lower-left corner that Rect expects; a centre of (100, 50) with a size of 80 by
            // 40 gives the origin (60, 30).
            Vector3 worldPos = gameObject.transform.position;
            worldPos.x -= BaseRect.rect.width * 0.5F;
            worldPos.y -= BaseRect.rect.height * 0.5F;

            myRect.Set(worldPos.x, worldPos.y, myRect.width, myRect.height);

            return targetRect.Overlaps(myRect);
        }
    }
}
