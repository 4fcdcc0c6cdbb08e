/*
 * Shows one player slot in a battle room: the name, an avatar bust, a colour object chosen by
 * player type, a ready icon, and an animation that reflects whether the slot is filled.
 * SetPlayerInfo stores the id and room mode, then works out the entry state and calls SetEntry.
 * SetEntry uses the room mode to pick the waiting animation and plays an entry sound only when the
 * slot newly fills.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	//----------------------------------------------------------------------------------------------
	/**
	 *	@brief	バトルメニュー 対戦ルームプレイヤー情報UI.
	 */
	//----------------------------------------------------------------------------------------------
	public class BattleMenuRoomPlayerInfo : EngineBehaviour
	{
		//---------------------------------------------
		// 定数
		//---------------------------------------------
		//状態.
		private enum State
		{
			NoEntry,	// 未エントリー.
			Entry,		// エントリー中/済み.
		}

		//---------------------------------------------
		// パブリックメンバ変数
		//---------------------------------------------
		public Text PlayerName;
		public Image AvatarImage;
		public GameObject[]	PlayerTypeCorol;
		public GameObject ReadyIcon;
		public Animator Animator;

		//---------------------------------------------
		// プライベートメンバ変数
		//---------------------------------------------
		private State currentState;
		private UiScene.RoomMode roomMode;

		/// <summary>
		/// Starts at -1, which the id &gt; 0 check in SetPlayerInfo treats as an empty slot unless
		/// the player is an NPC.
		/// </summary>
		private int playerId = -1;
		public int PlayerId
		{
			get
			{
				return playerId;
			}
		}

		private static readonly int AnimationNameHash_Wait = Animator.StringToHash( "Base Layer.Wait" );
		private static readonly int AnimationNameHash_WaitForRanking = Animator.StringToHash( "Base Layer.WaitForRanking" );
		private static readonly int AnimationNameHash_In = Animator.StringToHash( "Base Layer.In" );
		private static readonly int AnimationNameHash_Normal = Animator.StringToHash( "Base Layer.Normal" );

		//---------------------------------------------
		// Awake
		//---------------------------------------------
		private void Awake()
		{
			// Setting Entry first and then calling SetEntry(false) leaves the slot in NoEntry and
			// starts a waiting animation. At this point roomMode still holds its default value.
			currentState = State.Entry;
			SetEntry( false );
		}

		//---------------------------------------------
		// 非表示制御
		//---------------------------------------------
		public void SetVisible( bool isVisible )
		{
			if( gameObject == null )
			{
				return;
			}

			gameObject.SetActive( isVisible );
		}
		
		//---------------------------------------------
		// 準備完了
		//---------------------------------------------
		public void SetReadyCondition( bool isReadyOk )
		{
			if( ReadyIcon != null )
			{
				ReadyIcon.SetActive( isReadyOk );
			}
		}

		//---------------------------------------------
		// エントリー登録
		//---------------------------------------------
		public void SetEntry( bool isEntry, bool isLastPlayer = false )
		{
			if( isEntry )
			{
				currentState = State.Entry;
			}
			else
			{
				currentState = State.NoEntry;
			}

			// Partner, doubles and friend rooms use the Wait animation for empty slots; any other
			// mode uses WaitForRanking.
			bool isFriendModeRoom = roomMode == UiScene.RoomMode.PartnerMatching
								 || roomMode == UiScene.RoomMode.DoublesMatcing
								 || roomMode == UiScene.RoomMode.Friend;

			if( Animator != null )
			{
				AnimatorStateInfo info = Animator.GetCurrentAnimatorStateInfo( 0 );

				switch( currentState )
				{
					case State.NoEntry:
					{
						if( isFriendModeRoom )
						{
							// Play is skipped when the target state is already current, so
							// repeated calls do not restart the waiting loop.
							if( info.fullPathHash != AnimationNameHash_Wait )
							{
								Animator.Play( AnimationNameHash_Wait );
							}
						}
						else
						{
							if( info.fullPathHash != AnimationNameHash_WaitForRanking )
							{
								Animator.Play( AnimationNameHash_WaitForRanking );
							}
						}
						break;
					}

					case State.Entry:
					{
						// Both In and Normal count as already entered. The In animation and the
						// entry sound therefore run only when a slot changes from waiting to
						// filled, not on every refresh.
						if( info.fullPathHash != AnimationNameHash_In && info.fullPathHash != AnimationNameHash_Normal )
						{
							Animator.Play( AnimationNameHash_In );
							this.PlayInSE( isLastPlayer );
						}
						break;
					}
				}
			}
		}

		private void PlayInSE( bool isLastPlayer )
		{
			// The last player to fill the room gets a different system sound from the others.
			if( isLastPlayer )
			{
				AudioManager.PlaySystemSound( 624 );
			}
			else 
			{
				AudioManager.PlaySystemSound( 623 );
			}
		}

		//---------------------------------------------
		// プレイヤー情報設定
		//---------------------------------------------
		public void SetPlayerInfo( int id, string playerName, int playerType, int avatarId = -1, bool isNpc = false, UiScene.RoomMode roomMode = UiScene.RoomMode.QrMatching, bool isLastPlayer = false )
		{
			this.playerId = id;
			// roomMode is stored before SetEntry runs, because SetEntry reads it to choose the
			// waiting animation.
			this.roomMode = roomMode;

			if( AvatarImage != null )
			{
				// Only positive avatar ids show the image; 0 or the default -1 hide it.
				if( avatarId > 0 )
				{
					AvatarImage.gameObject.SetActive( true );
					AvatarImage.overrideSprite = ResourceManager.GetAvatarBustImage( avatarId );
				}
				else
				{
					AvatarImage.gameObject.SetActive( false );
				}
			}

			// In QR matching rooms this method leaves the entry state and animation untouched. In
			// other modes, an NPC or a positive id marks the slot as entered.
			if( roomMode != UiScene.RoomMode.QrMatching )
			{
				bool isEntry = ( isNpc || playerId > 0 );
				this.SetEntry( isEntry, isLastPlayer );
			}

			if( PlayerName != null )
			{
				PlayerName.text = playerName;
			}

			if( PlayerTypeCorol != null )
			{
				for( int i = 0; i < PlayerTypeCorol.Length; i++ )
				{
					if( PlayerTypeCorol[i] == null )
					{
						continue;
					}

					// Only the object at index playerType is active. For example, playerType 1
					// shows element 1, and a value outside the array hides all of them.
					PlayerTypeCorol[i].SetActive( i == playerType );
				}
			}
		}
	}
}
