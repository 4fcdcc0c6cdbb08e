/*
 * Fills one ticket shop entry from its product: the icon, title, price and sold-out mark, a frame
 * chosen by ticket price, and a balloon for the sale deadline. Character products show their icon
 * in a separate character icon slot instead of the regular one. Every view field is checked for
 * null and skipped when it is not assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using Machikoro;


namespace UI
{
	public class ShopTicketProductListButton : ShopProductListButtonBase
	{
		/// <summary>
		/// Each value after None, minus one, is an index into FrameList, so FrameList holds the
		/// Copper, Silver and Gold sprites in that order.
		/// </summary>
		public enum FrameType
		{
			None = 0,
			Copper,
			Silver,
			Gold,
		}

		public Text TitleText;
		public Text PriceText;
		public Image Icon;
		public GameObject CharaIconRoot;
		public Image CharaIcon;
		public GameObject InfoButton;
		public GameObject SoldOut;
		public GameObject Balloon;
		public Text BalloonText;
		public Image FrameImage;
		public Sprite[] FrameList;

		//商品情報更新
		public override void RefreshProductInfo()
		{	
			ItemViewModel  item            = product.MainItem;
			bool           isSoldOut       = product.IsSoldOut;
			string         title           = product.Title;
			string         price           = product.PriceText;
			bool           isActive        = true;
			Sprite         icon            = ShopProductListButtonBase.GetProductIcon( product );
			bool           isChara         = product.ShopType == ShopType.TicketChara;

			if( Icon != null ){
				Icon.gameObject.SetActive( !isChara );
				// The regular icon is hidden for character products, and also when no sprite was
				// found.
				if( !isChara ){
					Icon.overrideSprite = icon;
					Icon.gameObject.SetActive( icon != null );
				}
			}
			if( CharaIconRoot != null ){
				CharaIconRoot.SetActive( isChara );
			}
			if( isChara && CharaIcon != null ){
				CharaIcon.overrideSprite = icon;
				CharaIcon.gameObject.SetActive( icon != null );
			}
			if( SoldOut != null ){
				SoldOut.SetActive(isSoldOut);
			}
			if( TitleText != null ){
				TitleText.text = title;
			}
			if( PriceText != null){
				PriceText.text = price;
			}
			if( InfoButton != null ){
				InfoButton.SetActive(isActive);
			}

			if (FrameImage != null && FrameList != null) {
				FrameType frameType = FrameType.None;
				// The thresholds are tested from highest to lowest, so the best frame the price
				// reaches wins. With thresholds of 10, 30 and 50, a price of 35 gets Silver and a
				// price of 5 gets no frame.
				if (product.Price.Num >= MachikoroClient.GameConfig.TicketShopTicketNumToTypeGold) {
					frameType = FrameType.Gold;
				}
				else if (product.Price.Num >= MachikoroClient.GameConfig.TicketShopTicketNumToTypeSilver) {
					frameType = FrameType.Silver;
				}
				else if (product.Price.Num >= MachikoroClient.GameConfig.TicketShopTicketNumToTypeCopper) {
					frameType = FrameType.Copper;
				}

				bool isFrameView = (frameType != FrameType.None);

				FrameImage.gameObject.SetActive(isFrameView);
				if (isFrameView) {
					FrameImage.overrideSprite = FrameList [(int)frameType - 1];
				}
			}

			// 販売期限の表示
			UpdateLimit();
		}

		/// <summary>
		/// 販売期限を反映
		/// </summary>
		private void UpdateLimit()
		{
			// An EndAt of zero or less means there is no deadline, so the balloon is hidden.
			bool isVisible = product.EndAt > 0;

			if (Balloon != null) {
				Balloon.SetActive(isVisible);
			}

			if (isVisible) {
				if (BalloonText != null) {
					long t = product.EndAt;
					string timeString = MachikoroClient.GetTimeShopLimitString(t);

					string value = ResourceManager.CommonTextTable.GetFormatText("ShopCoroTicketContentLimit", timeString);
					// If the formatted text comes back null, the balloon keeps its previous text.
					if (value != null) {
						BalloonText.text = value;
					}
				}
			} 
		}
			
	} // class ShopTicketProductListButton
} // namespace UI
