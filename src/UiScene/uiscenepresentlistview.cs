/*
 * Shows a list of items with a name and amount for each, and closes on a window button while
 * recording which one was pressed. The caller passes a callback to
 * UiScenePresentListViewModel.Setup that fills the item list. CreateList turns each ItemViewModel
 * into a PresentListViewModel using the card, misc item, flag and title databases or the common
 * text table. UiScenePresentListView shows that list in the home menu's present list root and
 * routes taps on entries to the card detail popup or to the title or item detail scenes.
 */
using System;
using System.Collections.Generic;
using UI;
using Machikoro;

namespace UiScene
{
    /// <summary>
    /// One display row holding the source item and its resolved name and amount text; either string
    /// stays null when the item type has no case or its data is not found.
    /// </summary>
    public class PresentListViewModel
    {
        public ItemViewModel Item;
        public string ItemName;
        public string ItemNum;
    }

    public class UiScenePresentListViewModel : UiSceneViewModel
    {
        private List<ItemViewModel> itemList = new List<ItemViewModel>();
        private List<PresentListViewModel> presentList = new List<PresentListViewModel>();

        public UiScenePresentListViewModel() : base() { }

        /// <summary>
        /// Takes the list by ref, so a callback may fill the given list or replace it with another
        /// list object.
        /// </summary>
        public delegate void ListUpdateCallBack(ref List<ItemViewModel> list);

        public List<PresentListViewModel> PresentList { get { return presentList; } }
        public PresentListType ListType { get; private set; }
        public string InfomationText { get; private set; }

        /// <summary>
        /// DropList shows two buttons; every other list type shows one.
        /// </summary>
        public int ViewButtonNum { get { return (ListType == PresentListType.DropList ? 2 : 1); } }

        /// <summary>
        /// Reset to Common_Window_Ok by each Setup and replaced by whichever Yes, Ok or Cancel
        /// button the view handles when it closes.
        /// </summary>
        public EButtonID SelectButtonID { get; private set; }

        public void SetSelectButtonID(EButtonID id) { SelectButtonID = id; }

        public void Setup(PresentListType type, string info, ListUpdateCallBack callBack)
        {
            ListType = type;
            InfomationText = info;
            SelectButtonID = EButtonID.Common_Window_Ok;

            // Without a callback, itemList and presentList keep whatever an earlier Setup left in
            // them.
            if (callBack != null)
            {
                callBack(ref itemList);
                CreateList();
            }
        }

        /// <summary>
        /// Rebuilds presentList with one row per item in the same order; every item gets a row even
        /// when its name could not be resolved.
        /// </summary>
        private void CreateList()
        {
            presentList.Clear();

            for (int i = 0; i < itemList.Count; i++)
            {
                PresentListViewModel viewModel = new PresentListViewModel();
                viewModel.Item = itemList[i];

                switch (itemList[i].ItemType)
                {
                    case ItemType.Card:
                        CardData cardData = ResourceManager.CardDatabase.GetCardData(itemList[i].ItemId);
                        if (cardData != null)
                        {
                            viewModel.ItemName = cardData.FullName;
                            // Amount strings come from a per-type format text, with the count as
                            // its only argument.
                            viewModel.ItemNum = ResourceManager.CommonTextTable.GetFormatText("PriceCount_Card", new object[] { itemList[i].ItemNum });
                        }
                        break;
                    case ItemType.Item:
                        MiscItemData itemData = ResourceManager.MiscItemDatabase.GetData(itemList[i].ItemId);
                        if (itemData != null)
                        {
                            viewModel.ItemName = itemData.Name;
                            viewModel.ItemNum = ResourceManager.CommonTextTable.GetFormatText("PriceCount_Item", new object[] { itemList[i].ItemNum });
                        }
                        break;
                    case ItemType.Flag:
                        int flagId = itemList[i].ItemId;
                        // flagData is null-checked like the other lookups.
                        FlagData flagData = ResourceManager.FlagDatabase.GetData(flagId);
                        PlayerTitleData titleData = null;
                        if (flagData != null)
                        {
                            // Flag ids map to title ids through the flag's type; a missing flag or
                            // title leaves the row's name null.
                            int titleId = FlagTypeUtils.FlagIdToId(flagData.Type, flagId);
                            titleData = ResourceManager.PlayerTitleDatabase.GetPlayerTitleData(titleId);
                        }

                        if (titleData != null)
                        {
                            viewModel.ItemName = titleData.Name;
                            // Titles carry no amount, so ItemNum is null for them.
                            viewModel.ItemNum = null;
                        }
                        break;
                    case ItemType.ItemSet:
                        // Item sets get a name built from the id and a plain number, with no text
                        // lookup.
                        viewModel.ItemName = "itemSet_" + itemList[i].ItemId.ToString();
                        viewModel.ItemNum = itemList[i].ItemNum.ToString();
                        break;
                    case ItemType.Gold:
                        viewModel.ItemName = ResourceManager.CommonTextTable.GetText("PriceTypeGold");
                        viewModel.ItemNum = ResourceManager.CommonTextTable.GetFormatText("PriceCount_Gold", new object[] { itemList[i].ItemNum });
                        break;
                    case ItemType.Ticket:
                        viewModel.ItemName = ResourceManager.CommonTextTable.GetText("PriceTypeKoroTicket");
                        viewModel.ItemNum = ResourceManager.CommonTextTable.GetFormatText("PriceCount_Ticket", new object[] { itemList[i].ItemNum });
                        break;
                    case ItemType.Diamond:
                    // Both diamond types share one name and one format text.
                    case ItemType.DiamondCharge:
                        viewModel.ItemName = ResourceManager.CommonTextTable.GetText("PriceTypeDiamond");
                        viewModel.ItemNum = ResourceManager.CommonTextTable.GetFormatText("PriceCount_Diamond", new object[] { itemList[i].ItemNum });
                        break;
                    case ItemType.Stamina:
                        viewModel.ItemName = ResourceManager.CommonTextTable.GetText("CommonTextStamina");
                        viewModel.ItemNum = ResourceManager.CommonTextTable.GetFormatText("PriceCount_Stamina", new object[] { itemList[i].ItemNum });
                        break;
                    case ItemType.Heart:
                        viewModel.ItemName = ResourceManager.CommonTextTable.GetText("CommonTextHeart");
                        viewModel.ItemNum = ResourceManager.CommonTextTable.GetFormatText("PriceCount_Heart", new object[] { itemList[i].ItemNum });
                        break;
                    case ItemType.Passport:
                        viewModel.ItemName = ResourceManager.CommonTextTable.GetText("PriceTypePassport");
                        viewModel.ItemNum = ResourceManager.CommonTextTable.GetFormatText("PriceCount_Passport", new object[] { itemList[i].ItemNum });
                        break;
                }

                presentList.Add(viewModel);
            }
        }
    }

    public class UiScenePresentListView : HomeMenuWithBgViewBase
    {
        private UiScenePresentListViewModel viewModel;
        /// <summary>
        /// Home menu UI whose PresentListMenuRoot shows the list.
        /// </summary>
        private HomeMenuUi homeMenuTop;
        
        public UiScenePresentListView() : base() { }

        protected override bool Init(bool isFirstFrame)
        {
            viewModel = GetViewModel<UiScenePresentListViewModel>();
            homeMenuTop = EngineSingleton<UIManager>.Instance.GetHomeMenuUi();
            return true;
        }

        protected override bool FadeIn(bool isFirstFrame)
        {
            if (homeMenuTop.PresentListMenuRoot != null)
            {
                // The button count and info text are applied before ShowMenu fills the rows.
                homeMenuTop.PresentListMenuRoot.Setup(viewModel.ViewButtonNum, viewModel.InfomationText);
                homeMenuTop.PresentListMenuRoot.ShowMenu(viewModel.PresentList);
            }
            return true;
        }

        protected override void OnTopSceneChanged(bool isTopScene)
        {
        }

        protected override void Tick(bool isFirstFrame)
        {
            // Unlike the title select view, base.Tick is also skipped while another scene is on
            // top.
            if (!IsTopScene)
            {
                return;
            }

            base.Tick(isFirstFrame);
        }

        protected override bool FadeOut(bool isFirstFrame)
        {
            if ((homeMenuTop != null) && (homeMenuTop.PresentListMenuRoot != null))
            {
                homeMenuTop.PresentListMenuRoot.HideMenu();
            }
            // Returns true at once, without waiting for the hide to finish.
            return true;
        }

        public override void Uninit()
        {
            if ((homeMenuTop != null) && (homeMenuTop.PresentListMenuRoot != null))
            {
                homeMenuTop.PresentListMenuRoot.HideMenu();
            }
        }

        public override bool OnButtonClicked(ButtonBase buttonPressed)
        {
            CardDetailPopup detail = EngineSingleton<UIManager>.Instance.GetBuildingWindow();
            // While the card detail popup reports IsMenuComplete as false, every click goes
            // unhandled, base handling included, so list buttons behind it do nothing.
            if (detail != null && !detail.IsMenuComplete)
            {
                return false;
            }

            if (base.OnButtonClicked(buttonPressed))
            {
                return true;
            }

            switch (buttonPressed.ButtonID)
            {
                case EButtonID.Common_Window_Yes:
                case EButtonID.Common_Window_Ok:
                case EButtonID.Common_Window_Cancel:
                    // The pressed button is stored before OnBack, so SelectButtonID tells which
                    // button closed the list.
                    viewModel.SetSelectButtonID(buttonPressed.ButtonID);
                    OnBack();
                    return true;

                case EButtonID.Building_Type:
                    // The popup opens first and then gets the card from the tapped
                    // BuildingListButton; a button without one leaves the popup open with no card
                    // set.
                    if (detail != null)
                    {
                        detail.ShowMenu(CardDetailBase.SoundMode.Anytime);

                        BuildingListButton listButton = buttonPressed.GetComponent<BuildingListButton>();
                        if (listButton != null)
                        {
                            detail.SetCard(listButton.GetCard(), false);
                        }
                    }
                    return true;

                case EButtonID.Mission_ItemIcon:
                    MissionListReward itemReward = buttonPressed.GetComponent<MissionListReward>();
                    if (itemReward != null)
                    {
                        // Flag rewards open the title detail window and Item rewards the item
                        // detail window; other reward types, and buttons without a
                        // MissionListReward, are consumed with no action.
                        if (itemReward.ItemType == Machikoro.ItemType.Flag)
                        {
                            AudioManager.PlaySystemSound(3, 1f, false);

                            int titleId = itemReward.TitleId;

                            // The detail view model is set up before CreateScene, so the new
                            // scene's FadeIn can read the title id; this scene's id is passed in
                            // as well.
                            PlayerTitleDetailWindowViewModel vm = GetViewModel<PlayerTitleDetailWindowViewModel>(GetSceneId(UiSceneId.PlayerTitleDetailWindow));
                            vm.Setup(titleId);

                            EngineSingleton<UiSceneManager>.Instance.CreateScene(GetSceneId(UiSceneId.PlayerTitleDetailWindow), this.SceneId, false);

                        }
                        else if (itemReward.ItemType == Machikoro.ItemType.Item)
                        {
                            AudioManager.PlaySystemSound(3, 1f, false);

                            UiSceneItemDetaileWindowViewModel vm = GetViewModel<UiSceneItemDetaileWindowViewModel>(GetSceneId(UiSceneId.ItemDetaileWindow)); 
                            vm.Setup(itemReward.ItemId, itemReward.ItemNum);

                            EngineSingleton<UiSceneManager>.Instance.CreateScene(GetSceneId(UiSceneId.ItemDetaileWindow), this.SceneId, false);
                        }
                    }
                    return true;

                default:
                    return false;
            }
        }

        public override bool OnButtonHeld(ButtonBase buttonPressed)
        {
            // Held presses are never handled by this view.
            return false;
        }

    }
}
