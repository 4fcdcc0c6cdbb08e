/*
 * Shows a connecting indicator by playing Animator states addressed by full-path hashes, each
 * built from a layer prefix and a state name. Awake finds the animator and computes the hashes,
 * and Start hides the object. FadeIn reactivates it and plays the in state, while FadeOut plays
 * the out state without deactivating. IsPlaying is true while layer 0 is in any state other than
 * the none state.
 */
using UnityEngine.UI;
using UnityEngine;

using Animator = UnityEngine.Animator;
using AnimatorStateInfo = UnityEngine.AnimatorStateInfo;

namespace UI
{
    /// <summary>
    /// 通信中UIを描画する
    /// </summary>
    public class ConnectingUi : EngineBehaviour
    {
        public Animator Animator;
        public string AnimStateIn = "in";
        public string AnimStateLoop = "loop";
        public string AnimStateOut = "out";
        public string AnimStateNone = "none";
        /// <summary>
        /// The prefix keeps its trailing dot, so "Base Layer." + "in" gives "Base Layer.in", the
        /// full-path form that fullPathHash is compared against.
        /// </summary>
        public string AnimationLayer = "Base Layer.";
        int AnimStateInHash;
        int AnimStateLoopHash;
        int AnimStateOutHash;
        int AnimStateNoneHash;

        public bool IsPlaying
        {
            get
            {
                AnimatorStateInfo state = Animator.GetCurrentAnimatorStateInfo(0);
                int hash = state.fullPathHash;
                // The comparison uses fullPathHash, so changing the layer prefix or the none state
                // name changes what counts as idle.
                return hash != AnimStateNoneHash;
            }
        }

        private void Awake()
        {
            if (Animator == null)
            {
                Animator = GetComponent<Animator>();
            }
            // When no animator is found the hashes stay 0.
            if (Animator != null)
            {
                AnimStateInHash = Animator.StringToHash(AnimationLayer + AnimStateIn);
                AnimStateLoopHash = Animator.StringToHash(AnimationLayer + AnimStateLoop);
                AnimStateOutHash = Animator.StringToHash(AnimationLayer + AnimStateOut);
                AnimStateNoneHash = Animator.StringToHash(AnimationLayer + AnimStateNone);
            }
        }

        private void Start()
        {
            // The object is hidden once Start runs, and only FadeIn activates it again.
            Deactivate();
        }

        public void FadeIn()
        {
            gameObject.SetActive(true);
            Animator.Play(AnimStateInHash);
        }

        public void FadeOut()
        {
            // The object stays active after this call; Deactivate has to be called on its own.
            Animator.Play(AnimStateOutHash);
        }
        public void Deactivate()
        {
            gameObject.SetActive(false);
        }
    }
}
