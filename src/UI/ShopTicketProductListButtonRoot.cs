using UnityEngine;
using Machikoro;

namespace UI
{
	/// <summary>
	/// Adds nothing to its base; it exists as a distinct component type for ticket rows.
	/// </summary>
	public class ShopTicketProductListButtonRoot : ShopProductListButtonRootBase
	{
		
	} // class ShopTicketProductListButtonRoot
} // namespace UI
