/*
 * Holds the ticket shop's tab order and its header button flags. Setup starts on the first tab's
 * type, passes the full tab list to the base Setup and sets both flags to true.
 */
using System.Collections.Generic;
using UiScene;
using Machikoro;

namespace UiScene
{
	public class ShopMenuTicketViewModel : ShopMenuViewModel
	{
		/// <summary>
		/// ShopMenuTicketView maps its tab buttons onto these indexes, so reordering the list
		/// changes which tab shows which shop type.
		/// </summary>
		public static List<ShopType> TabShopTypes = new List<ShopType>(){ 
			ShopType.TicketChara,
			ShopType.TicketCard,
			ShopType.TicketDeco,
			ShopType.TicketDice,
		};
		public bool IsHomeButtonEnabled { get; private set; }
		public bool IsBackButtonEnabled { get; private set; }
		public override void Setup(int prevSceneId)
		{
			Setup(prevSceneId, TabShopTypes[0], TabShopTypes);
			IsBackButtonEnabled = true;
			IsHomeButtonEnabled = true;
		}
	}
}
