/*
 * Heart purchase screen on the shared shop view, following the same flow as the gold screen. Setup
 * wires the common menu's heart root, shop type and title. ConfirmPurchase accepts diamond prices
 * only. ShowPurchaseMessage shows the result, plays a sound and plays the heart gain effect. The
 * window background is recomputed on setup and on each return to the top.
 */
namespace UiScene
{
	public class ShopMenuHeartView : ShopMenuView
	{
		/************************************************************************//**
		* @brief コンストラクタ
		****************************************************************************/
		public ShopMenuHeartView()
        {
        }

        /// シーン状態変化通知コールバック
		protected override void OnTopSceneChanged(bool isTopScene)
		{
			base.OnTopSceneChanged(isTopScene);

			// 戻ってきたら更新する
			if (isTopScene == true)
			{
				this.ShowBG();
			}
		}

		protected override void Setup()
		{
			var textId = "Heart";

			this.ShopMenuRoot = this.CommonMenu.HeartMenuRoot;
			this.ShopMenuRoot.ShopType = this.viewModel.ShopType;
			this.ShopMenuRoot.TitleText = ResourceManager.CommonTextTable.GetText(textId);
			this.ShowBG();
		}

        protected override void ShowTutorialHelpMessage()
        {
            var tutorialFlag = Machikoro.HelpFlags.ShopHeart;
            var textId = "SceneTips_Shop_Heart";
            ShowTutorialHelpMessage(tutorialFlag, textId);
        }

        protected override bool ConfirmPurchase(Machikoro.ShopProductViewModel product)
        {
            var confirmTextId = (string)null;
            switch (product.Price.Type)
            {
                case Machikoro.ItemType.Diamond:
                    confirmTextId = "ShopBayHeart";
                    break;
                default:
                    // Any price type other than diamonds shows no confirmation window and returns
                    // false.
                    return false;
            }
            this.ConfirmPurchase(confirmTextId, product.PriceText, product.TotalNum);

            return true;
        }

        protected override void ShowPurchaseMessage(Machikoro.ShopProductViewModel product)
        {
            var textId = "ShopBayHeartResult";
            var productPieceNum = product.TotalNum;
            var str = ResourceManager.CommonTextTable.GetFormatText(textId, productPieceNum);
            this.StartMessage(
                str,
                MessageButtonType.OneButton,
                MessageErrorType.None);
            AudioManager.PlaySystemSound((int)Sound.SeId.SE_24);

            // エフェクト用のプレイヤー所持ハート情報を保持する
            var nowHeart = Machikoro.MachikoroClient.ViewModel.PlayerInfo.Heart;
            // Worked example: Heart 30 after buying TotalNum 10 gives a starting value of 20, so
            // the effect animates from 20 to 30. Both values are captured before the player status
            // refresh below.
            var beforeHeart = nowHeart - productPieceNum;
            // 購入直後なので、サーバーへのリクエストを行う前で、情報が変わっていないので更新を行わないと、以前の値を返してくる為、更新を行う。
            EngineSingleton<Machikoro.MachikoroClient>.Instance.RefreshPlayerStatus();

            // ハートの獲得エフェクト再生
            Machikoro.MachikoroClient.PlayObtainedHeartEffect(beforeHeart, nowHeart);
        }

        private void ShowBG()
        {
            var commonMenuUi = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();
            // The background is on only when a card list window exists and its menu is showing;
            // otherwise false is passed.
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
