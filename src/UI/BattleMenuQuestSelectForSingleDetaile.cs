/*
 * Fills the detail panel for one selected quest. ResetQuestList stores the list, rebuilds
 * raid-ticket data for the raid quests in it and then shows the chosen quest. UpdateCurrentQuest
 * switches between two layouts: a raid layout with the ticket manager and raid button, and a
 * normal layout with the challenge menu, decide button and balloon. It also applies the daily try
 * limit to the decide button. IsEnableDeicedButton, set through SetEnableDecideButton, controls
 * whether either decide root can be shown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Machikoro;
using UiScene;

namespace UI
{
	public class BattleMenuQuestSelectForSingleDetaile : EngineBehaviour
	{
        public BattleMenuQuestButton QuestDetaile;
		public BattleMenuChallengeTopicManager ChallengeMenu;				//!< チャレンジメニュー.
		public BattleMenuQuestMapDifficultyButton DifficultyButton = null;			//!< 難易度ボタン.
		public GameObject DeicedButtonRoot = null;			//!< 決定ボタン表示ルート.
		public ButtonBase DecideButton = null;					//!< 決定ボタン.
		public GameObject BallonRoot = null;				//!< 吹き出し表示ルート.
		public BattleMenuRaidTickeManager RaidTicketManager = null;			//!< レイドチケットマネージャ.
		public GameObject RaidButtonRoot = null;			//!< レイド決定ボタン表示ルート.
		public GameObject ArrowButtonRoot = null;			//!< 左右進むボタン表示ルート.
		public BattleMenuQuestBalloon StaminaBalloon = null;					//!< スタミナ吹き出し.
		public GameObject ChallengeCountRoot = null;		//!< リトライカウント.
		public Text ChallengeCountText = null;			//!< リトライカウント.
	
		public int QuestGroupId { get; private set; }		//!< 現在表示しているクエストグループ.
		public int SelectedQuestId { get; private set; }	//!< 現在表示しているクエストID.

		List<QuestStatusViewModel> questList;

		List<RaidTicketBattleMenuViewModel> raidTicketViewModelList = new List<RaidTicketBattleMenuViewModel>();

		/// <summary>
		/// 決定ボタンの表示を許可するか.
		/// </summary>
		public bool IsEnableDeicedButton { get; private set; }

		void Awake()
		{
		}

		
		public void SetEnableDecideButton(bool isEnable)
		{
			this.IsEnableDeicedButton = isEnable;
			// Disabling hides both decide roots at once, while enabling shows nothing by itself
			// because UpdateCurrentQuest chooses which root appears; the arrow buttons follow the
			// flag directly.
			if( this.IsEnableDeicedButton == false )
			{
				if (DeicedButtonRoot != null)
				{
					DeicedButtonRoot.SetActive(false);
				}
				if (RaidButtonRoot != null)
				{
					RaidButtonRoot.SetActive(false);
				}
			}
			if( ArrowButtonRoot != null )
			{
				ArrowButtonRoot.SetActive( IsEnableDeicedButton );
			}
		}

		/// <summary>
		/// クエスト情報をリセット
		/// </summary>
		/// <param name="questList"></param>
		/// <param name="questId"></param>
		public void ResetQuestList(List<QuestStatusViewModel> questList, int questId)
		{
			this.questList = questList;

			this.SelectedQuestId = questId;

			// Ticket data for the whole list is built before the current quest is shown, so the
			// ticket manager already has it when SetCurrentQuestData runs.
			SetupRaidTicket();

			UpdateCurrentQuest( questId, GetListIndexFromQuestId( questId ) );
		}

		/// <summary>
		/// 選択状態を変更.
		/// </summary>
		/// <param name="questId"></param>
		public void UpdateCurrentQuest( int questId, int listIndex = 0 )
		{
			var questStatus = MachikoroClient.ViewModel.GetQuestStatus(questId);
			var questData = ResourceManager.QuestDatabase.GetQuest(questId);
			// If the id is missing from either the client status or the quest database, the whole
			// panel is left unchanged.
			if( questStatus == null || questData == null )
			{
				return;
			}

			// isRaid decides which of the two layouts below is shown.
			bool isRaid = BattleUtils.IsRaidBattle(questData.BattleMode);

			if( QuestDetaile != null )
			{
				QuestDetaile.SetQuestId(questId, listIndex);
			}

			//! レイドボス以外は表示.
			if (ChallengeMenu != null)
			{
				ChallengeMenu.SetActive( isRaid == false );
			}
			if (RaidTicketManager != null)
			{
				RaidTicketManager.SetActive( isRaid );
			}

			// Difficulty can be changed except for quests in the raid group or quests whose unlock
			// script marks a day-of-the-week event.
			bool isEnableDifficulty = (questData.QuestGroup != QuestGroup.RaidQuest && !QuestCategoryExtension.IsDayOfTheWeekEvent(questData.UnlockCheckScript));
			// 難易度を変更不可.
			if ( DifficultyButton != null )
			{
				DifficultyButton.SetActive( isEnableDifficulty );
			}
		
			// 初期はResetQuestListで設定された状態になる.
			// リソース画面のシナリオクリアボタン判定が非同期でおこなわれているので、
			// タップ可能なButtonContainerが表示されるタイミングをRootが表示されているかどうかで判断する.
			bool isDecideRoot = (isRaid == false) && this.IsEnableDeicedButton;
			if (DeicedButtonRoot != null)
			{
				DeicedButtonRoot.SetActive( isDecideRoot );
			}
			
			if (BallonRoot != null)
			{
				BallonRoot.SetActive( isDecideRoot );
			}
			
			if (RaidButtonRoot != null)
			{
				RaidButtonRoot.SetActive(isRaid && this.IsEnableDeicedButton );
			}

			if(isRaid)
			{
				UpdateRaidTicket(questId);
			}
			else
			{
				UpdateChallenge(questStatus);
			}

			// ボタンを外部リンクの状態にリセットする.
			if( DecideButton != null )
			{
				// Assigning false and then true makes the last assignment a real change from the
				// button's earlier state, even when it was already interactable.
				DecideButton.interactable = false;
				DecideButton.interactable = true;
			}

			// チャレンジ回数の表示をするかどうか.
			bool hasTryLimit = questStatus.HasTryLimit;
			if( ChallengeCountRoot != null )
			{
				ChallengeCountRoot.SetActive( hasTryLimit );
			}

			if( hasTryLimit == true )
			{
				// Shows today's tryable count through the QuestTryCount format text.
				int count = questStatus.TryableCountToday;
				bool canTry = questStatus.CanTry;

				if( ChallengeCountText != null )
				{
					ChallengeCountText.text = ResourceManager.CommonTextTable.GetFormatText("QuestTryCount", count);
				}

				// 挑戦不可の場合は決定ボタンを押下不可
				if (DecideButton != null)
				{
					// This uses the same opposite-then-final write, ending at canTry; when canTry
					// is false the decide button is left non-interactable.
					DecideButton.interactable = !canTry;
					DecideButton.interactable = canTry;
				}
			}
		}

		/// <summary>
		/// 選択中のチャレンジ情報を更新.
		/// </summary>
		/// <param name="questStatus"></param>
		public void UpdateChallenge(QuestStatusViewModel questStatus)
		{
			// 削除.
			ResetChallengeList();

			// 再設定.
			if (ChallengeMenu != null)
			{
				int questId = questStatus.QuestId;
				ChallengeMenu.SetData(questId, null);
			}
		}

		/// <summary>
		/// レイドチケット情報更新.
		/// </summary>
		public void SetupRaidTicket()
		{
			if (RaidTicketManager == null || questList == null)
			{
				return;
			}

			var ticketNumList = MachikoroClient.ViewModel.GetMiscItem( MiscItemType.RaidTicket );

			// The list is rebuilt on each call; only raid quests that have both a leader cost type
			// and a cost object get an entry, in list order.
			raidTicketViewModelList.Clear();
			for (int i = 0; i < questList.Count; i++)
			{
				var questData = ResourceManager.QuestDatabase.GetQuest(questList[i].QuestId);
				if (questData == null)
				{
					continue;
				}

				if (BattleUtils.IsRaidBattle(questData.BattleMode) && questData.LeaderCostType != ItemType.None && questData.LeaderCost != null )
				{
					var leaderCostViewModel = new RaidTicketBattleMenuViewModel();
					leaderCostViewModel.ticketId = questData.LeaderCost.id;
					leaderCostViewModel.difficlty = questData.Difficulty;

					if( ticketNumList != null )
					{
						// The held count comes from the first misc item with the ticket's id; when
						// no item matches, haveItemNum is left unset.
						for( int j=0; j<ticketNumList.Count; ++j )
						{
							if( ticketNumList[ j ].Id == leaderCostViewModel.ticketId )
							{
								leaderCostViewModel.haveItemNum = ticketNumList[ j ].Num;
								break;
							}
						}
					}

					raidTicketViewModelList.Add(leaderCostViewModel);
				}
			}

			// The manager receives the rebuilt list even when it is empty.
			this.RaidTicketManager.SetRaidTicketData(this.raidTicketViewModelList);
		}

		/// <summary>
		/// 選択中のクエスト情報を更新.
		/// </summary>
		/// <param name="questId"></param>
		public void UpdateRaidTicket(int questId)
		{
			if (RaidTicketManager == null)
			{
				return;
			}

			RaidTicketManager.SetCurrentQuestData(questId);
		}

		/// <summary>
		/// 難易度セット.
		/// </summary>
		/// <param name="difficulty"></param>
		public void SetDifficulty( int difficulty )
		{
			if( DifficultyButton != null )
			{
				DifficultyButton.SetDifficulty( difficulty );
			}
		}

		/// <summary>
		/// 難易度情報をセットアップ.
		/// </summary>
		/// <param name="difficulty">難易度.0から始まる.</param>
		/// <param name="viewMode">表示モード</param>
		public void SetupDifficulty( int difficulty, BattleMenuQuestMapDifficultyButton.ViewMode viewMode )
		{
			if( DifficultyButton != null )
			{
				DifficultyButton.SetInfo( difficulty, viewMode );
			}
		}

		/// <summary>
		/// スタミナ吹き出しのリセット.
		/// </summary>
		public void ResetBalloon()
		{
			if(StaminaBalloon != null )
			{
				StaminaBalloon.SetActive( false );
			}
		}


		/// <summary>
		/// スタミナ不足アールの設定.
		/// </summary>
		/// <param name="textList"></param>
		public void SetStaminaBalloon(List<string> textList)
		{
			if(StaminaBalloon != null )
			{
				StaminaBalloon.SetInfo( textList );
				StaminaBalloon.SetActive( true );
			}
		}


		/// <summary>
		/// チャレンジリストのリセット.
		/// </summary>
		private void ResetChallengeList()
		{
			if (ChallengeMenu != null)
			{
				ChallengeMenu.ResetAllData();
			}
		}

        private int GetListIndexFromQuestId(int questId)
        {
            // Returns the first index whose quest id matches, or 0 when none does or no list is
            // set.
            int retIndex = 0;
            if (this.questList != null)
            {
                for (int i = 0; i < this.questList.Count; i++)
                {
                    if (this.questList[i].QuestId == questId)
                    {
                        retIndex = i;
                        break;
                    }
                }
            }
            return retIndex;
        }
    }
}
