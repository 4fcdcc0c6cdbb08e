/*
 * A pooled, scrolling list of chat channels built on BasicList. Each pooled object holds a
 * ChatChannelItemRoot and a ButtonBase, and UpdateObjects fills the slots from channelData
 * starting at a top index. Reset rebuilds the data, keeps the scroll position across the list
 * rebuild and reselects the previously chosen channel.
 */
using Machikoro;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class ChatChannelList : BasicList
    {
        private ChatChannelItemRoot[] channelItems;
        private List<ChatChannelItem.DispData> channelData;

        public void Reset(List<ChatChannelViewModel> data, ChatChannelViewModel selectedData)
        {
            channelData = new List<ChatChannelItem.DispData>();

            if (data != null)
            {
                for (int i = 0; i < data.Count; ++i)
                {
                    channelData.Add(new ChatChannelItem.DispData(data[i]));
                }
            }

            int num = channelData.Count;
            // The scroll position and rate are saved before ResetList and restored afterwards, so
            // refreshing the channels does not make the view jump.
            float scroll = this.currentScroll;
            float rate = GetScrollRate();
            ResetList(num);
            UpdateObjects(0);
            this.currentScroll = scroll;
            SetScrollRate(rate);

            // ボタンの選択情報上書き
            if (selectedData != null)
            {
                // The first pooled button whose item matches both the channel type and the id is
                // selected, and the search stops there; only items that currently hold data are
                // checked.
                for (int i = 0; i < objectButtonList.Length; ++i)
                {
                    var item = this.objectButtonList[i].GetComponent<ChatChannelItem>();
                    if (item != null && item.GetDispData() != null)
                    {
                        var dispData = item.GetDispData();
                        if (dispData.Channeltype == selectedData.ChannelType &&
                            dispData.Id == selectedData.Id)
                        {
                            this.objectButtonList[i].SetSelected(true);
                            return;
                        }
                    }
                }
            }
        }

        protected override void Awake()
        {
            base.Awake();
            
            // All pooled objects start hidden; UpdateObjects(0) then runs with no data yet and
            // keeps every item hidden.
            for (int i = 0; i < ObjectListNum; ++i)
            {
                this.objectList[i].SetActive(false);
            }

            this.channelItems = new ChatChannelItemRoot[this.objectList.Length];
            for (int i = 0; i < this.channelItems.Length; ++i)
            {
                this.channelItems[i] = this.objectList[i].GetComponentInChildren<ChatChannelItemRoot>();
            }

            UIManager.Instance.GetGlobalMenuUi().Chat.RegisterButtons(gameObject);

            UpdateObjects(0);
        }

        /// <summary>
        /// Takes one button from each pooled object's children, at the same index as in objectList;
        /// returns false when there is no pool yet.
        /// </summary>
        protected override bool CreateButtonList()
        {
            if (this.objectList == null)
            {
                return false;
            }

            int listCount = this.objectList.Length;

            this.objectButtonList = new ButtonBase[listCount];
            for (int i = 0; i < this.objectList.Length; ++i)
            {
                this.objectButtonList[i] = this.objectList[i].GetComponentInChildren<ButtonBase>();
            }

            return true;
        }

        protected override void Update()
        {
            base.Update();
        }

        protected override void UpdateScrollInput(Vector2 delta)
        {
            base.UpdateScrollInput(delta);
        }

        protected override void Initialize()
        {
            base.Initialize();
        }
        
        /// <summary>
        /// Slot i shows channelData[topIndex + i], or is hidden when that index is out of range or
        /// null. For example, topIndex 3 with five slots and six entries shows entries 3 to 5 in
        /// slots 0 to 2 and hides slots 3 and 4.
        /// </summary>
        protected override void UpdateObjects(int topIndex)
        {
            for (int i = 0; i < this.channelItems.Length; ++i)
            {
                int index = topIndex + i;
                if (this.channelData == null ||
                    this.channelData.Count <= index ||
                    this.channelData[index] == null)
                {
                    this.channelItems[i].gameObject.SetActive(false);
                    continue;
                }
                this.channelItems[i].gameObject.SetActive(true);

                this.channelItems[i].SetDispData(this.channelData[index]);
            }
        }
    }
}
