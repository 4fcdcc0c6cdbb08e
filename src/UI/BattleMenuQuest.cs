/*
 * Wraps a scrolling quest list with an open and close animator. Show looks up the quest to learn
 * its group, fills the list for the given group and quest, then plays the intro. The stored group
 * picks between the friend-battle and normal clips for both the in and out animations, so
 * StartEndAnimation uses whatever group the last Show set. IsPlaying lets callers wait for either
 * clip to end before hiding.
 */
using UnityEngine;
using UnityEngine.UI;
using Machikoro;

namespace UI
{
	/// <summary>
	/// ミッション
	/// </summary>
	public class BattleMenuQuest : EngineBehaviour
	{
		public BattleMenuQuestList QuestList;				// マップリスト

		public Animator QuestListAnimation;					// ミッションリストアニメーター
		private static readonly int AnimationNameHash_FriendIn = Animator.StringToHash("Base Layer.FriendIn");		// アニメーション名を指定して高速で取得
		private static readonly int AnimationNameHash_In = Animator.StringToHash("Base Layer.In");					// アニメーション名を指定して高速で取得
		private static readonly int AnimationNameHash_FriendOut = Animator.StringToHash("Base Layer.FriendOut");	// アニメーション名を指定して高速で取得
		private static readonly int AnimationNameHash_Out = Animator.StringToHash("Base Layer.Out");				// アニメーション名を指定して高速で取得

		/// <summary>
		/// Set only by Show, and falls back to None when the quest id is not found.
		/// </summary>
		public QuestGroup QuestGroup { get; private set; }	// 表示してるミッションのクエストグループ
		public int SelectedQuestId 							// 現在選択しているミッションID
		{
			// Read straight from the list, so QuestList must be assigned.
			get{ return QuestList.CurrentQuestId;}
		}

		public int GetQuestId(int buttonIndex)
		{
			if(QuestList == null)
			{
				// Returns 0 when no list is assigned.
				return 0;
			}
			return QuestList.GetQuestButtonQuestId(buttonIndex);
		}

		void Awake()
		{
		}
		
		public void SetScrollEnabled(bool enable)
		{
			if (QuestList != null)
			{
				// The list's flag blocks input, so enabling scroll clears it.
				QuestList.InputiongIngibition = !enable;
			}
		}

		
		/// <summary>
		/// スライド中かどうかを判定
		/// </summary>
		/// <returns>The sliding.</returns>
		public bool IsSliding()
		{
			if (QuestList != null)
			{
				return QuestList.IsInputing;
			}
			return false;
		}

		/// <summary>
		/// 表示
		/// </summary>
		public void Show(int questGroupId, int questId)
		{
			gameObject.SetActive (true);

			QuestData questData = ResourceManager.QuestDatabase.GetQuest(questId);
			// Resolved before StartOpenAnimation runs, because the clip choice reads this value.
			this.QuestGroup = questData!=null?questData.QuestGroup:QuestGroup.None;

			QuestList.Setup(questGroupId, questId);

			StartOpenAnimation();
		}

		/// <summary>
		/// 非表示
		/// </summary>
		public void Hide()
		{
			gameObject.SetActive (false);
		}

		/// <summary>
		/// 表示中？
		/// </summary>
		/// <returns><c>true</c>, if visible was ised, <c>false</c> otherwise.</returns>
		public bool IsVisible()
		{
			return this.gameObject.activeSelf;
		}
		
		/// <summary>
		/// 開始アニメーション開始
		/// </summary>
		public void StartOpenAnimation()
		{
			if(QuestListAnimation==null)return;
			if(Machikoro.QuestTypeUtil.IsFriendBattle(this.QuestGroup))
			{
				this.QuestListAnimation.Play(AnimationNameHash_FriendIn);
			}
			else
			{
				this.QuestListAnimation.Play(AnimationNameHash_In);
			}
		}

		/// <summary>
		/// 終了アニメーション再生
		/// </summary>
		public void StartEndAnimation()
		{
			if(QuestListAnimation==null)return;
			if(Machikoro.QuestTypeUtil.IsFriendBattle(this.QuestGroup))
			{
				this.QuestListAnimation.Play(AnimationNameHash_FriendOut);
			}
			else
			{
				this.QuestListAnimation.Play(AnimationNameHash_Out);
			}
		}

		/// <summary>
		/// アニメーション再生中
		/// </summary>
		/// <returns><c>true</c>, if playing was ised, <c>false</c> otherwise.</returns>
		public bool IsPlaying()
		{
			if (this.QuestListAnimation == null)
			{
				return false;
			}
			AnimatorStateInfo current = this.QuestListAnimation.GetCurrentAnimatorStateInfo(0);	// Baseレイヤーの情報を取得
			// normalizedTime counts completed passes of the current base-layer state, so a value
			// under 1.0 means its first pass has not finished.
			return current.normalizedTime < 1.0f;
		}
	}
}
