/*
 * Shows and hides a menu background with the animator's In and Out states. ShowMenu activates the
 * object and plays In, and HideMenu only plays Out, so the object stays active until
 * OnHideComplete deactivates it.
 */
using UnityEngine;

namespace UI
{
    public class BuildingCombinerBG : EngineBehaviour
    {
        public Animator animator;

        private static readonly int AnimationNameHash_In = Animator.StringToHash("Base Layer.In");
        private static readonly int AnimationNameHash_Out = Animator.StringToHash("Base Layer.Out");

        public void ShowMenu()
        {
            // A repeated show on an already active object returns early, so In does not restart.
            if(this.gameObject.activeSelf)
            {
                return;
            }

            gameObject.SetActive(true);

            animator.Play(AnimationNameHash_In);
        }

        public void HideMenu()
        {
            animator.Play(AnimationNameHash_Out);
        }

        public void OnHideComplete()
        {
            gameObject.SetActive(false);
        }
    }
}
