/*
 * A scrolling list of friend battle rooms built on BasicList. SetListData stores the room list,
 * Reset sizes the list to it and redraws from the top, and UpdateObjects fills the reusable row
 * slots. Each slot's button script is looked up once in Awake and reused for whichever room
 * scrolls into that slot.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class BattleMenuFriendBattleRoomList : BasicList
    {
        private BattleMenuFriendBattleRoomListButtonRoot[] buttonScriptList;

        private List<PhotonRoom.SearchRoomInfo> RoomInfoList;

        public void SetListData(List<PhotonRoom.SearchRoomInfo> list)
        {
            RoomInfoList = list;
        }

        /// <summary>
        /// Does nothing until SetListData has supplied a list; after redrawing, it clears the
        /// button group's selection.
        /// </summary>
        public void Reset()
        {
            if (RoomInfoList == null)
            {
                return;
            }

            int itemNum = RoomInfoList.Count;
            ResetList(itemNum);

            UpdateObjects(0);

            if (buttonGroup != null)
            {
                buttonGroup.UpdateSelected (null, false);
            }
        }

        protected override void Awake()
        {
            base.Awake();

            buttonScriptList = new BattleMenuFriendBattleRoomListButtonRoot[objectList.Length];
            for(var i = 0; i < buttonScriptList.Length; i++)
            {
                buttonScriptList[i] = objectList[i].GetComponentInChildren<BattleMenuFriendBattleRoomListButtonRoot>();
            }

            RegisterButtons(gameObject);
        }

        protected override void Update()
        {
            base.Update();
        }

        protected override void UpdateObjects(int topIndex)
        {
            if (RoomInfoList == null)
            {
                return;
            }

            int objCount = 0;
            // Slot n shows data index topIndex + n, and indices at or past ObjectListNum hide
            // their slot. For example, five slots, topIndex 3 and ObjectListNum 6 fill slots 0–2
            // with rooms 3–5 and hide slots 3 and 4.
            for (int i = topIndex, iEnd = topIndex + objectList.Length; i < iEnd; ++i)
            {
                if (i >= ObjectListNum)
                {
                    objectList[objCount].gameObject.SetActive(false);
                    ++objCount;
                    continue;
                }

                objectList[objCount].gameObject.SetActive(true);
                var script = buttonScriptList[objCount];
                var room = RoomInfoList[i];

                script.SetInfo(i, room.MasterName, room.MasterAvatarId, room.QuestId);

                ++objCount;
            }
        }
    }
}
