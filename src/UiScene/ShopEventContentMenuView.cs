/*
 * Runs the event-content shop, where choosing a product opens a detail scene instead of a Yes/No
 * confirmation. Each time the list view returns to the top, it hides the global header. If a
 * refresh was requested through its view model flag, it re-requests the product list and clears
 * the flag. The detail view model stores the chosen product, returns it as the selected product
 * and sets itself up with 0 as the previous scene id.
 */
using UnityEngine;
using Machikoro;
using UI;

namespace UiScene
{
public class ShopMenuEventContentViewModel : ShopMenuViewModel
{
    /// <summary>
    /// Set by ReqRefreshList and acted on only when the list scene next becomes the top scene.
    /// </summary>
    public bool IsReqRefreshList { get; private set; }

    public void ReqRefreshList()
    {
        IsReqRefreshList = true;
    }

    public void ResetRefreshList()
    {
        IsReqRefreshList = false;
    }

	public override void Setup(int prevSceneId)
	{
		Setup(prevSceneId, ShopType.ItemSet, ShopType.ItemSet);
	}
}

public class ShopMenuEventContentView : ShopMenuView
{
	/// <summary>
	/// This override does not call base, so the base input enabling and ChangeTopRoot on
	/// ShopMenuRoot are not applied for this view.
	/// </summary>
	protected override void OnTopSceneChanged(bool isTopScene)
	{
		if (isTopScene)
		{
			// ヘッダーの非表示
			GlobalMenuUi globalMenu = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
			if(globalMenu != null)
			{
				globalMenu.HeaderMenuRoot.HideMenu();
			}

            ShopMenuEventContentViewModel viewModel =
                GetViewModel<ShopMenuEventContentViewModel>((int) UiSceneId.ShopMenuEventContent);

            if (viewModel.IsReqRefreshList)
            {
                RefreshList();
                // The flag is cleared right after the request, so each ReqRefreshList call
                // triggers one reload.
                viewModel.ResetRefreshList();
            }
		}
	}

	protected override void Setup()
	{
		string titleText = "EventContentPuchase";

		// 各商品メニュー部分にタイトルと、種別を通達しているだけ
		ShopMenuRoot = ShopMenu.EventContentMenuRoot;
		ShopMenuRoot.ShopType = viewModel.ShopType;
		ShopMenuRoot.TitleText = ResourceManager.CommonTextTable.GetText(titleText);
	}
	
	// チュートリアルのヘルプメッセージのセット
	protected override void ShowTutorialHelpMessage()
	{
		HelpFlags flag = HelpFlags.ShopEvent;
		string text = "SceneTips_Shop_Event_Item";
		ShowTutorialHelpMessage(flag, text);
	}
	

    // 購入選択時の処理
	protected override bool SelectButtonConduct(ShopProductViewModel product)
	{
        // イベントコンテンツの詳細表示
        ShopMenuEventContentDetailViewModel viewModel = GetViewModel<ShopMenuEventContentDetailViewModel>((int)UiSceneId.ShopMenuEventContentDetail);
        // Passing false hides the check icon, which is used only for products already bought.
        viewModel.Setup(product, false);
        // The detail scene is stacked with this scene as its parent. Returning true makes
        // OnPressedProduct return false for this click.
        EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.ShopMenuEventContentDetail, SceneId, false);
        return true;
	}
}

public class ShopMenuEventContentDetailViewModel : ShopMenuViewModel
{
    public ShopProductViewModel ShopProductData { get; private set; }

    public override ShopProductViewModel GetSelectedProduct()
    {
        return ShopProductData;
    }


    // 購入済みのものを表示するときだけ使う
    public bool IsShowCheckIcon { get; private set; }
    public void Setup(ShopProductViewModel productData, bool isShowCheckIcon)
    {
        IsShowCheckIcon = isShowCheckIcon;

        ShopProductData = productData;
        // Keeps SelectedProdocutId consistent with the product that GetSelectedProduct returns.
        SelectedProdocutId = ShopProductData.ProductId;
        // The previous scene id is 0 here, unlike the list view model, which receives one from its
        // caller.
        Setup(0, ShopType.ItemSet, ShopType.ItemSet);
    }

}

}
