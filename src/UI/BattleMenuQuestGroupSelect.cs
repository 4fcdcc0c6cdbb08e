/*
 * Runs the quest top screen, which has three list panels: ranking, friend and all other
 * categories. SetQuestList activates the panel for the category and shows a category-specific
 * message when the data list is null or empty. It then fills, resets and scrolls only that panel's
 * list to the given group, leaving the other two lists as they were. The top animator plays the
 * mission in and out clips, and IsPlaying reports whether the current base-layer clip has finished
 * its first pass.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Machikoro;
using UiScene;

namespace UI
{
	/// <summary>
	/// ミッション：トップ
	/// </summary>
	public class BattleMenuQuestGroupSelect : EngineBehaviour
	{
		public GameObject RankingBattleRoot;				// ランキングミッションリストルート
		public BattleMenuTopQuestList RankingBattleList;	// ランキングミッションリスト
		public GameObject FriendBattleRoot;					// フレンド対戦リストルート
		public BattleMenuTopQuestList FriendBattleList;		// フレンド対戦リスト
		public GameObject QuestBattleRoot;					// ミッションリストルート
		public BattleMenuTopQuestList QuestBattleList;		// ミッションリスト

		public Animator TopAnimator;						// トップアニメーター
		private static readonly int AnimationNameHash_MissionIn = Animator.StringToHash("Base Layer.MissionIn");	// アニメーション名を指定して高速で取得
		private static readonly int AnimationNameHash_MissionOut = Animator.StringToHash("Base Layer.MissionOut");	// アニメーション名を指定して高速で取得

		public GameObject NoneDataTextRoot;
		public Text NoneDataText;

		public void SetQuestList( QuestCategory questType, List<BattleMenuQuestData> dataList, int questGroupId = -1)
		{
			if(this.RankingBattleRoot != null)
			{
				this.RankingBattleRoot.SetActive( questType == QuestCategory.Ranking );
			}
			if(this.FriendBattleRoot != null)
			{
				this.FriendBattleRoot.SetActive(questType == QuestCategory.Friend);
			}
			if(this.QuestBattleRoot != null)
			{
				// Any category other than Ranking and Friend uses the quest panel.
				this.QuestBattleRoot.SetActive( questType != QuestCategory.Ranking && questType != QuestCategory.Friend );
			}

			// True when the list has at least one entry; a null or empty list shows the none-data
			// text.
			bool isNonData = dataList != null && dataList.Count > 0;
			if(this.NoneDataTextRoot != null)
			{
				this.NoneDataTextRoot.SetActive(!isNonData);
			}
			if (!isNonData && this.NoneDataText != null)
			{
				// The message keys follow the same three-way split as the panels.
				switch (questType)
				{
				case QuestCategory.Ranking:
					this.NoneDataText.text = ResourceManager.CommonTextTable.GetText("QuestNoneRanking");
					break;
				case QuestCategory.Friend:
					this.NoneDataText.text = ResourceManager.CommonTextTable.GetText("QuestNoneFreeBattle");
					break;
				default:
					this.NoneDataText.text = ResourceManager.CommonTextTable.GetText("QuestNoneEvent");
					break;
				}
			}

			if( questType == QuestCategory.Ranking )
			{
				if(RankingBattleList != null)
				{
					// Setup, then Reset, then the scroll position, in that order; questGroupId is
					// -1 when the caller gives none.
					RankingBattleList.Setup(dataList);
					RankingBattleList.Reset();
					RankingBattleList.ResetScrollPosFromQuestGroupId( questGroupId );
				}
			}else if(questType == QuestCategory.Friend)
			{
				if(FriendBattleList != null)
				{
					FriendBattleList.Setup(dataList);
					FriendBattleList.Reset();
					FriendBattleList.ResetScrollPosFromQuestGroupId( questGroupId );
				}
			}
			else
			{
				if(QuestBattleList != null)
				{
					QuestBattleList.Setup(dataList);
					QuestBattleList.Reset();
					QuestBattleList.ResetScrollPosFromQuestGroupId( questGroupId );
				}
			}
		}

		public void Show()
		{
			this.gameObject.SetActive(true);
		}

		public void Hide()
		{
			this.gameObject.SetActive(false);
		}

		/// <summary>
		/// ミッション表示アニメーションを再生
		/// </summary>
		public void PlayAnimation_MissionIn()
		{
			this.PlayAnimation( AnimationNameHash_MissionIn );
		}
		/// <summary>
		/// ミッション終了アニメーションを再生
		/// </summary>
		public void PlayAnimation_MissionOut()
		{
			this.PlayAnimation( AnimationNameHash_MissionOut );
		}

		/// <summary>
		/// アニメーション再生
		/// </summary>
		/// <param name="animHash">Anim hash.</param>
		public void PlayAnimation( int animHash )
		{
			// A zero hash is treated as no animation and skipped.
			if ( TopAnimator == null || animHash == 0 )
			{
				return;
			}
			TopAnimator.Play( animHash );
		}

		/// <summary>
		/// アニメーション再生中？
		/// </summary>
		public bool IsPlaying()
		{
			if ( TopAnimator == null )
			{
				return false;
			}
			AnimatorStateInfo current = TopAnimator.GetCurrentAnimatorStateInfo(0);	// Baseレイヤーの情報を取得
			// A value under 1.0 means the current base-layer state has not completed a pass.
			return current.normalizedTime < 1.0f;
		}
		
	}
}
