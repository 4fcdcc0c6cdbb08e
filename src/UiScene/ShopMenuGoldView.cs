/*
 * Gold purchase screen built on the shared shop view. Setup binds the common menu's gold root, its
 * shop type and its title. ConfirmPurchase accepts only diamond-priced products.
 * ShowPurchaseMessage shows the result text, plays a sound and animates the gold gain. ShowBG runs
 * on setup and again each time the scene returns to the top, so the backdrop follows the card list
 * window.
 */
namespace UiScene
{
	public class ShopMenuGoldView : ShopMenuView
	{
		/************************************************************************//**
		* @brief コンストラクタ
		****************************************************************************/
		public ShopMenuGoldView()
		{
		}

		/// シーン状態変化通知コールバック
		protected override void OnTopSceneChanged(bool isTopScene)
		{
			base.OnTopSceneChanged(isTopScene);

			// 戻ってきたら更新する
			if (isTopScene == true)
			{
				ShowBG();
			}
		}

		protected override void Setup()
		{
			var textId = "GoldPurchase";

			this.ShopMenuRoot = this.CommonMenu.GoldMenuRoot;
			this.ShopMenuRoot.ShopType = this.viewModel.ShopType;
			this.ShopMenuRoot.TitleText = ResourceManager.CommonTextTable.GetText(textId);
			this.ShowBG();
		}

        protected override void ShowTutorialHelpMessage()
        {
            var tutorialFlag = Machikoro.HelpFlags.ShopGold;
            var textId = "SceneTips_Shop_Gold";
            this.ShowTutorialHelpMessage(tutorialFlag, textId);
        }

        protected override bool ConfirmPurchase(Machikoro.ShopProductViewModel product)
        {
            //----概要----
            //プレイヤーが購入の操作をした時、
            //購入確認ウィンドウを表示する

            var confirmTextId = (string)null;
            switch (product.Price.Type)
            {
                case Machikoro.ItemType.Diamond:
                    confirmTextId = "ShopBayGold";
                    break;
                default:
                    // Products priced in anything but diamonds open no confirmation window, and
                    // the method returns false.
                    return false;
            }
            this.ConfirmPurchase(confirmTextId, product.PriceText, product.TotalNum);

            return true;
        }

        protected override void ShowPurchaseMessage(Machikoro.ShopProductViewModel product)
        {
            var textId = "ShopBayGoldResult";
            var productPieceNum = product.TotalNum;
            var str = ResourceManager.CommonTextTable.GetFormatText(textId, productPieceNum);
            this.StartMessage(
                str,
                MessageButtonType.OneButton,
                MessageErrorType.None);
            AudioManager.PlaySystemSound((int)Sound.SeId.SE_24);

            // エフェクト用のプレイヤー所持金情報を保持する
            var nowGold = Machikoro.MachikoroClient.ViewModel.PlayerInfo.Gold;
            // The starting value is rebuilt from the current balance. For example, if Gold reads
            // 1500 and TotalNum is 500, the effect runs from 1000 to 1500. Both numbers are read
            // before RefreshPlayerStatus runs.
            var beforeGold = nowGold - productPieceNum;
            // 購入直後なので、サーバーへのリクエストを行う前で、情報が変わっていないので更新を行わないと、以前の値を返してくる為、更新を行う。
            EngineSingleton<Machikoro.MachikoroClient>.Instance.RefreshPlayerStatus();

            // ゴールドの獲得エフェクト再生
            Machikoro.MachikoroClient.PlayObtainedGoldEffect(beforeGold, nowGold);
        }

        private void ShowBG()
        {
            var commonMenuUi = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();
            // The background is shown only while the card list window reports its menu as showing.
            // A missing common menu or window leaves showBG false.
            var cardListWindow = commonMenuUi == null ? null : commonMenuUi.CardListWindow;
            var showBG = false;
            if (cardListWindow != null)
            {
                showBG = cardListWindow.MenuShowing;
            }
            base.ShowWindowBG(showBG);
        }
    }
}
