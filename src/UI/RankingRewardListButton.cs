/*
 * Holds the row index of a reward entry and writes its rank label and message text. Either label
 * is skipped when its Text field is unassigned, while RewardIndex is always stored.
 */
using UnityEngine;
using Machikoro;
using UnityEngine.UI;

namespace UI
{
    public class RankingRewardListButton : EngineBehaviour
    {
        public int RewardIndex { get; private set; }

        public Text RewardText;
        public Text InfoText;

        public void SetRewardInfo(int index, string rewardText, string messageText)
        {
            RewardIndex = index;
            if (RewardText != null)
            {
                RewardText.text = rewardText;
            }
            if (InfoText != null)
            {
                InfoText.text = messageText;
            }

        }
    }
}
