/*
 * Runs the picture-book choice screen through the scene lifecycle. FadeIn builds the view model's
 * list on first use and shows it with the title, then waits for the open animation before the
 * header appears. Choosing an entry sets up the picture book view model with the chosen item,
 * hides the list and creates the picture book scene, passing this scene's id. While another scene
 * is on top, input to the list is off. When this scene is on top again, OnTopSceneChanged refills
 * and shows the list. FadeOut closes the list and title and hides the list once both have
 * finished.
 */
using UnityEngine;
using UI;
using Machikoro;

namespace UiScene
{
    /// <summary>
    /// Picture book choice: lists buildings, landmarks and characters and opens the picture book
    /// on the one chosen, stacked on this screen.
    /// </summary>
    public class EtcMenuPictureBookSelectView : HomeMenuWithBgViewBase
    {
        /// <summary>
        /// Fetched in Init. Its DataList feeds the list each time it is shown.
        /// </summary>
        EtcMenuPictureBookSelectViewModel viewModel;

        EtcMenuUi ETCMenu;

        protected override bool Init(bool isFirstFrame)
        {
            viewModel = GetViewModel<EtcMenuPictureBookSelectViewModel>();

            ETCMenu = EngineSingleton<UIManager>.Instance.GetETCMenuUi();

            return true;
        }

        protected override bool FadeIn(bool isFirstFrame)
        {
            CommonMenuUi commonUi = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();

            if (isFirstFrame)
            {
                // The list data is built once and reused on later openings.
                if (viewModel.DataList == null)
                {
                    viewModel.Setup();
                }
                ETCMenu.AnotherMenuRoot.ShowMenu();
                ETCMenu.AnotherMenuRoot.UpdateList(viewModel.DataList);
                ETCMenu.AnotherMenuRoot.StartOpenAnimation();

                if (commonUi != null)
                {
                    commonUi.TitleMenuRoot.SetTitle(ResourceManager.CommonTextTable.GetText("PictureBook"));
                    commonUi.TitleMenuRoot.ShowMenu(false, false);
                }

                return false;
            }

            // The header is shown only after the list has finished opening.
            if (ETCMenu.AnotherMenuRoot.IsPlayingAnim())
            {
                return false;
            }

            GlobalMenuUi globalUi = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
            if (globalUi != null)
            {
                globalUi.HeaderMenuRoot.ShowMenu(false);
                globalUi.PlayerStatus.SetVisiblePlayerIcon(false);
            }

            return true;
        }

        protected override void OnTopSceneChanged(bool isTopScene)
        {
            // Input follows whether this scene is on top, so the list takes no touches while a
            // scene is stacked over it.
            ETCMenu.AnotherMenuRoot.SetEnableInput(isTopScene);
            if (isTopScene)
            {
                // The picture book uses the same list, so it is filled again on return.
                ETCMenu.AnotherMenuRoot.ShowMenu();
                ETCMenu.AnotherMenuRoot.UpdateList(viewModel.DataList);
                GlobalMenuUi globalUi = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
                if (globalUi != null)
                {
                    globalUi.HeaderMenuRoot.ShowMenu(false);
                }
            }
        }

        protected override bool FadeOut(bool isFirstFrame)
        {
            CommonMenuUi commonUi = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();

            if (isFirstFrame)
            {
                ETCMenu.AnotherMenuRoot.StartCloseAnimation();

                GlobalMenuUi globalUi = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
                if (globalUi != null)
                {
                    globalUi.HeaderMenuRoot.HideMenu();
                }
                if (commonUi != null)
                {
                    commonUi.TitleMenuRoot.HideMenu();
                }

                return false;
            }

            // If the common UI is missing, the list is hidden on the second frame without waiting
            // for its animation.
            if (commonUi != null && (!commonUi.TitleMenuRoot.IsClosed() || ETCMenu.AnotherMenuRoot.IsPlayingAnim()))
            {
                return false;
            }

            ETCMenu.AnotherMenuRoot.HideMenu();

            return true;
        }

        public override void Uninit()
        {
            // Only the list is hidden here, not the header or the title.
            if (ETCMenu.AnotherMenuRoot != null) { ETCMenu.AnotherMenuRoot.HideMenu(); }
        }

        public override bool OnButtonClicked(ButtonBase buttonPressed)
        {
            if (base.OnButtonClicked(buttonPressed))
            {
                return true;
            }

            if (buttonPressed.ButtonID == EButtonID.Option_OptionListId)
            {
                AudioManager.PlaySystemSound((int)Sound.SeId.SE_04);

                // The clicked entry's data index is read as the picture book item to open.
                EtcAnotherListButton pListButton = buttonPressed.GetComponent<EtcAnotherListButton>();
                int sceneId = (int)UiSceneId.PictureBook;
                PictureBookMenuMainViewModel vm = GetViewModel<PictureBookMenuMainViewModel>(sceneId);
                vm.Setup((EEtcPictureBookItem)pListButton.GetDataIndex());
                // The list is hidden before the picture book scene is created. OnTopSceneChanged
                // shows it and fills it again once this scene is on top again.
                ETCMenu.AnotherMenuRoot.HideMenu();
                EngineSingleton<UiSceneManager>.Instance.CreateScene(sceneId, SceneId);
                return true;
            }

            return false;
        }
    }
}
