/*
 * A BasicList of team setting options. Awake caches one TeamSettingListButtonRoot for each entry
 * of objectList. UpdateObjects fills those rows from a top index with entries from
 * OptionDataAccesser and hides rows past ObjectListNum. IsEnd and IsDecided report a selection
 * mode that Reset returns to Wait.
 */
using UnityEngine;
using Machikoro;
using UnityEngine.UI;

namespace UI
{
    public class TeamSettingList : BasicList 
    {
        [SerializeField]
        GameObject[] listItem;

        enum EMode
        {
            Wait = 0,
            Selected,
            End,
        }
        EMode selectMode = EMode.Wait;
        TeamSettingListButtonRoot[] buttonScriptList;

        public bool IsEnd()
        {
            return (selectMode == EMode.End);
        }

        public bool IsDecided()
        {
            return (selectMode == EMode.Selected);
        }

        public void Reset()
        {
            selectMode = EMode.Wait;
            ResetList(listItem.Length);
            UpdateObjects(0);
        }

        public void SetVisible(bool visible)
        {
            gameObject.SetActive(visible);
        }

        public void SetSelectButton(OptionListButton button)
        {
            // Hands the button to every cached row whose option item id equals the button's list
            // id. A null button, or a call before Awake has built the cache, does nothing.
            if (button == null || buttonScriptList==null)
            {
                return;
            }

            for(int i=0;i<buttonScriptList.Length;++i)
            {
                if (buttonScriptList[i].GetOptionItemId() == button.GetListId())
                {
                    buttonScriptList[i].SetSelectButton(button);
                }
            }
        }


        protected override void Awake()
        {
            base.Awake();
            buttonScriptList = new TeamSettingListButtonRoot[objectList.Length];

            for (int i = 0; i < buttonScriptList.Length; ++i)
            {
                // Row scripts are indexed like objectList, which UpdateObjects relies on when it
                // pairs objectList[j] with buttonScriptList[j].
                buttonScriptList[i] = objectList[i].GetComponentInChildren<TeamSettingListButtonRoot>();
            }
        }

        protected override void Update()
        {
            base.Update();
            switch (selectMode)
            {
                case EMode.Wait:
                    break;
                case EMode.Selected:
                    break;
            }
        }

        protected override void Initialize()
        {
            base.Initialize();
        }

        protected override void UpdateObjects(int topIndex)
        {
            var optionDataAccess = EngineSingleton<Machikoro.OptionDataAccesser>.Instance;
            int j = 0;

            // i marks the end of the visible window, so each row object is visited once while
            // topIndex walks the data. Example with 5 rows and ObjectListNum 3 from top 0: rows 0
            // to 2 show options 0 to 2, and rows 3 and 4 are hidden.
            for (int i = topIndex + objectList.Length; topIndex < i; ++topIndex)
            {
                if (topIndex >= ObjectListNum)
                {
                    //配列道理の値が無い場合は隠したものを納める
                    objectList[j].SetActive(false);
                    ++j;
                    continue;
                }
                else
                {
                    objectList[j].SetActive(true);

                    var item = buttonScriptList[j];
                    var param = optionDataAccess.GetData(topIndex);
                    item.SetInfo(ref param);
                    ++j;
                }
            }
        }
    }
}
