/*
 * Keeps a ticket product in the shop list only when a product icon can be found for it.
 */
using UnityEngine;
using Machikoro;

namespace UI
{
	public class ShopTicketProductList : ShopProductList
	{
		// 表示可能か
		protected override bool CanAddData( ShopProductViewModel product )
		{
			return ShopProductListButtonBase.GetProductIcon( product ) != null;
		}				

	} // class ShopTicketProductList
} // namespace UI
