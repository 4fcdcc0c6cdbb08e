/*
 * Passport purchase screen on the shared shop view. Setup binds the shop menu's passport root,
 * which serves as both the shop root and the passport-specific root, and fills its expiry and
 * remaining-days labels from the passport view model. A purchase refreshes those labels. If a
 * login bonus is then playable, the scene backs out and, once its fade-out completes, asks the
 * home scene to update its entry. A detail button opens the passport detail scene.
 */
namespace UiScene
{
	public class ShopMenuPassportView : ShopMenuView
	{
        private UI.ShopProductPassportMenuRoot PassportMenuRoot;
        private ShopMenuPassportViewModel PassportViewModel;
        /// <summary>
        /// Set when a purchase leads to a playable login bonus, and consumed once by FadeOut.
        /// </summary>
        private bool isReqUpdateEntry;

		/************************************************************************//**
		* @brief コンストラクタ
		****************************************************************************/
		public ShopMenuPassportView()
        {
        }

		protected override void Setup()
		{
			var textId = "PassportPuchase";

            this.isReqUpdateEntry = false;

			this.ShopMenuRoot = this.ShopMenu.PassportMenuRoot;
            this.PassportMenuRoot = this.ShopMenu.PassportMenuRoot;
            this.PassportMenuRoot.ShopType = this.viewModel.ShopType;
			this.PassportMenuRoot.TitleText = ResourceManager.CommonTextTable.GetText(textId);
            this.PassportViewModel = this.GetViewModel<ShopMenuPassportViewModel>();
            // Whether the remaining-days label is visible is decided once here, from the view
            // model's cached passport state.
            this.PassportMenuRoot.SetRamainingDaysActive(this.PassportViewModel.IsViewOverTheFinalDay);
            this.UpdatePassportMenu();
		}

        protected override void ShowTutorialHelpMessage()
        {
            var tutorialFlag = Machikoro.HelpFlags.ShopPasspport;
            var textId = "SceneTips_Shop_Passport";
            ShowTutorialHelpMessage(tutorialFlag, textId);
        }

        protected override bool ConfirmPurchase(Machikoro.ShopProductViewModel product)
        {
            switch (product.Price.Type)
            {
                case Machikoro.ItemType.Diamond:
                    // Diamond prices show the price text and the product title, and money prices
                    // show only the title. Any other price type confirms nothing and returns
                    // false.
                    this.ConfirmPurchase("ShopBayPassportToDiamond", product.PriceText, product.Title);
                    break;
                case Machikoro.ItemType.Money:
                    this.ConfirmPurchase("ShopBayPassportToMoney", product.Title);
                    break;
                default:
                    return false;
            }
            return true;
        }

        protected override void ShowPurchaseMessage(Machikoro.ShopProductViewModel product)
        {
            // The time limit is reread first so the result text shows the new expiry.
            this.PassportViewModel.UpdateTimeLimit();

            var textId = "ShopBayPassportResult";
            var productName = product.Title;
            var str = ResourceManager.CommonTextTable.GetFormatText(
                textId, productName, this.PassportViewModel.GetTimeLimitLongText());

            this.StartMessage(
                str,
                UiSceneView.MessageButtonType.OneButton,
                UiSceneView.MessageErrorType.None);
            AudioManager.PlaySystemSound((int)Sound.SeId.SE_24);
            // 購入直後なので、サーバーへのリクエストを行う前で、情報が変わっていないので更新を行わないと、以前の値を返してくる為、更新を行う。
            EngineSingleton<Machikoro.MachikoroClient>.Instance.RefreshPlayerStatus();

            // Labels are redrawn from the view model values read at the top of this method.
            this.UpdatePassportMenu();
        }

        protected override void EndPurchaseMessage()
        {
			// A non-negative id means a login bonus can be played, so the scene backs out instead
			// of running the normal end handling.
			if (Machikoro.MachikoroClient.ViewModel.GetFirstPlayableLoginBonusId() >= 0)
			{
                this.OnBack();
                this.isReqUpdateEntry = true;
                return;
			}

			base.EndPurchaseMessage();
		}

		public override bool OnButtonClicked(UI.ButtonBase buttonPressed)
        {
            if (base.OnButtonClicked(buttonPressed))
            {
                return true;
            }

            switch (buttonPressed.ButtonID)
            {
                case UI.EButtonID.Shop_PassportDetail:
                    this.ShowPassportDetail();
                    return true;

            }

            return false;
        }

        private void UpdatePassportMenu()
        {
            this.PassportMenuRoot.SetExpirationDate(this.PassportViewModel.ExpirationDateText);
            this.PassportMenuRoot.SetReainingDays(this.PassportViewModel.ReainingDayText);
        }

        public void ShowPassportDetail()
        {
            AudioManager.PlaySystemSound((int)Sound.SeId.SE_01);

            var viewModel = UiSceneView.GetViewModel<PassportDetailViewModel>((int)UiSceneId.ShopMenuPassportDetail);
            viewModel.Setup();
            EngineSingleton<UiSceneManager>.Instance.CreateScene(
                (int)UiSceneId.ShopMenuPassportDetail, this.SceneId);
        }

        protected override bool FadeOut(bool isFirstFrame)
        {
            // The base fade-out must finish before the home scene is told to update its entry. If
            // the current scene is not a HomeScene the request is dropped, and the flag is cleared
            // either way.
            if (!base.FadeOut(isFirstFrame))
            {
                return false;
            }

            if (this.isReqUpdateEntry)
            {
                var homeScene = Engine.SceneBase as HomeScene;
                if (homeScene != null)
                {
                    homeScene.ReqUpdateEntry = true;
                }
                this.isReqUpdateEntry = false;
            }

            return true;
        }
    }
}
