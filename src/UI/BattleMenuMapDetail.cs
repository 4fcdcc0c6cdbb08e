using UnityEngine;
using Machikoro;

namespace UI
{
	/// <summary>
	/// マップ詳細
	/// </summary>
	public class BattleMenuMapDetail : EngineBehaviour
	{
		/// <summary>
		/// 状態
		/// </summary>
		private enum State
		{
			None = 0,			// 未表示
			OpenStart,			// 開始前
			Opening,			// 開始中
			Opened,				// 開始後
			CloseStart,			// 終了前
			Closing,			// 終了中
		}

		public UnityEngine.Animator Animator;			// アニメーター
		public UnityEngine.GameObject QuestPrefab;		// クエストプレハブ
		public UnityEngine.GameObject QuestRoot;		// クエストルート

		private static readonly int AnimationNameHash_In = Animator.StringToHash("Base Layer.In");		// アニメーション名を指定して高速で取得
		private static readonly int AnimationNameHash_Out = Animator.StringToHash("Base Layer.Out");		// アニメーション名を指定して高速で取得

		private BattleMenuQuestButton mapQuestButton;					// クエストボタン
		private State currentState;										// 状態

		/// <summary>
		/// メニュー閉じているかどうか
		/// </summary>
		/// <returns>The closed.</returns>
		public bool IsClosed()
		{
			return currentState == State.None;
		}

		/// <summary>
		/// メニュー開いているかどうか
		/// </summary>
		/// <returns>The opened.</returns>
		public bool IsOpened()
		{
			// Counts Opened, CloseStart and Closing as open, so this stays true while the close
			// animation plays; it relies on the enum order.
			return currentState >= State.Opened;
		}

		/// <summary>
		/// 初期化.
		/// </summary>
		void Awake()
		{
			if (QuestPrefab != null && QuestRoot != null)
			{
				// メニュー生成
				var instance = InstantiatePrefab(QuestPrefab, QuestRoot);
				this.mapQuestButton = instance.GetComponent<BattleMenuQuestButton>();
			}

			RegisterButtons (this.gameObject);
		}

		/// <summary>
		/// 更新
		/// </summary>
		void Update()
		{
			// 状態更新
			switch (this.currentState)
			{
				// OpenStart is held for one frame before the animation is polled, because right
				// after Play the animator state info can still report the previous clip as
				// finished.
				case State.OpenStart:
				this.currentState = State.Opening;
				break;
				case State.Opening:
				if (IsPlaying() == false)
				{
					this.currentState = State.Opened;
				}
				break;
				// Same one-frame wait as OpenStart, so the Out clip has started before
				// normalizedTime is read.
				case State.CloseStart:
				this.currentState = State.Closing;
				break;
				case State.Closing:
				if (IsPlaying() == false)
				{
					// 終了
					this.HideMenu();
				}
				break;
				default:
				break;
			}
		}

		/// <summary>
		/// メニュー表示
		/// </summary>
		public void ShowMenu()
		{
			this.gameObject.SetActive(true);

			// 開始
			this.Animator.Play(AnimationNameHash_In);
			// Set after Play so that Update starts polling the In clip on the next frame.
			this.currentState = State.OpenStart;

			// SE：開く
			AudioManager.PlaySystemSound(1, 1.0f, false);
		}

		/// <summary>
		/// メニュー非表示
		/// </summary>
		public void HideMenu()
		{
			this.gameObject.SetActive(false);
			this.currentState = State.None;
		}

		/// <summary>
		/// 終了開始
		/// </summary>
		public void StartClose()
		{
			// 終了
			this.Animator.Play(AnimationNameHash_Out);
			this.currentState = State.CloseStart;

			// SE：閉じる
			AudioManager.PlaySystemSound(2, 1.0f, false);
		}
		
		/// <summary>
		/// クエストIDの設定
		/// </summary>
		/// <param name="questId">Quest identifier.</param>
		public void SetQuestId(int questId)
		{
			if (mapQuestButton != null)
			{
				mapQuestButton.SetQuestId(questId);
			}
		}

		/// <summary>
		/// アニメーション再生中？
		/// </summary>
		/// <returns></returns>
		private bool IsPlaying()
		{
			// Without an animator the menu counts as finished, so the state machine still reaches
			// Opened or None instead of stalling.
			if (Animator == null)
			{
				return false;
			}
			AnimatorStateInfo current = Animator.GetCurrentAnimatorStateInfo(0);	// Baseレイヤーの情報を取得
			// normalizedTime reaches 1 at the end of one loop; a looping clip would report
			// finished after its first pass.
			return current.normalizedTime < 1.0f;

		}
	}
}
