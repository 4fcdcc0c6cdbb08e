/*
 * Maps the ticket shop's four tab buttons to shop types in both directions. GetCurrenTag reads the
 * ID of the selected button, and SetCurrentTag selects the tab for a given type. A missing group,
 * no selection or an unknown ID gives ShopType.None.
 */
using UnityEngine;
using Machikoro;

namespace UI
{
/// <summary>
// コロチケットショップのタブリストみたいなの
/// </summary>
public class ShopTicketProductTagList : EngineBehaviour 
{
	public SelectButtonGroup ButtonGroup;
	public ButtonBase TagDecoration;
	public ButtonBase TagFacility;
	public ButtonBase TagAvatar;
	public ButtonBase TagDice;

	// 現在のタブを取得
	public ShopType GetCurrenTag()
	{
		if( ButtonGroup == null){
			return ShopType.None;
		}
		ButtonBase button = ButtonGroup.GetSelectedButton();
		if( button == null ){
			return ShopType.None;
		}
		switch( button.ButtonID ) {
		case EButtonID.Shop_Tab_Decoration:
			return ShopType.TicketDeco;
		case EButtonID.Shop_Tab_Facility:
			return ShopType.TicketCard;
		case EButtonID.Shop_Tab_Avatar:
			return ShopType.TicketChara;
		case EButtonID.Shop_Tab_Dice:
			return ShopType.TicketDice;
		}
		return ShopType.None;
	}
		
	// 指定したショップタイプのタブを選択
	public void SetCurrentTag( ShopType tagShopType, bool isForce = false )
	{
		ShopType current = GetCurrenTag();
		// Without isForce, asking for the tab that is already current does nothing. An unmapped
		// type also changes nothing, because target stays null.
		if( !isForce && current == tagShopType ) {
			return;
		}

		ButtonBase target = null;
		switch( tagShopType ) {
		case ShopType.TicketDeco:
			target = TagDecoration;
			break;
		case ShopType.TicketCard:
			target = TagFacility;
			break;
		case ShopType.TicketChara:
			target = TagAvatar;
			break;
		case ShopType.TicketDice:
			target = TagDice;
			break;
		}
		if( target != null ) {
			// Moving the tab to the last sibling draws it above its neighbours before it is marked
			// selected.
			target.transform.SetAsLastSibling();
			target.SetSelected(true, false, false);
		}
	}	
} // class ShopTicketProductTagList
} // namespace UI
