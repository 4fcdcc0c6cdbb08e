/*
 * Animates a single tip panel in and out. StartTips shows data at once when forced, swaps it in
 * with an out-then-in sequence when a tip is on screen, or plays the in-animation directly. Update
 * steps the state one stage per frame and waits on the Animator for each animation to finish.
 * While the panel is leaving, the newest requested data replaces any earlier one and is shown when
 * the out-animation ends.
 */
using UnityEngine;
using UnityEngine.UI;
using Tips;

namespace UI
{
	public class LoadingTipsMenu : EngineBehaviour
	{
		private readonly static int AnimationNameHash_AmimIn = Animator.StringToHash("Base Layer.In");
		private readonly static int AnimationNameHash_AmimOut = Animator.StringToHash("Base Layer.Out");
		private readonly static int AnimationNameHash_AmimNormal = Animator.StringToHash("Base Layer.Normal");

		enum State
		{
			None = 0,
			InStart,
			InWait,
			View,
			StartOut,
			OutWait,
		}


		public Image Image;
		public Sprite[] TipsImageList;
		public Text Text;
		public Animator Animator;


		State currentState;
		DownloadTipsData reqData;

		
		public DownloadTipsData TipsData { get; private set; }

		public void StartTips(DownloadTipsData data, bool isForce)
		{
			if (isForce)
			{
				PlayAnimation(AnimationNameHash_AmimNormal);
				SetupData(data);
				currentState = State.View;
				return;
			}

			// During StartOut or OutWait only the pending data changes, so repeated requests play
			// a single out-animation.
			if (currentState == State.StartOut
			|| currentState == State.OutWait
			|| currentState == State.View)
			{
				reqData = data;
				if (currentState == State.View)
				{
					PlayAnimation(AnimationNameHash_AmimOut);
					currentState = State.StartOut;
				}
				return;
			}
			else
			{
				PlayAnimation(AnimationNameHash_AmimIn);
				SetupData(data);
				
				currentState = State.InStart;
			}

		}

		public bool IsView()
		{
			return currentState == State.View;
		}

		#region
		public void SetupData(DownloadTipsData data)
		{
			TipsData = data;
			if (Image != null && TipsImageList != null)
			{
				for (int i=0; i<TipsImageList.Length; i++)
				{
					// Matches the sprite whose asset name equals the file name; with no match the
					// previous override sprite stays.
					if (TipsImageList[i].name == data.FileName)
					{
						Image.overrideSprite = TipsImageList[i];
						break;
					}
				}
			}

			if (Text != null)
			{
				Text.text = data.Text;
			}
		}

		#endregion

		// Update is called once per frame
		void Update()
		{
			switch (currentState)
			{
			case State.None:
				break;
			case State.InStart:
					ExecInStart();
				break;
			case State.InWait:
					ExecInWait();
				break;
			case State.View:
					ExecView();
				break;
			case State.StartOut:
					ExecStartOut();
				break;
			case State.OutWait:
					ExecOutWait();
				break;
			}
		}

		void ExecInStart()
		{
			// A frame passes before InWait checks the Animator, since Play takes effect on its
			// next update.
			currentState = State.InWait;
		}
		void ExecInWait()
		{
			// Waits while layer 0 is still in the In state; without an Animator this is false and
			// the tip goes straight to View.
			if (IsSameAnimationName(AnimationNameHash_AmimIn))
			{
				return;
			}
			
			currentState = State.View;
		}
		void ExecView()
		{

		}

		void ExecStartOut()
		{
			currentState = State.OutWait;
		}

		void ExecOutWait()
		{
			if (IsPlaying())
			{
				return;
			}

			PlayAnimation(AnimationNameHash_AmimIn);
			SetupData(reqData);
				
			currentState = State.InStart;
		}

		private void PlayAnimation( int hashId )
		{
			if( Animator != null )
			{
				Animator.Play( hashId );
			}
		}

		private bool IsSameAnimationName( int hashId )
		{
			if( Animator == null )
			{
				return false;
			}

			return ( Animator.GetCurrentAnimatorStateInfo( 0 ).fullPathHash == hashId );
		}

		private bool IsPlaying()
		{
			if( Animator == null )
			{
				return false;
			}

			return ( Animator.GetCurrentAnimatorStateInfo( 0 ).normalizedTime < 1.0f );
		}
	}
}
