/*
 * Keeps one selected tab among an Inspector-assigned array of ButtonBase tags, and enables or
 * disables single tabs by index.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class ButtonTagControl : EngineBehaviour
    {
        public ButtonBase[] TagList;

        /// <summary>
        /// Stays -1 until SetCurrentTag receives a valid index; an out-of-range id leaves it
        /// unchanged.
        /// </summary>
        private int selectTagId = -1;

        public int GetCurrenTagId()
        {
            return selectTagId;
        }

        public void SetCurrentTag(int tagId)
        {
            if (tagId < 0 || tagId >= TagList.Length)
            {
                return;
            }
            
            selectTagId = tagId;

            if (TagList[tagId] != null)
            {
                // Moving the tab to the last sibling draws it above the other tabs in the UI.
                TagList[tagId].transform.SetAsLastSibling();
                TagList[tagId].SetSelected(true);
            }
        }

        public void SetTagEnable(int tagId, bool isEnable)
        {
            if (tagId < 0 || tagId >= TagList.Length)
            {
                return;
            }
            
            TagList[tagId].interactable = isEnable;
        }

        void Awake ()
        {
        }

        void Update ()
        {
        }
    }
}
