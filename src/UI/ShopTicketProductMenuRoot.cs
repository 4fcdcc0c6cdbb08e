/*
 * Root of the ticket shop menu, which opens on the character tab after setup. ChangeShopType keeps
 * the stored shop type, the product list and the tab highlight in step. SetTicketNum shows the
 * player's ticket count.
 */
using UnityEngine;
using Machikoro;
using UnityEngine.UI;

namespace UI
{
/// <summary>
// チケットショップ用ルート
/// </summary>
public class ShopTicketProductMenuRoot : ShopProductMenuRoot
{
	public ShopTicketProductTagList Tag;
	public Text TicketText;
		
	public override void Setup()
	{
		base.Setup();
		
		ChangeShopType( ShopType.TicketChara );
	}

	// タブ切り替えた時の挙動
	public void ChangeShopType( ShopType type )
	{
		ShopType = type;
		if( List  != null ) {
			List.UpdateList( type );
		}
		if( Tag != null ) {
			// The tab is forced so its highlight is applied even when it already matches the type.
			Tag.SetCurrentTag( type, true );
		}
	}
	// 表示しているショップタイプ取得
	public ShopType GetCurrentShopType()
	{
		if( Tag == null ){
			return ShopType.None;
		}
		return Tag.GetCurrenTag();
	}

	// チケット情報を設定
	public void SetTicketNum( int num ){
		if( TicketText != null ){
			// The count is clamped to 0 through 99999, so the label shows at most five digits.
			TicketText.text = ( Mathf.Clamp( num, 0, 99999 ) ).ToString();
		}
	}	
} // class ShopTicketProductMenuRoot
} // namespace UI
