/*
 * Drives the title selection window with the same None, View, StartClose and Closing state machine
 * as the detail window: it shows the window, animates it out and hides it once the Out clip ends.
 * Setup is separate from ShowMenu, so the list is refilled only when a caller passes rows. The
 * scroll rate read by GetListScrollRate can be passed back to Setup to keep the list position
 * across a refill; with no list assigned it reads 0.
 */
using Machikoro;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UI {
    public class PlayerTitleSelectMenu : EngineBehaviour {
        public Animator Animator;
        public PlayerTitleList List;
        public Text SortText;

        enum State {
            None,
            View,
            StartClose,
            Closing,
        }
        State currentState = State.None;

        public static readonly int AnimationHashTag_In = Animator.StringToHash("Base Layer.In");
        public static readonly int AnimationHashTag_Out = Animator.StringToHash("Base Layer.Out");

        public bool IsOpened() {
            return currentState == State.View;
        }

        public bool IsClosed() {
            return currentState == State.None;
        }
        public float GetListScrollRate() {
            if (List != null) {
                return List.GetScrollRate();
            }
            return 0.0f;
        }

        public void Setup(List<PlayerTitleViewModel> list, float scrollRate = 0.0f) {
            if (List != null) {
                List.Reset(list);
                List.SetScrollRate(scrollRate);
            }
        }

        public void SetSortTitle(ESortSet sortType) {
            if (SortText != null) {
                SortText.text = CardStatsSorter.GetSortName(sortType);
            }
        }

        public void ShowMenu() {
            gameObject.SetActive(true);

            if (Animator != null) {
                Animator.Play(AnimationHashTag_In);
            }
            currentState = State.View;
        }

        /// <summary>
        /// Forced hiding is immediate. Otherwise only a call in View plays Out and starts the
        /// close, and repeated calls while closing are ignored.
        /// </summary>
        public void HideMenu(bool isForce = false) {
            if (isForce) {
                gameObject.SetActive(false);
                currentState = State.None;
                return;
            }
            if (currentState == State.StartClose || currentState == State.Closing || currentState == State.None) {
                return;
            }

            if (Animator != null) {
                Animator.Play(AnimationHashTag_Out);
            }
            currentState = State.StartClose;
        }

        private void Update() {
            switch (currentState) {
            case State.None:
                break;
            case State.View:
                break;
            case State.StartClose:
                currentState = State.Closing;
                break;
            // Deactivation waits until layer 0 reaches normalized time 1; without an Animator it
            // happens at once. A ShowMenu call during this wait switches back to View and drops
            // the close.
            case State.Closing:
                if (IsPlayingAnimation()) {
                    break;
                }
                gameObject.SetActive(false);
                currentState = State.None;
                break;
            }
        }

        bool IsPlayingAnimation() {
            if (Animator != null) {
                return Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f;
            }
            return false;
        }
    }
}
