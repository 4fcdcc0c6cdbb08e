/*
 * Builds a chat message row from a DispData. The constructor fixes the row height by whether the
 * message is a stamp. UpdateDisp fills in the name, the body and the local time, and shows the
 * stamp root in place of the body text for stamp messages.
 */
using Machikoro;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    /// <summary>
    /// 会話一覧の発言行: the speaker's name, the message or its stamp, and the time it was said.
    /// </summary>
    public class ChatConversationItemMessage : ChatConversationItem
    {
        /// <summary>
        /// Hides the base DispData with a version that also carries the message and its channel.
        /// </summary>
        public new class DispData : ChatConversationItem.DispData
        {
            public DispData(ChatMessageViewModel message, ChatChannelType channelType)
            {
                Message = message;
                ChannelType = channelType;
                // One line a message; a stamp takes the height of two.
                DispHeight = message.StampId > 0 ? 2f : 1f;
            }

            public ChatMessageViewModel Message { get; private set; }
            public ChatChannelType ChannelType { get; private set; }
        }

        [SerializeField]
        Text PlayerName;
        [SerializeField]
        Text Body;
        [SerializeField]
        Text Time;
        [SerializeField]
        GameObject StampRoot;

        protected override void UpdateDisp()
        {
            var data = this.dispData as DispData;
            if (data == null)
            {
                return;
            }
            ChatMessageViewModel message = data.Message;
            this.PlayerName.text = message.PlayerName;
            // A stamp message shows no body text, only the stamp root.
            this.Body.text = message.StampId > 0 ? string.Empty : message.Body;
            this.StampRoot.SetActive(message.StampId > 0);
            // TimeStamp is read as Unix seconds and shown as 24-hour hours and minutes in the
            // device's local time zone.
            this.Time.text = DateTimeOffset.FromUnixTimeSeconds(message.TimeStamp).ToLocalTime().ToString("HH:mm");
        }
    }
}
