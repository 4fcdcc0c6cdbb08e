/*
 * Holds the data for one title row and a pooled scrolling list that shows the rows. Reset stores
 * the rows and has the base list resize. UpdateObjects then copies rows into the pooled objects
 * through the button component cached for each one in Awake.
 */
using System.Collections.Generic;

namespace UI {
    public class PlayerTitleViewModel {
        public int TitleId;
        public string TitleName;
        public Machikoro.PlayerTitleRarityType RarityType;
        public int SortKey;
        public long StartAt;

        //各プレイヤーの現在称号かどうか.
        public bool IsSelect;
    }

    public class PlayerTitleList : BasicList {
        PlayerTitleListButton[] buttonScriptList;
        private List<PlayerTitleViewModel> dataList;

        public void Reset(List<PlayerTitleViewModel> list) {
            dataList = list;
            if (dataList == null) {
                ResetList(0);
                return;
            }
            var size = dataList.Count;
            ResetList(size);
            UpdateObjects();
        }

        protected override void Awake() {
            base.Awake();
            buttonScriptList = new PlayerTitleListButton[objectList.Length];

            for (var i = 0; i < buttonScriptList.Length; i++) {
                buttonScriptList[i] = objectList[i].GetComponentInChildren<PlayerTitleListButton>(true);
            }

            RegisterButtons(gameObject);
        }

        protected override void UpdateObjects(int topIndex = 0) {
            if (dataList == null) {
                return;
            }

            var disableNum = 0;

            // Walks one data index per pooled slot starting at topIndex, filling slots in order
            // and hiding those whose index reaches ObjectListNum. Example: 3 slots, topIndex 4 and
            // ObjectListNum 6 fill slots 0 and 1 with rows 4 and 5 and hide slot 2.
            for (int i = topIndex + objectList.Length, objTopIndex = topIndex; objTopIndex < i; objTopIndex++) {
                if (objTopIndex >= ObjectListNum) {
                    objectList[disableNum].SetActive(false);
                    disableNum++;
                    continue;
                }

                objectList[disableNum].SetActive(true);
                var scr = buttonScriptList[disableNum];
                scr.SetInfo(dataList[objTopIndex]);
                disableNum++;
            }
        }
    }
}
