/*
 * Renders one challenge row: its title, a progress star, clear or goal markers, a progress percent
 * and a reward icon with an optional amount. SetData drives every element from one call. An empty
 * or null title hides the row's top root and stops there, which is how a blank row is produced.
 * Each referenced element is optional and is skipped when unassigned.
 */
using Machikoro;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class BattleMenuChallengeTopic : EngineBehaviour
    {
        public GameObject TopRoot;

        public Text Title;

        public MissionListReward Reward;

        public Animator ChallengeAnimator;

        public ImageFontValueRoot RewardValue;
        public Image ClearStar;
        public GameObject ClearImageText;
        public GameObject GoalAchieve;
        public Text AchiveRateText;

        /// <summary>
        /// The state hashes are computed once and shared by all instances, so Play does not hash
        /// the path on each call.
        /// </summary>
        private static readonly int AnimationNameHash_Cleared = Animator.StringToHash ("Base Layer.Cleared");
        private static readonly int AnimationNameHash_NotClear = Animator.StringToHash ("Base Layer.NotClear");
        private void Awake()
        {
        }

        public void SetData(string title, bool isClear, float achieveRate, ItemViewModel reward)
        {
            if (title == null || title == string.Empty)
            {
                if (TopRoot != null)
                {
                    TopRoot.SetActive(false);
                }
                return;
            }
            else
            {
                if (TopRoot != null)
                {
                    TopRoot.SetActive(true);
                }
            }

            if (Title != null)
            {
                Title.text = title;
            }

            // A full rate counts as cleared for the animator and the star colour even when the
            // challenge is not flagged cleared; for example, isClear false with rate 1.0 plays
            // Cleared.
            bool isComplete = achieveRate >= 1f;
            if (ChallengeAnimator != null)
            {
                if (isClear || isComplete)
                {
                    ChallengeAnimator.Play(AnimationNameHash_Cleared);
                }
                else
                {
                    ChallengeAnimator.Play(AnimationNameHash_NotClear);
                }
            }

            if (ClearStar != null)
            {
                // The star is scaled vertically by the rate, so 0.4 leaves it at 40% of its
                // height. Yellow marks cleared or complete, and cyan marks in progress.
                ClearStar.transform.localScale = new Vector3 (1f, achieveRate, 1f);
                if (isClear || isComplete)
                {
                    ClearStar.color = new Color (1f, 1f, 0f);
                }
                else
                {
                    ClearStar.color = new Color (0f, 1f, 1f);
                }
            }

            // The clear text needs the cleared flag itself. GoalAchieve marks a goal that is
            // reached but not yet flagged cleared, so the two never show together.
            if (ClearImageText != null)
            {
                ClearImageText.SetActive (isClear);
            }

            if (GoalAchieve != null)
            {
                GoalAchieve.SetActive (!isClear && isComplete);
            }

            if (AchiveRateText != null)
            {
                // The cast truncates, so a rate of 0.999 becomes 99 rather than 100.
                int achievePercent = (int)(achieveRate * 100f);
                AchiveRateText.text = ResourceManager.CommonTextTable.GetFormatText("MissionProgressType01",achievePercent);
            }

            if (Reward != null)
            {
                ItemType type = ItemType.None;
                int id = 0;
                int num = 0;
                // A null reward is passed on as ItemType.None with a zero id and count.
                if (reward != null)
                {
                    type = reward.ItemType;
                    id = reward.ItemId;
                    num = reward.ItemNum;
                }
                Reward.SetRewardType(type, id, num);
            }

            // Only Diamond, Gold and Ticket rewards get a numeric amount; other types, cards
            // included, show no value.
            bool isMoneyItem = Reward.ItemType == ItemType.Diamond
                || Reward.ItemType == ItemType.Gold
                || Reward.ItemType == ItemType.Ticket;

            if (RewardValue != null)
            {
                // The amount is hidden when it is zero or below; for example, 50 Gold shows 50
                // while 0 Gold shows nothing.
                int rewardItemNum = reward != null ? reward.ItemNum : 0;
                RewardValue.gameObject.SetActive(rewardItemNum > 0 && isMoneyItem);
                RewardValue.SetValue(rewardItemNum, 0f);
            }


        }

        public void SetVisible (bool visible)
        {
            this.gameObject.SetActive (visible);
        }

        public bool IsVisible()
        {
            return this.gameObject.activeSelf;
        }
    }
}
