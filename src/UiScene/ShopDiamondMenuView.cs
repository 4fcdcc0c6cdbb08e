/*
 * Runs the diamond variant of the shop menu. The view model sets both shop types to Diamond. The
 * view binds the common menu's diamond root, sets its title and picks which background to show on
 * setup and each time the scene returns to the top. A purchase is confirmed only for products
 * priced in real money. After a successful buy, the view shows a count message and plays the
 * diamond-gain effect, counting up from the balance before the purchase.
 */
using UnityEngine;
using Machikoro;
using UI;

namespace UiScene
{
public class ShopMenuDiamondViewModel : ShopMenuViewModel
{
	public override void Setup(int prevSceneId)
	{
		Setup(prevSceneId, ShopType.Diamond, ShopType.Diamond);
	}
}

public class ShopMenuDiamondView : ShopMenuView
{
	protected override void OnTopSceneChanged(bool isTopScene)
	{
		base.OnTopSceneChanged(isTopScene);
		
		if (isTopScene)
		{
			// 背景ウィンドウがカードカタログだったら、透過ウィンドウを表示しない
			ShowBG();
		}
	}

	protected override void Setup()
	{
		string titleText = "Diamond";

		// This root comes from CommonMenu rather than ShopMenu, and it must be assigned before
		// ShowBG runs, because ShowWindowBG dereferences it.
		ShopMenuRoot = CommonMenu.DiamondMenuRoot;
		// 各商品メニュー部分にタイトルと、種別を通達しているだけ
		ShopMenuRoot.ShopType = viewModel.ShopType;
		ShopMenuRoot.TitleText = ResourceManager.CommonTextTable.GetText(titleText);

		// 背景ウィンドウがカードカタログだったら、透過ウィンドウを表示しない
		ShowBG();
	}
	
	
	// チュートリアルのヘルプメッセージのセット
	protected override void ShowTutorialHelpMessage()
	{
		HelpFlags flag = HelpFlags.ShopDiamond;
		string text = "SceneTips_Shop_Diamond";
		ShowTutorialHelpMessage(flag, text);
	}


	// 二択メッセージ(Yes,No)を表示する
	protected override bool ConfirmPurchase(ShopProductViewModel product)
	{
		string text = null;
		switch (product.Price.Type)
		{
			case ItemType.Money:
			{
				text = "ShopMilionBuy";
				break;
			}
            
			// Any price type other than Money returns false, so SelectButtonConduct never enters
			// ConfirmPurchaseWaiting and no purchase flow starts.
			default:
			{
				return false;
			}
		}
		
		ConfirmPurchase(text, product.TotalNum);
		return true;
	}

	// 購入再度を押した時のバックグラウンド処理
	protected override void ShowPurchaseMessage(ShopProductViewModel product)
	{
		// 結果表示
		string resultText = "ShopMilionBuyResult";
		int num = product.TotalNum;
		string message = ResourceManager.CommonTextTable.GetFormatText(resultText, num);
		StartMessage(message, MessageButtonType.OneButton, MessageErrorType.None);

		// SE
		AudioManager.PlaySystemSound(606, 1);
		
		// 宝石購入なので、カウントの演出の単体ウィンドウ表示を行う
		int curNum = MachikoroClient.ViewModel.PlayerInfo.Diamond;
		// PlayerInfo.Diamond is read as the balance after the purchase; for example, a balance of
		// 150 after buying 100 plays the effect from 50 to 150.
		int startNum = curNum - num;
		MachikoroClient.PlayObtainedDiamondEffect(startNum, curNum);

	}

	private void ShowBG()
	{
		CommonMenuUi menu = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();
		// A missing menu or card list window counts as not showing, so the shared window
		// background is shown in that case.
		CardListRoot cardListRoot = menu == null ? null : menu.CardListWindow;
		bool isCardCatalog = false;
		if(cardListRoot != null)
		{
			isCardCatalog = cardListRoot.MenuShowing;
		}
		ShowWindowBG(isCardCatalog);
	}
}

}
