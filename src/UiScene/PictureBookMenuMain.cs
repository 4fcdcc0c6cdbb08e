/*
 * Builds and runs the picture book screen for buildings, landmarks or characters. The view model
 * sorts every card in the card database into three lists by card type, marks a card open only when
 * its book status is Won, and picks the remembered sort set for the chosen book. The view's Tick
 * state machine waits one frame and then shows the header, title, background and list. After the
 * opening animation it handles clicks in Normal: card detail, level toggle, voice, sorting and the
 * detail window scene. The avatar states send the shown card to the server and refresh the list
 * after success.
 */
namespace UiScene
{
    using Machikoro;
    using UI;
    using UnityEngine;
    using WebApi;

    public class PictureBookMenuMainViewModel : UiSceneViewModel
    {
        /// <summary>
        /// The same table is kept for the view model's whole life. UpdateAllItemData clears and
        /// refills its lists instead of replacing it.
        /// </summary>
        private BookListTable bookListTable = new BookListTable();

        public EEtcPictureBookItem PictureBookType { get; private set; }

        public BookListTable BookListTable { get { return bookListTable; } }

        public bool CanChangeLevel
        {
            get
            {
                // This is passed to SetupButton by ExecStart. It is true only for the building and
                // landmark books.
                return (PictureBookType == EEtcPictureBookItem.Building) || (PictureBookType == EEtcPictureBookItem.Landmark);
            }
        }

        public bool CanSelectCard
        {
            get
            {
                return false;
            }
        }

        public PictureBookMainMenu.ELevelType CurrentLevelType { get; private set; }

        public void ChangeLevelType()
        {
            // Toggles between Min and Max; any other current value moves to Min.
            if (CurrentLevelType == PictureBookMainMenu.ELevelType.Min)
            {
                CurrentLevelType = PictureBookMainMenu.ELevelType.Max;
            }
            else
            {
                CurrentLevelType = PictureBookMainMenu.ELevelType.Min;
            }
        }

        public ESortSet SortSet { get; private set; }

        public void ChangeSortSet(ESortSet sortSet)
        {
            this.SortSet = sortSet;
        }

        public void Setup(EEtcPictureBookItem itemType)
        {
            // The level is reset to Min and the lists are refilled before the type is stored. The
            // lists do not depend on the book type, because each card is placed by its own card
            // type.
            CurrentLevelType = PictureBookMainMenu.ELevelType.Min;
            UpdateAllItemData();

            PictureBookType = itemType;
            
            // A value of -1 marks a book type with no sort group; in that case SortSet keeps its
            // previous value.
            int sortGroup = -1;
            switch(PictureBookType)
            {
                case EEtcPictureBookItem.Building:
                    sortGroup = (int)SortWindow.ESortGroups.PictureBookBuilding;
                    break;
                case EEtcPictureBookItem.Chara:
                    sortGroup = (int)SortWindow.ESortGroups.PictureBookChara;
                    break;
                case EEtcPictureBookItem.Landmark:
                    sortGroup = (int)SortWindow.ESortGroups.PictureBookLandmark;
                    break;
            }

            if (sortGroup >= 0)
            {
                // SortGroupMem holds, for each group, the index of the last sort set used. For
                // example, a remembered 2 for the character group selects the third entry in that
                // group's sortGroups list.
                int sortType = MachikoroClient.GameOption.SortGroupMem[sortGroup];
                ChangeSortSet(SortWindow.sortGroups[sortGroup][sortType]);
            }
        }

        void UpdateAllItemData()
        {
            // The lists are created on first use and cleared on every call, so repeated Setup
            // calls do not duplicate entries.
            if (bookListTable.buildList == null)
            {
                bookListTable.buildList = new System.Collections.Generic.List<BookListItem>();
            }
            if (bookListTable.landmarkList == null)
            {
                bookListTable.landmarkList = new System.Collections.Generic.List<BookListItem>();
            }
            if (bookListTable.avatarList == null)
            {
                bookListTable.avatarList = new System.Collections.Generic.List<BookListItem>();
            }
            bookListTable.buildList.Clear();
            bookListTable.landmarkList.Clear();
            bookListTable.avatarList.Clear();

            var viewModel = MachikoroClient.ViewModel;

            var cardMap = ResourceManager.CardDatabase.CardMap;
            foreach (var pair in cardMap)
            {
                if (pair.Value == null) { continue; }
                var cardId = pair.Value.Id;

                CardBookStatus bookStatus = viewModel.TryGetCardBookStatus(cardId);
                // Any status other than Won leaves the entry closed.
                bool isOpend = (bookStatus == CardBookStatus.Won);

                var cardType = pair.Value.Type;

                var bookListItem = new BookListItem();
                bookListItem.id = pair.Value.Id;
                bookListItem.open = isOpend;
                bookListItem.cardData = pair.Value;

                // Seven building-like card types go to the building list, Landmark goes to the
                // landmark list and Magic goes to the avatar list. An item of any other type is
                // built and then dropped.
                switch (pair.Value.Type)
                {
                    case CardType.Blue:
                    case CardType.Green:
                    case CardType.Red:
                    case CardType.Purple:
                    case CardType.Boost:
                    case CardType.House:
                    case CardType.Deco:
                        bookListTable.buildList.Add(bookListItem);
                        break;
                    case CardType.Landmark:
                        bookListTable.landmarkList.Add(bookListItem);
                        break;
                    case CardType.Magic:
                        bookListTable.avatarList.Add(bookListItem);
                        break;
                }
            }
        }
    }

    public class PictureBookMenuMainView : HomeMenuWithBgViewBase
    {
        PictureBookMenuMainViewModel viewModel;

        EtcMenuUi ETCMenu;

        /// <summary>
        /// Declaration order matters: OnTopSceneChanged tests currentState &gt;= StartWait, so
        /// every state declared after Start counts as past the opening setup.
        /// </summary>
        enum State
        {
            Start,
            StartWait,

            Normal,

            SortSelect,

            AvatarSelectConfirm,
            AvatarSelectApiWait,
            AvatarSelectError,
            AvatarSelected,
        }

        State currentState;

        /// <summary>
        /// The number of top-scene ticks to skip in Start before the UI is built; FadeIn sets it to
        /// 1.
        /// </summary>
        int waitTime;
        /// <summary>
        /// This comes from the common menu in Init. It stays null when that menu is missing, and
        /// sorting is then skipped.
        /// </summary>
        SortWindow sortWindow;
        /// <summary>
        /// This holds the channel of the last voice played, so the next press can stop it first.
        /// </summary>
        int voiceChannel;

        protected override bool Init(bool isFirstFrame)
        {
            viewModel = GetViewModel<PictureBookMenuMainViewModel>();
            this.ETCMenu = EngineSingleton<UIManager>.Instance.GetETCMenuUi();

            var commonUi = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();
            if (commonUi != null)
            {
                this.sortWindow = commonUi.SortWindow;
            }

            return true;
        }

        protected override bool FadeIn(bool isFirstFrame)
        {
            // All setup here happens on the first frame, and FadeIn always returns true; the
            // visible opening runs later in ExecStart and ExecStartWait.
            if (isFirstFrame)
            {
                currentState = State.Start;
                waitTime = 1;

                this.PrevSceneId = 11;

                var globalMenu = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
                if (globalMenu != null)
                {
                    // The header is hidden here and shown again by ExecStart; player status stays
                    // visible, but without its icon.
                    globalMenu.HeaderMenuRoot.HideMenu();

                    globalMenu.PlayerStatus.ShowMenu();
                    globalMenu.PlayerStatus.SetVisiblePlayerIcon(false);
                }

                // ソートウィンドウの初期化
                if (sortWindow != null)
                {
                    // The landmark group is the default when the book type matches no case.
                    SortWindow.ESortGroups sortGroup = SortWindow.ESortGroups.PictureBookLandmark;

                    switch (viewModel.PictureBookType)
                    {
                        case EEtcPictureBookItem.Building:
                            sortGroup = SortWindow.ESortGroups.PictureBookBuilding;
                            break;
                        case EEtcPictureBookItem.Chara:
                            sortGroup = SortWindow.ESortGroups.PictureBookChara;
                            break;
                        case EEtcPictureBookItem.Landmark:
                            sortGroup = SortWindow.ESortGroups.PictureBookLandmark;
                            break;
                    }

                    sortWindow.SetSortSetList(sortGroup);
                    sortWindow.HideMenu();
                }

                HideTown();
            }
            return true;
        }

        protected override void OnTopSceneChanged(bool isTopScene)
        {
            if (isTopScene)
            {
                UI.GlobalMenuUi global = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
                if (global != null)
                {
                    // On returning to the top, for example after the detail window closes, the
                    // header is shown only once the opening has reached StartWait; before that
                    // point, ExecStart shows it.
                    if (currentState >= State.StartWait)
                    {
                        global.HeaderMenuRoot.ShowMenu(false);
                    }
                    global.PlayerStatus.ShowMenu();
                    global.PlayerStatus.SetVisiblePlayerIcon(false);
                }
            }
        }

        protected override void Tick(bool isFirstFrame)
        {
            if (!IsTopScene)
            {
                return;
            }
            switch (currentState)
            {
                case State.Start:
                    ExecStart();
                    break;
                case State.StartWait:
                    ExecStartWait();
                    break;
                case State.Normal:
                    ExecNormal();
                    break;
                case State.SortSelect:
                    ExecSortSelect();
                    break;
                case State.AvatarSelectConfirm:
                    ExecAvatarSelectConfirm();
                    break;
                case State.AvatarSelectApiWait:
                    ExecAvatarSelectApiWait();
                    break;
                case State.AvatarSelected:
                    ExecAvatarSelected();
                    break;
                case State.AvatarSelectError:
                    ExecAvatarSelecteError();
                    break;
            }
            // base.Tick runs after the state handler, and only while this scene is on top.
            base.Tick(isFirstFrame);
        }

        protected override bool FadeOut(bool isFirstFrame)
        {
            if (isFirstFrame)
            {
                // The first frame starts the closing animations, hides the header, title and
                // building pop-up, restores the town, and returns false. Later frames wait for the
                // picture book animation to stop.
                this.ETCMenu.PictureBookMenuRoot.CloseAnimation();

                CardDetailPopup building = EngineSingleton<UIManager>.Instance.GetBuildingWindow();
                if (building != null)
                {
                    building.HideMenu();
                }

                UI.GlobalMenuUi globalUi = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
                UI.CommonMenuUi commonMenu = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();
                if (commonMenu != null)
                {
                    globalUi.HeaderMenuRoot.HideMenu();
                    commonMenu.TitleMenuRoot.HideMenu(false);
                }

                UI.ShopMenuUi shopMenu = EngineSingleton<UIManager>.Instance.GetShopMenuUi();
                if (shopMenu != null)
                {
                    shopMenu.BGMenuRoot.CloseAnimation();
                }

                ShowTown();
                return false;
            }
            else
            {
                if (this.ETCMenu.PictureBookMenuRoot.IsPlayingAnimation())
                {
                    return false;
                }
            }
            return true;
        }

        public override void Uninit()
        {
            if (this.ETCMenu != null && this.ETCMenu.PictureBookMenuRoot != null)
            {
                this.ETCMenu.PictureBookMenuRoot.HideMenu();
            }

            var globalUi = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
            var commonMenu = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();
            if (commonMenu != null)
            {
                globalUi.HeaderMenuRoot.HideMenu();
                commonMenu.TitleMenuRoot.HideMenu(true);
            }

            // カード詳細が残っていたら閉じる
            CardDetailPopup building = EngineSingleton<UIManager>.Instance.GetBuildingWindow();
            if (building != null && !building.IsMenuComplete)
            {
                building.HideMenu();
            }
        }

        public override bool OnButtonClicked(ButtonBase buttonPressed)
        {
            // During sort selection the click is reported as not handled. In every other state
            // except Normal it is consumed, so the list cannot be used during the opening or the
            // avatar flow.
            if (currentState == State.SortSelect)
            {
                return false;
            }
            if (currentState != State.Normal)
            {
                return true;
            }

            if (base.OnButtonClicked(buttonPressed))
            {
                return true;
            }

            switch (buttonPressed.ButtonID)
            {
                case EButtonID.Building_Type:
                    PushedBuildingTypeButton(buttonPressed);
                    return true;
                case EButtonID.Book_Change_Level:
                    AudioManager.PlaySystemSound((int)Sound.SeId.SE_04, 1.0f);     // 戻る音
                    ChangeLevelType();
                    return true;
                case EButtonID.Book_Avatar_Voice:
                    PushedVoiceButton();
                    return true;
                case EButtonID.Deck_Sort:
                    StartSortSelect();
                    return true;
                case EButtonID.Book_Avatar_Detaile:
                    PushedAvatarDetaileButton();
                    return true;
            }

            return false;
        }

        public override bool OnButtonHeld(ButtonBase buttonPressed)
        {
            return false;
        }

        void PushedBuildingTypeButton(ButtonBase buttonPressed)
        {
            // Only buttons that carry a BuildingListButton component supply a card; any other
            // button is ignored.
            BuildingListButton buildButton = buttonPressed.GetComponent<BuildingListButton>();
            if (buildButton == null)
            {
                return;
            }

            CardViewModel card = buildButton.GetCard();

            // In the building and landmark books a press just shows the card. In the character
            // book, pressing the card already shown opens the detail window. For example, with
            // card Id 5 shown, pressing Id 5 opens the window, while pressing Id 7 switches the
            // detail to 7.
            bool isAvatar = (viewModel.PictureBookType == EEtcPictureBookItem.Chara);
            if (!isAvatar)
            {
                AudioManager.PlaySystemSound((int)Sound.SeId.SE_04, 1.0f);     // 戻る音
                ETCMenu.PictureBookMenuRoot.SetCardDetaile(card);
            }
            else
            {
                // 既に表示しているのと同じリストボタンを押したとき
                bool isSamePushed = false;
                var detailCard = ETCMenu.PictureBookMenuRoot.GetCardDetaile();
                if (detailCard != null && card != null)
                {
                    if (card.Id == detailCard.Id)
                    {
                        isSamePushed = true;
                    }
                }

                if (!isSamePushed)
                {
                    AudioManager.PlaySystemSound((int)Sound.SeId.SE_04, 1.0f);     // 戻る音
                    ETCMenu.PictureBookMenuRoot.SetCardDetaile(card);
                }
                else
                {
                    PushedAvatarDetaileButton();
                }
            }
        }

        void PushedAvatarDetaileButton()
        {
            var selectedCard = ETCMenu.PictureBookMenuRoot.GetCardDetaile();
            // With no card shown, this plays SE_02 and opens nothing.
            if (selectedCard == null)
            {
                AudioManager.PlaySystemSound((int)Sound.SeId.SE_02);
                return;
            }

            AudioManager.PlaySystemSound((int)Sound.SeId.SE_04, 1.0f);     // 戻る音
            // The view model for scene 67 is filled with the shown card before CreateScene, so
            // PictureBookDetaileWindowView can read it in FadeIn; this scene's id is passed along.
            var viewModel = UiSceneView.GetViewModel<PictureBookDetaileWindowViewModel>(67);
            viewModel.Setup(selectedCard);
            EngineSingleton<UiSceneManager>.Instance.CreateScene(67, this.SceneId, false);
        }

        void PushedVoiceButton()
        {
            var selectedCard = ETCMenu.PictureBookMenuRoot.GetCardDetaile();
            if (selectedCard == null)
            {
                AudioManager.PlaySystemSound((int)Sound.SeId.SE_02);
                return;
            }

            // When there are no voices, this plays SE_02. Otherwise it picks an index from 0 to
            // Length - 1 and stops the previous voice on its stored channel before playing.
            if (selectedCard.CharaData.VoiceList == null || selectedCard.CharaData.VoiceList.Length <= 0)
            {
                AudioManager.PlaySystemSound((int)Sound.SeId.SE_02);
                return;
            }
            int rand = UnityEngine.Random.Range(0, selectedCard.CharaData.VoiceList.Length);
            AudioManager.StopVoice(voiceChannel);
            voiceChannel = AudioManager.PlayVoice(selectedCard.CharaData.VoiceList[rand], 1f, false);
        }

        void ExecStart()
        {
            // With waitTime set to 1 by FadeIn, the first top-scene tick only counts down to 0;
            // the second one runs the setup below.
            if (waitTime > 0)
            {
                waitTime--;
                return;
            }

            UI.GlobalMenuUi globalMenu = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
            UI.CommonMenuUi commonMenu = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();
            if (commonMenu != null)
            {
                globalMenu.HeaderMenuRoot.ShowMenu(false);

                string name = string.Empty;
                // The title text key is chosen by book type; a type that matches no case leaves
                // the title empty.
                switch (viewModel.PictureBookType)
                {
                    case EEtcPictureBookItem.Building:
                        name = ResourceManager.CommonTextTable.GetText("PictureBookBuilding");
                        break;
                    case EEtcPictureBookItem.Landmark:
                        name = ResourceManager.CommonTextTable.GetText("PictureBookDecoration");
                        break;
                    case EEtcPictureBookItem.Chara:
                        name = ResourceManager.CommonTextTable.GetText("PictureBookChara");
                        break;
                }
                commonMenu.TitleMenuRoot.SetTitle(name);
                commonMenu.TitleMenuRoot.ShowMenu(false, false);
            }

            // 背景
            UI.ShopMenuUi shopMenu = EngineSingleton<UIManager>.Instance.GetShopMenuUi();
            if (shopMenu != null)
            {
                shopMenu.BGMenuRoot.ShowMenu();
                shopMenu.BGMenuRoot.StartAnimation();
            }

            ETCMenu.PictureBookMenuRoot.ShowMenu();
            // The second argument is true only for the character book. SetupList receives the
            // SortSet chosen in Setup. Clearing the detail means no card starts out shown, so the
            // detail and voice buttons play SE_02 until a card is pressed.
            ETCMenu.PictureBookMenuRoot.SetupButton(viewModel.CanChangeLevel , (viewModel.PictureBookType == EEtcPictureBookItem.Chara));
            ETCMenu.PictureBookMenuRoot.SetupList(viewModel.BookListTable, viewModel.PictureBookType, viewModel.SortSet);
            ETCMenu.PictureBookMenuRoot.SetCardDetaile(null);

            // グローバルからのオープンアニメ
            ETCMenu.PictureBookMenuRoot.StartAnimation();

            // Help tips exist only for the building and character books, each behind its own flag;
            // the landmark book shows none.
            if (viewModel.PictureBookType == EEtcPictureBookItem.Building)
            {
                if (EngineSingleton<TutorialManager>.Instance.ShowsHelp(HelpFlags.CardDictionary))
                {
                    EngineSingleton<TutorialManager>.Instance.ShowHelp("SceneTips_Facility_Catalog", HelpFlags.CardDictionary);
                }
            } 
            else if (viewModel.PictureBookType == EEtcPictureBookItem.Chara)
            {
                if (EngineSingleton<TutorialManager>.Instance.ShowsHelp(HelpFlags.CharaDictionary))
                {
                    EngineSingleton<TutorialManager>.Instance.ShowHelp("SceneTips_Character_Catalog", HelpFlags.CharaDictionary);
                }
            }

            currentState = State.StartWait;
        }

        void ExecStartWait()
        {
            // Clicks stay consumed until the opening animation stops, because OnButtonClicked acts
            // only in Normal.
            if (ETCMenu.PictureBookMenuRoot.IsPlayingAnimation())
            {
                return;
            }
            currentState = State.Normal;
        }

        void ExecNormal()
        {
        }

        void StartSortSelect()
        {
            // Without a sort window the state stays Normal, so the sort button has no effect.
            if (sortWindow != null)
            {
                sortWindow.ShowMenu(viewModel.SortSet);
                currentState = State.SortSelect;
            }
        }

        void ExecSortSelect()
        {
            // If the sort window is missing, the state falls back to Normal so it is never stuck.
            if (sortWindow == null)
            {
                currentState = State.Normal;
                return;
            }

            if (!sortWindow.IsMenuComplete())
            {
                return;
            }

            // The state is set to Normal before the cancel and equality checks, so every finished
            // selection returns to Normal. The list is rebuilt only when a different sort set was
            // chosen.
            currentState = State.Normal;

            if (sortWindow.IsCancel())
            {
                return;
            }

            if (viewModel.SortSet == sortWindow.GetSortSet())
            {
                return;
            }

            viewModel.ChangeSortSet(sortWindow.GetSortSet());
            ETCMenu.PictureBookMenuRoot.SetupList(viewModel.BookListTable, viewModel.PictureBookType, viewModel.SortSet);
        }

        void ChangeLevelType()
        {
            viewModel.ChangeLevelType();
            ETCMenu.PictureBookMenuRoot.ChangeLevelType(viewModel.CurrentLevelType);
        }

        void StartAvatarSelectConfirm()
        {
            // The YesNo message uses the Normal window type, which ExecAvatarSelectConfirm polls.
            string message = ResourceManager.CommonTextTable.GetText("AvatarSelectDecide");
            StartMessage(message, MessageButtonType.YesNo, MessageErrorType.None);
            currentState = State.AvatarSelectConfirm;
        }

        void ExecAvatarSelectConfirm()
        {
            if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(UI.PopUpWindowType.Normal))
            {
                return;
            }

            // Any button other than Yes returns to Normal without sending a request.
            bool isYes = (EngineSingleton<UIManager>.Instance.GetPopUpWindowButtonID(UI.PopUpWindowType.Normal) == UI.EButtonID.Common_Window_Yes);
            if (isYes)
            {
                ApiPlayerAvatar();
            }
            else
            {
                currentState = State.Normal;
            }
        }

        void ApiPlayerAvatar()
        {
            // The shown card is read again at request time; if none is shown, the state moves to
            // the error state.
            var selectedCard = ETCMenu.PictureBookMenuRoot.GetCardDetaile();
            if (selectedCard == null)
            {
                currentState = State.AvatarSelectError;
                return;
            }

            var cardId = selectedCard.Id;
            PlayerAvatar apiPlayerAvatar = new PlayerAvatar(cardId);
            // If the request cannot be started, the state moves straight to AvatarSelectError.
            if (ExecWebApi(apiPlayerAvatar))
            {
                currentState = State.AvatarSelectApiWait;
            }
            else
            {
                currentState = State.AvatarSelectError;
            }
        }

        void ExecAvatarSelectApiWait()
        {
            // On success, this refreshes the player info, counts one avatar change toward missions
            // and shows a one-button notice; any other result moves to AvatarSelectError.
            if (WebApiManager.WebApi.IsSucceeded)
            {
                // viewModelのPlayerInfoを更新
                MachikoroClient.ViewModel.OnPlayerAvatarChagned();

                // ミッション更新
                MachikoroClient.ViewModel.UpdateMissionViewModel(MissionType.ChangeAvatarCount, -1, 1);

                // 更新終了通知
                string message = ResourceManager.CommonTextTable.GetText("AvatarSelected");
                StartMessage(message, MessageButtonType.OneButton, MessageErrorType.None);

                currentState = State.AvatarSelected;
            }
            else
            {
                currentState = State.AvatarSelectError;
            }
        }

        void ExecAvatarSelected()
        {
            // Once the notice has closed, the item info is refreshed before input is allowed again
            // in Normal.
            if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(UI.PopUpWindowType.Normal))
            {
                return;
            }

            ETCMenu.PictureBookMenuRoot.UpdateAllItemInfo();
            currentState = State.Normal;
        }

        void ExecAvatarSelecteError()
        {
            // The error state shows no message of its own and only returns to Normal.
            currentState = State.Normal;
        }
    }
}
