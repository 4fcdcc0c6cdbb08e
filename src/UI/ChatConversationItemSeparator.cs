/*
 * Builds a day separator row. Its DispData holds the day at the height of one line, and UpdateDisp
 * writes the day as year, month and day.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    /// <summary>
    /// 会話一覧の日付区切り行: the day of the messages below it.
    /// </summary>
    public class ChatConversationItemSeparator : ChatConversationItem
    {
        public new class DispData : ChatConversationItem.DispData
        {
            public DispData(DateTime day)
            {
                Day = day;
                DispHeight = 1f;
            }

            public DateTime Day { get; private set; }
        }

        [SerializeField]
        Text Date;

        protected override void UpdateDisp()
        {
            var data = this.dispData as DispData;
            if (data != null)
            {
                // The DateTime is written as it is, with no time-zone change. In a .NET format
                // string, the / is the current culture's date separator.
                this.Date.text = data.Day.ToString("yyyy/MM/dd");
            }
        }
    }
}
