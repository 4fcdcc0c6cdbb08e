/*
 * Drives a chat banner that slides in to show one message and slides out again, sequenced by an
 * Update state machine. StartViewMessage activates the object and opens the banner. If a message
 * is already on screen, it instead closes the banner with reqStart set, so Closing waits 0.5 s in
 * ClosedWait and then reopens with the newest text. A close with no pending reopen ends in
 * HideMenu(true), which deactivates the object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	public class HomeGlobalChat : EngineBehaviour
	{
		enum State : int
		{
			None,

			StartOpen,
			Opning,
			View,

			StartClose,
			Closing,

			ClosedWait,
		}

		public Text ChatText;

		public Animator Animator;

		static readonly int AnimationNameHash_GlobalChatIn = Animator.StringToHash("Base Layer.GlobalChatIn");
		static readonly int AnimationNameHash_GlobalChatOut = Animator.StringToHash("Base Layer.GlobalChatOut");

		State currentState = State.None;

		/// <summary>
		/// Set only while an on-screen banner is being replaced; it is read when the out animation
		/// ends to choose between reopening and hiding.
		/// </summary>
		bool reqStart = false;

		string message = string.Empty;

		float waitTime;

		public bool IsOpened()
		{
			return currentState == State.View;
		}

		public void HideMenu(bool force = false)
		{
			// Without force, this call clears any pending reopen and slides the banner out.
			reqStart = false;
			if (force)
			{
				currentState = State.None;
				gameObject.SetActive(false);
				return;
			}
			if (currentState == State.StartClose ||
				currentState == State.Closing)
			{
				return;
			}
			StartClose();
		}

		public void StartViewMessage(string text)
		{
			if (!gameObject.activeSelf)
			{
				gameObject.SetActive(true);
			}
			message = text;
			if (currentState == State.View)
			{
				reqStart = true;
				StartClose();
			}
			else
			{
				StartOpen();
			}
		}

		void Awake()
		{

		}

		void Update()
		{
			switch (currentState)
			{
				case State.None:
					break;

				// StartOpen and StartClose each last one frame, so the animation-finished check
				// first runs one frame after Play.
				case State.StartOpen:
					currentState = State.Opning;
					break;

				case State.Opning:
					if (IsPlayingAnim())
					{
						break;
					}
					currentState = State.View;
					break;

				case State.View:
					break;

				case State.StartClose:
					currentState = State.Closing;
					break;

				case State.Closing:
					if (IsPlayingAnim())
					{
						break;
					}
					if (reqStart)
					{
						waitTime = 0.5f;
						currentState = State.ClosedWait;
					}
					else
					{
						HideMenu(true);
					}
					break;

				case State.ClosedWait:
					if (0 < waitTime)
					{
						waitTime -= Engine.GameDeltaTime;
						break;
					}
					else
					{
						reqStart = false;
						StartOpen();
					}
					break;
			}
		}

		private bool IsPlayingAnim()
		{
			if (Animator == null)
			{
				return false;
			}
			if (!gameObject.activeSelf)
			{
				return false;
			}

			if (Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f)
			{
				return true;
			}

			return false;
		}

		public void StartOpen()
		{

			if (Animator != null)
			{
				Animator.Play(AnimationNameHash_GlobalChatIn);
			}
			if (ChatText != null)
			{
				// The text is set as the in animation starts, so a reopen after ClosedWait shows
				// the message stored by the latest StartViewMessage.
				ChatText.text = message;
			}

			currentState = State.StartOpen;
		}

		public void StartClose()
		{
			if (currentState == State.StartClose ||
				currentState == State.Closing)
			{
				return;
			}
			if (Animator != null)
			{
				Animator.Play(AnimationNameHash_GlobalChatOut);
			}

			currentState = State.StartClose;
		}
	}
}
