/*
 * Lets the player pick a display title from the titles they own, sort that list, and change the
 * active title through a web request. PlayerTitleSelectMenuViewModel builds one
 * PlayerTitleViewModel per available title id found in the title database, sorts them, and tracks
 * which entry matches the current title. PlayerTitleSelectMenuView runs a per-frame state machine:
 * a list tap opens a yes/no message, and a yes sends the PlayerTitle request. Success refreshes
 * the profile and mission data and shows a notice; closing that notice moves the selection mark
 * and redraws the list at the same scroll position. A sort button opens the shared sort window,
 * whose result re-sorts the list and scrolls back to the top.
 */
using System.Collections.Generic;
using UI;
using Machikoro;
using WebApi;

namespace UiScene
{
    public class PlayerTitleSelectMenuViewModel : UiSceneViewModel
    {
        /// <summary>
        /// Handed to the menu as the same list object through TitleList; CreateList clears and
        /// refills it in place.
        /// </summary>
        private List<PlayerTitleViewModel> titleList = new List<PlayerTitleViewModel>();
        /// <summary>
        /// Index in titleList of the entry marked IsSelect, or -1 when the current title is not in
        /// the list; it must be recomputed after any sort because sorting moves entries.
        /// </summary>
        private int selectListIndex = 0;

        public PlayerTitleSelectMenuViewModel() : base() { }

        public List<PlayerTitleViewModel> TitleList { get { return titleList; } }
        public ESortSet SortType { get; private set; }
        public int SelectTitleId { get; private set; }

        /// <summary>
        /// Order matters: SelectTitleId is read before CreateList, which uses it to set each
        /// entry's IsSelect, and the list must exist before ChangeSortType sorts it.
        /// </summary>
        public void Setup(ESortSet sortType)
        {
            SelectTitleId = MachikoroClient.ViewModel.PlayerInfo.PlayerTitleId;
            CreateList();
            ChangeSortType(sortType);
        }

        public void ChangeSortType(ESortSet sortType)
        {
            SortType = sortType;
            SetupList(sortType);
        }

        /// <summary>
        /// Clears the flag on the previously indexed entry before searching for the new one, so the
        /// mark moves; if titleId is not in the list, nothing is marked and the index becomes -1.
        /// </summary>
        public void ChangePlayerTitleId(int titleId)
        {
            SelectTitleId = titleId;
            if (selectListIndex >= 0)
            {
                titleList[selectListIndex].IsSelect = false;
            }

            selectListIndex = GetSelectIndexFromList();
            if (selectListIndex >= 0)
            {
                titleList[selectListIndex].IsSelect = true;
            }
        }

        private void CreateList()
        {
            titleList.Clear();
            List<int> availableTitles = MachikoroClient.ViewModel.AvailablePlayerTitles;
            // A null list of available titles leaves titleList empty.
            if (availableTitles == null) { return; }
            
            for (int i = 0; i < availableTitles.Count; i++)
            {
                PlayerTitleData titleData = ResourceManager.PlayerTitleDatabase.GetPlayerTitleData(availableTitles[i]);
                // Ids with no database entry are skipped, so the list can be shorter than
                // availableTitles.
                if (titleData == null) { continue; }

                PlayerTitleViewModel model = new PlayerTitleViewModel();
                model.TitleId = titleData.Id;
                model.TitleName = titleData.Name;
                model.RarityType = titleData.RarityType;
                model.IsSelect = (titleData.Id == SelectTitleId);
                model.SortKey = titleData.SortKey;
                titleList.Add(model);
            }
        }

        /// <summary>
        /// Exchange sort: for each position i, every later entry j is compared and swapped in when
        /// it belongs earlier, so position i ends holding the first entry for the chosen order.
        /// Example with SortKey values [3,1,2]: i=0 swaps with j=1 giving [1,3,2], j=2 makes no
        /// swap, then i=1 swaps with j=2 giving [1,2,3]. This takes O(n²) comparisons.
        /// </summary>
        private void SetupList(ESortSet sortType)
        {
            for (int i = 0; i < titleList.Count; i++)
            {
                for (int j = i + 1; j < titleList.Count; j++)
                {
                    bool isSwap = false;
                    // A sort type without a case here leaves isSwap false, so the list keeps its
                    // current order.
                    switch (sortType)
                    {
                        case ESortSet.PlayerTitle_Default:
                            if (titleList[i].SortKey > titleList[j].SortKey)
                            {
                                isSwap = true;
                            }
                            break;
                        // Ascending rarity: lower RarityType values come first.
                        case ESortSet.PlayerTitle_RearityUp:
                            if (titleList[i].RarityType > titleList[j].RarityType)
                            {
                                isSwap = true;
                            }
                            break;
                        // Descending rarity; because the test is <=, entries with equal rarity are
                        // swapped as well, so ties do not keep their earlier order.
                        case ESortSet.PlayerTitle_RearityDown:
                            if (titleList[i].RarityType <= titleList[j].RarityType)
                            {
                                isSwap = true;
                            }
                            break;
                        // Descending StartAt: larger values move to the front.
                        case ESortSet.PlayerTitle_Get:
                            if (titleList[i].StartAt < titleList[j].StartAt)
                            {
                                isSwap = true;
                            }
                            break;

                    }
                    if (isSwap)
                    {
                        PlayerTitleViewModel tmp = titleList[i];
                        titleList[i] = titleList[j];
                        titleList[j] = tmp;
                    }
                }
            }

            // Sorting has moved the selected entry, so its index is looked up again.
            selectListIndex = GetSelectIndexFromList();
        }

        /// <summary>
        /// Linear search by TitleId that returns the first match, or -1 when none matches.
        /// </summary>
        private int GetSelectIndexFromList()
        {
            for (int i = 0; i < titleList.Count; i++)
            {
                if (titleList[i].TitleId == SelectTitleId) { return i; }
            }
            return -1;
        }
    }

    public class PlayerTitleSelectMenuView : HeaderMenuViewBase
    {
        /// <summary>
        /// Each state other than None is advanced once per Tick while this scene is on top; None is
        /// idle.
        /// </summary>
        private enum State
        {
            None,
            SortSelect,
            ConfirmChangeTitle,
            WaitChangeTitle,
            FinishChangeTitle,
            ErrorChangeTitle,
        }

        private PlayerTitleSelectMenuViewModel viewModel;

        private GlobalMenuUi globalUi;
        private PlayerTitleSelectMenu menu;
        private SortWindow sortWindow;

        /// <summary>
        /// Set in PushedListButton and used through the confirm, request and finish steps for both
        /// the title name in messages and the id sent.
        /// </summary>
        private PlayerTitleViewModel selectTitleData;

        private State currentState = State.None;

        public PlayerTitleSelectMenuView() : base() { }

        protected override bool Init(bool isFirstFrame)
        {
            viewModel = GetViewModel<PlayerTitleSelectMenuViewModel>();

            globalUi = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();

            HomeMenuUi homeUi = EngineSingleton<UIManager>.Instance.GetHomeMenuUi();
            if (homeUi != null)
            {
                menu = homeUi.PlayerTitleSelectMenu;
            }

            CommonMenuUi cmenu = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();
            if (cmenu != null)
            {
                sortWindow = cmenu.SortWindow;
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
                    menu.ShowMenu();
                    // A scroll ratio of 0 starts the list at the top.
                    menu.Setup(viewModel.TitleList, 0.0f);
                    menu.SetSortTitle(viewModel.SortType);
                }

                // Loads the title sort choices into the shared sort window and keeps it hidden
                // until the sort button is pressed.
                sortWindow.SetSortSetList(SortWindow.ESortGroups.SelectPlayerTitle);
                sortWindow.HideMenu();

                currentState = State.None;
            }

            return true;
        }

        protected override void OnTopSceneChanged(bool isTopScene)
        {
        }

        protected override void Tick(bool isFirstFrame)
        {
            base.Tick(isFirstFrame);

            // While another scene is on top, the state machine does not advance, though base.Tick
            // above still runs.
            if (!IsTopScene)
            {
                return;
            }

            switch (currentState)
            {
                case State.None:
                    break;

                case State.SortSelect:
                    ExecSortSelect();
                    break;

                case State.ConfirmChangeTitle:
                    ExecConfirm();
                    break;

                case State.WaitChangeTitle:
                    OnChangePlayerTitle();
                    break;

                case State.FinishChangeTitle:
                    ExecFinishChangePlayerTitle();
                    break;

                case State.ErrorChangeTitle:
                    ErrorChangePlayerTitle();
                    break;

            }
        }

        protected override bool FadeOut(bool isFirstFrame)
        {
            if (menu == null) { return true; }

            // The first frame starts the close and returns false; later frames keep returning
            // false until the menu reports IsClosed.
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

        public override bool OnButtonClicked(ButtonBase buttonPressed)
        {
            // While the sort window is open, clicks are left unhandled here, and neither the base
            // handler nor the list buttons are reached.
            if (currentState == State.SortSelect)
            {
                return false;
            }

            else if (currentState == State.ErrorChangeTitle)
            {
                // Clicks are consumed during the error state, which Tick resets to None on the
                // next frame through ErrorChangePlayerTitle.
                return true;
            }

            if (base.OnButtonClicked(buttonPressed))
            {
                return true;
            }

            switch (buttonPressed.ButtonID)
            {
                case EButtonID.ItemBoxItemUse:
                case EButtonID.PlayerTitleSelectListButton:
                    PushedListButton(buttonPressed);
                    return true;

                case EButtonID.Deck_Sort:
                    StartSortSelect();
                    return true;
            }

            return false;
        }

        private void PushedListButton(ButtonBase buttonPressed)
        {
            PlayerTitleListButton listButton = null;
            // The ItemBoxItemUse button sits inside a list entry and finds its
            // PlayerTitleListButton on a parent object, while the list button itself carries it
            // directly.
            if (buttonPressed.ButtonID == EButtonID.ItemBoxItemUse)
            {
                listButton = buttonPressed.GetComponentInParent<PlayerTitleListButton>();
            }
            else
            {
                listButton = buttonPressed.GetComponent<PlayerTitleListButton>();
            }

            if (listButton == null) { return; }

            AudioManager.PlaySystemSound(3, 1f, false);

            selectTitleData = listButton.PlayerTitleData;
            string message = ResourceManager.CommonTextTable.GetFormatText("PlayerTitleSelectConfirm", new object[] { selectTitleData.TitleName });
            // ExecConfirm reads the chosen button once this popup closes.
            StartMessage(message, MessageButtonType.YesNo, MessageErrorType.None);
            currentState = State.ConfirmChangeTitle;
        }

        private void ExecConfirm()
        {
            // Waits each frame until the yes/no popup closes; the button that closed it then
            // decides the branch.
            if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(PopUpWindowType.Normal))
            {
                return;
            }

            bool isOk = (EngineSingleton<UIManager>.Instance.GetPopUpWindowButtonID(PopUpWindowType.Normal) == EButtonID.Common_Window_Yes);

            if (isOk)
            {
                StartChangePlayerTitle();
            }
            else
            {
                // Any answer other than Yes returns to idle without sending a request.
                currentState = State.None;
            }
        }

        /// <summary>
        /// Returns whether the request was started, but ExecConfirm ignores the value and progress
        /// is carried by currentState instead.
        /// </summary>
        private bool StartChangePlayerTitle()
        {
            if (selectTitleData == null)
            {
                currentState = State.ErrorChangeTitle;
                return false;
            }

            int titleId = selectTitleData.TitleId;
            PlayerTitle api = new PlayerTitle(titleId);
            // If ExecWebApi reports failure, the state goes to ErrorChangeTitle, which resets to
            // None on the next frame with no message.
            if (ExecWebApi(api))
            {
                currentState = State.WaitChangeTitle;
                return true;
            }
            else
            {
                currentState = State.ErrorChangeTitle;
                return false;
            }
        }

        /// <summary>
        /// Runs on the first Tick in WaitChangeTitle and reads the result from
        /// WebApiManager.WebApi; a null request or one not marked IsSucceeded goes to
        /// ErrorChangeTitle.
        /// </summary>
        private void OnChangePlayerTitle()
        {
            WebApiBase api = WebApiManager.WebApi;
            if (api != null && api.IsSucceeded)
            {
                // The client view model is notified of the change before PlayerProfile is read
                // below for the profile scene and the global profile root.
                MachikoroClient.ViewModel.OnPlayerPlayerTitleChagned();

                PlayerProfileViewModel vm = GetViewModel<PlayerProfileViewModel>(GetSceneId(UiSceneId.PlayerProfile));
                vm.RefreshPlayerProfile(MachikoroClient.ViewModel.PlayerProfile, vm.FriendState);

                GlobalMenuUi gui = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
                if (gui != null)
                {
                    gui.PlayerProfileRoot.SetPlayerTitle(MachikoroClient.ViewModel.PlayerProfile.PlayerTitleId);
                }

                // Reports a mission update of type ChangePlayerTitleCount for this change.
                MachikoroClient.ViewModel.UpdateMissionViewModel(MissionType.ChangePlayerTitleCount, -1, 1);

                // The state is set before the notice opens; ExecFinishChangePlayerTitle then waits
                // for the notice to close.
                currentState = State.FinishChangeTitle;
                string message = ResourceManager.CommonTextTable.GetFormatText("PlayerTitleChanged", new object[] { selectTitleData.TitleName });
                StartMessage(message, MessageButtonType.OneButton, MessageErrorType.None);
            }
            else
            {
                currentState = State.ErrorChangeTitle;
            }
        }

        private void ExecFinishChangePlayerTitle()
        {
            if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(PopUpWindowType.Normal))
            {
                return;
            }

            // The selection mark moves only after the success notice is dismissed.
            viewModel.ChangePlayerTitleId(selectTitleData.TitleId);

            // The current scroll ratio is passed back into Setup so the rebuilt list stays where
            // the player left it.
            float ratio = menu.GetListScrollRate();
            menu.Setup(viewModel.TitleList, ratio);

            currentState = State.None;
        }

        private void ErrorChangePlayerTitle()
        {
            currentState = State.None;
        }

        private void StartSortSelect()
        {
            if (sortWindow != null)
            {
                sortWindow.ShowMenu(viewModel.SortType);
                // Entered only when the sort window exists; otherwise the sort button does
                // nothing.
                currentState = State.SortSelect;
            }
        }

        private void ExecSortSelect()
        {
            if (sortWindow == null)
            {
                currentState = State.None;
                return;
            }

            // Waits until the player has finished with the sort window.
            if (!sortWindow.IsMenuComplete())
            {
                return;
            }

            // Set before the checks below, so cancel, an unchanged choice and a new sort all
            // return to idle.
            currentState = State.None;

            if (sortWindow.IsCancel())
            {
                return;
            }

            // Choosing the current sort again skips the rebuild and keeps the scroll position.
            if (viewModel.SortType == sortWindow.GetSortSet())
            {
                return;
            }

            viewModel.ChangeSortType(sortWindow.GetSortSet());
            // A new order restarts the list at the top with scroll ratio 0.
            menu.Setup(viewModel.TitleList, 0.0f);
            menu.SetSortTitle(viewModel.SortType);
        }
    }
}
