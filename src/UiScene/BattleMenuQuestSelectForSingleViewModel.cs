/*
 * Groups one quest group's quests by difficulty and tracks which difficulty and quest are
 * selected, along with a random raid-room join task. Setup must run first. It rebuilds questList
 * from the client's quest-group status, derives SelectableDifficultyList from the non-empty
 * buckets, picks a quest ID (the given one, a recommended one, or the first in the bucket), and
 * then syncs QuestIndex and CurrentDifficultyIndex. ChangeDifficulty and SetQuestId re-derive the
 * quest ID and index from the same buckets, and ChangeDifficulty also pushes the new difficulty to
 * the map-select scene's view model. UpdateSelectMachingType copies the choice from the matching
 * scene's view model; when that choice is not None, it sets CanStartRaidBattle and resets the
 * choice on the matching model.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Machikoro;
using Machikoro.Model;
using WebApi;

namespace UiScene
{
	/// <summary>
	/// ゴースト戦、ロード、ゴースト戦、ランキング戦クエスト選択のビューモデル
	/// </summary>
	public class BattleMenuQuestSelectForSingleViewModel : UiSceneViewModel
	{
		/// <summary>
		/// Difficulty values whose bucket in questList holds at least one quest, in ascending order
		/// and rebuilt on every Setup. CurrentDifficultyIndex is a position in this list, not a
		/// difficulty.
		/// </summary>
		private List<int> selectableDifficultyList = new List<int>();
        /// <summary>
        /// The outer index is the difficulty, from 0 to GameConfig.QuestDifficultyNum - 1. Each
        /// inner list keeps quests in the status list's order. For raid groups, every quest goes
        /// into bucket 0.
        /// </summary>
        private List<List<QuestStatusViewModel>> questList = new List<List<QuestStatusViewModel>>();

		///<summary>
		///選択可能な難易度リスト
		///</summary>
		public List<int> SelectableDifficultyList
		{
			get { return selectableDifficultyList; }
		}
		public int CurrentDifficultyIndex { get; private set; }
		/// <summary>
		/// Takes a position in SelectableDifficultyList, not a difficulty, and ignores out-of-range
		/// positions. For example, with the list [0, 2], index 1 calls ChangeDifficulty(2).
		/// </summary>
		public void ChangeDifficultyIndex(int index)
		{
			if (index < 0 || index >= selectableDifficultyList.Count)
			{
				return;
			}
			CurrentDifficultyIndex = index;
			ChangeDifficulty(selectableDifficultyList[index]);
		}


		/// <summary>
		/// The difficulty is used directly as an index, so a value outside 0..questList.Count-1
		/// throws.
		/// </summary>
		public List<QuestStatusViewModel> GetQuestList(int difficulty)
		{
			return questList[difficulty];
		}
		public int QuestId { get; private set; }
		/// <summary>
		/// Sets the quest and then looks up its position in the current difficulty's bucket.
		/// QuestIndex falls back to 0 when the quest is not there.
		/// </summary>
		public void SetQuestId(int questId)
		{
			QuestId = questId;
			ResetQuestIndex();
		}
        public int QuestIndex { get; private set; }

		public int GroupId { get; private set; }
		public QuestGroup QuestGroup
		{
			get
			{
				return QuestTypeUtil.GroupIdToQuestGroup(GroupId);
			}
		}

		public int PrevUiSceneId { get; private set; }
		public int Difficulty { get; private set; }
		/// <summary>
		/// Ignores difficulties past the last bucket and difficulties whose bucket is empty.
		/// Difficulty is set before ResetQuestIdFromIndex, so the old QuestIndex is applied to the
		/// new bucket. For example, QuestIndex 3 in a bucket of 2 quests falls back to that
		/// bucket's first quest. ResetQuestIndex then re-finds the chosen quest's position.
		/// </summary>
		public void ChangeDifficulty(int difficulty)
		{
			if (difficulty >= questList.Count)
            {
                return;
            }
			if (questList[difficulty].Count <= 0)
			{
                return;
			}
            Difficulty = difficulty;
            ResetQuestIdFromIndex();
            ResetQuestIndex();
			ResetDifficultyIndex();

            // クエストマップシーンも難易度を更新する
			BattleMenuQuestGroupMapSelectViewModel model =
				UiSceneView.GetViewModel<BattleMenuQuestGroupMapSelectViewModel>((int)UiSceneId.BattleMenuQuestMapSelect);
			// The map-select view model may be absent. When present, it gets the same difficulty
			// and a map-data refresh request.
			if (model != null)
			{
				model.ChangeDifficulty(difficulty);
				model.ReqRefreshMapData();
			}
		}

		/// <summary>
		/// ユーザーの操作できる状態か
		/// </summary>
		public bool IsInputEnabled
		{
			get
			{
				// Input is allowed only while no tutorial is playing and the home menu is
				// unlocked.
				TutorialManager tutorial = EngineSingleton<TutorialManager>.Instance;
                return !tutorial.IsPlaying && tutorial.IsHomeMenuUnlocked; ;
			}
		}
		/// <summary>
		/// クエストがチュートリアルタイプか
		/// </summary>
		public bool IsQuestTypeTutorial { get; private set; }


        public bool CanStartRaidBattle
        {
            get;
            set;
        }

        public bool IsReqRoomHost
        {
            get;
            set;
        }

        public BattleMenuSelectMatchingContentViewModel.MatchingType SelectedMatchingType { get; private set; }
        /// <summary>
        /// The matching scene's view model is dereferenced without a null check. A non-None choice
        /// is consumed here once: CanStartRaidBattle is set and the source model's choice is reset,
        /// so a later call sees None unless a new choice is made.
        /// </summary>
        public void UpdateSelectMachingType()
        {
            BattleMenuSelectMatchingContentViewModel model =
                UiSceneView.GetViewModel<BattleMenuSelectMatchingContentViewModel>((int)UiSceneId.BattleMenuSelectMatching);
            SelectedMatchingType = model.SelectedMatchingType;

            if (SelectedMatchingType != BattleMenuSelectMatchingContentViewModel.MatchingType.None)
            {
                CanStartRaidBattle = true;
                model.ResetSelectMatchingType();
            }
        }

		/// <summary>
		/// Searches every difficulty bucket, and the first quest with a matching ID decides the
		/// result. An ID found in no bucket returns false.
		/// </summary>
		public bool IsQuestPlayable(int questId)
		{
			for (int i = 0; i < questList.Count; i++)
			{
				for (int j = 0; j < questList[i].Count; j++)
				{
					if (questList[i][j].QuestId == questId)
					{
						return questList[i][j].IsPlayable;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// A questId of -1 (or any value &lt;= 0) asks for a recommended quest. Difficulty defaults
		/// to 0.
		/// </summary>
		public void Setup(int groupId, int questId = -1, int prevSceneId = (int)UiSceneId.BattleMenuQuestSelectForSingle, int difficulty = 0)
		{
			PrevUiSceneId = prevSceneId;
			GroupId = groupId;
			QuestId = questId;
			Difficulty = difficulty;
            IsQuestTypeTutorial = false;

			MachikoroViewModel machikoroViewModel = MachikoroClient.ViewModel;
            QuestGroup questGroup = QuestTypeUtil.GroupIdToQuestGroup(GroupId);
			bool isQuestTypeRaid = questGroup == QuestGroup.RaidQuest;
            // Tutorial groups ignore the requested difficulty and use bucket 0.
            if (questGroup == QuestGroup.Tutorial)
            {
                Difficulty = 0;
                IsQuestTypeTutorial = true;
            }

            // 難易度ごとのクエストリストを初期化
            questList.Clear();
            // Bucket 0 must exist because raid quests and tutorial fallback both index it, so
            // QuestDifficultyNum is expected to be at least 1.
            for (int i = 0; i < MachikoroClient.GameConfig.QuestDifficultyNum; i++)
            {
                questList.Add(new List<QuestStatusViewModel>());
            }
            SortedList<int, QuestStatusViewModel> list = machikoroViewModel.GetQuestGroupStatus(GroupId);
			if (list != null)
			{
                // リストを難易度ごとに分ける
				for (int i = 0; i < list.Count; i++)
                {
                    QuestData questData = ResourceManager.QuestDatabase.GetQuest(list.Values[i].QuestId);
                    // Statuses whose quest is missing from the quest database are dropped.
                    if (questData == null)
                    {
                        continue;
                    }
                    if (isQuestTypeRaid)
                    {
                        questList[0].Add(list.Values[i]);
                    }
                    else
                    {
                        // A quest whose Difficulty is outside 0..QuestDifficultyNum-1 matches no
                        // bucket and is dropped.
                        for (int j = 0; j < questList.Count; j++)
                        {
                            if (questData.Difficulty == j)
                            {
                                questList[j].Add(list.Values[i]);
                            }
                        }
                    }
                }
			}
            // 選択可能な難易度リストを作る
			selectableDifficultyList.Clear();
			for (int i = 0; i < questList.Count; i++)
            {
                if (questList[i].Count > 0)
                {
                    selectableDifficultyList.Add(i);
                }
            }
            // An empty requested bucket falls back to the lowest non-empty one. For example, a
            // request for difficulty 1 with bucket sizes [3, 0, 2] gives selectable [0, 2] and
            // Difficulty 0. If every bucket is empty, Difficulty is left unchanged.
            if (questList[Difficulty].Count <= 0 && selectableDifficultyList.Count > 0)
            {
                Difficulty = selectableDifficultyList[0];
            }
            ResetDifficultyIndex();

            
            // クエストID取得
            if (QuestId <= 0)
            {
                // Raid quests all sit in bucket 0, so the recommendation is requested with
                // difficulty -1 rather than by bucket.
                if (isQuestTypeRaid)
                {
                    QuestId = machikoroViewModel.GetRecommendedQuestId(GroupId, -1);
                }
                else
                {
                    QuestId = machikoroViewModel.GetRecommendedQuestId(GroupId, Difficulty);
                }
            }
            // With no recommendation, the first quest of the current bucket is used. If that
            // bucket is empty, QuestId stays <= 0.
            if (QuestId <= 0)
            {
                // おすすめクエストが見つからない場合は、
                // 上から使える物で
                ResetQuestId();
            }
            ResetQuestIndex();


            BattleMenuSelectMatchingContentViewModel matchingModel =
                UiSceneView.GetViewModel<BattleMenuSelectMatchingContentViewModel>((int)UiSceneId.BattleMenuSelectMatching);
            // The matching model is set up first, and only then is its selection read back.
            matchingModel.Setup();
            UpdateSelectMachingType();
		}



        public JoinRandomRaidRoomTask JoinRandomRaidRoomTask { get; private set; }

        public WebApiTask ApiTaskRandomRaidRoomJoinForTeam()
        {
            // The team join uses the player's team ID, while the random join below passes 0. Both
            // store the task in JoinRandomRaidRoomTask so the caller can read its result after the
            // request runs.
            ulong teamId = MachikoroClient.ViewModel.PlayerInfo.TeamId;
            JoinRandomRaidRoomTask = new JoinRandomRaidRoomTask(QuestId, teamId, IsReqRoomHost);
            return JoinRandomRaidRoomTask;
        }

        public WebApiTask ApiTaskRandomRaidRoomJoinForRandom()
        {
            ulong teamId = 0;
            JoinRandomRaidRoomTask = new JoinRandomRaidRoomTask(QuestId, teamId, IsReqRoomHost);
            return JoinRandomRaidRoomTask;
        }


		private void ResetQuestId()
		{
			int count = questList[Difficulty].Count;
			// An empty bucket leaves QuestId unchanged.
			if (count <= 0)
			{
				return;
			}
            QuestId = questList[Difficulty][0].QuestId;
		}

		private void ResetQuestIdFromIndex()
		{
            int count = questList[Difficulty].Count;
			// Prefers the quest at QuestIndex. If that quest is not playable, it falls back to a
			// recommended quest and then to the bucket's first quest.
			if (QuestIndex < 0 || QuestIndex >= count)
			{
				ResetQuestId();
				return;
			}
			QuestId = questList[Difficulty][QuestIndex].QuestId;
			if (!questList[Difficulty][QuestIndex].IsPlayable)
			{
                MachikoroViewModel machikoroViewModel = MachikoroClient.ViewModel;
                QuestGroup questGroup = QuestTypeUtil.GroupIdToQuestGroup(GroupId);
                bool isQuestTypeRaid = questGroup == QuestGroup.RaidQuest;
                if (isQuestTypeRaid)
                {
                    QuestId = machikoroViewModel.GetRecommendedQuestId(GroupId, -1);
                }
                else
                {
                    QuestId = machikoroViewModel.GetRecommendedQuestId(GroupId, Difficulty);
                }
                if (QuestId <= 0)
                {
                    ResetQuestId();
                }
			}
		}

        private void ResetQuestIndex()
        {
            // A linear search that leaves QuestIndex at 0 when the bucket is empty or the quest is
            // absent.
            QuestIndex = 0;
            int count = questList[Difficulty].Count;
			for (int i = 0; i < count; i++)
			{
				if (questList[Difficulty][i].QuestId == QuestId)
				{
                    QuestIndex = i;
					break;
				}
			}
        }

		private void ResetDifficultyIndex()
		{
			// If Difficulty is not in the selectable list, CurrentDifficultyIndex keeps its
			// previous value.
			for (int i = 0; i < selectableDifficultyList.Count; i++)
			{
				if (selectableDifficultyList[i] == Difficulty)
				{
					CurrentDifficultyIndex = i;
				}
			}
		}
	}
}
