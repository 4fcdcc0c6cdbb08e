/*
 * Shows a quest's drop rewards in a fixed set of slots. Awake instantiates one reward prefab under
 * each drop root. SetRewardInfo then shows slot i with reward i, or hides the slot when the list
 * is shorter. Card and flag rewards appear without a count label.
 */
using Machikoro;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class BattleMenuFirstDropRewardRoot : EngineBehaviour
    {
        public GameObject RewardItemPrefab;

        public GameObject[] DropRootList;

        /// <summary>
        /// Parallel to DropRootList and filled once in Awake, so SetRewardInfo depends on Awake
        /// having run.
        /// </summary>
        private MissionListReward[] dropRewardList;

        public void SetActive(bool isActive)
        {
            gameObject.SetActive(isActive);
        }

        public void SetRewardInfo(List<UiScene.BattleMenuDropItemViewModel> rewardList)
        {
            // With four slots and two rewards, slots 0 and 1 are filled and slots 2 and 3 are
            // hidden; rewards beyond the slot count are not shown.
            for (int i = 0; i < this.dropRewardList.Length; ++i)
            {
                if (i >= rewardList.Count)
                {
                    this.dropRewardList[i].SetActive(false);
                }
                else
                {
                    this.dropRewardList[i].SetActive(true);
                    SetRewardData(rewardList[i], this.dropRewardList[i]);
                }
            }
        }


        private void Awake()
        {
            int num = this.DropRootList.Length;
            this.dropRewardList = new MissionListReward[num];
            for (int i = 0; i < num; i++)
            {
                CreateRewardData (this.DropRootList[i], out this.dropRewardList[i]);
            }
        }

        private void CreateRewardData (GameObject root, out MissionListReward rewardScript)
        {
            var rewardItem = InstantiatePrefab (RewardItemPrefab, root, false);
            rewardScript = rewardItem.GetComponent<MissionListReward> ();
            // Zeroes the local position so the reward sits on its root's origin.
            rewardItem.transform.localPosition = Vector3.zero;
        }

        private void SetRewardData(UiScene.BattleMenuDropItemViewModel rewardData, MissionListReward rewardScript)
        {
            if (rewardData == null || rewardScript == null)
            {
                return;
            }

            // Cards and flags show no count text, and every other type shows ItemNum as text. The
            // type, id and count are then passed to the reward widget.
            if (rewardData.ItemType == ItemType.Card ||
                rewardData.ItemType == ItemType.Flag)
            {
                rewardScript.SetText (string.Empty);
            }
            else
            {
                rewardScript.SetText (rewardData.ItemNum.ToString ());
            }

            rewardScript.SetRewardType (rewardData.ItemType, rewardData.ItemId, rewardData.ItemNum);
        }
    }
}
