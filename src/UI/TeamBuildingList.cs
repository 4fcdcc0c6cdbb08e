/*
 * A virtual list of team building cards drawn into a pool of row objects from BasicList. Setup
 * stores the card list, and ResetList sizes the list to the card count and redraws from the top.
 * UpdateObjects fills row k with the card at topIndex + k and hides any rows past the end.
 */
using System.Collections.Generic;
using UnityEngine;
using UI;
using Machikoro;


namespace UI
{
    public class TeamBuildingList : BasicList
    {
        /// <summary>
        /// Setup keeps a reference to the caller's list, so changes made to that list show on the
        /// next redraw.
        /// </summary>
        List<TeamCardViewModel> cardList;
        List<TeamBuildingIcon> iconList;

        public void Setup(List<TeamCardViewModel> list)
        {
            cardList = list;
        }

        public void ResetList()
        {
            if (cardList == null)
            {
                return;
            }

            int newTotalIndex = cardList.Count;
            ResetList(newTotalIndex);

            UpdateObjects(0);
        }

        protected override bool CreateButtonList()
        {
            if (objectList == null)
            {
                return false;
            }
            int count = objectList.Length;
            objectButtonList = new ButtonBase[count];
            // iconList runs parallel to objectList by index, and UpdateObjects relies on that
            // pairing.
            iconList = new List<TeamBuildingIcon>();
            for (int i = 0; i < objectList.Length; i++)
            {
                objectButtonList[i] = objectList[i].GetComponentInChildren<ButtonBase>();
                iconList.Add( objectList[i].GetComponentInChildren<TeamBuildingIcon>() );
            }
            RegisterButtons(gameObject);
            return true;
        }

        protected override void UpdateObjects(int topIndex)
        {
            if (cardList == null)
            {
                return;
            }

            int active = 0;
            for (int i = topIndex, ie = topIndex + objectList.Length; i < ie; i++)
            {
                // Example: with 10 rows, topIndex 5 and ObjectListNum 12, rows 0 to 6 show cards 5
                // to 11 and rows 7 to 9 are hidden.
                if (i >= ObjectListNum)
                {
                    objectList[active].SetActive(false);
                    ++active;
                }
                else
                {
                    objectList[active].SetActive(true);
                    TeamBuildingIcon icon = iconList[active];
                    icon.Setup(cardList[i]);
                    ++active;
                }
            }
        }
    }
}
