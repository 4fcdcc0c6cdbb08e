/*
 * Holds the state of the quest selection screen for one quest group: the playable quests, the
 * chosen quest, an optional passcode and the matching type picked on the matching selection
 * screen. Setup rebuilds the list and resets the matching selection. UpdateSelectMachingType
 * copies a pick across and sets CanStartQuestInfo. The Api methods build room tasks for the chosen
 * QuestId, keeping the last task in a property.
 */
using Machikoro;
using WebApi;
using System.Collections.Generic;

namespace UiScene
{
	//////////////////////////////////////////////////////////////////////////////////////
	public class BattleMenuQuestSelectViewModel : UiSceneViewModel
	{
		/// <summary>
		/// クエスト一覧
		/// </summary>
		public List<QuestStatusViewModel> QuestList { get; private set; }

		/// <summary>
		/// 選択クエストID
		/// </summary>
		public int QuestId { get; set; }

        /// <summary>
        /// クエストグループID
        /// </summary>
        public int QuestGroupId { get; private set; }

		/// <summary>
		/// 任意のパスワードフレンド対戦に設定されているパスコード
		/// </summary>
		public string Passcode { get; private set; }

		/// <summary>
		/// 選択されたマッチング種別
		/// </summary>
		public BattleMenuSelectMatchingContentViewModel.MatchingType SelectedMatchingType { get; private set; }

		public void UpdateSelectMachingType()
		{
			BattleMenuSelectMatchingContentViewModel model = UiSceneView.GetViewModel<BattleMenuSelectMatchingContentViewModel>((int)UiSceneId.BattleMenuSelectMatching);
			SelectedMatchingType = model.SelectedMatchingType;
			// After a pick other than None, CanStartQuestInfo is set and the pick is reset on the
			// matching view model through ResetSelectMatchingType.
			if (SelectedMatchingType != BattleMenuSelectMatchingContentViewModel.MatchingType.None)
			{
				CanStartQuestInfo = true;
				model.ResetSelectMatchingType();
			}
		}

		//クエストグループ内でボタンを押した際のindex
		public int SelectedQuestButtonIndex { get; set; }

		public bool CanStartQuestInfo { get; set; }

		/// <summary>
		/// 戻り先シーンID
		/// </summary>
		public int PrevUiSceneId { get; private set; }

		// ランキングイベント発生中の入力可否
		public bool IsInputEnabled
		{
			// Input is allowed only when no tutorial is playing and ranking battles are unlocked.
			get { return ! EngineSingleton<TutorialManager>.Instance.IsPlaying && EngineSingleton<TutorialManager>.Instance.IsRankingBattleUnlocked; }
		}

		public void Setup(int questGroupId, string passcode = "", int prevSceneId = (int)UiSceneId.BattleTopMenu, int initialQuestId = -1)
		{
			PrevUiSceneId = prevSceneId;

			{
				// The list is reused if present and cleared, and only quests with IsPlayable are
				// added.
				QuestList = QuestList ?? new List<QuestStatusViewModel>();
				QuestList.Clear();

				int selectedQuestId = -1;
				var questStatus = MachikoroClient.ViewModel.GetQuestGroupStatus(questGroupId);
				foreach (var item in questStatus)
				{
					QuestStatusViewModel qsv = item.Value;
					if (qsv.IsPlayable)
					{
						QuestList.Add(qsv);

						// initialQuestId is kept only when it matches a playable quest in the
						// group.
						if (qsv.QuestId == initialQuestId)
						{
							selectedQuestId = initialQuestId;
						}
					}
				}

				// Otherwise the first key of the group status is chosen, even if that quest is not
				// playable; for example, initialQuestId -1 with keys 101 and 102 selects 101. An
				// empty group leaves -1.
				if (selectedQuestId <= 0 && questStatus.Count > 0)
				{
					selectedQuestId = questStatus.Keys[0];
				}

				QuestId = selectedQuestId;
				QuestGroupId = questGroupId;
			}

			Passcode = passcode;
			// Cleared before UpdateSelectMachingType, so only a pick still held by the freshly
			// set-up matching model can set it again.
			CanStartQuestInfo = false;
			{
				BattleMenuSelectMatchingContentViewModel model = UiSceneView.GetViewModel<BattleMenuSelectMatchingContentViewModel>((int)UiSceneId.BattleMenuSelectMatching);
				model.Setup();
				UpdateSelectMachingType();
			}
		}

		public MakeFriendRoomTask MakeFriendRoomTask { get; private set; }

		public WebApi.WebApiTask ApiTaskFriendRoomMake(bool doublesPartnerMatching = false)
		{
			string passcode = Passcode;			// for Friend
			ulong helperId = 0;					// for HELPER
			MakeFriendRoomTask = new MakeFriendRoomTask(QuestId, passcode, helperId, doublesPartnerMatching);
			return MakeFriendRoomTask;
		}

		public WebApi.WebApiTask ApiTaskPartnerRoomMakeForFriend()
		{
			// Same as a friend room but with the doubles partner flag set, using the stored
			// passcode and helper id 0.
			WebApi.WebApiTask task = ApiTaskFriendRoomMake(true);
			return task;
		}

		public JoinPartnerRoomTask JoinPartnerRoomTask { get; private set; }

		public WebApi.WebApiTask ApiTaskPartnerRoomJoinForTeam()
		{
			// Team partner rooms send the player's team id; the random variant below sends 0.
			ulong teamId = MachikoroClient.ViewModel.PlayerInfo.TeamId;
			JoinPartnerRoomTask = new JoinPartnerRoomTask(QuestId, teamId);
			return JoinPartnerRoomTask;
		}

		public WebApi.WebApiTask ApiPartnerRoomJoinForRandom()
		{
			ulong teamid = 0;
			JoinPartnerRoomTask = new JoinPartnerRoomTask(QuestId, teamid);
			return JoinPartnerRoomTask;
		}
	}
}
