/*
 * Shop scene for adding towns, paid with diamonds or gold. Setup points the shop root at the town
 * menu. The header is hidden each time the scene returns to the top. A purchase shows a result
 * message with the count and refreshes the player status.
 */
using UI;

namespace UiScene
{
	public class ShopMenuTownView : ShopMenuView
	{
		/// <summary>
		/// The base OnTopSceneChanged is not called; the only action here is hiding the header.
		/// </summary>
		protected override void OnTopSceneChanged(bool isTopScene)
		{
			if(isTopScene)
			{
				var globalMenu = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
				if (globalMenu != null)
				{
					globalMenu.HeaderMenuRoot.HideMenu();
				}
			}
		}
		protected override void Setup()
		{
			string title = "AddTown";
			
			ShopMenuRoot = ShopMenu.TownMenuRoot;
			ShopMenuRoot.ShopType = viewModel.ShopType;
			ShopMenuRoot.TitleText = ResourceManager.CommonTextTable.GetText(title);
		}
		protected override void ShowTutorialHelpMessage()
		{
			var helpFlag = Machikoro.HelpFlags.TownAddTop;
			var helpTextKey = "SceneTips_Shop_Deck";
			
			ShowTutorialHelpMessage( helpFlag, helpTextKey );
		}
		protected override bool ConfirmPurchase(Machikoro.ShopProductViewModel product)
		{
			var message = "";
			var priceType = product.Price.Type;
			// The price type picks the confirmation text, and any type other than diamonds or gold
			// returns false without a dialog.
			switch (priceType)
			{
			case Machikoro.ItemType.Diamond:
				message = "ShopBayTownToDiamond";
				break;
			case Machikoro.ItemType.Gold:
				message = "ShopBayTownToGold";
				break;
			default:
				return false;
			}
			ConfirmPurchase(message, product.PriceText, product.TotalNum);
			return true;
		}
		protected override void ShowPurchaseMessage(Machikoro.ShopProductViewModel product)
		{
			string message = "ShopBayTownResult";
			var totalNum = product.TotalNum;
			string messageText = ResourceManager.CommonTextTable.GetFormatText(message, totalNum);
			StartMessage(messageText, UiSceneView.MessageButtonType.OneButton,UiSceneView.MessageErrorType.None);
			AudioManager.PlaySystemSound((int)Sound.SeId.SE_24, 1f );
			// The player status is refreshed after the result message has been started.
			EngineSingleton <Machikoro.MachikoroClient>.Instance.RefreshPlayerStatus();
		}
	}
}
