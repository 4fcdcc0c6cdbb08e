/*
 * Drives a title header's open and close animations through a small state machine stepped in
 * Update. ShowMenu activates the object and plays an entry clip chosen by ModeMachiEdit. HideMenu
 * plays the matching exit clip, and Update deactivates the object once that clip's normalized time
 * reaches 1. IsClosed reports the idle None state, which is also the state before the first
 * ShowMenu.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	public class TitleUiRoot : EngineBehaviour
	{
		private enum State
		{
			None,
			StartOpen,
			Opening,
			Normal,
			StartClose,
			Closiong,
		}

		/// <summary>
		/// Hashes of full state paths on the base layer, passed to Animator.Play; the names must
		/// match the controller's states.
		/// </summary>
		static readonly private int AnimationNameHash_MachiIn = Animator.StringToHash("Base Layer.MachiIn");
		static readonly private int AnimationNameHash_AiiIn = Animator.StringToHash("Base Layer.AiiIn");
		static readonly private int AnimationNameHash_MachiOut = Animator.StringToHash("Base Layer.MachiOut");
		static readonly private int AnimationNameHash_AllOut = Animator.StringToHash("Base Layer.AllOut");

		public Text Title;
		public Text SubTitle;
		public GameObject SubTitleTop;

		public Animator Animator;

		public bool ModeMachiEdit
		{
			get;
			private set;
		}
		public bool EnableSubTitle
		{
			get;
			private set;
		}

		private State currentState;

		public bool IsClosed()
		{
			return currentState == State.None;
		}

		public void ShowMenu(bool machiEdit, bool enableSubTitle)
		{
			ModeMachiEdit = machiEdit;
			EnableSubTitle = enableSubTitle;
			this.gameObject.SetActive(true);

			if (SubTitleTop != null)
			{
				SubTitleTop.SetActive(EnableSubTitle);
			}

			// Without an Animator the state is left unchanged and the header simply stays shown.
			if (Animator != null)
			{
				//入場アニメーション
				this.currentState = State.StartOpen;

				if (ModeMachiEdit)
				{
					Animator.Play(AnimationNameHash_MachiIn);
				}
				else
				{
					Animator.Play(AnimationNameHash_AiiIn);
				}
			}
		}

		/// <summary>
		/// Does nothing if already inactive; force skips the exit animation and resets the state at
		/// once.
		/// </summary>
		public void HideMenu(bool force = false)
		{
			if (this.gameObject.activeSelf == false) return;

			if (force)
			{
				this.gameObject.SetActive(false);
				this.currentState = State.None;
				return;
			}

			currentState = State.StartClose;

			if (Animator != null)
			{
				if (ModeMachiEdit)
				{
					Animator.Play(AnimationNameHash_MachiOut);
				}
				else
				{
					Animator.Play(AnimationNameHash_AllOut);
				}
			}
		}

		public void SetTitle(string title)
		{
			if (Title != null)
			{
				Title.text = title;
			}
		}

		public void SetSubTitle(string subTitle)
		{
			if (SubTitle != null)
			{
				SubTitle.text = subTitle;
			}
		}

		private void Update()
		{
			switch (this.currentState)
			{
			case State.None:
				break;
			// StartOpen and StartClose each wait one frame so Play has taken effect before
			// normalizedTime is checked; otherwise the previous clip's finished time could end the
			// wait early.
			case State.StartOpen:
				this.currentState = State.Opening;
				break;
			case State.Opening:
				if (IsPlayingAnim() == true)
				{
					break;
				}
				this.currentState = State.Normal;
				break;
			case State.Normal:
				break;
			case State.StartClose:
				this.currentState = State.Closiong;
				break;
			case State.Closiong:
				if (IsPlayingAnim() == true)
				{
					break;
				}
				this.gameObject.SetActive(false);
				this.currentState = State.None;
				break;
			}
		}

		private bool IsPlayingAnim()
		{
			if (Animator == null) return false;

			// normalizedTime counts clip progress on layer 0, so a value below 1 means the current
			// clip is still running.
			if (Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
			{
				//停止していない
				return true;
			}

			return false;
		}
	}
}
