/*
 * Shows and animates the shop background panel. isOpened stops the In and Out animations from
 * replaying: StartAnimation plays In only while closed, and CloseAnimation plays Out only while
 * open. HideMenu deactivates the object and marks it closed. ShowMenu only activates the object,
 * so the In animation has to be started separately.
 */
using UnityEngine;

namespace UI
{
    public class ShopMenuBG : EngineBehaviour
    {
        // アニメーション用ハッシュ用変数
        private static readonly int AnimationNameHash_In = Animator.StringToHash("Base Layer.In");
        private static readonly int AnimationNameHash_Out = Animator.StringToHash("Base Layer.Out");
        private static readonly int AnimationNameHash_Normal = Animator.StringToHash("Base Layer.Normal");

        // Animator
        public Animator animator;

        /// <summary>
        /// Changes only when an animator is assigned; with none it stays false, so CloseAnimation
        /// always returns early.
        /// </summary>
        private bool isOpened;

        public void ShowMenu()
        {
            // アニメーションが完了した時に明示的に表示を切るためここで setActive
            this.gameObject.SetActive(true);
        }

        public void HideMenu()
        {
            isOpened = false;
            this.gameObject.SetActive(false);
        }

        public void StartAnimation()
        {
            if (isOpened)
            {
                return;
            }
            if (this.animator != null)
            {
                animator.Play(AnimationNameHash_In);
                isOpened = true;
            }
        }

        public void CloseAnimation()
        {
            if (!isOpened)
            {
                return;
            }
            if (this.animator != null)
            {
                animator.Play(AnimationNameHash_Out);
                isOpened = false;
            }
        }

        /// <summary>
        /// Plays Normal without checking or changing isOpened.
        /// </summary>
        public void OpenedAnimation()
        {
            if (this.animator != null)
            {
                animator.Play(AnimationNameHash_Normal);
            }
        }

        public void OnHideComplete()
        {
        }
    }
}
