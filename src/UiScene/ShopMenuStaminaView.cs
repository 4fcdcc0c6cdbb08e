/*
 * Shop scene for buying stamina with diamonds, built on ShopMenuView. Setup points the shop root
 * at the heart menu and sets the window background. ConfirmPurchase accepts only diamond prices.
 * ShowPurchaseMessage shows the result, refreshes the player status and plays a stamina gain
 * effect.
 */
using UI;

namespace UiScene
{
	public class ShopMenuStaminaView : ShopMenuView
	{
		protected override void OnTopSceneChanged(bool isTopScene)
		{
			base.OnTopSceneChanged(isTopScene);
			if (isTopScene)
			{
				// The window background is shown only while the common card list window is open,
				// and this is checked again each time the scene returns to the top.
				ShowBG();
			}
		}

		protected override void Setup()
		{
			string title = "StaminaBuy";
			
			ShopMenuRoot = CommonMenu.HeartMenuRoot;
			ShopMenuRoot.ShopType = viewModel.ShopType;
			ShopMenuRoot.TitleText = ResourceManager.CommonTextTable.GetText(title);
			ShowBG();
		}

		protected override void ShowTutorialHelpMessage ()
		{
			var helpFlag = Machikoro.HelpFlags.ShopStamina;
			var helpTextKey = "SceneTips_Shop_Stamina";
			
			ShowTutorialHelpMessage( helpFlag, helpTextKey );
		}

		protected override bool ConfirmPurchase(Machikoro.ShopProductViewModel product)
		{
			var message = "";
			var priceType = product.Price.Type;
			switch (priceType)
			{
			case Machikoro.ItemType.Diamond:
				message = "ShopBayStamina";
				break;
			default:
				// Any price type other than diamonds returns false without asking for
				// confirmation.
				return false;
			}
			ConfirmPurchase(message, product.PriceText, product.TotalNum);
			return true;
		}

		protected override void ShowPurchaseMessage(Machikoro.ShopProductViewModel product)
		{
			string message = "ShopBayStaminaResult";
			var totalNum = product.TotalNum;
			string messageText = ResourceManager.CommonTextTable.GetFormatText(message, totalNum);
			StartMessage(messageText, UiSceneView.MessageButtonType.OneButton,UiSceneView.MessageErrorType.None);
			
			AudioManager.PlaySystemSound((int)Sound.SeId.SE_24, 1f );

			var oldStamina = Machikoro.MachikoroClient.ViewModel.PlayerInfo.Stamina;
			// The value read is treated as already including the purchase, so the bought amount is
			// subtracted for the effect's start: with Stamina at 30 and TotalNum at 10, the effect
			// plays from 20 up to 30.
			var displayOldStamina = oldStamina - totalNum;
			
			EngineSingleton <Machikoro.MachikoroClient>.Instance.RefreshPlayerStatus();
			
			Machikoro.MachikoroClient.PlayObtainedStaminaEffect( displayOldStamina, oldStamina );
		}
		private void ShowBG()
		{
			var commonUi = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();
			var cardListRoot = commonUi == null ? null : commonUi.CardListWindow;
			var showBG = false;
			if (cardListRoot != null)
			{
				showBG = cardListRoot.MenuShowing;
			}
			this.ShowWindowBG(showBG);
		}
	}
}
