/*
 * Vertical scroll view over a caller-supplied array of objects that may differ in height. The
 * objects are stacked rather than recycled. The handle size and scroll range come from their
 * measured heights and lowest edge, and a scroll value moves the container by that fraction of the
 * range. Call SetObjectList before ResetList, since ResetList reads objectList.
 */
using Machikoro.Battle;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class BasicScrollView : BasicList
    {
        /// <summary>
        /// Lays the new objects out at once; the range and handle are refreshed only by ResetList.
        /// </summary>
        public void SetObjectList(GameObject[] list)
        {
            objectList = list;
            Reposition();
        }

        public void ResetList()
        {
            // Layout comes first so the base ResetList, which calls the overridden range and
            // handle methods, measures the stacked positions.
            Reposition();
            ResetList(objectList.Length);
        }

        /// <summary>
        /// Stacks objects at x 0, each below the previous one by its own height plus
        /// VerticalMargin; in side mode only the margin is added.
        /// </summary>
        protected override void Reposition()
        {
            if (objectList==null || objectList.Length <= 0 || objectList[0]==null )
            {
                return;
            }
            int maxObj = IsModeSide ? RowNum : ColumNum;
            if (maxObj <= 0) {
                return;
            }
            lastVisibleIndex = 0;

            float x = 0;
            float y = 0;
            for (int i = 0; i < objectList.Length; i++)
            {
                RectTransform objrt = objectList[i].GetComponent<RectTransform>();
                float posX = objrt.rect.width + HorizontalMargin;
                float posY = objrt.rect.height;

                objectList[i].transform.localPosition = new Vector3(x, -y, 0);
                
                y += VerticalMargin + (IsModeSide?0:posY);
                if (objectList[i].activeInHierarchy) { lastVisibleIndex = i; }
            }
            reposition = false;
        }

        /// <summary>
        /// Viewport height over the summed object heights (margins not included), clamped like the
        /// base.
        /// </summary>
        public override void CalcScrollBarWidthRate()
        {
            float viewSize = transRect.rect.height;
            float objectSizeSum = 0;
            for( int i=0; i<objectList.Length; i++ )
            {
                GameObject obj = objectList[i];
                RectTransform objrt = obj.GetComponent<RectTransform>();
                objectSizeSum += objrt.rect.height ;
            }
            float rate = viewSize / objectSizeSum;
            float rateMin = 0.025f;
            if (ObjectListNum <= 0 || rate <= 0) {
                rate = 1;
            } else if (rate >= 1) {
                rate = 1;
            } else if (rate <= rateMin) {
                rate = rateMin;
            }
            SetScrollWidthRate(rate);
        }

        protected override void UpdateObjects(int topIndex)
        {
        }

        /// <summary>
        /// Skips rows and input checks: the container's y becomes maxScroll × scroll, e.g. 0.25 of
        /// a 500 px range moves it up 125 px.
        /// </summary>
        public override void OnScrollValueChanged(float scroll)
        {
            PlayScrollSound();
            float pos = maxScroll * scroll;

            Vector3 contPos = ListContainer.transform.localPosition;
            contPos.y = pos;
            ListContainer.transform.localPosition = contPos;
        }

        /// <summary>
        /// Range from the lowest bottom edge (offsetMin.y) of any object: a lowest edge at -900
        /// with a 400 px viewport gives 500. Returns early, keeping the old range, if any object is
        /// null.
        /// </summary>
        public override void UpdateMaxScroll()
        {
            if (transRect == null) { return; }

            float viewSize = transRect.rect.height;
            
            float minPosY = 0;
            for( int i=0; i<objectList.Length; i++ )
            {
                GameObject obj = objectList[i];
                if (obj == null) return;
                RectTransform objrt = obj.GetComponent<RectTransform>();
                float objMinPosY = objrt.offsetMin.y;
                if( minPosY > objMinPosY )
                {
                    minPosY = objMinPosY;
                }
            }
            minPosY *= -1;
            float addPosition = viewSize;
            maxScroll = minPosY - addPosition;
            
            if (maxScroll <= 0) {
                maxScroll = 0;
            }
        }
    }
}
