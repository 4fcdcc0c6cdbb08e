using UnityEngine;
using UnityEngine.UI;
using Machikoro;

namespace UI
{
	/// <summary>
	/// マッチング待ち数表示部
	/// </summary>
	public class BattleMenuMatchingPlayerInfo : EngineBehaviour
	{
		/// <summary>
		/// よくあるステップ状態遷移解決
		/// </summary>
		private enum State
		{
			NoEntry = 0,
			Entry,
		}

		public Text PlayerName;											// 参加プレイヤー名
		public Image AvatarImage;										// 参加プレイヤーアバターイメージ
		public GameObject ReadyIcon;									// 準備オッケー状態のアイコン
		public GameObject NotReadyIcon;									// 準備中状態のアイコン

		public Animator Animator;										// アニメーター

		private static readonly int AnimationNameHash_Idle = Animator.StringToHash("Base Layer.Idle");		// アニメーション名を指定して高速で取得
		private static readonly int AnimationNameHash_In = Animator.StringToHash("Base Layer.In");			// アニメーション名を指定して高速で取得
		private static readonly int AnimationNameHash_Normal = Animator.StringToHash("Base Layer.Normal");	// アニメーション名を指定して高速で取得
		
		private int playerId = -1;										// プレイヤーID
		private State currentState;										// ステート

		//------------------------------------------------------------
		// プロパティ
		//------------------------------------------------------------
		public int PlayerId
		{
			get{ return this.playerId; }
		}

		void Awake()
		{
			// Forces a state change so that SetEntry(false) plays Idle even on a fresh object.
			this.currentState = State.Entry;
			this.SetEntry (false, false);
		}

		/// <summary>
		/// 表示非表示の設定
		/// </summary>
		/// <param name="isVisible">If set to <c>true</c> is visible.</param>
		public void SetVisible(bool isVisible)
		{
			if (this.gameObject == null)
			{
				return;
			}

			this.gameObject.SetActive (isVisible);
		}

		/// <summary>
		/// 準備オッケー状態の設定
		/// </summary>
		/// <param name="isReadyOk">If set to <c>true</c> is ready ok.</param>
		public void SetReadyCondition(bool isReadyOk)
		{
			if (this.ReadyIcon != null)
			{
				this.ReadyIcon.SetActive (isReadyOk);
			}
			if (this.NotReadyIcon != null)
			{
				this.NotReadyIcon.SetActive (!isReadyOk);
			}
		}

		/// <summary>
		/// 入室状態の設定
		/// </summary>
		/// <param name="isEntry">If set to <c>true</c> is entry.</param>
		/// <param name="isLastPlayer">If set to <c>true</c> is last player.</param>
		public void SetEntry(bool isEntry, bool isLastPlayer)
		{
			if (isEntry)
			{
				this.currentState = State.Entry;
			}
			else
			{
				this.currentState = State.NoEntry;
			}
			if (this.Animator != null)
			{
				AnimatorStateInfo currentInfo = this.Animator.GetCurrentAnimatorStateInfo(0);
				switch (this.currentState)
				{
					case State.NoEntry:
					// Plays only on a change, so calling this repeatedly does not restart the
					// clip.
					if (currentInfo.fullPathHash != AnimationNameHash_Idle)
					{
						this.Animator.Play (AnimationNameHash_Idle);
					}
					break;
					case State.Entry:
					// Normal is treated as already entered, so repeated updates neither replay In
					// nor repeat the join sound.
					if (currentInfo.fullPathHash != AnimationNameHash_In && currentInfo.fullPathHash != AnimationNameHash_Normal)
					{
						this.Animator.Play (AnimationNameHash_In);
						
						// SE：参加オッケー
						PlayInSE(isLastPlayer);
					}
					break;
				}
			}
		}

		/// <summary>
		/// 入室SE再生
		/// </summary>
		/// <param name="isLastPlayer">If set to <c>true</c> is last player.</param>
		private void PlayInSE(bool isLastPlayer)
		{
			// The last player to join gets a different sound from the others.
			if (isLastPlayer)
			{
				AudioManager.PlaySystemSound(624, 1.0f, false);
			}
			else
			{
				AudioManager.PlaySystemSound(623, 1.0f, false);
			}
		}
		
		/// <summary>
		/// プレイヤー情報を設定
		/// </summary>
		/// <param name="playerName">Player name.</param>
		public void SetPlayerInfo(int id, string playerName, bool isReady, int avatarId, bool nonePlayerData, bool isLastPlayer = false)
		{
			playerId = id;

			// 表示アイコン
			if (AvatarImage != null)
			{
				// Zero or negative avatar ids hide the image instead of loading a sprite.
				if ( 0< avatarId)
				{
					AvatarImage.gameObject.SetActive(true);
					AvatarImage.overrideSprite = ResourceManager.GetAvatarBustImage(avatarId);
				}
				else
				{
					AvatarImage.gameObject.SetActive(false);
				}
			}
			//通信エラー系以外はステイタス表示はしない。
			SetEntry(!nonePlayerData, isLastPlayer);

			if (PlayerName != null)
			{
				PlayerName.text = playerName;
			}

			SetReadyCondition(isReady);
		}
	}
}
