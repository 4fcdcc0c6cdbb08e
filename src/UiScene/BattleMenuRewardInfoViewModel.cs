/*
 * Builds the reward data shown by the reward info window from a quest ID. Setup clears the rank
 * rewards and drop items, looks up the quest, picks a mode from its quest group, and hands off to
 * the quest builder or the ranking builder. Those builders fill RewardData.rankReward,
 * firstDropItem and dropItemList from the quest database. RewardData is created once and then
 * reused and mutated on every call. When the scheduled gold buff is active, gold amounts are
 * passed through ReducedGold before they are stored.
 */
using UnityEngine;
using System.Collections.Generic;
using Machikoro;
using UI;

namespace UiScene {
    public class BattleMenuRewardInfoViewModel : UiSceneViewModel {
        public BattleMenuRewardInfoViewModel() {
        }

        /// <summary>
        /// Null until the first Setup call; after that the same instance is reused.
        /// </summary>
        public LocalBattleMenuRewardData RewardData { get; private set; }

        /// <summary>
        /// Read from the player info on every access instead of being captured at Setup.
        /// </summary>
        public bool IsActivePassportEffect {
            get {
                return MachikoroClient.ViewModel.PlayerInfo.IsPassportActive;
            }
        }

        public int PassportDropUpParcentage { get { return 20; } }

        public void Setup(int questId) {

            if (RewardData == null) {
                RewardData = new LocalBattleMenuRewardData();
            }

            // On an unknown quest ID, Setup returns right after these clears, so mode and
            // firstDropItem keep whatever the previous call set.
            RewardData.rankReward.Clear();
            RewardData.dropItemList.Clear();

            QuestData questData = ResourceManager.QuestDatabase.GetQuest(questId);
            if(questData == null) {
                return;
            }

            QuestGroup questGroup = questData.QuestGroup;

            // Ranking is tested before Friend, so a group that passed both checks would be treated
            // as Ranking; a group that is neither counts as Quest.
            if (QuestTypeUtil.IsRankingBattle(questGroup)) {
                RewardData.mode = BattleMenuRewardViewMode.Ranking;
            }
            else if (QuestTypeUtil.IsFriendBattle(questGroup)){
                RewardData.mode = BattleMenuRewardViewMode.Friend;
            }
            else {
                RewardData.mode = BattleMenuRewardViewMode.Quest;
            }


            // Ranking and Friend both use the per-rank reward list; only Quest uses the
            // winIdx/loseIdx pair.
            if (RewardData.mode == BattleMenuRewardViewMode.Quest) {
                CreateQuestReward(questData);
            }
            else {
                CreateRankingReward(questData);
            }
        }

        /// <summary>
        /// Reads two reward IDs from Reward.Rank, at index 0 for winIdx and index 1 for loseIdx,
        /// and looks each one up. Each reward that is found adds one rankReward entry, so
        /// rankReward ends up with two entries, one entry, or none.
        /// </summary>
        private void CreateQuestReward(QuestData questData) {

            if (questData == null) {
                return;
            }

            if (questData.Reward == null) {
                return;
            }

            long winIdx = Utils.SafeAt<long>(questData.Reward.Rank, 0, 0);
            long loseIdx = Utils.SafeAt<long>(questData.Reward.Rank, 1, 0);

            QuestRewardData winData = ResourceManager.QuestDatabase.GetQuestReward(winIdx);
            QuestRewardData loseData = ResourceManager.QuestDatabase.GetQuestReward(loseIdx);

            List<QuestRewardData> settingData = new List<QuestRewardData>();
            settingData.Clear();
            settingData.Add(winData);
            settingData.Add(loseData);

            // Null lookups are skipped instead of adding an empty row, so if only loseData exists
            // it lands at index 0 of rankReward.
            for (int winLoseIdx = 0; winLoseIdx < settingData.Count; winLoseIdx++) {
                if(settingData[winLoseIdx] == null) {
                    continue;
                }

                BattleMenuRankReward addRankReward = new BattleMenuRankReward();
                addRankReward.rankingPoint = settingData[winLoseIdx].RankingPoint;
                addRankReward.goldNum = settingData[winLoseIdx].Gold;

                // While the scheduled gold buff is active, the stored amount is the value
                // ReducedGold returns, not the table's Gold.
                if (MachikoroClient.ViewModel.ScheduleBuffEffect.IsBattleGoldAddionalEffected) {
                    addRankReward.goldNum = MachikoroClient.ViewModel.ScheduleBuffEffect.ReducedGold(addRankReward.goldNum);
                }
                RewardData.rankReward.Add(addRankReward);
            }

            // First-time items come from the quest's own Reward.FirstTime, not from either rank
            // reward entry.
            RewardData.firstDropItem.Clear();
            if (questData.Reward.FirstTime != null) {
                for (int i = 0; i < questData.Reward.FirstTime.Length; i++) {
                    BattleMenuDropItemViewModel firstTime = new BattleMenuDropItemViewModel();
                    Machikoro.Model.ItemModelEx model = questData.Reward.FirstTime[i];
                    firstTime.ItemType = model.item_type;
                    firstTime.ItemId = model.id;
                    firstTime.ItemNum = model.num;
                    RewardData.firstDropItem.Add(firstTime);
                }
            }



            RewardData.dropItemList.Clear();
            // Only winData's drop list is shown; loseData contributes points and gold but no
            // drops.
            if(winData != null && winData.DropList != null) {
                for (int i = 0; i < winData.DropList.Length; i++) {
                    BattleMenuDropItemViewModel drop = new BattleMenuDropItemViewModel();
                    Machikoro.Model.ItemModelEx model = winData.DropList[i];

                    drop.ItemType = model.item_type;
                    drop.ItemId = model.id;
                    drop.ItemNum = model.num;
                    RewardData.dropItemList.Add(drop);
                }
            }
        }
        /// <summary>
        /// Adds one rankReward per ID from GetRewardList, in list order, and applies the same gold
        /// buff rule as the quest builder. First-time items and the drop list are taken only when i
        /// is 0. For example, three ranks produce three point and gold rows but only the first
        /// rank's drops.
        /// </summary>
        private void CreateRankingReward(QuestData questData) {

            if (questData == null) {
                return;
            }

            long[] rankList = questData.GetRewardList();
            if (rankList != null) {
                for (int i = 0; i < rankList.Length; i++) {
                    QuestRewardData rank = ResourceManager.QuestDatabase.GetQuestReward(rankList[i]);

                    BattleMenuRankReward addRankReward = new BattleMenuRankReward();
                    addRankReward.rankingPoint = rank.RankingPoint;
                    addRankReward.goldNum = rank.Gold;

                    if(MachikoroClient.ViewModel.ScheduleBuffEffect.IsBattleGoldAddionalEffected) {
                        addRankReward.goldNum = MachikoroClient.ViewModel.ScheduleBuffEffect.ReducedGold(addRankReward.goldNum);
                    }
                    RewardData.rankReward.Add(addRankReward);

                    if (i == 0) {
                        RewardData.firstDropItem.Clear();
                        if (questData.Reward.FirstTime != null) {
                            for (int ii = 0; ii < questData.Reward.FirstTime.Length; ii++) {
                                BattleMenuDropItemViewModel firstTime = new BattleMenuDropItemViewModel();
                                Machikoro.Model.ItemModelEx model = questData.Reward.FirstTime[ii];
                                firstTime.ItemType = model.item_type;
                                firstTime.ItemId = model.id;
                                firstTime.ItemNum = model.num;
                                RewardData.firstDropItem.Add(firstTime);
                            }
                        }

                        RewardData.dropItemList.Clear();
                        if (rank.DropList != null) {
                            for (int ii = 0; ii < rank.DropList.Length; ii++) {
                                BattleMenuDropItemViewModel drop = new BattleMenuDropItemViewModel();
                                Machikoro.Model.ItemModelEx model = rank.DropList[ii];

                                drop.ItemType = model.item_type;
                                drop.ItemId = model.id;
                                drop.ItemNum = model.num;
                                RewardData.dropItemList.Add(drop);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns null for a card ID of zero or below; otherwise returns a new CardListItem built
        /// from the given ID and the fixed arguments 0 and 1.
        /// </summary>
        private CardListItem GetCardData(int cardId) {
            if (cardId <= 0) {
                return null;
            }


            CardListItem card = new CardListItem(0, cardId, 1);
            return card;

        }
    }
}
