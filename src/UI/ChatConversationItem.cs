/*
 * Base class for chat conversation rows. SetDispData stores a DispData and calls the virtual
 * UpdateDisp, which subclasses override to draw the row, and GetHeight measures the laid-out row.
 */
using Machikoro;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class ChatConversationItem : EngineBehaviour
    {
        public class DispData
        {
            public DispData() {}

            /// <summary>
            /// Can be set only by DispData itself or its subclasses.
            /// </summary>
            public float DispHeight
            {
                get;
                protected set;
            }

            /// <summary>
            /// IsMessage and IsSeparator test which subclass this data object actually is at
            /// runtime.
            /// </summary>
            public bool IsMessage
            {
                get
                {
                    return (this is ChatConversationItemMessage.DispData);
                }
            }

            public bool IsSeparator
            {
                get
                {
                    return (this is ChatConversationItemSeparator.DispData);
                }
            }
        }

        protected DispData dispData;

        private void Awake()
        {
        }

        public void SetDispData(DispData data)
        {
            dispData = data;
            UpdateDisp();
        }

        protected virtual void UpdateDisp()
        {
            return;
        }

        public DispData GetDispData()
        {
            return this.dispData;
        }

        public float GetHeight()
        {
            // Forcing an immediate layout rebuild makes the returned height reflect content that
            // was just set, rather than waiting for Unity's next layout pass.
            RectTransform rect = GetComponent<RectTransform>();
            UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
            return rect.rect.height;
        }
    }
}
