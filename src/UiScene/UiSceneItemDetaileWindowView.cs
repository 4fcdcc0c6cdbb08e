/*
 * Shows the global menu's item detail window for the item id and stock in its view model, which
 * ItemBoxView fills before creating this scene. FadeIn shows and fills the window in one frame, or
 * leaves through OnBack when no window is available. FadeOut waits for the close animation, and
 * only the back button is handled.
 */
using UI;

namespace UiScene
{
    /// <summary>
    /// アイテム詳細情報ウィンドウ.
    /// </summary>
    public class UiSceneItemDetaileWindowView : AppUiSceneView
    {
        private enum State
        {
            Start,
            Normal,
        }


        UiSceneItemDetaileWindowViewModel viewModel;

        private ItemDetaileWiondow itemWindow = null;

        private GlobalMenuUi globalMenuUi;
        private State currentState;

        #region Unity-like methods

        /// <summary>
        /// itemWindow stays null when there is no global menu, which FadeIn and FadeOut both check.
        /// </summary>
        protected override bool Init(bool isFirstFrame)
        {
            viewModel = GetViewModel<UiSceneItemDetaileWindowViewModel>();

            globalMenuUi = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
            if(globalMenuUi != null)
            {
                itemWindow = globalMenuUi.ItemDetaileWindowRoot;
            }

            return true;
        }

        /// <summary>
        /// Finishes in a single frame either way. The window is shown, reset and filled with ItemId
        /// and Stock before the open sound plays.
        /// </summary>
        protected override bool FadeIn(bool isFirstFrame)
        {
            if(itemWindow == null)
            {
                // エラー演出.
                OnBack();
                return true;
            }

            if (itemWindow != null)
            {
                itemWindow.ShowMenu();
                itemWindow.ResetData();
                itemWindow.SetupData(viewModel.ItemId, viewModel.Stock);

                AudioManager.PlaySystemSound((int)Sound.SeId.SE_100);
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
        /// Without itemWindow, left through OnBack in FadeIn, there is no close animation to wait on.
        /// </summary>
        protected override bool FadeOut(bool isFirstFrame)
        {
            if (itemWindow == null)
            {
                return true;
            }

            if (isFirstFrame)
            {
                itemWindow.StartCloseAnimation();

                return false;
            }

            if (itemWindow.IsPlayingAnimation())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Hides the window whenever one was found, whether or not FadeOut ran.
        /// </summary>
        public override void Uninit()
        {
            if (itemWindow != null)
            {
                itemWindow.HideMenu();
            }
        }

        /// <summary>
        /// Back closes the scene and plays two sounds. Every other button returns false, leaving it
        /// unhandled.
        /// </summary>
        public override bool OnButtonClicked(ButtonBase buttonPressed)
        {

            if (buttonPressed.ButtonID == EButtonID.Common_Back)
            {
                OnBack();
                AudioManager.PlaySystemSound((int)Sound.SeId.SE_01);
                AudioManager.PlaySystemSound((int)Sound.SeId.SE_03);
                return true;
            }

            return false;
        }

        // ボタンが長押しされた時
        public override bool OnButtonHeld(ButtonBase buttonPressed)
        {
            return false;
        }

        #endregion

    }
}
