/*
 * Shows one detail object as the only entry of a BasicList. Awake sizes the object array to one
 * slot. UpdateList puts the given object in that slot, hands its RectTransform to the base list,
 * rebuilds for one item and flags a reposition.
 */
using UnityEngine;

namespace UI
{
    ///-------------------------------------------------
    /// クレカで使用する明細用リスト(うえすぎしたすぎですいません)
    ///-------------------------------------------------
    public class PassportDetailList : BasicList
    {
        private GameObject DetailList;

        protected override void Awake()
        {
            base.Awake();
            objectList = new GameObject[1];
        }

        ///-------------------------------------------------
        /// リストを一つ追加して再構築する
        ///-------------------------------------------------
        public void UpdateList(GameObject detailList)
        {
            // A null argument leaves the previous object and layout untouched.
            if (detailList == null) { return; }
            DetailList = detailList;
            objectList[0] = DetailList;
            SetObjectRect(DetailList.GetComponent<RectTransform>());
            ResetList(1);
            reposition = true;
        }
    }
}
