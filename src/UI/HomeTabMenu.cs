/*
 * Opens and closes the home tab menu with two animators played together, one for the panel and one
 * for its tab button. Update advances Opening and Closing after a one-frame wait, once the panel
 * animator's first pass is over; the button animator is never checked. Awake starts the menu in
 * the Opened state with the normal pose.
 */
using UnityEngine;
using Machikoro;

namespace UI
{
    public class HomeTabMenu : EngineBehaviour
    {
        private enum State
        {
            None,
            Opening,
            Opened,
            Closing,
        }
        private State currentState;
        private int waitTime;

        /// <summary>
        /// Every Open and Close path returns early without this animator, and completion is judged
        /// from it alone.
        /// </summary>
        public Animator TabMenuAnimator;
        /// <summary>
        /// Must be assigned whenever TabMenuAnimator is, since Open and Close play it without a
        /// null check.
        /// </summary>
        public Animator TabButtonAnim;

        private static readonly int AnimationNameHash_HomeMenuTabButtonNormal = Animator.StringToHash("Base Layer.HomeMenuTabButtonNormal");
        private static readonly int AnimationNameHash_HomeMenuTabButtonIn = Animator.StringToHash("Base Layer.HomeMenuTabButtonIn");
        private static readonly int AnimationNameHash_HomeMenuTabButtonOut = Animator.StringToHash("Base Layer.HomeMenuTabButtonOut");
        private static readonly int AnimationNameHash_HomeMenuTabButtonIdle = Animator.StringToHash("Base Layer.HomeMenuTabButtonIdle");
        private static readonly int AnimationNameHash_HomeMenuTabNormal = Animator.StringToHash("Base Layer.HomeMenuTabNormal");
        private static readonly int AnimationNameHash_HomeMenuTabIn = Animator.StringToHash("Base Layer.HomeMenuTabIn");
        private static readonly int AnimationNameHash_HomeMenuTabOutl = Animator.StringToHash("Base Layer.HomeMenuTabOutl");

        /// <summary>
        /// Unlike HomeRankingMenu, Opening does not count as opened here.
        /// </summary>
        public bool IsOpened { get { return currentState == State.Opened; } }
        public bool IsClosed { get { return currentState == State.None; } }

        void Awake()
        {
            if(this.TabMenuAnimator != null)
            {
                this.TabMenuAnimator.Play(AnimationNameHash_HomeMenuTabNormal);
            }
            // Starting as Opened means a plain Open does nothing until the menu has been closed.
            currentState = State.Opened;
            waitTime = 0;
        }
        void Update()
        {
            switch (currentState)
            {
                case State.Opening:
                    if (waitTime > 0)
                    {
                        --waitTime;
                    }
                    else
                    {
                        if (IsPlayAnimation())
                        {
                            break;
                        }
                        currentState = State.Opened;
                    }
                    break;
                case State.Opened:
                    // 入力待ちはHomeStateで実装.
                    break;
                case State.Closing:
                    if (waitTime > 0)
                    {
                        --waitTime;
                    }
                    else
                    {
                        if (IsPlayAnimation())
                        {
                            break;
                        }
                        currentState = State.None;
                    }
                    break;
            }
        }

        public void Open(bool force = false)
        {
            if(this.TabMenuAnimator == null || currentState == State.Opened)
            {
                return;
            }

            // Activated before either path; neither Close path deactivates it.
            this.gameObject.SetActive(true);

            if (force)
            {
                this.TabMenuAnimator.Play(AnimationNameHash_HomeMenuTabNormal);
                this.TabButtonAnim.Play(AnimationNameHash_HomeMenuTabButtonNormal);
                currentState = State.Opened;
                waitTime = 0;
            }
            else
            {
                // A second open during the in animation leaves that animation running.
                if (currentState == State.Opening)
                {
                    return;
                }
                // One frame passes before IsPlayAnimation reads the panel animator, giving it time
                // to enter HomeMenuTabIn.
                waitTime = 1;
                currentState = State.Opening;
                this.TabMenuAnimator.Play(AnimationNameHash_HomeMenuTabIn);
                this.TabButtonAnim.Play(AnimationNameHash_HomeMenuTabButtonIn);
            }
        }

        public void Close(bool force = false)
        {
            if (this.TabMenuAnimator == null || currentState == State.None)
            {
                return;
            }
            if (force)
            {
                // A forced close sets only the button's idle pose; the panel animator keeps its
                // current state.
                this.TabButtonAnim.Play(AnimationNameHash_HomeMenuTabButtonIdle);
                currentState = State.None;
                waitTime = 0;
            }
            else
            {
                if (currentState == State.Closing)
                {
                    return;
                }
                waitTime = 1;
                currentState = State.Closing;
                this.TabMenuAnimator.Play(AnimationNameHash_HomeMenuTabOutl);
                this.TabButtonAnim.Play(AnimationNameHash_HomeMenuTabButtonOut);
            }
        }
        
        #region private

        /// <summary>
        /// A missing animator counts as finished, though Open and Close already return early
        /// without one.
        /// </summary>
        private bool IsPlayAnimation()
        {
            if(this.TabMenuAnimator == null)
            {
                return false;
            }
            AnimatorStateInfo stateInfo = this.TabMenuAnimator.GetCurrentAnimatorStateInfo(0); // 0はレイヤー
            return stateInfo.normalizedTime < 1.0f;
        }

        #endregion
    }
}
