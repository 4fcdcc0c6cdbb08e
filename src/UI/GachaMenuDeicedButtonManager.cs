/*
 * Fills in the draw buttons for one gacha product. Each setup method stores the view model and
 * resource manager, then returns early on null input or a missing material. It resets each button
 * with ShowBasicData before SetData and any message or info image, because ShowBasicData hides
 * both. Setup shows a single draw and, when CanUseMultiButton allows, a multi draw of
 * maxGachaDrawableCount. SetupSingleButton uses one button and can show remaining stock.
 * SetupParkingGacha fills three buttons from three product ids spaced by a configured group range,
 * each labelled with a card count from GetCardCount.
 */
using Machikoro;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class GachaMenuDeicedButtonManager : EngineBehaviour
    {
        public GachaMenuDeicedButtonRoot SingleButton;

        public GachaMenuDeicedButtonRoot MultiButton;

        public GachaMenuDeicedButtonRoot[] ButtonList;

        public GameObject MessageRoot;

        public Text MessageText;

        /// <summary>
        /// Each setup method sets this field and resourceManager before its null checks, so both
        /// hold the last inputs even when setup stopped early.
        /// </summary>
        private GachaProductViewModel viewModel;

        private GachaResourceManager resourceManager;

        public void Setup(
            GachaProductViewModel viewModel,
            GachaResourceManager resourceManager,
            int maxGachaDrawableCount)
        {
            this.resourceManager = resourceManager;
            this.viewModel = viewModel;
            if (viewModel == null || resourceManager == null)
            {
                return;
            }

            var material = resourceManager.GetMaterialData(viewModel.GachaId);
            if (material == null)
            {
                return;
            }

            if (SingleButton != null)
            {
                SingleButton.ShowBasicData();

                var gachaNum1 = 1;
                // The price text is the unit price times the draw count as a plain number. For
                // example, Num 300 gives "300".
                var price1Text = string.Empty + (viewModel.Price.Num * gachaNum1);
                SingleButton.SetData(viewModel.GachaId, gachaNum1, viewModel.Price.Type, price1Text);

                if (material.SingleInfomationImage != null)
                {
                    SingleButton.ShowInfoImage(material.SingleInfomationImage);
                }
            }

            var canUseMultiButton = CanUseMultiButton(viewModel, maxGachaDrawableCount);
            if (MultiButton != null) 
            {
                MultiButton.ShowBasicData();
                // The multi button is hidden, not left showing old data, when the product cannot
                // be drawn more than once.
                MultiButton.SetActive(canUseMultiButton);
                if (canUseMultiButton)
                {
                    // The multi draw uses the full drawable count. For example, 5 draws at Num 300
                    // give the text "1500".
                    var gachaNum5 = maxGachaDrawableCount;
                    var price5Text = string.Empty + (viewModel.Price.Num * gachaNum5);
                    MultiButton.SetData(viewModel.GachaId, gachaNum5, viewModel.Price.Type, price5Text);

                    if (material.MultiInfomationImage != null)
                    {
                        MultiButton.ShowInfoImage(material.MultiInfomationImage);
                    }
                }
            }

            // 複数ボタンの下に直接書くタイプのメッセージは
            // 今回はないはずなので消しておきます
            var isActive = false;
            // isActive is fixed to false, so MessageRoot is hidden and the text branch below does
            // not run.
            if (MessageRoot != null)
            {
                MessageRoot.SetActive(isActive);
            }
            if (isActive && MessageText != null) 
            {
                MessageText.text = string.Empty;
            }
        }

        public void SetupSingleButton(
            GachaProductViewModel viewModel,
            GachaResourceManager resourceManager,
            int maxGachaDrawableCount)
        {
            this.resourceManager = resourceManager;
            this.viewModel = viewModel;
            if (viewModel == null || resourceManager == null)
            {
                return;
            }

            var material = resourceManager.GetMaterialData(viewModel.GachaId);
            if (material == null)
            {
                return;
            }

            if (SingleButton != null)
            {
                SingleButton.ShowBasicData();

                var gachaNum = 1;

                // When the product allows only multi draws, this single button draws
                // maxGachaDrawableCount at once and its price scales to match. For example, 5
                // draws at 300 give "1500".
                if (!viewModel.IsSingleDrawEnabled
                    && viewModel.IsMultiDrawEnabled)
                {
                    gachaNum = maxGachaDrawableCount;
                }

                var priceText = string.Empty + (viewModel.Price.Num * gachaNum);
                SingleButton.SetData(viewModel.GachaId, gachaNum, viewModel.Price.Type, priceText);

                // Stock is shown only for a product with a positive StockMax that is not flagged
                // unlimited.
                if (viewModel.StockMax <= 0 || viewModel.IsStockUnlimited)
                {
                    //無在庫ガチャは表示なし
                }
                else
                {
                    // With no stock left the button is disabled, but the remaining-count message
                    // is still shown with the current Stock value.
                    var buttonIsInteractable = viewModel.Stock > 0;
                    SingleButton.SetInteractable(buttonIsInteractable);

                    var gachaStock = viewModel.Stock;
                    SingleButton.ShowMessageData(ResourceManager.CommonTextTable.GetFormatText("ShopGachaLimitCount", gachaStock));
                }

                // messageが被って見えないことがあるので
                // SingleButtonが選択できない状態ならmaterialのinfomationImageを
                // 表示しない
                if (SingleButton.ButtonInteractable() && material.SingleInfomationImage != null)
                {
                    SingleButton.ShowInfoImage(material.SingleInfomationImage);
                }
            }

            // This mode uses only the single button, so the multi button is reset and hidden.
            if (MultiButton != null)
            {
                MultiButton.ShowBasicData();
                MultiButton.SetActive(false);
            }
        }

        public void SetupParkingGacha(
            GachaProductViewModel viewModel,
            GachaResourceManager resourceManager,
            int maxGachaDrawableCount)
        {
            this.resourceManager = resourceManager;
            this.viewModel = viewModel;
            if (viewModel == null || resourceManager == null)
            {
                return;
            }

            // Parking mode needs at least three buttons and three info images, one per slot. With
            // fewer, only the two stored fields change.
            if (ButtonList == null || ButtonList.Length < 3)
            {
                return;
            }

            var material = resourceManager.GetMaterialData(viewModel.GachaId);
            if (material == null || material.ButtonInfomationImages == null || material.ButtonInfomationImages.Length < 3)
            {
                return;
            }

            var buttonInfo = material.ButtonInfomationImages[0];
            SetupParkingGachaButton(ref ButtonList[0], viewModel, buttonInfo, maxGachaDrawableCount);

            // Slots two and three are the products at GachaId plus one and two times
            // ShopParkingGachaGroupRangeNum. For example, id 100 with a range of 1000 gives 1100
            // and 2100. Each is looked up in the client view model and uses this product's
            // material images.
            var gachaID = viewModel.GachaId + MachikoroClient.GameConfig.ShopParkingGachaGroupRangeNum;

            var nextSlotViewModel = MachikoroClient.ViewModel.GetGachaProduct(gachaID);
            var buttonInfoNext = material.ButtonInfomationImages[1];
            SetupParkingGachaButton(ref ButtonList[1], nextSlotViewModel, buttonInfoNext, maxGachaDrawableCount);

            gachaID = viewModel.GachaId + MachikoroClient.GameConfig.ShopParkingGachaGroupRangeNum * 2;

            var nextNextSlotViewModel = MachikoroClient.ViewModel.GetGachaProduct(gachaID);
            var buttonInfoNextNext = material.ButtonInfomationImages[2];
            SetupParkingGachaButton(ref ButtonList[2], nextNextSlotViewModel, buttonInfoNextNext, maxGachaDrawableCount);
        }

        /// <summary>
        /// Returns true only when more than one draw is allowed and, for a product with finite
        /// stock, more than one unit remains. For example, StockMax 10 with Stock 1 gives false; an
        /// unlimited product with maxGachaDrawableCount 5 gives true.
        /// </summary>
        public bool CanUseMultiButton(
            GachaProductViewModel viewModel,
            int maxGachaDrawableCount)
        {
            if (viewModel == null)
            {
                return false;
            }

            // 無在庫ガチャの時は常に単一ボタンのみ表示
            if (viewModel.StockMax > 0 && !viewModel.IsStockUnlimited)
            {
                // 1回より多く引けない時も複数ボタンOFFにするべき
                if (viewModel.Stock <= 1)
                {
                    return false;
                }
            }

            if (maxGachaDrawableCount <= 1)
            {
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// The three parking slots all use this method. It resets the button and picks one draw, or
        /// the full count when only multi draw is enabled. It then labels the price with
        /// GetCardCount for the price's id, not with a cost. The ref parameter is the ButtonList
        /// element itself, and it is only read here.
        /// </summary>
        private void SetupParkingGachaButton(
            ref GachaMenuDeicedButtonRoot button,
            GachaProductViewModel viewModel,
            Sprite infomationImage,
            int maxGachaDrawableCount)
        {
            if (button != null)
            {
                button.ShowBasicData();

                var gachaNum1 = 1;

                if (!viewModel.IsSingleDrawEnabled
                    && viewModel.IsMultiDrawEnabled)
                {
                    gachaNum1 = maxGachaDrawableCount;
                }

                var price1Text = ResourceManager.CommonTextTable.GetFormatText(
                    "ShopGachaParkingNum", GetCardCount(viewModel.Price.Id));

                button.SetData(viewModel.GachaId, gachaNum1, viewModel.Price.Type, price1Text);

                if (infomationImage != null)
                {
                    button.ShowInfoImage(infomationImage);
                }
            }
        }

        /// <summary>
        /// Returns the number of the given card held minus its favourite cards, floored at zero.
        /// </summary>
        private int GetCardCount(int cardId)
        {
            int favoriteCount = 0;
            // Scans every card in the client view model for favourite entries with this id. The
            // count is read once before the loop.
            for (int i = 0, count = MachikoroClient.ViewModel.CardCount; i < count; i++)
            {
                var cardView = MachikoroClient.ViewModel.GetCardByIndex(i);
                if (cardView != null && cardView.Id == cardId && cardView.IsFavorite)
                {
                    favoriteCount++;
                }
            }

            // For example, 4 held with 1 favourite gives 3, and 1 held with 2 favourites gives -1,
            // which is then raised to 0.
            int spCount = MachikoroClient.ViewModel.GetCardNum(cardId) - favoriteCount;
            if (spCount <= 0)
            {
                spCount = 0;
            }

            return spCount;
        }
    }
}
