/*
 * Fills a scrollable grid of home sub-menu buttons from a list of HomeSubMenuItem records. Reset
 * stores the list and the icon sprites, sizes the base list and draws from the top. UpdateObjects
 * maps each pooled slot to item topIndex + slot. It also remembers topIndex so
 * UpdateBadgeAllButton can later refresh the badges of the slots currently shown.
 */
#region using
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Machikoro;
#endregion // using

namespace UI
{        
    /// <summary>
    /// Data for one sub-menu entry. index picks its icon from the sprite array rather than giving
    /// its position in the list. isConstruct shows the marker object and disables the button.
    /// </summary>
    public class HomeSubMenuItem
    {
        public int index;

        public int id;

        public string name;

        public int badgeNum;

        public bool isConstruct;
    }

    public class HomeSubMenuList : BasicList
    {
        private HomeSubMenuListButtonRoot[] buttonScriptList;

        private List<HomeSubMenuItem> itemList;

        private Sprite[] iconTextureList;

        private int shownTopIndex;

        /// <summary>
        /// Input as the sub-menu allows it (HomeSubMenuRoot.SetEnableInputList); Update derives
        /// AllowInput from it each frame.
        /// </summary>
        public bool EnableInput = true;

        public HomeSubMenuListButtonRoot GetButton(int index)
        {
            // An index past the end gives null rather than throwing.
            if (buttonScriptList == null || index >= buttonScriptList.Length)
            {
                return null;
            }
            return buttonScriptList[index];
        }

        public float GetMaxHeight()
        {
            var oneHeight = this.objectRect.rect.height + this.VerticalMargin;
            var colNum = this.ColumNum;
            // Rows are the item count divided by the columns, rounded up, plus 0.45 of a row. For
            // example, 7 items in 3 columns with a 100-high object and a margin of 10 give 110 × 3
            // + 49.5 = 379.5. ColumNum must be nonzero.
            int colCount = this.ObjectListNum / colNum;
            if(this.ObjectListNum % colNum > 0)
            {
                colCount += 1;
            }
            var maxheight = oneHeight * colCount;
            return (maxheight + oneHeight*0.45f);
        }

        public int GetTotalBadgeCount()
        {
            int badgeCount = 0;
            // Reads itemList directly, so Reset must have supplied a non-null list first.
            for (int i = 0; i < itemList.Count; i++)
            {     
                badgeCount += itemList[i].badgeNum;
            }
            return badgeCount;
        }

        public void Reset(List<HomeSubMenuItem> dataList, Sprite[] iconList)
        {
            // The list is kept by reference, so badge numbers changed in it later show up after
            // UpdateBadgeAllButton.
            itemList = dataList;
            iconTextureList = iconList;
            var objNum = (itemList == null) ? 0 : itemList.Count;
            this.ResetList(objNum);
            UpdateObjects(0);
        }

        public void UpdateBadgeAllButton()
        {
            // Slot i shows item shownTopIndex + i, and slots past the item count are skipped; only
            // badges are refreshed, not names or icons.
            for (int index = 0; index < buttonScriptList.Length; index++)
            {
                int itemIndex = shownTopIndex + index;
                if (itemIndex >= itemList.Count)
                {
                    continue;
                }
                buttonScriptList[index].ButtonScript.UpdateBadge(itemList[itemIndex].badgeNum);
            }
        }

        protected override void Awake()
        {
            base.Awake();

            buttonScriptList = new HomeSubMenuListButtonRoot[objectList.Length];
            for (var i = 0; i < buttonScriptList.Length; ++i)
            {
                // buttonScriptList is index-aligned with objectList, which both UpdateObjects and
                // Update rely on.
                buttonScriptList[i] = objectList[i].GetComponentInChildren<HomeSubMenuListButtonRoot>();
            }

            this.RegisterButtons(this.gameObject);
        }

        protected override void Update()
        {
            var isChildShown = false;
            if (buttonScriptList != null)
            {
                for (var i = 0; i < buttonScriptList.Length; ++i)
                {
                    if (buttonScriptList[i].ButtonScript.ButtonRoot.IsShowingNav)
                    {
                        isChildShown = true;
                    }
                }
            }

            // Input to the list is blocked while any button shows its nav or the sub-menu has it
            // off, and this runs every frame, so an AllowInput value set from outside lasts only
            // until the next frame: EnableInput is the one to set.
            this.AllowInput = this.EnableInput && !isChildShown;

            // AllowInput is set before base.Update so this frame's value applies.
            base.Update();
        }

        protected override void UpdateObjects(int topIndex)
        {
            // Stored before the early return so badge refreshes stay aligned with the requested
            // top even when nothing could be drawn.
            shownTopIndex = topIndex;
            if (objectList == null || itemList == null || iconTextureList == null)
            {
                return;
            }

            // 重計算.
            for (int i = 0; i < objectList.Length; ++i)
            {
                int itemIndex = i + topIndex;
                // Compared with ObjectListNum, the count passed to ResetList, so slots beyond the
                // item count are hidden.
                if (itemIndex >= this.ObjectListNum)
                {
                    this.objectList[i].SetActive(false);
                    continue;
                }

                objectList[i].SetActive(true);

                HomeSubMenuListButtonRoot itemRoot = buttonScriptList[i];

                Sprite sprite = null;
                // An item index outside the sprite array gives a null sprite, which clears the
                // icon override.
                if (iconTextureList.Length > itemList[itemIndex].index)
                {
                    sprite = iconTextureList[itemList[itemIndex].index];
                }
                itemRoot.SetInfo(itemList[itemIndex], sprite);
            }
        }
    }
}
