/*
 * A recycling list of helper players. Reset copies the data and the selected card, resizes the
 * list and redraws it, and UpdateObjects maps slot i to data index topIndex + i. A row is marked
 * selected when its helper card's UniqueId equals the selected card's id.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class BattleMenuHelperSelectList : BasicList
    {
        private BattleMenuHelperSelectListItemRoot[] items;
        private List<Machikoro.PlayerListItemViewModel> friendData;
        private Machikoro.Model.CardModel selectedCardData;

        public void Reset(List<Machikoro.PlayerListItemViewModel> data, Machikoro.Model.CardModel selectedData)
        {
            if(data == null)
            {
                // A null input becomes an empty list. Otherwise the data is copied, so later
                // changes to the caller's list do not reach the rows.
                friendData = new List<Machikoro.PlayerListItemViewModel>();
            }
            else
            {
                friendData = new List<Machikoro.PlayerListItemViewModel>(data);
            }
            selectedCardData = selectedData;

            var dataCount = friendData.Count;

            // The scroll value and rate are read before ResetList and written back afterwards, so
            // the previous scroll point is restored whatever ResetList does to them.
            float oldValue = currentScroll;
            float oldRate = GetScrollRate();

            ResetList(dataCount);

            this.UpdateObjects(0);

            currentScroll = oldValue;
            SetScrollRate(oldRate);
        }

        protected override void Awake()
        {
            base.Awake();

            for (int i = 0; i < ObjectListNum; ++i)
            {
                objectList[i].SetActive(false);
            }

            items = new BattleMenuHelperSelectListItemRoot[objectList.Length];
            for(int i = 0; i < items.Length; i++)
            {
                // Passing true also finds item roots on inactive slots, which matters because the
                // slots were just deactivated.
                items[i] = objectList[i].GetComponentInChildren<BattleMenuHelperSelectListItemRoot>(true);
            }
            // No data is set yet, so this call hides every item.
            UpdateObjects (0);

            RegisterButtons(gameObject);
        }

        protected override void UpdateScrollInput(Vector2 delta)
        {
            base.UpdateScrollInput(delta);
        }

        protected override void UpdateObjects(int topIndex)
        {
            for (int i = 0; i < items.Length; i++)
            {
                var listItem = items[i];
                int listIndex = topIndex + i;
                // Slots beyond the data are hidden; for example, three helpers with five slots at
                // topIndex 0 leave slots 3 and 4 hidden.
                if (friendData == null || friendData.Count <= listIndex)
                {
                    listItem.gameObject.SetActive(false);
                    continue;
                }

                bool selected = false;
                if(selectedCardData != null &&
                    friendData[listIndex] != null &&
                    friendData[listIndex].HelperCard != null &&
                    friendData[listIndex].HelperCard.UniqueId == selectedCardData.id)
                {
                    selected = true;
                }

                listItem.gameObject.SetActive(true);

                listItem.SetDispData(friendData[listIndex], selected);
            }
        }
    }
}
