/*
 * Treats a popup's text object as a one-item scrolling list. UpdateList scrolls back to the top
 * and requests a reset, which Update carries out two Updates later. The first Update turns
 * ReqReset into Reset, and the next one calls OnUpdateList to resize the item, rebuild the list
 * and set reposition.
 */
using UnityEngine;

namespace UI {
    public class PopUpTextList : BasicList {
        public GameObject TextList;

        enum State {
            Normal,
            ReqReset,
            Reset
        }

        State currentState = State.Normal;

        /// <summary>
        /// 強制リセットをリクエストする
        /// </summary>
        public void UpdateList() {
            OnScrollValueChanged(0.0f);
            currentState = State.ReqReset;
        }
        
        protected override void Awake() {
            base.Awake();

            // The inherited pool is replaced by the single TextList object before the first reset.
            objectList = new GameObject[1];
            objectList[0] = TextList;

            OnUpdateList();
            currentState = State.Normal;
        }

        protected override void Update() {
            base.Update();
            switch (currentState) {
            case State.ReqReset:
                currentState = State.Reset;
                break;
            case State.Reset:
                OnUpdateList();
                currentState = State.Normal;
                break;
            }
        }

        protected override void Initialize() {
            base.Initialize();
        }

        /// <summary>
        /// 強制リセットの中身
        /// </summary>
        public void OnUpdateList() {
            //サイズ調整
            SetObjectRect(TextList.GetComponent<RectTransform>());
            //リスト更新
            ResetList(1);
            //移動設定
            reposition = true;
        }

        public void SetScrollMarginLength(float MarginLength) {
            ScrollMarginLength = MarginLength;
        }
    }
}
