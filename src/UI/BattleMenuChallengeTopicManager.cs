/*
 * Builds one challenge row per inspector root at startup. It fills the rows from a quest's
 * challenge list, the quest's cleared flags and an optional map of progress rates. Row i shows the
 * quest's challenge i. SetData blanks every row through ResetAllData before filling, so rows past
 * the challenge count, or rows whose challenge data is missing, stay empty.
 */
using Machikoro;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class BattleMenuChallengeTopicManager : EngineBehaviour
    {
        public GameObject ChallengeTopicPrefab;

        public GameObject[] ChallengeTopicRootList;


        /// <summary>
        /// This array is index-aligned with ChallengeTopicRootList, and an entry stays null when
        /// its root is null. The array itself stays null when the prefab or the root list is
        /// missing.
        /// </summary>
        private BattleMenuChallengeTopic[] challengeTopicList;

        private void Awake()
        {
            if (ChallengeTopicPrefab != null && ChallengeTopicRootList != null)
            {
                this.challengeTopicList = new BattleMenuChallengeTopic[ChallengeTopicRootList.Length];
                for (var i = 0; i < ChallengeTopicRootList.Length; ++i)
                {
                    if (ChallengeTopicRootList[i] != null)
                    {
                        var topic = InstantiatePrefab(ChallengeTopicPrefab, ChallengeTopicRootList[i], false);
                        challengeTopicList[i] = topic.GetComponent<BattleMenuChallengeTopic>();
                    }
                }
            }

            RegisterButtons(gameObject);
        }

        public void SetActive(bool isActive)
        {
            gameObject.SetActive(isActive);
        }

		public void SetData(int questId, Dictionary<int, float> achievementRateDictionary = null) {
			QuestStatusViewModel status = MachikoroClient.ViewModel.GetQuestStatus (questId);
			ResetAllData ();

			if (this.challengeTopicList == null) {
				return;
			}

			// A quest that is not found leaves the panel's visibility as it was. A quest with a
			// null or empty challenge array hides the panel.
			QuestData quest = ResourceManager.QuestDatabase.GetQuest (questId);
			if (quest == null) {
				return;
			}

			if (quest.Challenge == null) {
				gameObject.SetActive (false);
				return;
			}

			gameObject.SetActive(quest.Challenge.Length > 0);

			for (var i = 0; i < quest.Challenge.Length; ++i) {
				ChallengeData challenge = ResourceManager.ChallengeDataBase.GetChallengeData (quest.Challenge [i]);
				if (challenge == null) {
					continue;
				}

                ItemViewModel item = null;
                // Only currency and card rewards build a view model; any other reward type leaves
                // item null, which the row shows as no reward.
                switch(challenge.Reward.item_type)
                {
                    case ItemType.Diamond:
                    case ItemType.Gold:
                    case ItemType.Ticket:
                    case ItemType.Card:
                        item = new ItemViewModel();
                        item.Setup(challenge.Reward);
                        break;
                }

                bool isClear = status.IsChallengeCleared(i);
				// Cleared challenges show 1, and an uncleared ClearInGivenTurns challenge shows 0.
				// Other types look up their rate by challenge id, and a missing key leaves 0
				// because TryGetValue writes the default. For example, id 501 mapped to 0.6 shows
				// 60%.
				float rate = isClear ? 1f : 0f;
				if (!isClear && challenge.ChallengeType != ChallengeType.ClearInGivenTurns) {
					if (achievementRateDictionary != null) {
						achievementRateDictionary.TryGetValue (quest.Challenge [i], out rate);
					}
				}

                if (this.challengeTopicList[i] != null)
                {
                    this.challengeTopicList[i].SetData(challenge.Name, isClear, rate, item);
                }
			}
		}

        public void ResetAllData()
        {
            if (this.challengeTopicList == null)
            {
                return;
            }

            for (var i = 0; i < this.challengeTopicList.Length; ++i)
            {
                if (this.challengeTopicList[i] != null)
                {
                    // An empty title makes each row hide its content, giving a blank slate before
                    // new data is applied.
                    this.challengeTopicList[i].SetData(string.Empty, false, 0f, null);
                }
            }
        }
    }
}
