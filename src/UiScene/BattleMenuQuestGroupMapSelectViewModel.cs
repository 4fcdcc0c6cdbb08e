/*
 * Holds the state behind the quest-group map: one list of display entries per difficulty, plus the
 * current difficulty, the selected group, the quest category and a map refresh flag. Setup must
 * run first, because it clears and rebuilds the lists from the client's quest group status and the
 * quest database and then derives a default selection. The view reads the lists and flags and
 * writes the difficulty and selection back. GetQuestDataList returns null for any difficulty
 * without a list.
 */
using System.Collections.Generic;
using UnityEngine;
using Machikoro;

namespace UiScene
{
	public class BattleMenuQuestGroupMapSelectViewModel : UiSceneViewModel
	{
		public int StoryId { get; private set; }

		/// <summary>
		/// ChangeDifficulty stores any value as given, and GetQuestDataList returns null when it
		/// has no list for that value.
		/// </summary>
		public int Difficulty { get; private set; }

		public void ChangeDifficulty(int difficulty)
		{
			Difficulty = difficulty;
		}

		/// <summary>
		/// The outer index is the difficulty. Each inner list holds the same groups in the same
		/// order, so one position refers to one group across all difficulties.
		/// </summary>
		private List<List<BattleMenuQuestData>> questData = new List<List<BattleMenuQuestData>>();
		public List<BattleMenuQuestData> GetQuestDataList(int difficulty)
		{
			if (difficulty < 0 || difficulty >= questData.Count)
				return null;
			return questData[difficulty];
		}


		/// <summary>
		/// Setup sets this through ReqRefreshMapData, and ResetMapEnd clears it once the view has
		/// rebuilt the map.
		/// </summary>
		public bool IsResetMap { get; private set; }
		public void ResetMapEnd()
		{
			IsResetMap = false;
		}
		public void ReqRefreshMapData()
		{
			IsResetMap = true;
		}

		public void Setup(QuestCategory category = QuestCategory.Ranking, int groupId = -1)
		{
			// The entries are built from QuestCategory.Quest whatever category is passed, and the
			// category only affects the selection. The data has to exist before
			// SetSelectQuestCategory derives the default selection from it. A groupId above 0 then
			// overrides that default.
			DeleteAllQuestData();

			StoryId = 1;
			ReqRefreshMapData();

			SetupQuestDataToQuest(QuestCategory.Quest);

			SetSelectQuestCategory(category);

			//groupId指定のものがあれば変更して設定
			if (groupId > 0)
			{
				SetSelectQuestGroupId(groupId);
			}
		}

		public QuestCategory QuestCategory { get; set; }
		public void SetSelectQuestCategory(QuestCategory category)
		{
			QuestCategory = category;

			//ランキングだけ遊べるクエストで先頭を選択することが多く、TABボタンで切り替わる度に先頭にしてしまうため、
			//カテゴリが変わったタイミングでカテゴリごとのクエストの最新のものになるように修正する事にした
			ResetSelectQuestGroupId();
		}

		//選択しているクエストグループ
		public int SelectQuestGroupId { get; private set; }

		public void SetSelectQuestGroupId(int groupId)
		{
			SelectQuestGroupId = groupId;
		}

		public void ResetSelectQuestGroupId(bool hasUnlockEvent = false)
		{
			// In the Quest category this walks the leading unlocked entries, keeping the last
			// index and the one before it. With entries 0 to 2 unlocked and 3 locked, it picks 2,
			// or 1 when hasUnlockEvent is true. In other categories, or when the first entry is
			// locked, both stay 0 and the first entry is chosen. A missing or empty list changes
			// nothing.
			List<BattleMenuQuestData> list = GetQuestDataList(this.Difficulty);
			if( list != null && list.Count > 0 )
			{
				int selectGroupId = 0;
				int prevGroupId = 0;
				if (QuestCategory == QuestCategory.Quest)
				{
					for (int i = 0; i < list.Count; i++)
					{
						if (list[i].IsUnlock == false)
							break;
						prevGroupId = selectGroupId;
						selectGroupId = i;
					}
				}

				//解放演出したかどうか
				if (hasUnlockEvent) {
					SelectQuestGroupId = list [prevGroupId].GroupId;
				} else {
					SelectQuestGroupId = list [selectGroupId].GroupId;
				}
			}
		}

		//クエストの難易度があるか
		public bool HasQuestSameDifficulty(int difficlty, int groupId)
		{
			// The result is the matching entry's IsUnlock, so a locked group counts as absent. A
			// missing list or group also gives false.
			List<BattleMenuQuestData> list = GetQuestDataList(difficlty);
			if (list == null)
			{
				return false;
			}

			for(int i=0; i<list.Count; i++)
			{
				if (list[i].GroupId == groupId)
				{
					return list[i].IsUnlock;
				}
			}
			return false;
		}
		
		/// <summary>
		/// 選択中のQuestGroupIdから１つ目のクエストIDを取得する
		/// </summary>
		public int GetQuestIdFromCurrentQuestGroupId()
		{
			return GetQuestIdFromQuestGroupId (SelectQuestGroupId);
		}
		/// <summary>
		/// 指定したQuestGroupIdから１つ目のクエストIDを取得する
		/// </summary>
		public int GetQuestIdFromQuestGroupId(int groupId)
		{
			// Takes the first status in the group's sorted list by key. Returns -1 when the client
			// has no list for the group or that status is null.
			SortedList<int, QuestStatusViewModel> questStatusList = MachikoroClient.ViewModel.GetQuestGroupStatus (groupId);
			if (questStatusList == null)
				return -1;
			
			QuestStatusViewModel status = questStatusList.Values [0];
			if (status == null)
				return -1;
			return status.QuestId;
		}



		private void DeleteAllQuestData()
		{
			questData.Clear();
		}
		
		private void SetupQuestDataToQuest(QuestCategory questCategory)
		{
			// Creates one empty list per configured difficulty, then adds every non-test group of
			// the category to each of them.
			questData.Clear();
			for (int i=0; i<MachikoroClient.GameConfig.QuestDifficultyNum; i++)
			{
				questData.Add (new List<BattleMenuQuestData> ());
			}
			MachikoroViewModel viewModel = MachikoroClient.ViewModel;
			TextTable questGroupTitleTextTable = ResourceManager.GetTextTable(ResourceManager.ETextTable.QuestGroupTitle);
			IList<int> ids = viewModel.GetQuestGroupIdListInCategory( questCategory );
			for (int difficlty=0; difficlty<questData.Count; difficlty++) {
				for (int i=0; i<ids.Count; i++) {
					int questGroupId = ids [i];

					if (QuestTypeUtil.IsTestQuestGroup (questGroupId))
						continue;

					SortedList<int, QuestStatusViewModel> questGroupStatusList = viewModel.GetQuestGroupStatus (questGroupId);
					//クエスト表示用に整形する(仮略)
					BattleMenuQuestData data = new BattleMenuQuestData ();
					data.Id = questGroupId;
					data.GroupId = questGroupId;
					data.HasInfomation = false;
					QuestGroup questGroup = QuestTypeUtil.GroupIdToQuestGroup (questGroupId);
					if (questGroup == QuestGroup.Tutorial) {
						data.Param = 0;
						data.PictureType = QuestPictureType.Tutorial;
					} else if (questGroup == QuestGroup.Quest) {
						// The chapter number comes from the group id; for example, group 1003
						// gives Param 3.
						data.Param = questGroupId - 1000;
						data.PictureType = QuestPictureType.Chapter;
						data.IsBoss = HasBossBattle (ref questGroupStatusList, questGroupId, difficlty);
					} else if (questGroup == QuestGroup.Friend) {
						//無し
					} else {
						data.PictureType = QuestPictureType.EventText;
						data.Param = 0;
						data.IsBoss = HasBossBattle (ref questGroupStatusList, questGroupId, difficlty);
					}
					data.Title = questGroupTitleTextTable.GetText (questGroupId.ToString ());
					if (questGroup == QuestGroup.Tutorial) {
						data.IsUnlock = true; //チュートリアルハ常時
						// Tutorial clear and new flags come from client-wide group checks that
						// ignore difficulty.
						data.IsClear = viewModel.AreAllGroupQuestsCleared (questGroupId);
						data.IsNew = viewModel.HasNewGroupQuest (questGroupId);
					} else {
						bool isSelectable = viewModel.IsSelectableQuestGroup (questGroupId, difficlty);
						// Any other group is unlocked only if it holds a quest of this difficulty
						// and the client reports it selectable at this difficulty.
						data.IsUnlock = HasQuestSameDifficultyFromQuestList (ref questGroupStatusList, difficlty) && isSelectable;
						data.IsClear = AreAllGroupQuestsCleared (ref questGroupStatusList, difficlty);
						data.IsNew = HasNewGroupQuest (ref questGroupStatusList, difficlty);
					}
					//もうダイヤを受け取った事があるかどうか
					data.IsPresentDiamond = data.IsClear ? false : IsPresentDiamondBattle (ref questGroupStatusList, questGroupId, difficlty);

					questData [difficlty].Add( data );
				}
			}
		}		

		/// <summary>
		/// Like the helpers below, this looks up each status's quest in the database and counts
		/// only quests of the matching difficulty. A null list gives false.
		/// </summary>
		private bool HasQuestSameDifficultyFromQuestList(ref SortedList<int, QuestStatusViewModel> questDataList, int difficlty)
		{
			if (questDataList == null)
				return false;
			int num = questDataList.Values.Count;
			for (int i = 0; i < num; ++i) {
				QuestStatusViewModel quest = questDataList.Values [i];
				QuestData questDb = (quest == null) ? null : ResourceManager.QuestDatabase.GetQuest(quest.QuestId);
				if (questDb != null && questDb.Difficulty == difficlty)
					return true;
			}
			return false;
		}
		/// <summary>
		/// Quests of other difficulties are ignored, so a group with no quest at this difficulty
		/// counts as cleared, while a null list does not.
		/// </summary>
		private bool AreAllGroupQuestsCleared(ref SortedList<int, QuestStatusViewModel> questDataList, int difficlty)
		{
			if (questDataList == null)
				return false;
			int num = questDataList.Values.Count;
			for (int i = 0; i < num; ++i) {
				QuestStatusViewModel quest = questDataList.Values [i];
				QuestData questDb = (quest == null) ? null : ResourceManager.QuestDatabase.GetQuest(quest.QuestId);
				if (questDb != null && questDb.Difficulty == difficlty) {
					if (!quest.IsCleared)
					{
						return false;
					}
				}
			}
			return true;
		}
		/// <summary>
		/// Returns true as soon as one quest at this difficulty is both playable and marked new.
		/// </summary>
		private bool HasNewGroupQuest(ref SortedList<int, QuestStatusViewModel> questDataList, int difficlty)
		{
			if (questDataList == null)
				return false;
			int num = questDataList.Values.Count;
			for (int i = 0; i < num; ++i) {
				QuestStatusViewModel quest = questDataList.Values [i];
				QuestData questDb = (quest == null) ? null : ResourceManager.QuestDatabase.GetQuest(quest.QuestId);
				if (questDb != null && questDb.Difficulty == difficlty) {
					if (quest.IsPlayable && quest.IsNew)
					{
						return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// A group has a boss when any of its quests at this difficulty uses the QuestBoss BGM
		/// type.
		/// </summary>
		private bool HasBossBattle(ref SortedList<int, QuestStatusViewModel> questDataList, int questGroupId, int difficlty)
		{
			if (questDataList == null)
				return false;
			int num = questDataList.Values.Count;
			for (int i = 0; i < num; ++i) {
				QuestStatusViewModel quest = questDataList.Values [i];
				QuestData questDb = (quest == null) ? null : ResourceManager.QuestDatabase.GetQuest(quest.QuestId);

				if (questDb != null && questDb.Difficulty == difficlty) {
					if( questDb.BgmType == QuestBgmType.QuestBoss )
					{
						return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Tutorial groups never report a diamond, and the configured first quest group always does
		/// at difficulty 0. Otherwise the result is true when any quest at this difficulty has a
		/// diamond with a count above 0. The diamond can be in its first-time rewards or in the
		/// drop list of the reward looked up from its first Rank entry, which is 0 when Rank is
		/// empty.
		/// </summary>
		private bool IsPresentDiamondBattle(ref SortedList<int, QuestStatusViewModel> questDataList, int questGroupId, int difficlty)
		{
			if (questDataList == null)
				return false;

			//チュートリアル
			QuestGroup questGroup = QuestTypeUtil.GroupIdToQuestGroup (questGroupId);
			if (questGroup == QuestGroup.Tutorial) {
				return false;
			}

			//初回クエストメニューにあるクエストだったら
			if (questGroupId == MachikoroClient.GameConfig.FirstQuestQuestGroupId && difficlty==0) {
				return true;
			}

			int num = questDataList.Values.Count;
			for (int i = 0; i < num; ++i) {
				QuestStatusViewModel quest = questDataList.Values [i];
				QuestData qData = (quest == null) ? null : ResourceManager.QuestDatabase.GetQuest(quest.QuestId);

				if (qData == null)
					continue;

				if (qData.Difficulty != difficlty)
					continue;

				//ファースト
				if (qData.Reward.FirstTime != null)
				{
					for (int r = 0; r < qData.Reward.FirstTime.Length; r++)
					{
						var item = qData.Reward.FirstTime[r];
						if (item.item_type == ItemType.Diamond &&
							item.num > 0)
						{
							return true;
						}
					}
				}

				//ランキングにあげていたら
				long rankId = Utils.SafeAt(qData.Reward.Rank, 0, (long)0);
				QuestRewardData rewardData = ResourceManager.QuestDatabase.GetQuestReward(rankId);
				if (rewardData != null &&
					rewardData.DropList != null)
				{
					for (int r = 0; r < rewardData.DropList.Length; r++)
					{
						var item = rewardData.DropList[r];
						if (item.item_type == ItemType.Diamond &&
							item.num > 0)
						{
							return true;
						}
					}
				}
			}
			return false;
		}



	}
}
