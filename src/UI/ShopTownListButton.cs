/*
 * Fills one town deck shop entry. The product's item ID is converted to a town ID, which supplies
 * both the icon and the title from the town database. The price type decides which currency icon
 * is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using Machikoro;

namespace UI
{
/// <summary>
// 街デッキリストボタン表示用ルート 
// masterScene/tab/shop/shopMain/mainMenu/productMenu/tagTown container/townList/productList/ProducButton
/// </summary>
public class ShopTownListButton :  ShopProductListButtonBase
{
	public Text TitleText;
	public Text PriceText;
	public Image Icon;
	public GameObject PayIconDiamond;
	public GameObject PayIconGold;
	public GameObject PayIconCoroTicket;
	public GameObject SoldOutListIcon;

	//商品情報更新
	public override void RefreshProductInfo()
	{
		// 情報を反映させます
		int fid = product.MainItem.ItemId;
		// This is the same conversion ShopTownList uses when deciding which products to list.
		int town_id = FlagTypeUtils.FlagIdToId( FlagType.TownBg, fid );
		Sprite icon = ResourceManager.GetDeckBgIcon( town_id );
		TownBaseData data = ResourceManager.TownBaseDatabase.GetTownBaseData( town_id );
		string title = data.Name;
		string price = product.PriceText;
		bool isSoldOut = product.IsSoldOut;

		// For Diamond, Gold and Ticket prices exactly one currency icon is active, and for Money
		// none is. Any other price type leaves the icons as they were.
		switch( product.Price.Type ) {
		case ItemType.Money:
			PayIconDiamond.SetActive(false);
			PayIconGold.SetActive(false);
			PayIconCoroTicket.SetActive(false);
			break;
		case ItemType.Diamond:
			PayIconDiamond.SetActive(true);
			PayIconGold.SetActive(false);
			PayIconCoroTicket.SetActive(false);
			break;
		case ItemType.Gold:
			PayIconDiamond.SetActive(false);
			PayIconGold.SetActive(true);
			PayIconCoroTicket.SetActive(false);
			break;
		case ItemType.Ticket:
			PayIconDiamond.SetActive(false);
			PayIconGold.SetActive(false);
			PayIconCoroTicket.SetActive(true);
			break;
		}
		if( TitleText != null ){
			TitleText.text = title;
		}
		if( PriceText != null){
			PriceText.text = product.PriceText;
		}
		if( Icon != null ){
			Icon.overrideSprite = icon;
			// The sold-out mark is updated only when an icon image is assigned.
			SetSoldOutExec(isSoldOut);
		}
	}
		
    /// <summary>
    // 売り切れ情報をアイコンに反映
    /// </summary>
    private void SetSoldOutExec( bool isSoldOut )
    {
        // 売り切れアイコンのオンオフ
        if (SoldOutListIcon != null) { SoldOutListIcon.SetActive(isSoldOut); }
    }
} // class ShopTownListButton
} // namespace UI
