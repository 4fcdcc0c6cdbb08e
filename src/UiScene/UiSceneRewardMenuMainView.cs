/*
 * Shows the global header when the reward menu scene fades in and hides the reward menu panel when
 * it fades out or is torn down; its view model holds no state. Each fade-in fixes the previous
 * scene id to the mission menu.
 */
using UI;
using Machikoro;
using WebApi;

namespace UiScene
{
    /// <summary>
    /// ランキング報酬メニューViewModel.
    /// </summary>
    public class RewardMenuMainViewModel : UiSceneViewModel
    {
        public RewardMenuMainViewModel()
        {
        }

        /// <summary>
        /// 初期化処理.
        /// </summary>
        public void Setup()
        {
        }
    }

    /// <summary>
    /// ランキング報酬メニューのView.
    /// </summary>
    public class RewardMenuMainView : HomeMenuWithBgViewBase
    {
        RewardMenuMainViewModel viewModel;

        HomeMenuUi homeMenu;

        protected override bool Init(bool isFirstFrame)
        {
            // Bottom buttons are re-enabled before the view model and home menu are fetched.
            SetDisableBottombutton(false);
            viewModel = GetViewModel<RewardMenuMainViewModel>();
            homeMenu = EngineSingleton<UIManager>.Instance.GetHomeMenuUi();

            return true;
        }

        protected override bool FadeIn(bool isFirstFrame)
        {
            // Set on every fade-in, so this scene's previous scene is always the mission menu.
            PrevSceneId = (int)UiSceneId.MissionMenuMain;

            var uiCommonMenu = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
            if (uiCommonMenu != null)
            {
                uiCommonMenu.HeaderMenuRoot.ShowMenu(false);
            }
            return true;
        }

        protected override void OnTopSceneChanged(bool isTopScene)
        {
        }

        protected override void Tick(bool isFirstFrame)
        {
        }

        /// <summary>
        /// The first frame hides the reward menu and returns false; the next call returns true.
        /// </summary>
        protected override bool FadeOut(bool isFirstFrame)
        {
            if (isFirstFrame)
            {
                EngineSingleton<UIManager>.Instance.GetHomeMenuUi().RewardMenuRoot.HideMenu();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Hides the reward menu again and also the header shown during fade-in.
        /// </summary>
        public override void Uninit()
        {
            EngineSingleton<UIManager>.Instance.GetHomeMenuUi().RewardMenuRoot.HideMenu();

            var uiCommonMenu = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
            if (uiCommonMenu != null)
            {
                uiCommonMenu.HeaderMenuRoot.HideMenu();
            }
        }

        public override bool OnButtonClicked(ButtonBase buttonPressed)
        {
            // Only the base class's common handling applies; nothing else is consumed here.
            if (base.OnButtonClicked(buttonPressed)) return true;

            return false;
        }

        public override bool OnButtonHeld(ButtonBase buttonPressed)
        {
            return false;
        }
    }
}
