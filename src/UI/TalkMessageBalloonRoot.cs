/*
 * Shows one balloon out of BalloonTypeList with in and out animations, driven by a state machine
 * advanced in Update. Opening while a balloon is in View closes it first and queues the new type,
 * which opens when the out-animation ends. A positive view time closes the balloon by itself after
 * that many seconds in View. A forced close jumps to the idle animation and None at once.
 */
using UnityEngine;
using UnityEngine.UI;
using Machikoro;

namespace UI
{
	public class TalkMessageBalloonRoot : EngineBehaviour
	{

		enum State
		{
			None,			// 未使用中(表示なし)
			StartIn,		// 開始インアニメの開始
			InWait,			// インアニメ完了待ち
			View,			// 表示中
			StartClose,		// 終了アニメ開始
			Closing,		// 終了中
		}


		private enum AnimType
		{
			In,
			Out,
			Closed,
		}

		/// <summary>
		/// Indexed by AnimType, so this order must match In, Out, Closed.
		/// </summary>
		private readonly static int[] AnimNameHashTagList = new int[] {
			Animator.StringToHash ( "Base Layer.TutorialNaviBalloonIn" ),
			Animator.StringToHash ( "Base Layer.TutorialNaviBalloonOut" ),
			Animator.StringToHash ( "Base Layer.TutorialNaviBalloonIdle" ),
		};


		public GameObject[] BalloonTypeList;

		public Animator Animator;

		State currentState;

		Machikoro.BalloonType reqBalloonType;

		float viewTime;

		public bool IsView()
		{
			return currentState == State.View;
		}

		public bool IsClosed()
		{
			return currentState == State.None;
		}

		public bool IsReqViewTime { get; private set; }

		public void StartViewBalloon( Machikoro.BalloonType type, float viewTime )
		{
			this.viewTime = viewTime;
			IsReqViewTime = viewTime > 0;

			// Only View queues; in any other state, including mid-close, the new balloon starts at
			// once and any queued type is cleared.
			if( IsView() )
			{
				StartCloseBalloon();
				reqBalloonType = type;
			}
			else
			{
				reqBalloonType = Machikoro.BalloonType.None;
				StartViewBalloonBase( type );
			}
		}

		public void StartCloseBalloon( bool isForce = false )
		{
			if( IsClosed() )
			{
				return;
			}

			if( isForce )
			{
				currentState = State.None;
				SetAnimation( AnimType.Closed );
			}
			else
			{

				if( currentState == State.Closing || currentState == State.StartClose )
				{
					return;
				}

				SetAnimation( AnimType.Out );
				currentState = State.StartClose;
			}
		}





		// Update is called once per frame
		void Update()
		{
			switch( currentState )
			{
			case State.None:
				break;
			case State.StartIn:
					// One frame passes before InWait compares the Animator state, so Play has
					// taken effect.
					currentState = State.InWait;
				break;
			case State.InWait:
					if( IsCurrentAnimationSameName( AnimType.In ) )
					{
						break;
					}
					currentState = State.View;
				break;
			
			case State.View:
					if( IsReqViewTime )
					{
						// Counts down only while in View, so time spent animating in does not
						// count.
						if( viewTime > 0 )
						{
							viewTime -= Engine.GameDeltaTime;
						}
						else
						{
							StartCloseBalloon();
						}
					}
				break;
			case State.StartClose:
					currentState = State.Closing;
				break;
			case State.Closing:
					// Once the Out state is left, a queued type reopens immediately; otherwise the
					// balloon ends in None.
					if( IsCurrentAnimationSameName( AnimType.Out ) )
					{
						break;
					}
					else if( reqBalloonType != Machikoro.BalloonType.None )
					{
						StartViewBalloonBase( reqBalloonType );
						reqBalloonType = Machikoro.BalloonType.None;
					}
					else
					{
						currentState = State.None;
						break;
					}
				break;
			}
		}




		private void StartViewBalloonBase( Machikoro.BalloonType type )
		{
			SetAnimation( AnimType.In );
			currentState = State.StartIn;

			if( BalloonTypeList != null )
			{
				for( int i = 0; i < BalloonTypeList.Length; i++ )
				{
					// Element i is shown for the type whose value is i + 1, so type 1 shows
					// element 0 and all others are hidden.
					BalloonTypeList[i].SetActive( ( i + 1 ) == (int)type );
				}
			}
		}

		private void SetAnimation( AnimType animType )
		{
			if( Animator == null )
			{
				return;
			}
			
			Animator.Play( AnimNameHashTagList[(int)animType] );
		}

		private bool IsCurrentAnimationSameName( AnimType animType )
		{
			if( Animator == null )
			{
				return false;
			}

			return ( Animator.GetCurrentAnimatorStateInfo( 0 ).fullPathHash == AnimNameHashTagList[(int)animType] );
		}


		private bool IsPlayingAvatarAnimation()
		{
			if( Animator == null )
			{
				return false;
			}

			// Reports layer 0 as playing until its normalized time reaches 1.
			return ( Animator.GetCurrentAnimatorStateInfo( 0 ).normalizedTime < 1.0f );
		}
	}

}
