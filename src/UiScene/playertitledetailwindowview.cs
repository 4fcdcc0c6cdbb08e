/*
 * Shows the global player-title detail window for a title id that a caller stores through
 * PlayerTitleDetailWindowViewModel.Setup before the scene is created. Init caches the global menu
 * UI and its detail window. FadeIn hides the header menu and opens the window with that id, and
 * FadeOut waits for the window to finish closing.
 */
using UI;

namespace UiScene
{
    public class PlayerTitleDetailWindowViewModel : UiSceneViewModel
    {
        public PlayerTitleDetailWindowViewModel() : base() { }
        /// <summary>
        /// Read only in FadeIn's first frame, so changing it later does not update an open window.
        /// </summary>
        public int PlayerTitleId { get; private set; }
        public void Setup(int playerTitleId) { PlayerTitleId = playerTitleId; }
    }

    public class PlayerTitleDetailWindowView : HeaderMenuViewBase
    {
        private PlayerTitleDetailWindowViewModel viewModel;

        private GlobalMenuUi globalUi;
        private PlayerTitleDetailWindowMenu menu;

        public PlayerTitleDetailWindowView() { }

        protected override bool Init(bool isFirstFrame)
        {
            viewModel = GetViewModel<PlayerTitleDetailWindowViewModel>();

            globalUi = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
            // Both globalUi and menu may stay null, and every later use checks them first.
            if (globalUi != null)
            {
                menu = globalUi.PlayerTitleDetailWindow;
            }

            return true;
        }

        protected override bool FadeIn(bool isFirstFrame)
        {
            if (isFirstFrame)
            {
                if (globalUi != null)
                {
                    globalUi.HeaderMenuRoot.HideMenu();
                }

                if (menu != null)
                {
                    menu.ShowMenu(viewModel.PlayerTitleId);
                }
            }

            return true;
        }

        protected override void OnTopSceneChanged(bool isTopScene)
        {
        }

        protected override void Tick(bool isFirstFrame)
        {
            base.Tick(isFirstFrame);
        }

        protected override bool FadeOut(bool isFirstFrame)
        {
            // With no window there is nothing to animate, so the fade ends at once.
            if (menu == null) { return true; }

            // The first frame starts the close and returns false to keep the fade running; later
            // frames return true only once IsClosed reports the window shut.
            if (isFirstFrame)
            {
                menu.HideMenu(false);
                return false;
            }

            if (!menu.IsClosed())
            {
                return false;
            }

            return true;
        }

        public override void Uninit()
        {
            if (menu != null)
            {
                menu.HideMenu(true);
            }
        }
    }
}
