/*
 * A scrolling lineup list built on BasicList that reuses a fixed set of item objects. Setup stores
 * the entries, and Reset sizes the list to them and draws from the top. UpdateObjects maps each
 * item object to an entry by its offset from the top index, so the data list must be set before
 * Reset for anything to show. Awake caches the GachaMenuLinenupIconRoot of every item object so
 * that a redraw needs no component lookup.
 */
using UnityEngine;
using System.Collections.Generic;
using Machikoro;

namespace UI
{
    public class GachaMenuLinenupList : BasicList
    {
        /// <summary>
        /// One lineup entry. Which fields matter depends on ViewType; for example, Title and Text
        /// rows read only Title.
        /// </summary>
        public class ViewModel
        {
            public IconViewType ViewType;

            public string Title;

            public string ParcentText;

            public CardRarity Rarity;

            public CardType CardType;

            public CardCategory CardCategory;
        }

        public enum IconViewType
        {
            Indent,
            Title,
            Card,
            Total,
            Text,
        }

        GachaMenuLinenupIconRoot[] buttonScriptList;

        private List<ViewModel> dataList;

        public void Setup(List<ViewModel> list)
        {
            // The list is kept by reference, so later changes to it appear on the next redraw.
            this.dataList = list;
        }

        public void Reset()
        {
            if (dataList == null)
            {
                // With no data the list is sized to zero and nothing is redrawn.
                ResetList(0);
                return;
            }
            int nums = dataList.Count;
            ResetList(nums);
            UpdateObjects(0);
        }

        #region BasicList
        protected override void Awake()
        {
            base.Awake();
            this.buttonScriptList = new GachaMenuLinenupIconRoot[this.objectList.Length];
            for (int i = 0; i < this.buttonScriptList.Length; i++)
            {
                this.buttonScriptList[i] = this.objectList[i].GetComponentInChildren<GachaMenuLinenupIconRoot>();
            }

            float width = this.transRect.rect.width;
            // The scroll margin is 5% of the list's width; for example, 20 for a list 400 wide.
            this.ScrollMarginLength = width * 0.05f;
        }

        protected override void UpdateObjects(int topIndex)
        {
            int j = 0;
            // Slot j shows entry topIndex + j. For example, 6 slots at topIndex 3 with
            // ObjectListNum 7 fill slots 0 to 3 with entries 3 to 6 and hide slots 4 and 5.
            for (int k = topIndex + this.objectList.Length, i = topIndex; i < k; i++)
            {
                if (i >= ObjectListNum)
                {
                    this.objectList[j].SetActive(false);
                    j++;
                    continue;
                }
                this.objectList[j].SetActive(true);

                var uiControl = this.buttonScriptList[j];
                uiControl.SetInfo(this.dataList[i]);
                j++;
            }
        }
        #endregion
    }
}
