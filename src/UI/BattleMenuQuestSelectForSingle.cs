/*
 * Shows a single-player quest list next to a detail panel created in Awake. Show stores the group,
 * hands the list and selected id to both the scroll list and the detail panel, sets the difficulty
 * display and plays the In animation. Each frame, Update compares the scroll list's current quest
 * id with the last one seen and passes any change to the detail panel together with that quest's
 * list index. Scroll, difficulty and stamina-balloon calls are passed on to the list or the panel
 * when they are assigned.
 */
using System.Collections.Generic;
using UnityEngine;
using Machikoro;
using UiScene;

namespace UI
{
	public class BattleMenuQuestSelectForSingle : EngineBehaviour
	{
		public GameObject QuestPrefab = null;
		public GameObject QuestRoot = null;
		public BattleMenuSingleQuestList QuesetList;
		public Animator Animator = null;

		private BattleMenuQuestSelectForSingleDetaile questDetaile;

		/// <summary>
		/// These are hashes of full state paths, so Play selects the In and Out states on the base
		/// layer directly.
		/// </summary>
		static readonly int AnimationNameHash_In = Animator.StringToHash( "Base Layer.In" );
		static readonly int AnimationNameHash_Out = Animator.StringToHash( "Base Layer.Out" );

		public int QuestGroupId { get; private set; }					//!< 現在表示しているクエストグループ.
		int checkSelectQuestId = 0;

		/// <summary>
		/// 選択中のクエストIndex.
		/// </summary>
		public int SelectedQuestIndex
		{
			get
			{
				return QuesetList != null ? QuesetList.SelectIndex : 0;
			}
		}
		
		/// <summary>
		/// 選択中のクエストId.
		/// </summary>
		public int SelectedQuestId
		{
			get
			{
				return QuesetList != null ? QuesetList.CurrentQuestId : 0;
			}
		}

        List<QuestStatusViewModel> questList;

		List<RaidTicketBattleMenuViewModel> raidTicketViewModelList = new List<RaidTicketBattleMenuViewModel>();

		void Awake()
        {
            if (QuestPrefab != null && QuestRoot != null)
            {
                // The detail panel is spawned under QuestRoot; without both the prefab and the
                // root, questDetaile stays null and every call that forwards to it does nothing.
                GameObject questObject = InstantiatePrefab(QuestPrefab, QuestRoot, false);
				this.questDetaile = questObject.GetComponent<BattleMenuQuestSelectForSingleDetaile>();
				this.questDetaile.SetEnableDecideButton(true);
			}

            RegisterButtons(base.gameObject);
		}

		void Update()
		{
			// Polling stands in for a change callback: each new id is forwarded once and then
			// remembered. QuesetList is read here without a null check, so it must be assigned.
			if( QuesetList.CurrentQuestId != checkSelectQuestId )
			{
				checkSelectQuestId = QuesetList.CurrentQuestId;

				// クエストIdの更新
				UpdateCurrentQuest( checkSelectQuestId, GetListIndexFromQuestId( checkSelectQuestId ) );
			}
		}

		/// <summary>
		/// スクロール入力の有効化.
		/// </summary>
		/// <param name="enable"></param>
		public void SetEnableScroll(bool enable)
		{
			if( QuesetList != null )
			{
				QuesetList.SetEnableInput( enable );
			}
		}

		/// <summary>
		/// スクロール中はtrue.
		/// </summary>
		/// <returns></returns>
		public bool IsSliding()
		{
			if( QuesetList != null )
			{
				return QuesetList.IsInputing;
			}

			return false;
		}

		/// <summary>
		/// For Single専用クエストリストを表示.
		/// </summary>
		/// <param name="questList"></param>
		/// <param name="questId"></param>
		/// <param name="questGroupId"></param>
		/// <param name="difficulty"></param>
		/// <param name="isEnableChangeDifficulty"></param>
		public void Show( List<QuestStatusViewModel> questList, int questId, int questGroupId, int difficulty, bool isEnableChangeDifficulty )
		{
			this.gameObject.SetActive( true );
			this.QuestGroupId = questGroupId;
			// The lists are reset before the difficulty is set, and the In animation starts last,
			// once the content is in place.
			ResetQuestList(questList, questId);

			SetupDifficulty( difficulty, isEnableChangeDifficulty );

			StartOpenAnimation();
		}

		/// <summary>
		/// For Single専用クエストリストをクローズ.
		/// </summary>
		public void Hide()
		{
			if( this.gameObject.activeSelf )
			{
				this.gameObject.SetActive( false );
			}
		}

		/// <summary>
		/// 表示しているかどうか
		/// </summary>
		/// <returns></returns>
		public bool IsVisible()
		{
			return this.gameObject.activeSelf;
		}

		/// <summary>
		/// 開始アニメーション
		/// </summary>
		public void StartOpenAnimation()
		{
			if( this.Animator != null )
			{
				this.Animator.Play( AnimationNameHash_In );
			}
		}

		/// <summary>
		/// 終了アニメーション
		/// </summary>
		public void StartEndAnimation()
		{
			if( this.Animator != null )
			{
				this.Animator.Play( AnimationNameHash_Out );
			}
		}

		/// <summary>
		/// アニメーション中なら true を返す。
		/// </summary>
		/// <returns></returns>
		public bool IsPlaying()
		{
			if ( this.gameObject.activeSelf == false )
			{
				return false;
			}

			if( this.Animator == null )
			{
				return false;
			}

			// Returns true while the current state on layer 0 has not reached its end;
			// normalizedTime counts whole loops, so a looping state reads false after its first
			// pass.
			return Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f;
		}

		/// <summary>
		/// 選択状態を変更.
		/// </summary>
		/// <param name="questId"></param>
		public void UpdateCurrentQuest( int questId, int listIndex = 0 )
		{
			if (questDetaile != null)
			{
				questDetaile.UpdateCurrentQuest(questId, listIndex);
			}
		}

		/// <summary>
		/// 難易度セット
		/// </summary>
		public void SetDifficulty( int difficulty )
		{
			if (questDetaile != null)
			{
				questDetaile.SetDifficulty(difficulty);
			}
		}

		/// <summary>
		/// 難易度セットアップ.
		/// </summary>
		/// <param name="difficulty">難易度.0から始まる</param>
		/// <param name="isEnableChange">変更が可能か</param>
		public void SetupDifficulty( int difficulty, bool isEnableChange )
		{
			if (questDetaile != null)
			{
				// The difficulty widget is a plain title unless changing is allowed, in which case
				// it is a button.
				var viewMode = BattleMenuQuestMapDifficultyButton.ViewMode.Title;
				if (isEnableChange == true)
				{
					viewMode = BattleMenuQuestMapDifficultyButton.ViewMode.Button;
				}

				questDetaile.SetupDifficulty(difficulty, viewMode);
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
			// Recording the id here keeps Update from forwarding the same quest again, because the
			// detail panel already shows it after ResetQuestList below.
			this.checkSelectQuestId = questId;
            if (QuesetList != null)
            {
                QuesetList.Setup(questList, questId);
            }

			if( this.questDetaile != null )
			{
				this.questDetaile.SetEnableDecideButton(true);
				this.questDetaile.ResetQuestList(questList, questId);
			}
        }

		/// <summary>
		/// スタミナ不足吹き出しのリセット
		/// </summary>
		public void ResetQuestBalloon()
		{
			if( questDetaile != null )
			{
				questDetaile.ResetBalloon();
			}
		}

		/// <summary>
		/// スタミナ吹き出しのセット
		/// </summary>
		/// <param name="staminaText"></param>
		public void SetQuestBalloon(List<string> staminaText)
		{
			if( questDetaile == null )
			{
				return;
			}
			// A null or empty list leaves the balloon as it was; ResetQuestBalloon is what hides
			// it.
			if( staminaText != null && staminaText.Count > 0 )
			{
				questDetaile.SetStaminaBalloon(staminaText);
			}
		}

        private int GetListIndexFromQuestId(int questId)
        {
            // Returns the index of the first quest with this id, or 0 when none matches or no list
            // is set; for example, ids 5, 8 and 9 give 1 for id 8 and 0 for id 7.
            int retIndex = 0;
            if (this.questList != null)
            {
                for (int i = 0; i < this.questList.Count; i++)
                {
                    if(this.questList[i].QuestId == questId)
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
