/*
 * Drives the reward panel of the battle menu. It opens and closes through In and Out animations,
 * tracked by a small state machine in Update, and fills its titles, rank rows, first-drop roots
 * and drop-item slots from a reward data object. SetRewardInfo picks one of three layouts by view
 * mode: ranking, friend, or quest for anything else. Drop-item slots are created once in Awake,
 * one under each DropRootList entry, and later filled or hidden by SetDropItemList. The drop,
 * ranking and gold balloons are shown or cleared separately through their own setters.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Machikoro;

namespace UI
{
	//----------------------------------------------------------------------------------------------
	/**
	 *	@brief	リワード情報表示UI.
	 */
	//----------------------------------------------------------------------------------------------
	public class BattleMenuRewardInfo : EngineBehaviour
	{
		public Text[] RewardTitle;
		public GameObject[] ViewOffToQuestGroup;
		public GameObject[] ViewOffToRankingGroup;
		public List<BuildingListButtonRoot> CardData = new List<BuildingListButtonRoot>();

		public BattleMenuRewardRankInfo[]	RankList;
		public Animator		Animator;

		public GameObject RewardItemPrefab;
		public BattleMenuFirstDropRewardRoot[] FirstDropRewardRoot;
		public GameObject[] DropRootList;
		/// <summary>
		/// Holds one MissionListReward per DropRootList entry, built in Awake. Its length sets how
		/// many drop items can be shown.
		/// </summary>
		private MissionListReward[] dropRewardList;

		public BattleMenuQuestBalloon DropBalloon;
		public BattleMenuQuestBalloon RankingBalloon;
		public BattleMenuQuestBalloon GoldBalloon;

		private enum State
		{
			None,
			OpenStart,		//開始
			Opening,		//開始中
			Opened,			//開始完了
			CloseStart,		//終了開始
			Closing,		//終了中
		}

		private State		currentState;

		private static readonly int AnimationNameHash_In = Animator.StringToHash( "Base Layer.In" );
		private static readonly int AnimationNameHash_Out = Animator.StringToHash( "Base Layer.Out" );

		/// <summary>
		/// メニューが閉じているかどうかを判定.
		/// </summary>
		public bool IsClosed()
		{
			return currentState == State.None;
		}

		/// <summary>
		/// メニューが開いているかどうかを判定.
		/// </summary>
		public bool IsOpened()
		{
			// Because the enum is ordered, CloseStart and Closing also count as opened; only None,
			// OpenStart and Opening do not.
			return currentState >= State.Opened;
		}

		// Awake
		private void Awake()
		{
			// Awake must run before any reward setter, since SetDropItemList indexes into
			// dropRewardList.
			int sum = DropRootList.Length;
			dropRewardList = new MissionListReward[sum];
			for( int i = 0; i < sum; i++ )
			{
				CreateRewardData( DropRootList[i], ref dropRewardList[i] );
			}
		}

		//------------------------------------------------------
		// 報酬オブジェクト生成
		//------------------------------------------------------
		private void CreateRewardData( GameObject root, ref MissionListReward rewardScript )
		{
			// The instance's local position is reset to zero, and its MissionListReward component
			// is written back through the ref slot.
			GameObject obj = EngineBehaviour.InstantiatePrefab( RewardItemPrefab, root, false );
			rewardScript = obj.GetComponent<MissionListReward>();
			obj.transform.localPosition = Vector3.zero;
		}

		// Update
		private void Update()
		{
			switch( currentState )
			{
				case State.None:
				{
					break;
				}

				// OpenStart only advances to Opening, so one Update passes after the Play call
				// before IsPlaying reads the animator state.
				case State.OpenStart:
				{
					currentState = State.Opening;
					break;
				}

				case State.Opening:
				{
					// Opening becomes Opened once layer 0's normalized time reaches 1. With no
					// Animator, IsPlaying returns false and the change happens on this same frame.
					if( IsPlaying() )
					{
						break;
					}

					currentState = State.Opened;
					break;
				}

				case State.Opened:
				{
					break;
				}

				case State.CloseStart:
				{
					currentState = State.Closing;
					break;
				}

				case State.Closing:
				{
					// When the Out animation finishes, HideMenu deactivates the object and resets
					// the state to None.
					if( IsPlaying() )
					{
						break;
					}
					else
					{
						HideMenu();
					}

					break;
				}
			}
		}

		/// <summary>
		/// メニューを開く.
		/// </summary>
		public void ShowMenu()
		{
			gameObject.SetActive( true );
			Animator.Play( AnimationNameHash_In );
			currentState = State.OpenStart;

			AudioManager.PlaySystemSound( 1 );
		}

		/// <summary>
		/// メニューを閉じる.
		/// </summary>
		public void HideMenu()
		{
			// HideMenu skips the Out animation; StartClose is the path that animates first and
			// then ends here through Update.
			this.gameObject.SetActive( false );
			currentState = State.None;
		}

		/// <summary>
		/// メニューを閉じる(終了まで一定秒かかる).
		/// </summary>
		public void StartClose()
		{
			Animator.Play( AnimationNameHash_Out );
			currentState = State.CloseStart;

			AudioManager.PlaySystemSound( 2 );
		}

		/// <summary>
		/// リワード情報設定.
		/// </summary>
		public void SetRewardInfo( UiScene.LocalBattleMenuRewardData rewardData )
		{
			// Any mode other than Ranking or Friend is treated as a quest.
			if( rewardData.mode == UiScene.BattleMenuRewardViewMode.Ranking )
			{
				SetRankingRewardInfo( rewardData );
			}
			else if( rewardData.mode == UiScene.BattleMenuRewardViewMode.Friend )
			{
				SetFriendRewardInfo( rewardData );
			}
			else
			{
				SetQuestRewardInfo( rewardData );
			}
		}

		/// <summary>
		/// バルーン部分の表示を全て消す.
		/// </summary>
		public void ResetBalloon()
		{
			// Each balloon is optional; null ones are skipped here and in the three setters below.
			if( DropBalloon != null )
			{
				DropBalloon.SetActive( false );
			}

			if( RankingBalloon != null )
			{
				RankingBalloon.SetActive( false );
			}

			if( GoldBalloon != null )
			{
				GoldBalloon.SetActive( false );
			}
		}

		/// <summary>
		/// ドロップ品リワードのバルーン設定.
		/// </summary>
		public void SetDropBalloon( List<string> textList )
		{
			if( DropBalloon != null )
			{
				DropBalloon.SetInfo( textList );
				DropBalloon.SetActive( true );
			}
		}

		/// <summary>
		/// ランキングポイントリワードのバルーン設定.
		/// </summary>
		public void SetRankingBalloon( List<string> textList )
		{
			if( RankingBalloon != null )
			{
				RankingBalloon.SetInfo( textList );
				RankingBalloon.SetActive( true );
			}
		}

		/// <summary>
		/// ゴールドリワードのバルーン設定.
		/// </summary>
		public void SetGoldBalloon( List<string> textList )
		{
			if( GoldBalloon != null )
			{
				GoldBalloon.SetInfo( textList );
				GoldBalloon.SetActive( true );
			}
		}

		/// <summary>
		/// ランキング報酬設定.
		/// </summary>
		private void SetRankingRewardInfo( UiScene.LocalBattleMenuRewardData rewardData )
		{
			RewardTitle[0].text = ResourceManager.CommonTextTable.GetText( "QuestRewardRanking" );
			RewardTitle[1].text = ResourceManager.CommonTextTable.GetText( "QuestRewardGold" );

			RewardTitle[0].gameObject.SetActive( true );
			RewardTitle[1].gameObject.SetActive( true );

			// In ranking mode the quest-off group is shown and the ranking-off group is hidden.
			// The quest layout does the reverse, and the friend layout hides both.
			for( int i = 0 ; i < ViewOffToQuestGroup.Length ; i++ )
			{
				ViewOffToQuestGroup[i].SetActive( true );
			}

			for( int i = 0 ; i < ViewOffToRankingGroup.Length ; i++ )
			{
				ViewOffToRankingGroup[i].SetActive( false );
			}

			// Rank icons appear only with three or more reward rows. For example, 3 rows give
			// isRank true, while 2 rows show result icons instead.
			bool isRank = rewardData.rankReward.Count > 2;

			for( int i = 0, count = RankList.Length ; i < count; i++ )
			{
				// Rows beyond the data are hidden, so a list of 2 entries with 4 rows shows rows 0
				// and 1 only.
				if( i >= rewardData.rankReward.Count )
				{
					// 表示データなし.
					RankList[i].SetVisible( false );
					continue;
				}
				else
				{
					RankList[i].SetVisible( true );
				}

				string pointInfo = rewardData.rankReward[i].rankingPoint.ToString();
				int goldNum = rewardData.rankReward[i].goldNum;
				string goldInfo = ResourceManager.CommonTextTable.GetFormatText( "QuestRewardGoldValue", goldNum );
				// Ranking rows put the ranking point on the left and the formatted gold on the
				// right. Friend and quest rows put gold on the left and leave the right empty.
				RankList[i].SetRewardInfo( pointInfo, goldInfo, isRank );
			}

			SetFirstDropRewardData( rewardData.firstDropItem );

			SetDropItemList( rewardData.dropItemList );
		}

		/// <summary>
		/// 遷移元がフレンド対戦の報酬設定.
		/// </summary>
		private void SetFriendRewardInfo( UiScene.LocalBattleMenuRewardData rewardData )
		{
			RewardTitle[0].text = ResourceManager.CommonTextTable.GetText( "QuestRewardGold" );
			RewardTitle[1].text = string.Empty;

			// The gold title is shown only when at least one reward row exists.
			RewardTitle[0].gameObject.SetActive( rewardData.rankReward.Count > 0 );
			RewardTitle[1].gameObject.SetActive( false );

			for( int i = 0 ; i < ViewOffToQuestGroup.Length ; i++ )
			{
				ViewOffToQuestGroup[i].SetActive( false );
			}

			for( int i = 0 ; i < ViewOffToRankingGroup.Length ; i++ )
			{
				ViewOffToRankingGroup[i].SetActive( false );
			}

			bool isRank = rewardData.rankReward.Count > 2;

			for( int i = 0, count = RankList.Length ; i < count; i++ )
			{
				if( i >= rewardData.rankReward.Count )
				{
					// 表示データなし.
					RankList[i].SetVisible( false );
					continue;
				}
				else
				{
					RankList[i].SetVisible( true );
				}

				int goldNum = rewardData.rankReward[i].goldNum;
				string goldInfo = ResourceManager.CommonTextTable.GetFormatText( "QuestRewardGoldValue", goldNum );
				RankList[i].SetRewardInfo( goldInfo, string.Empty, isRank );
			}

			// The friend layout does not touch the first-drop roots, so they keep whatever state
			// they had before.
			SetDropItemList( rewardData.dropItemList );
		}

		/// <summary>
		/// 遷移元がクエストの報酬設定.
		/// </summary>
		private void SetQuestRewardInfo( UiScene.LocalBattleMenuRewardData rewardData )
		{
			RewardTitle[0].text = ResourceManager.CommonTextTable.GetText( "QuestRewardGold" );
			RewardTitle[1].text = ResourceManager.CommonTextTable.GetText( "QuestRewardFirstItem" );

			RewardTitle[0].gameObject.SetActive( rewardData.rankReward.Count > 0 );
			RewardTitle[1].gameObject.SetActive( true );

			for( int i = 0 ; i < ViewOffToQuestGroup.Length ; i++ )
			{
				ViewOffToQuestGroup[i].SetActive( false );
			}

			for( int i = 0 ; i < ViewOffToRankingGroup.Length ; i++ )
			{
				ViewOffToRankingGroup[i].SetActive( true );
			}

			bool isRank = rewardData.rankReward.Count > 2;

			for( int i = 0, count = RankList.Length ; i < count; i++ )
			{
				if( i >= rewardData.rankReward.Count )
				{
					// 表示データなし.
					RankList[i].SetVisible( false );
					continue;
				}
				else
				{
					RankList[i].SetVisible( true );
				}

				int goldNum = rewardData.rankReward[i].goldNum;
				string goldInfo = ResourceManager.CommonTextTable.GetFormatText( "QuestRewardGoldValue", goldNum );
				RankList[i].SetRewardInfo( goldInfo, string.Empty, isRank );
			}

			SetFirstDropRewardData( rewardData.firstDropItem );

			SetDropItemList( rewardData.dropItemList );
		}

		/// <summary>
		/// ドロップ品情報設定.
		/// </summary>
		private void SetDropItemList( List<UiScene.BattleMenuDropItemViewModel> rewardList )
		{
			for( int i = 0 ; i < dropRewardList.Length ; i++ )
			{
				// rewardList must not be null. Slots past its count are hidden, and entries past
				// the slot count are ignored.
				if( i >= rewardList.Count )
				{
					// 表示用のデータが無い.
					dropRewardList[i].SetActive( false );
					continue;
				}

				dropRewardList[i].SetActive( true );
				SetRewardData( rewardList[i], dropRewardList[i] );
			}
		}

		/// <summary>
		/// 報酬表示方法をセットする.
		/// </summary>
		private void SetRewardData( UiScene.BattleMenuDropItemViewModel rewardData, MissionListReward rewardScript )
		{
			if( rewardData == null || rewardScript == null )
			{
				return;
			}

			// Cards and flags show no count text, while every other type shows ItemNum as text.
			// The type, id and count are then passed on to build the icon.
			if( rewardData.ItemType == ItemType.Card
			 || rewardData.ItemType == ItemType.Flag )
			{
				rewardScript.SetText( string.Empty );
			}
			else
			{
				rewardScript.SetText( rewardData.ItemNum.ToString() );
			}

			rewardScript.SetRewardType( rewardData.ItemType, rewardData.ItemId, rewardData.ItemNum );
		}

		private void SetFirstDropRewardData( List<UiScene.BattleMenuDropItemViewModel> rewardDatas )
		{
			if( rewardDatas == null
			 || FirstDropRewardRoot == null )
			{
				return;
			}

			// min is the number of first-drop items, capped at the number of roots.
			int min = rewardDatas.Count;
			if( min > FirstDropRewardRoot.Length )
			{
				min = FirstDropRewardRoot.Length;
			}

			for( int i = 0; i < FirstDropRewardRoot.Length; i++ )
			{
				if( FirstDropRewardRoot[i] == null )
				{
					continue;
				}

				// Only the root whose position matches that count is shown, and it is given the
				// whole list. For example, 2 items with 3 roots activate root 1 only, 0 items
				// activate none, and 5 items with 3 roots use the last root.
				bool isEnable = i + 1 == min;

				FirstDropRewardRoot[i].SetActive( isEnable );
				if( isEnable )
				{
					FirstDropRewardRoot[i].SetRewardInfo( rewardDatas );
				}
			}
		}

		/// <summary>
		/// アニメーション再生中かどうか.
		/// </summary>
		private bool IsPlaying()
		{
			if( Animator == null )
			{
				return false;
			}

			// Only layer 0 is checked. A looping state keeps normalizedTime growing past 1, so it
			// counts as finished after its first pass.
			return Animator.GetCurrentAnimatorStateInfo( 0 ).normalizedTime < 1.0f;
		}
	}
}
