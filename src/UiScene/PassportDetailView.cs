/*
 * Runs the passport detail window through its scene lifecycle. Init takes the window root from the
 * home menu UI, and every later step uses that root. FadeIn shows the window, FadeOut plays its
 * Out animation, and Uninit hides it.
 */
using UI;

namespace UiScene
{
    public class PassportDetailView : UiSceneView
    {
        private PassportDetailWindowRoot windowRoot;

        public PassportDetailView()
        {
        }

        protected override bool Init(bool isFirstFrame)
        {
            this.windowRoot = EngineSingleton<UIManager>.Instance.GetHomeMenuUi().PassportDetailRoot;
            return true;
        }

        protected override bool FadeIn(bool isFirstFrame)
        {
            this.windowRoot.ShowMenu();

            return true;
        }

        protected override void Tick(bool isFirstFrame)
        {
            base.Tick(isFirstFrame);
        }

        protected override bool FadeOut(bool isFirstFrame)
        {
            // On the first fade-out frame the Out animation starts and false keeps the scene
            // fading. Later frames keep returning false while that animation plays. With no root,
            // fade-out ends at once.
            if (isFirstFrame && this.windowRoot != null)
            {
                this.windowRoot.PlayAnimation(
                    PassportDetailWindowRoot.AnimationNameNum.Out);
                return false;
            }

            if (this.windowRoot != null
                && this.windowRoot.IsPlayAnim(
                    PassportDetailWindowRoot.AnimationNameNum.Out))
            {
                return false;
            }

            return true;
        }

        public override void Uninit()
        {
            if (this.windowRoot != null)
            {
                this.windowRoot.HideMenu();
            }
            base.Uninit();
        }
    }
}
