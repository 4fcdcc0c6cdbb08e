using UnityEngine;
using Machikoro;

namespace UI
{
	/// <summary>
	/// Adds nothing to its base; it exists as a distinct component type for town rows.
	/// </summary>
	public class ShopTownListButtonRoot : ShopProductListButtonRootBase
	{
		
	} // class ShopTownListButtonRoot
} // namespace UI
