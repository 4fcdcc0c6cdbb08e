/*
 * Fills a standard shop list cell: its sprite, the obtain icon for the item type received, the pay
 * icon for the price currency, the title and the price. A positive BonusNum shows a bonus plate
 * with formatted text and plays the FlareON frame animation; otherwise FlareOFF plays. A non-empty
 * Recommendation string turns on the sale icon.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Machikoro;

namespace UI
{
    public class ShopProductListButton : ShopProductListButtonBase
    {
        public UnityEngine.UI.Image Icon;
        public UnityEngine.UI.Text TitleText;
        public UnityEngine.UI.Text PriceText;
        public UnityEngine.UI.Text BonusText;
        public GameObject ObtainDiamondIcon;
        public GameObject ObtainGoldIcon;
        public GameObject ObtainHeartIcon;
        public GameObject ObtainStaminaIcon;
        public GameObject PayIconDiamond;
        public GameObject PayIconGold;
		public GameObject PayIconCoroTicket;
        public GameObject BonusPlate;
        public GameObject SaleIcon;
        public Animator FrameAnimator;

        private static readonly int FrameAnimation_FlareON = Animator.StringToHash("FlareON");
        private static readonly int FrameAnimation_FlareOFF = Animator.StringToHash("FlareOFF");

        /// <summary>
        /// 商品情報の再設定
        /// </summary>
        public override void RefreshProductInfo()
        {
            ItemType itemType = this.product.MainItem.ItemType;
            ItemType priceType = this.product.Price.Type;
            int productId = this.product.ProductId;
            // Null and empty both count as no sale.
            bool isSale = this.product.Recommendation != null && this.product.Recommendation != string.Empty;

            if (Icon != null)
            {
                Icon.overrideSprite = assetImage;
            }

            if (ObtainDiamondIcon != null) {
                // Diamond checks use IsDiamond() rather than equality, so every item type it
                // accepts lights the diamond icon.
                ObtainDiamondIcon.SetActive(itemType.IsDiamond());
            }

            if (ObtainGoldIcon != null) {
                ObtainGoldIcon.SetActive(itemType == ItemType.Gold);
            }

            if (ObtainHeartIcon != null) {
                ObtainHeartIcon.SetActive(itemType == ItemType.Heart);
            }

            if (ObtainStaminaIcon != null) {
                ObtainStaminaIcon.SetActive(itemType == ItemType.Stamina);
            }

            if (PayIconDiamond != null) {
                PayIconDiamond.SetActive(priceType.IsDiamond());
            }

            if (PayIconGold != null) {
                PayIconGold.SetActive(priceType == ItemType.Gold);
            }

			if (PayIconCoroTicket != null)
			{
				PayIconCoroTicket.SetActive(priceType == ItemType.Ticket);
			}

            if (TitleText != null) {
                TitleText.text = product.Title;
            }

            if (PriceText != null) {
                PriceText.text = product.PriceText;
            }

            bool hasBonus = this.product.BonusNum > 0;

            if (BonusPlate != null) {
                BonusPlate.SetActive(hasBonus);
            }

            // The text is rewritten only when there is a bonus; at BonusNum 0 the old text stays
            // behind the hidden plate.
            if (hasBonus && BonusText != null) {
                BonusText.text = ResourceManager.CommonTextTable.GetFormatText("ShopItemBonus", this.product.BonusNum);
            }

            // The frame animation is played again on each refresh, so a recycled cell switches its
            // flare to match the new product.
            if (FrameAnimator != null)
            {
                if (hasBonus)
                {
                    FrameAnimator.Play(FrameAnimation_FlareON);
                }
                else
                {
                    FrameAnimator.Play(FrameAnimation_FlareOFF);
                }
            }

            // Unity's implicit bool test is false for an unassigned or destroyed object.
            if (SaleIcon)
            {
                SaleIcon.SetActive(isSale);
            }
        }
    }
}
