/*
 * Fills one event-shop list cell from the product view model stored by the base class. It enables
 * the button and shows the sold-out overlay from IsSoldOut, shows the cached sprite, turns on only
 * the pay icon that matches the price item type, and writes the title and price.
 * RefreshProductInfo always ends with UpdateLimit. UpdateLimit decides whether a deadline balloon
 * is shown and formats its text from either the product's end time or the player's novice end
 * time.
 */
using UnityEngine;
using System;
using Machikoro;

namespace UI
{
    public class ShopEventProductListButton : ShopProductListButtonBase
    {
        public ButtonBase Button;
        public UnityEngine.UI.Image Icon;
        public UnityEngine.UI.Text TitleText;
        public UnityEngine.UI.Text PriceText;
        public UnityEngine.UI.Text LimitText;
        public GameObject LimitRoot;
        public GameObject SoldOut;
        public GameObject PayIconDiamond;
        public GameObject PayIconGold;
		public GameObject PayIconCoroTicket;

        /// <summary>
        /// 商品情報の再設定
        /// </summary>
        public override void RefreshProductInfo()
        {
            ItemType itemType = this.product.MainItem.ItemType;
            ItemType priceType = this.product.Price.Type;
            int productId = this.product.ProductId;

            if (Button != null)
            {
                // isEnable is the inverse of sold out, so after these two assignments the button
                // is interactable only for products still on sale.
                bool isEnable = !this.product.IsSoldOut;
                Button.interactable = !isEnable;
                Button.interactable = isEnable;
            }

            if (SoldOut != null)
            {
                SoldOut.SetActive(this.product.IsSoldOut);
            }

            if (Icon != null)
            {
                // assetImage was cached by SetProductInfo before this refresh was called.
                Icon.overrideSprite = assetImage;
            }

            if (PayIconDiamond != null)
            {
                PayIconDiamond.SetActive(priceType == ItemType.Diamond);
            }

            if (PayIconGold != null)
            {
                PayIconGold.SetActive(priceType == ItemType.Gold);
            }

			if (PayIconCoroTicket != null)
			{
				PayIconCoroTicket.SetActive(priceType == ItemType.Ticket);
			}

            if (TitleText != null)
            {
                TitleText.text = product.Title;
            }

            if (PriceText != null)
            {
                PriceText.text = product.PriceText;
            }

            UpdateLimit();
        }

        private void UpdateLimit()
        {
            // An EndAt above zero marks a timed product; zero or less means no deadline.
            bool hasLimit = this.product.EndAt > 0;

            // Novice-only products ignore EndAt and show a limit only while the player is in
            // novice mode, so a novice product with EndAt 0 can still show one.
            if (this.product.IsNoviceOnly)
            {
                hasLimit = MachikoroClient.ViewModel.PlayerInfo.IsNoviceMode;
            }

            if (LimitRoot != null)
            {
                // The limit balloon stays hidden on sold-out products even when a limit applies.
                LimitRoot.SetActive(hasLimit && !this.product.IsSoldOut);
            }

            // With no limit the old LimitText is left as is; only LimitRoot hides it.
            if (hasLimit && LimitText != null)
            {
                if (this.product.IsNoviceOnly)
                {
                    // The deadline comes from the player's novice end time, not from the product;
                    // both branches use the same ShopEventContentLimit format.
                    string limitDate = MachikoroClient.GetTimeShopLimitString(MachikoroClient.ViewModel.PlayerInfo.NoviceEndAt);
                    string limitFormat = ResourceManager.CommonTextTable.GetFormatText("ShopEventContentLimit", limitDate);
                    LimitText.text = limitFormat;
                }
                else
                {
                    string limitDate = MachikoroClient.GetTimeShopLimitString(this.product.EndAt);
                    string limitFormat = ResourceManager.CommonTextTable.GetFormatText("ShopEventContentLimit", limitDate);
                    LimitText.text = limitFormat;
                }
            }
        }
    }
}
