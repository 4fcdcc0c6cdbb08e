/*
 * Shows a count badge on a home button and animates it in and out through a per-frame state
 * machine. SetCount caps the value at 99 and then either schedules an open after a short delay or
 * schedules a close. Update advances iconState by counting down waitTime and by polling the
 * Animator until the current clip ends. OnDisable calls ResetBadge, which, when an Animator is
 * assigned, drops straight to Close, hides the icon and plays BadgeHide.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	public class HomeButtonBadge : EngineBehaviour
	{
		/// <summary>
		/// Close and Opened are resting states; StartOpen and StartClose wait out waitTime, and
		/// Opening and Closing wait for the current clip to finish.
		/// </summary>
		enum AnimationState
		{
			Close,
			StartOpen,
			Opening,
			Opened,
			StartClose,
			Closing,
		}
		public GameObject CountIcon;
		public Text CountText;
		public Animator CountAnim;

		static readonly int AnimationNameHash_BadgeIn = Animator.StringToHash("Base Layer.BadgeIn");
		static readonly int AnimationNameHash_BadgeLoop = Animator.StringToHash("Base Layer.BadgeLoop");
		static readonly int AnimationNameHash_BadgeOut = Animator.StringToHash("Base Layer.BadgeOut");
		static readonly int AnimationNameHash_BadgeHide = Animator.StringToHash("Base Layer.BadgeHide");

		AnimationState iconState;

		int count;
		/// <summary>
		/// Seconds left before a pending StartOpen or StartClose plays its clip, reduced by
		/// Engine.GameDeltaTime each frame.
		/// </summary>
		float waitTime;

		private void Awake()
		{
			if (CountIcon != null)
			{
				CountIcon.SetActive(false);
			}
		}

		private void OnDisable()
		{
			ResetBadge();
		}

		private void Update()
		{
			switch (iconState)
			{
				case AnimationState.Close:
					break;

				case AnimationState.StartOpen:
					if (0 < waitTime)
					{
						waitTime -= Engine.GameDeltaTime;
					}
					else
					{
						CountIcon.SetActive(true);
						if (CountText != null)
						{
							CountText.text = count.ToString();
						}
						if (CountAnim != null)
						{
							CountAnim.Play(AnimationNameHash_BadgeIn);
						}
						iconState = AnimationState.Opening;
					}
					break;

				case AnimationState.Opening:
					if (!IsPlayIconAnimation())
					{
						if (CountAnim != null)
						{
							CountAnim.Play(AnimationNameHash_BadgeLoop);
						}
						iconState = AnimationState.Opened;
					}
					break;

				case AnimationState.Opened:
					break;

				case AnimationState.StartClose:
					if (0 < waitTime)
					{
						waitTime -= Engine.GameDeltaTime;
					}
					else
					{
						if (CountAnim != null)
						{
							CountAnim.Play(AnimationNameHash_BadgeOut);
						}
						iconState = AnimationState.Closing;
					}
					break;

				case AnimationState.Closing:
					if (!IsPlayIconAnimation())
					{
						if (CountIcon != null)
						{
							CountIcon.SetActive(false);
						}
						iconState = AnimationState.Close;
					}
					break;
			}
		}

		public void SetCount(int count)
		{
			if (CountIcon == null)
			{
				return;
			}

			// Values above 99 become 99, so 150 shows as 99; zero and negative values pass through
			// and count as no badge.
			count = (count < 99 ? count : 99);
			this.count = count;

			var existCounter = 0 < count;

			if (existCounter)
			{
				// Only a closed or closing badge restarts the open sequence, after a 0.35 s wait;
				// a badge that is opening or open just gets its text replaced.
				if (iconState == AnimationState.StartClose ||
					iconState == AnimationState.Closing ||
					iconState == AnimationState.Close)
				{
					iconState = AnimationState.StartOpen;
					waitTime = 0.35f;
				}
				else
				if (CountText != null)
				{
					CountText.text = count.ToString();
				}
			}
			else if (iconState == AnimationState.StartOpen && !CountIcon.activeSelf)
			{
				// A pending open whose icon has not appeared yet is dropped straight to Close.
				iconState = AnimationState.Close;
			}
			else if (CountIcon.activeSelf && 
				iconState != AnimationState.StartClose &&
				iconState != AnimationState.Closing &&
				iconState != AnimationState.Close)
			{
				iconState = AnimationState.StartClose;
				waitTime = 0.0f;
			}
		}

		public void ResetBadge()
		{
			if (CountAnim == null)
			{
				return;
			}
			iconState = AnimationState.Close;
			CountIcon.SetActive(false);
			CountAnim.Play(AnimationNameHash_BadgeHide);
		}

		bool IsPlayIconAnimation()
		{
			if (CountAnim == null)
			{
				return false;
			}

			// A missing Animator counts as finished, so Opening and Closing advance on the next
			// frame.
			return CountAnim.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f;
		}
	}
}
