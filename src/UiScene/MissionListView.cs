/*
 * Shows the mission list with three tabs (main, daily, limited time) and opens one mission's info
 * screen as a child scene. Init caches the view model and home menu UI, which every other phase
 * reads. FadeIn and FadeOut each start their animations on the first frame, then keep returning
 * false until the mission menu and title have settled. UpdateList is the single redraw path: it is
 * called on fade-in, on a tab change and on return from the info screen. On each call it pushes
 * the current tab to the menu and refreshes all three tab badges.
 */
using UnityEngine;
using UI;
using Machikoro;

namespace UiScene
{
    /// <summary>
    /// ミッション一覧画面。Shows the missions of the chosen tab; a row opens the mission info
    /// screen over this one, and a cleared mission sends its clear request as it opens.
    /// </summary>
    public class MissionListView : HomeMenuWithBgViewBase
    {
        /// <summary>
        /// Set in Init. Every phase and button handler reads it.
        /// </summary>
        MissionListViewModel viewModel;

        HomeMenuUi homeMenu;

        protected override bool Init(bool isFirstFrame)
        {
            viewModel = GetViewModel<MissionListViewModel>();

            homeMenu = EngineSingleton<UIManager>.Instance.GetHomeMenuUi();

            return true;
        }

        protected override bool FadeIn(bool isFirstFrame)
        {
            CommonMenuUi commonUi = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();

            // The first frame shows the menu, draws the list and sets the title. The header
            // appears only after the menu's animation has stopped.
            if (isFirstFrame)
            {
                homeMenu.MissionMenuRoot.ShowMenu();
                UpdateList();

                if (commonUi != null)
                {
                    commonUi.TitleMenuRoot.SetTitle(ResourceManager.CommonTextTable.GetText("Mission"));
                    commonUi.TitleMenuRoot.ShowMenu(false, false);
                }

                return false;
            }

            if (homeMenu.MissionMenuRoot.IsPlayingAnim())
            {
                return false;
            }

            GlobalMenuUi globalUi = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
            if (globalUi != null)
            {
                globalUi.HeaderMenuRoot.ShowMenu(false);
            }

            return true;
        }

        /// <summary>
        /// The info screen may have read or cleared a mission, so the list is redrawn when this
        /// screen is back on top.
        /// </summary>
        protected override void OnTopSceneChanged(bool isTopScene)
        {
            homeMenu.MissionMenuRoot.SetEnableInput(isTopScene);
            if (isTopScene)
            {
                // Closes the info panel opened by StartOpenInfo in OpenInfo, then redraws.
                homeMenu.MissionMenuRoot.StartCloseInfo();
                UpdateList();
            }
        }

        protected override bool FadeOut(bool isFirstFrame)
        {
            CommonMenuUi commonUi = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();

            if (isFirstFrame)
            {
                homeMenu.MissionMenuRoot.StartHide();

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

            // Stays in fade-out until the title has closed and the mission menu's animation has
            // stopped. Only then is the menu hidden.
            if (commonUi != null && (!commonUi.TitleMenuRoot.IsClosed() || homeMenu.MissionMenuRoot.IsPlayingAnim()))
            {
                return false;
            }

            homeMenu.MissionMenuRoot.HideMenu();

            return true;
        }

        /// <summary>
        /// Also hides the menu when the screen is removed without a full fade-out. The null checks
        /// cover the case where Init never ran.
        /// </summary>
        public override void Uninit()
        {
            if (homeMenu != null && homeMenu.MissionMenuRoot != null)
            {
                homeMenu.MissionMenuRoot.HideMenu();
            }
        }

        public override bool OnButtonClicked(ButtonBase buttonPressed)
        {
            if (base.OnButtonClicked(buttonPressed))
            {
                return true;
            }

            switch (buttonPressed.ButtonID)
            {
            case EButtonID.MissionType_Main:
                ChangeTab(MissionTabType.Main);
                return true;
            case EButtonID.MissionType_Daily:
                ChangeTab(MissionTabType.Daily);
                return true;
            case EButtonID.MissionType_LimitedTimeOffer:
                ChangeTab(MissionTabType.HasLimite);
                return true;
            case EButtonID.Mission_ListButtonId:
                {
                    // The row index comes from the MissionListButton parent. A click with no such
                    // parent is left unhandled.
                    MissionListButton button = buttonPressed.GetComponentInParent<MissionListButton>();
                    if (button == null)
                    {
                        return false;
                    }
                    OpenInfo(button.GetIndex());
                }
                return true;
            }

            return false;
        }

        void ChangeTab(MissionTabType tabType)
        {
            // Pressing the tab already shown plays no sound and does not redraw.
            if (viewModel.CurrentTabType == tabType)
            {
                return;
            }
            AudioManager.PlaySystemSound((int)Sound.SeId.SE_01);
            viewModel.SetTabType(tabType);
            UpdateList();
        }

        /// <summary>
        /// Opens the info screen on a row of the current tab.
        /// </summary>
        void OpenInfo(int index)
        {
            var list = viewModel.GetList(viewModel.CurrentTabType);
            // The index is checked against the current tab's list. A null list or an out-of-range
            // row is ignored with no sound and no screen.
            if (list == null || index < 0 || index >= list.Count)
            {
                return;
            }
            MissionListData data = list[index];

            AudioManager.PlaySystemSound((int)Sound.SeId.SE_04);

            int infoSceneId = (int)UiSceneId.MissionMenuInfo;
            MissinMenuInfoViewModel infoViewModel = GetViewModel<MissinMenuInfoViewModel>(infoSceneId);
            infoViewModel.Setup(viewModel.CurrentTabType, data);
            // Only a mission in the Clear state gets the clear request attached, keyed by its
            // mission id.
            if (data.state == MissionListState.Clear)
            {
                infoViewModel.AttachMissionClearApiTask(data.missionId);
            }
            // The info panel animation starts before the info scene is created as a child of this
            // screen.
            homeMenu.MissionMenuRoot.StartOpenInfo();
            EngineSingleton<UiSceneManager>.Instance.CreateScene(infoSceneId, SceneId);
        }

        void UpdateList()
        {
            // The current tab goes to the menu before UpdateList, so the list is drawn for that
            // tab. Badges for all three tabs refresh whichever tab is shown.
            homeMenu.MissionMenuRoot.SetCurrentTag((int)viewModel.CurrentTabType);
            homeMenu.MissionMenuRoot.UpdateList();
            homeMenu.MissionMenuRoot.UpdateBadge(MissionTabType.Main, viewModel.GetBadgeCount(MissionTabType.Main));
            homeMenu.MissionMenuRoot.UpdateBadge(MissionTabType.Daily, viewModel.GetBadgeCount(MissionTabType.Daily));
            homeMenu.MissionMenuRoot.UpdateBadge(MissionTabType.HasLimite, viewModel.GetBadgeCount(MissionTabType.HasLimite));
        }
    }
}
