/*
 * Plays a cut-in for either a rental card or a friend card. Both entry points play the same sound,
 * activate the root with only the matching sub-root shown, and start a coroutine that hides the
 * root once the Animator leaves the cut-in state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UI
{
    public class BattleRentalCardCutIn : EngineBehaviour
    {
        public GameObject RootObject;

        public Animator CutInAnimator;

        public GameObject RentalRoot;

        public GameObject FriendRoot;

        private static readonly int AnimationNameHash_RentalFriendCardCutInIn = Animator.StringToHash("Base Layer.RentalFriendCardCutInIn");

        public void StartRental()
        {
            AudioManager.PlaySystemSound((int)Sound.SeId.SE_02, 1f);

            this.RootObject.SetActive(true);
            this.RentalRoot.SetActive(true);
            this.FriendRoot.SetActive(false);
            // The coroutine is started by name, so this string must match WaitForCloseRoutine
            // exactly.
            this.StartCoroutine("WaitForCloseRoutine", AnimationNameHash_RentalFriendCardCutInIn);

        }

        public void StartFriend()
        {
            AudioManager.PlaySystemSound((int)Sound.SeId.SE_02, 1f);

            this.RootObject.SetActive(true);
            this.RentalRoot.SetActive(false);
            this.FriendRoot.SetActive(true);
            this.StartCoroutine("WaitForCloseRoutine", AnimationNameHash_RentalFriendCardCutInIn);
        }

        private IEnumerator WaitForCloseRoutine(int animNameHash)
        {
            // フレーム待ち
            yield return null;
            // The one-frame wait above lets the Animator enter the cut-in state. The loop then
            // waits while layer 0 is still in that state; if the state is not entered by this
            // point, the root hides right away.
            while(this.CutInAnimator.GetCurrentAnimatorStateInfo(0).fullPathHash == animNameHash)
            {
                yield return null;
            }

            this.RootObject.SetActive(false);
        }
    }
}
