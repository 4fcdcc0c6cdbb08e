/*
 * Shows a scrollable list of EtcAnotherData entries by reusing a fixed pool of row objects from
 * BasicList. Reset takes the data and rebuilds the list from the top. UpdateObjects fills each
 * pooled row from the entry at topIndex plus its slot and hides rows past the end. Awake caches
 * each row's EtcAnotherListButtonRoot at the same index as its object.
 */
using UnityEngine;
using System.Collections.Generic;
using Machikoro;

namespace UI
{
    public class EtcAnotherList : BasicList
    {
        private EtcAnotherListButtonRoot[] buttonScriptList;
        private List<EtcAnotherData> anotherDataList;
        private EMode selectMode = EMode.Wait;

        public bool IsEnd()
        {
            return ( selectMode == EMode.End );
        }
        
        public bool IsDecided()
        {
            return ( selectMode == EMode.Selected );
        }

        /// <summary>
        /// A null list is stored before returning, which makes later UpdateObjects calls do
        /// nothing; the mode keeps its old value in that case.
        /// </summary>
        public void Reset(List<EtcAnotherData> dataList)
        {
            anotherDataList = dataList;

            if (dataList == null)
            {
                return;
            }

            selectMode = EMode.Wait;
            var num = anotherDataList.Count;

            ResetList(num);

            UpdateObjects(0);
        }

        public void SetEnableInput(bool enable)
        {
            AllowInput = enable;
        }

        protected override void Awake()
        {
            base.Awake();

            // buttonScriptList runs parallel to objectList. GetComponentInChildren without
            // includeInactive finds scripts only on active objects.
            buttonScriptList = new EtcAnotherListButtonRoot[objectList.Length];

            for (var i = 0; i < buttonScriptList.Length; ++i)
            {
                buttonScriptList[i] = objectList[i].GetComponentInChildren<EtcAnotherListButtonRoot>();
            }
            RegisterButtons(gameObject);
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
                default:
                    break;
            }
        }

        enum EMode
        {
            Wait,
            Selected,
            End
        }

        protected override void Initialize()
        {
            base.Initialize();
        }

        protected override void UpdateObjects(int topIndex)
        {
            if (anotherDataList == null)
            {
                return;
            }

            int listIndex = 0;

            // Example: with five pooled rows, seven entries and topIndex 4, slots 0 to 2 show
            // entries 4 to 6, and slots 3 and 4 are hidden.
            for (int index = topIndex, trueMax = topIndex + objectList.Length; index < trueMax; index++)
            {
                if (index >= ObjectListNum)
                {
                    objectList[listIndex].SetActive(false);
                    listIndex++;
                    continue;
                }

                objectList[listIndex].SetActive(true);

                EtcAnotherListButtonRoot scriptData = buttonScriptList[listIndex];

                EtcAnotherData data = anotherDataList[index];

                scriptData.SetInfo( ref data );

                listIndex++;
            }
        }
    }
}
