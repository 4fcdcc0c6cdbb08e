/*
 * Builds the flat ItemList that the item-box panel shows, from the client's misc-item data
 * filtered by ShowItemCategory. Setup stores the category and UpdateLise rebuilds the list. Groups
 * are added in a fixed order: heart, stamina, dice, gacha ticket, raid ticket, other, with All
 * adding every group. Each source item becomes an ItemBoxItemViewModel with count text, optional
 * expiry text and a usable flag. Items with no stock are left out, except a Dice entry whose
 * MiscItemId is 0.
 */
using System.Collections.Generic;
using Machikoro;
using UI;

namespace UiScene
{
    public class ItemBoxViewModel : UiSceneViewModel
    {
        /// <summary>
        /// The same list object is cleared and refilled, never replaced.
        /// </summary>
        public List<ItemBoxItemViewModel> ItemList = new List<ItemBoxItemViewModel>();

        public enum ShowItemCategory
        {
            Heart = 0,
            Stamina,
            Dice,
            GachaTicket,
            RaitTicket,
            Other,
            All
        }

        public ShowItemCategory CurrentItemCategory { get; private set; }

        public void Setup(ShowItemCategory showItemCategory)
        {
            CurrentItemCategory = showItemCategory;

            UpdateLise();
        }
        /// <summary>
        /// Clearing first keeps a refresh from appending a second copy of every entry.
        /// </summary>
        public void UpdateLise()
        {
            ItemList.Clear();

            CreateItemList(CurrentItemCategory);
        }

        /// <summary>
        /// Each group is tested on its own, so a single category adds one group and All adds them
        /// all. The order of these checks is the display order.
        /// </summary>
        private void CreateItemList(ShowItemCategory showItemCategory)
        {
            var isAllView = showItemCategory == ShowItemCategory.All;

            if (isAllView || showItemCategory == ShowItemCategory.Heart)
            {
                SetupHeartItemData();
            }
            if (isAllView || showItemCategory == ShowItemCategory.Stamina)
            {
                SetupStaminaItemData();
            }

            if (isAllView || showItemCategory == ShowItemCategory.Dice)
            {
                // サイコロは最初にデフォルトを登録
                SetupDiceData();
            }

            if (isAllView || showItemCategory == ShowItemCategory.GachaTicket)
            {
                SetupGachaTicketData();
            }
            if (isAllView || showItemCategory == ShowItemCategory.RaitTicket)
            {
                SetupRaidTicketData();
            }
            if (isAllView || showItemCategory == ShowItemCategory.Other)
            {
                SetupOtherData();
            }
        }

        /// <summary>
        /// A null list adds nothing, and null entries are skipped in SetupItemDataBase.
        /// </summary>
        private void SetupItemDataList(List<MiscItemViewModel> itemList)
        {
            if (itemList == null)
            {
                return;
            }

            for (var i = 0; i < itemList.Count; ++i)
            {
                SetupItemDataBase(itemList[i]);
            }

        }
        /// <summary>
        /// Only the four heart and stamina restore types can be used from the box; dice and tickets
        /// cannot.
        /// </summary>
        private bool CanUseItemFromType(MiscItemType type)
        {
            if (type == MiscItemType.HeartRestore ||
                type == MiscItemType.HeartFullRestore ||
                type == MiscItemType.StaminaRestore ||
                type == MiscItemType.StaminaFullRestore)
            {
                return true;
            }

            return false;
        }
        private void SetupItemDataBase(MiscItemViewModel itemViewModel)
        {
            if (itemViewModel == null)
            {
                return;
            }

            var itemData = new ItemBoxItemViewModel();

            var itemID = itemViewModel.Id;
            var itemType = itemViewModel.MiscItemType;
            var itemName = itemViewModel.Name;
            var itemNum = itemViewModel.Num;
            var costNumText = string.Empty;

            // For example, a count of 3 formats ItemDataCount with 3, while a count of 0 leaves
            // the text empty.
            if(itemNum > 0)
            {
                costNumText = ResourceManager.CommonTextTable.GetFormatText("ItemDataCount", itemNum);
            }

            // Stays null unless the item has a time limit.
            var limitText = default(string);

            if (itemViewModel.HasTimeLimit)
            {
                limitText = itemViewModel.ExprireAtText;
            }

            bool canUse = CanUseItemFromType(itemType);
            var miscItemID = itemViewModel.MiscItemId;

            // Zero or negative stock drops the entry unless it is a Dice with MiscItemId 0. A die
            // with Num 0 and MiscItemId 0 is listed with empty count text, while a gacha coupon
            // with Num 0 is skipped.
            if(itemNum <= 0)
            {
                // サイコロ専用処理.
                // 初期値は0で登録する為.
                if(itemType != MiscItemType.Dice || miscItemID != 0)
                {
                    return;
                }
            }
           
            itemData.Setup(itemID, itemType, itemName,
                itemNum, costNumText, limitText, canUse, miscItemID);

            AddItemData(itemData);
        }

        /// <summary>
        /// ハート制限解除系.
        /// </summary>
        private void SetupHeartItemData()
        {
            // Restore items are listed before full-restore items.
            var list = new List<MiscItemViewModel>();

            var list1 = MachikoroClient.ViewModel.GetMiscItem(MiscItemType.HeartRestore);
            list.AddRange(list1);

            var list2 = MachikoroClient.ViewModel.GetMiscItem(MiscItemType.HeartFullRestore);
            list.AddRange(list2);

            SetupItemDataList(list);
        }
        /// <summary>
        /// スタミナ制限解除系
        /// </summary>
        private void SetupStaminaItemData()
        {
            var list = new List<MiscItemViewModel>();

            var list1 = MachikoroClient.ViewModel.GetMiscItem(MiscItemType.StaminaRestore);
            list.AddRange(list1);

            var list2 = MachikoroClient.ViewModel.GetMiscItem(MiscItemType.StaminaFullRestore);
            list.AddRange(list2);

            SetupItemDataList(list);
        }
        private void SetupGachaTicketData()
        {
            var list = new List<MiscItemViewModel>();

            var list1 = MachikoroClient.ViewModel.GetMiscItem(MiscItemType.GachaCoupon);
            list.AddRange(list1);

            SetupItemDataList(list);
        }
        /// <summary>
        /// レイドチケット.
        /// </summary>
        private void SetupRaidTicketData()
        {
            var list = new List<MiscItemViewModel>();

            var list1 = MachikoroClient.ViewModel.GetMiscItem(MiscItemType.RaidTicket);
            list.AddRange(list1);

            SetupItemDataList(list);

        }
        /// <summary>
        /// サイコロ持ってるデータ.
        /// </summary>
        private void SetupDiceData()
        {
            // The default die from the resource database goes in first, so it is listed ahead of
            // owned dice. A null default is skipped later in SetupItemDataBase.
            var list = new List<MiscItemViewModel>();

            var default1 = ResourceManager.MiscItemDatabase.DefaultDice;
            list.Add(default1);

            var list1 = MachikoroClient.ViewModel.GetMiscItem(MiscItemType.Dice);
            list.AddRange(list1);

            SetupItemDataList(list);
        }

        private string GetItemNumTextForDice(int itemNum)
        {
            var diceNumText = ResourceManager.CommonTextTable.GetFormatText("ItemDataDiceCount", itemNum.ToString());

            return diceNumText;
        }

        private void SetupOtherData()
        {
        }

        private void AddItemData(ItemBoxItemViewModel itemData)
        {
            if (ItemList != null && itemData != null)
            {
                ItemList.Add(itemData);
            }
        }

    }
}
