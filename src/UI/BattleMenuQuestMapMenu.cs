/*
 * A thin front for the quest map screen: each call is passed on to the map point manager or the
 * difficulty button. Every call checks for a missing reference and, if one is missing, does
 * nothing or returns a fallback value. Show and Hide turn the whole menu object on and off.
 */
using System.Collections.Generic;
using UI;
using UnityEngine;

namespace UI
{
    public class BattleMenuQuestMapMenu : EngineBehaviour
    {
        public BattleMenuQuestMapPointManager MapManager;
        public BattleMenuQuestMapDifficultyButton DifficultyButton;

        /// <summary>
        /// Only prepares the manager; the map contents come from SetupMap and the avatar from
        /// SetupPlayer.
        /// </summary>
        public void Init()
        {
            if (MapManager != null)
            {
                MapManager.Setup();
            }
        }

        public void SetupMap(List<UiScene.BattleMenuQuestData> list, int difficulty)
        {
            if (MapManager != null)
            {
                MapManager.SetupMap(list, difficulty);
            }
        }

        public void SetupPlayer(int avatarId)
        {
            if (MapManager != null)
            {
                MapManager.SetupPlayer(avatarId);
            }
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void StartUnlock()
        {
            if (MapManager != null)
            {
                MapManager.StartUnlockEvent();
            }
        }

        /// <summary>
        /// Returns false when there is no manager, so a caller checking this treats the event as
        /// finished.
        /// </summary>
        public bool IsUnlockEvent()
        {
            if (MapManager == null)
            {
                return false;
            }

            return MapManager.IsUnlockEvent();
        }
        
        public void ResetScrollPos(int iconIndex)
        {
            if (MapManager == null)
            {
                return;
            }

            MapManager.ResetScrollPos(iconIndex);
        }

        /// <summary>
        /// Asks the manager whether its own current scroll x lies in the allowed range; returns
        /// false without a manager.
        /// </summary>
        public bool IsScrollPosInEnableRange()
        {
            if (MapManager != null)
            {
                return MapManager.IsScrollPosInEnableRange(MapManager.GetCurrentScrollPosX());
            }

            return false;
        }

        /// <summary>
        /// The Vector3.zero fallback cannot be told apart from a real icon at the origin.
        /// </summary>
        public Vector3 GetIconPosition(int iconIndex)
        {
            if (MapManager == null)
            {
                return Vector3.zero;
            }

            return MapManager.GetIconPosition(iconIndex);
        }

        public void SetPlayerPosition(int iconIndex)
        {
            if (MapManager != null)
            {
                MapManager.SetPlayerPosition(iconIndex);
            }
        }

        /// <summary>
        /// Returns -1 when there is no manager.
        /// </summary>
        public int GetPlayerPositionIconIndex()
        {
            if (MapManager != null)
            {
                return MapManager.GetPlayerPositionIconIndex();
            }

            return -1;
        }

        /// <summary>
        /// Updates only the difficulty widgets; the map itself is refreshed through SetupMap.
        /// </summary>
        public void SetButtonInfo(int difficulty)
        {
            if (DifficultyButton != null)
            {
                DifficultyButton.SetDifficulty(difficulty);
            }
        }
    }
}
