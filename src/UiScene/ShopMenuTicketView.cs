/*
 * Ticket exchange shop with four tabs, each mapped to a shop type through
 * ShopMenuTicketViewModel.TabShopTypes. Setup binds the ticket product menu root and the ticket
 * view model and shows the player's ticket count, which is refreshed each time the scene returns
 * to the top. A tab button switches the menu root and the view model's shop type, reloads the
 * products and shows that tab's tips. An info button looks the product up by ID and opens either a
 * card detail window or a dice window scene. FadeIn hides the town, and FadeOut hides the header
 * and title menus and shows the town again.
 */
using Machikoro;
using UI;
using UnityEngine;

namespace UiScene
{
	/// <summary>
	/// コロ子ショップ
	/// </summary>
	public class ShopMenuTicketView : ShopMenuView
	{
		/// <summary>
		/// The same object as ShopMenuRoot, cast once in Setup so that ticket-specific calls need
		/// no cast.
		/// </summary>
		private ShopTicketProductMenuRoot TicketProductMenuRoot;
		private ShopMenuTicketViewModel TicketShopViewModel;

		protected override void Setup()
		{
			PrevSceneId = viewModel.PrevSceneId;
			var title = "TicketExchange";
			ShopMenuRoot = ShopMenu.CoroTicketMenuRoot;
			ShopMenuRoot.ShopType = viewModel.ShopType;
			ShopMenuRoot.TitleText = ResourceManager.CommonTextTable.GetText(title);
			
			// This cast throws if the coro ticket root is not a ShopTicketProductMenuRoot, and the
			// rest of the class relies on it.
			TicketProductMenuRoot = (ShopTicketProductMenuRoot)ShopMenuRoot;
			TicketShopViewModel = GetViewModel<ShopMenuTicketViewModel>();
			UpdateCoroTicket();
		}

		protected override void ShowProductList()
		{
			base.ShowProductList();
			var globalUi = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
			var commonUi = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();
			// When the common menu UI is present, the title is set to the ticket exchange text,
			// and the header and player icon are hidden.
			if (commonUi != null)
			{
				commonUi.TitleMenuRoot.SetTitle(ResourceManager.CommonTextTable.GetText("TicketExchange"));
				commonUi.TitleMenuRoot.ShowMenu(false,false);
				globalUi.HeaderMenuRoot.ShowMenu(false);
				globalUi.PlayerStatus.SetVisiblePlayerIcon(false);
			}
			var isOpened = ShopMenuRoot.IsOpened;

			// The menu root is switched to the current shop type only while it is not yet open, so
			// showing the list again keeps the tab that is already on screen.
			if( isOpened == false )
			{
				TicketProductMenuRoot.ChangeShopType(viewModel.ShopType);
			}
		}

		protected override void ShowTutorialHelpMessage ()
		{
			var helpFlag = Machikoro.HelpFlags.TicketAvatarTop;
			var helpTextKey = "SceneTips_KoroShop_Top";
			
			ShowTutorialHelpMessage( helpFlag, helpTextKey );
		}

		protected override bool ConfirmPurchase(Machikoro.ShopProductViewModel product)
		{
			var message = "";
			var priceType = product.Price.Type;
			switch (priceType)
			{
			case Machikoro.ItemType.Ticket:
				message = "ShopBayCoroTicketItem";
				break;
			default:
				return false;
			}
			// Only ticket prices are confirmed, and the product title fills the confirmation text
			// in place of a count.
			ConfirmPurchase(message, product.PriceText, product.Title);
			return true;
		}

		protected override void ShowPurchaseMessage(Machikoro.ShopProductViewModel product)
		{
			string message = "ShopBayCoroTicketItemResult";
			string itemName = product.Title;
			string messageText = ResourceManager.CommonTextTable.GetFormatText(message, itemName);
			StartMessage(messageText, UiSceneView.MessageButtonType.OneButton, UiSceneView.MessageErrorType.None);
			AudioManager.PlaySystemSound((int)Sound.SeId.SE_24, 1f );
		}

		/// <summary>
		/// The base OnTopSceneChanged is not called here; returning to the top only sets the header
		/// and refreshes the ticket count.
		/// </summary>
		protected override void OnTopSceneChanged(bool isTopScene)
		{
			if (isTopScene)
			{
				ShowBackButton();
				UpdateCoroTicket();
			}
		}

		void ShowBackButton()
		{
			var globalUi = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
			if (globalUi == null)
			{
				return;
			}
			// IsHomeButtonEnabled is true after the view model's Setup, and in that case ShowMenu
			// receives its negation, false; otherwise the header is hidden.
			if (TicketShopViewModel.IsHomeButtonEnabled)
			{
				globalUi.HeaderMenuRoot.ShowMenu(!this.TicketShopViewModel.IsHomeButtonEnabled);
			}
			else
			{
				globalUi.HeaderMenuRoot.HideMenu();
			}
		}

		protected override bool FadeIn (bool isFirstFrame)
		{
			if (isFirstFrame)
			{
				// The town is hidden on the first fade-in frame and shown again on the first
				// fade-out frame.
				HideTown();
			}

			return base.FadeIn(isFirstFrame);
		}
		protected override bool FadeOut(bool isFirstFrame)
		{
			if (isFirstFrame)
			{
				var globalUi = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
				if (globalUi != null)
				{
					globalUi.HeaderMenuRoot.HideMenu();
				}
				var commonUi = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();
				if (commonUi != null)
				{
					commonUi.TitleMenuRoot.HideMenu(false);
				}
				ShowTown();
			}
			return base.FadeOut(isFirstFrame);
		}

		public override bool OnButtonClicked(ButtonBase buttonPressed)
		{
			if (base.OnButtonClicked(buttonPressed))
			{
				return true;
			}
			switch (buttonPressed.ButtonID)
			{
			case EButtonID.Shop_ContentItem:
				OnPressedProduct(buttonPressed);
				return true;
			case EButtonID.Shop_Tab_Decoration:
			case EButtonID.Shop_Tab_Facility:
			case EButtonID.Shop_Tab_Avatar:
			case EButtonID.Shop_Tab_Dice:
				OnTabChanged(buttonPressed);
				return true;
			case EButtonID.Shop_ItemInfo:
				OnDetailInfo(buttonPressed);
				return true;
			}
			return false;
		}
		private void OnTabChanged(ButtonBase buttonPressed)
		{
			// The tab indexes follow the TabShopTypes order: Avatar 0, Facility 1, Decoration 2,
			// Dice 3. Only these four IDs reach here from OnButtonClicked; any other ID would keep
			// index 0, HelpFlags.None and a null key.
			var tabIndex = 0;
			var shopType = ShopType.None;
			Machikoro.HelpFlags helpFlag = HelpFlags.None;
			string helpTextKey = null;
			switch (buttonPressed.ButtonID)
			{
			case EButtonID.Shop_Tab_Avatar:
				tabIndex = 0;
				helpFlag = HelpFlags.TicketAvatarTop;
				helpTextKey = "SceneTips_KoroShop_Top";
				break;
			case EButtonID.Shop_Tab_Facility:
				tabIndex = 1;
				helpFlag = HelpFlags.TicketCardTop;
				helpTextKey = "SceneTips_KoroShop_Facility";
				break;
			case EButtonID.Shop_Tab_Decoration:
				tabIndex = 2;
				helpFlag = HelpFlags.TicketDecorationTop;
				helpTextKey = "SceneTips_KoroShop_Decoration";
				break;
			case EButtonID.Shop_Tab_Dice:
				tabIndex = 3;
				helpFlag = HelpFlags.TicketDiceTop;
				helpTextKey = "SceneTips_KoroShop_Dice";
				break;
			default:
				
				break;
			}
			// For example, the Dice tab gives index 3, so TabShopTypes[3] is TicketDice.
			shopType = ShopMenuTicketViewModel.TabShopTypes[tabIndex];

			AudioManager.PlaySystemSound(
				(int)Sound.SeId.SE_01 ,
				1f );
			// The menu root and the view model are switched together before the products are
			// reloaded, so the reloaded list matches the tab shown.
			TicketProductMenuRoot.ChangeShopType(shopType);
			viewModel.ShopType = shopType;
			viewModel.UpdateShopProducts();

			ShowTutorialHelpMessage(helpFlag, helpTextKey);
		}
		private void OnDetailInfo(ButtonBase buttonPressed)
		{
			// The product ID comes from the ShopProductListButtonBase in the pressed button's
			// parents, and the method returns early if that component or the product is missing.
			var productList = buttonPressed.GetComponentInParent<ShopProductListButtonBase>();
			if (productList == null) { return; }
			var productId = productList.ProuctId;
			var info = GetProductViewModelFromId(productId);
			if (info == null) { return; }
			var itemType = info.MainItem.ItemType;
			var itemId = info.MainItem.ItemId;
			var itemNum = info.MainItem.ItemNum;
			
			// Card items open the building detail window. Item entries open the dice scene only
			// when their misc type is Dice, and every other type does nothing.
			if (itemType.IsCardType())
			{
				OpenCardDetaile(itemId);
			}
			else if (itemType == ItemType.Item)
			{	
				var itemData = ResourceManager.MiscItemDatabase.GetData(itemId);
				switch (itemData.MiscItemType)
				{
				case MiscItemType.Dice:
					OpenDiceDetaile(itemData.SubItemOption, itemNum);
					break;
				}
			}
		}
		private void UpdateCoroTicket()
		{
			var playerInfo = MachikoroClient.ViewModel.PlayerInfo;
			// Nothing is updated while the player info is null.
			if (playerInfo == null) { return; }
			var ticket = playerInfo.Ticket;
			TicketProductMenuRoot.SetTicketNum(ticket);
			
		}
		/// <summary>
		/// Linear search over the current product list that returns the first product with a
		/// matching ID, or null if none matches.
		/// </summary>
		private ShopProductViewModel GetProductViewModelFromId(int productId)
		{
			var len = this.viewModel.ShopProducts.Count;
			for (int i = 0; i < len; i++)
			{
				if (this.viewModel.ShopProducts[i].ProductId == productId)
				{
					return this.viewModel.ShopProducts[i];
				}
			}
			return null;

		}
		private void OpenCardDetaile(int cardId)
		{
			var detailWindow = EngineSingleton<UIManager>.Instance.GetBuildingWindow();
			// The card model is built with only card_id set and then wrapped for the detail
			// window.
			var cardViewModel = new Machikoro.CardViewModel(new Machikoro.Model.CardModel(){card_id = cardId });
			if (cardViewModel != null && detailWindow != null)
			{
				detailWindow.ShowMenu(CardDetailBase.SoundMode.Anytime);
				detailWindow.SetCard(cardViewModel, false);
			}
		}
		private void OpenDiceDetaile(int diceId, int diceNum)
		{
			AudioManager.PlaySystemSound((int)Sound.SeId.SE_01 , 1f );
			var diceData = ResourceManager.DiceDatabase.GetDiceData(diceId);
			var dispNum = diceNum;
			const int sceneId = 25;
			// The dice window scene's view model gets the dice data and count before the scene is
			// created as a child of this one.
			var diceWindowviewModel = EngineSingleton<UiSceneManager>.Instance.GetViewModel<UiSceneDiceWindowViewModel>(sceneId);
			diceWindowviewModel.Setup(diceData, dispNum);
			EngineSingleton<UiSceneManager>.Instance.CreateScene(sceneId, this.SceneId, false );
		}
		private void OpenAvatarDetaile(int avatarId)
		{
		}
	}
}
