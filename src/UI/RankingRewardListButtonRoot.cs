/*
 * Renders one row of the reward list: a rank label through its RankingRewardListButton and up to
 * six reward icons. Init must run before the row is filled, since it creates the icons that
 * SetRankingRewardInfo shows or hides. Each frame the row hides its ButtonRoot while it is outside
 * the screen's vertical bounds.
 */
using UnityEngine;
using Machikoro.Model;
using Machikoro;

namespace UI
{
    public class RankingRewardListButtonRoot : EngineBehaviour
    {
        public GameObject ButtonRoot;
        public RankingRewardListButton ButtonScript;
        public GameObject[] ItemIconPos;
        public GameObject ItemIconPrefab;
        public RankingRewardListItemIcon[] ItemIcons;
        
        private RectTransform trans;

        public void Init()
        {
            // A new six-slot array replaces any assigned icons, so every slot is created from
            // ItemIconPrefab under ItemIconPos[i]; ItemIconPos needs at least six entries.
            ItemIcons = new RankingRewardListItemIcon[6];
            for (int i = 0; i < 6; i++)
            {
                if (ItemIcons[i] == null)
                {
                    var posGameObject = EngineBehaviour.InstantiatePrefab(ItemIconPrefab, ItemIconPos[i], true);
                    ItemIcons[i] = posGameObject.GetComponentInChildren<RankingRewardListItemIcon>();
                    ItemIcons[i].transform.localPosition = new Vector3(0, 0, 0);
                }
                ItemIcons[i].HideMenu();
            }
        }

        void Update()
        {
            if (trans == null)
            {
                trans = GetComponent<RectTransform>();
            }
            // 画面外なら表示を切る
            float sceneScreenHalfHeight = Engine.ScreenManager.VirtualGameHeight * 0.5f;
            // Compares world y with half the virtual height: with a height of 1280, any y beyond
            // ±640 hides the row.
            bool isOutOfScrennY = trans.position.y < -sceneScreenHalfHeight || trans.position.y > sceneScreenHalfHeight;
            if( isOutOfScrennY )
            {
                ButtonRoot.SetActive(false);
            }
            else if( !isOutOfScrennY )
            {
                ButtonRoot.SetActive(true);
            }
        }

        public void SetRankingRewardInfo(int index, Machikoro.RankingRankData data, Machikoro.RankingRankData next)
        {
            if (data != null)
            {
                string rewardText = null;
                // Label rules: with no next entry, rank 101 prints "101 -". When next is one
                // higher, rank 4 before 5 prints "4". Otherwise rank 11 before 21 prints "11 -
                // 20".
                if (next == null)
                {
                    rewardText = string.Format( "{0} -", data.rank );
                }
                else if (data.rank + 1 == next.rank)
                {
                    rewardText = string.Format("{0}", data.rank);
                }
                else if (next != null)
                {
                    rewardText = string.Format("{0} - {1}", data.rank, next.rank - 1);
                }
                string rewardMessage = string.Empty;
                ButtonScript.SetRewardInfo(index, rewardText, rewardMessage);
            }
            else
            {
                // A null entry shows the out-of-range texts from RewardTextTable with index 0, and
                // every icon is hidden because the item count is 0.
                string rewardText = ResourceManager.RewardTextTable.GetText("OutsideRange");
                string rewardMessage = ResourceManager.RewardTextTable.GetText("OutsideRangeInfo");
                ButtonScript.SetRewardInfo(0, rewardText, rewardMessage);
            }
            // Rewards beyond the number of icons are not shown: with six icons, a seventh reward
            // is dropped.
            int itemCount = (data != null) ? data.rewards.SafeLength() : 0;
            for (int i = 0; i < ItemIcons.SafeLength(); i++)
            {
                if (i < itemCount)
                {
                    ItemIcons[i].ShowMenu();
                    ItemIcons[i].SetImage(data.rewards[i]);
                }
                else
                {
                    ItemIcons[i].HideMenu();
                }
            }
        }
    }
}
