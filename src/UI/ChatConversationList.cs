using Machikoro;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// 会話一覧. Recycled scroll list like ChatChannelList: the slot objects are filled from the
    /// conversation rows (a separator row before the first message of each day, then the messages),
    /// starting at the top index.
    /// </summary>
    public class ChatConversationList : BasicList
    {
        private ChatConversationItemMessage[] messageItems;
        private ChatConversationItemSeparator[] separatorItems;
        private List<ChatConversationItem.DispData> conversationData = new List<ChatConversationItem.DispData>();
        private List<ChatMessageViewModel> messages = new List<ChatMessageViewModel>();
        private ChatChannelType channelType;

        public void Reset(List<ChatMessageViewModel> data, ChatChannelType type)
        {
            channelType = type;
            messages = data != null ? new List<ChatMessageViewModel>(data) : new List<ChatMessageViewModel>();
            Rebuild();
        }

        public void Add(ChatMessageViewModel data)
        {
            messages.Add(data);
            Rebuild();
        }

        /// <summary>Removes the messages of the given player (a blocked player's lines).</summary>
        public void Remove(ulong id)
        {
            messages.RemoveAll(m => m.PlayerId == id);
            Rebuild();
        }

        /// <summary>The distance of the view's bottom from the list's end, kept when rows are added.</summary>
        public float GetListPosOfDispBottom()
        {
            return maxScroll - (topObjectIndex * RowSize() + currentScroll);
        }

        /// <summary>Scrolls the view's bottom to pos above the list's end: the top row shown, and the
        /// offset within it.</summary>
        public void SetListPosOfDispBottom(float pos)
        {
            float scroll = Mathf.Clamp(maxScroll - pos, 0f, maxScroll);
            topObjectIndex = (int)(scroll / RowSize());
            SetListPosition(scroll - topObjectIndex * RowSize());
            SetScrollRate(maxScroll > 0f ? scroll / maxScroll : 0f);
            UpdateObjects(topObjectIndex);
        }

        private float RowSize()
        {
            return objectRect.rect.height + VerticalMargin;
        }

        private void Rebuild()
        {
            conversationData = new List<ChatConversationItem.DispData>();
            DateTime lastDay = DateTime.MinValue;
            foreach (ChatMessageViewModel message in messages)
            {
                DateTime day = DateTimeOffset.FromUnixTimeSeconds(message.TimeStamp).ToLocalTime().Date;
                if (day != lastDay)
                {
                    conversationData.Add(new ChatConversationItemSeparator.DispData(day));
                    lastDay = day;
                }
                conversationData.Add(new ChatConversationItemMessage.DispData(message, channelType));
            }

            // ResetList resets the scroll, so the distance from the bottom is kept and set again.
            float bottom = GetListPosOfDispBottom();
            ResetList(conversationData.Count);
            SetListPosOfDispBottom(bottom);
        }

        protected override void Awake()
        {
            base.Awake();

            // Slots stay hidden until UpdateObjects fills them.
            for (int i = 0; i < ObjectListNum; ++i)
            {
                this.objectList[i].SetActive(false);
            }

            this.messageItems = new ChatConversationItemMessage[this.objectList.Length];
            this.separatorItems = new ChatConversationItemSeparator[this.objectList.Length];
            for (int i = 0; i < this.objectList.Length; ++i)
            {
                this.messageItems[i] = this.objectList[i].GetComponentInChildren<ChatConversationItemMessage>(true);
                this.separatorItems[i] = this.objectList[i].GetComponentInChildren<ChatConversationItemSeparator>(true);
            }

            UpdateObjects(0);
        }

        protected override void UpdateObjects(int topIndex)
        {
            if (this.messageItems == null)
            {
                return;
            }
            for (int i = 0; i < this.messageItems.Length; ++i)
            {
                int index = topIndex + i;
                ChatConversationItem.DispData data = (index < this.conversationData.Count) ? this.conversationData[index] : null;
                this.objectList[i].SetActive(data != null);
                if (data == null)
                {
                    continue;
                }
                ChatConversationItem shown = data.IsMessage ? (ChatConversationItem)this.messageItems[i] : this.separatorItems[i];
                ChatConversationItem hidden = data.IsMessage ? (ChatConversationItem)this.separatorItems[i] : this.messageItems[i];
                if (hidden != null)
                {
                    hidden.gameObject.SetActive(false);
                }
                if (shown != null)
                {
                    shown.gameObject.SetActive(true);
                    shown.SetDispData(data);
                }
            }
        }
    }
}
