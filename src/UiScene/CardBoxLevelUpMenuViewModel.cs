/*
 * Works out what the card box extension screen shows. It takes the first product in the card box
 * size shop that is not sold out. If that product's main item is a card box size item, it reads
 * the extension amount and price from it. Setup simply calls UpdateBoxData.
 */
using System.Linq;
using Machikoro;

namespace UiScene
{
	public class CardBoxLevelUpMenuViewModel : UiSceneViewModel
	{
		public CardBoxLevelUpMenuViewModel()
		{
		}

		public bool CanExtendBox { get; private set; }
		public int CurrentBoxSize { get; private set; }
		public int NextBoxSize { get; private set; }
		public PriceInfo Price { get; private set; }
		public int ExtensionSize { get; private set; }

		public void Setup()
		{
			this.UpdateBoxData();
		}

		public void UpdateBoxData()
		{
			var shops = MachikoroClient.ViewModel.GetShopProducts( ShopType.CardBoxSize );
			// The null-conditional makes a missing product list behave like an empty one: shop
			// stays null and no extension is offered.
			var shop = shops?.FirstOrDefault( a => !a.IsSoldOut );
			bool canExtend = false;
			int extensionSize = 0;
			PriceInfo price = null;

			if ( shop != null)
			{
				if ( shop.MainItem.ItemType == ItemType.CardBoxSize )
				{
					canExtend = true;
					extensionSize = shop.MainItem.ItemNum;
					price = shop.Price;
				}
			}

			this.ExtensionSize = extensionSize;
			this.CanExtendBox = canExtend;
			this.CurrentBoxSize = MachikoroClient.ViewModel.MaxCardCount;
			// With no usable product the extension is 0, so NextBoxSize equals CurrentBoxSize; for
			// example, a current size of 100 with an item count of 20 gives 120.
			this.NextBoxSize = this.CurrentBoxSize + extensionSize;
			this.Price = price;
		}
	}
}
