/*
 * A helper selection window. ShowBG brings up only the background with the window hidden, while
 * Show activates both, refills the list and plays the In animation. The list contents, sort label
 * and event balloon are updated through their own calls. StartEndAnimation plays Out, and
 * IsPlaying lets a caller wait for it before calling Hide.
 */
using Machikoro;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class BattleMenuHelperSelect : EngineBehaviour
    {
        [SerializeField]
        private BattleMenuHelperSelectList helperList;

        [SerializeField]
        private Text sortText;

        [SerializeField]
        private Animator animator;

        [SerializeField]
        private BattleMenuQuestBalloon eventBalloon;

        [SerializeField]
        private GameObject windowRoot;

        [SerializeField]
        private GameObject bgRoot;

        /// <summary>
        /// The hashes for the In and Out states on the base layer are computed once.
        /// </summary>
        private static readonly int AnimationNameHash_In =
            Animator.StringToHash("Base Layer.In");

        private static readonly int AnimationNameHash_Out =
            Animator.StringToHash("Base Layer.Out");

        public void ShowBG()
        {
            gameObject.SetActive(true);
            if (bgRoot != null)
            {
                bgRoot.SetActive(true);
            }
            if (windowRoot != null)
            {
                windowRoot.SetActive(false);
            }
        }

        public void Show(List<Machikoro.PlayerListItemViewModel> helperList, Machikoro.Model.CardModel selectedData)
        {
            gameObject.SetActive(true);
            if (windowRoot != null)
            {
                windowRoot.SetActive(true);
            }
            if (bgRoot != null)
            {
                bgRoot.SetActive(true);
            }
            // The list is refilled before the open animation starts, so the window opens with
            // current data.
            ResetList(helperList, selectedData);
            StartOpenAnimation();
        }

        public void ResetList(List<Machikoro.PlayerListItemViewModel> helperList, Machikoro.Model.CardModel selectedData)
        {
            this.helperList.Reset(helperList, selectedData);
        }

        public void UpdateDisp(ESortSet sortSet)
        {
            // The label text is the sorter's name for the chosen sort set.
            sortText.text = CardStatsSorter.GetSortName(sortSet);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public bool IsVisible()
        {
            return gameObject.activeSelf;
        }

        public void StartOpenAnimation()
        {
            if (animator != null)
            {
                animator.Play(AnimationNameHash_In);
            }
        }

        public void StartEndAnimation()
        {
            if (animator != null)
            {
                animator.Play(AnimationNameHash_Out);
            }
        }

        public bool IsPlaying()
        {
            if (this.animator == null)
            {
                return false;
            }

            // True while the current state on layer 0 has a normalized time below 1; false when no
            // animator is set.
            return animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f;
        }

        public void ResetBalloon()
        {
            if (eventBalloon != null)
            {
                eventBalloon.SetActive(false);
            }
        }

        /// <summary>
        /// Fills the balloon with the given lines before activating it; without a balloon the call
        /// does nothing.
        /// </summary>
        public void SetEventBalloon(List<string> textList)
        {
            if (eventBalloon != null)
            {
                eventBalloon.SetInfo(textList);
                eventBalloon.SetActive(true);
            }
        }

    }
}
