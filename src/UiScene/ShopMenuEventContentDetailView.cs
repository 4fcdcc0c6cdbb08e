/*
 * Shows a detail window for one selected shop event product and runs its purchase. Setup
 * instantiates a prefab chosen by the product, FadeIn opens it on the first frame, and button
 * clicks either start the buy flow or toggle a recommend checkbox whose state Uninit writes back
 * to the local misc model and saves. Buying opens a confirmation list scene (52), which this view
 * fills through a callback and whose answer OnConfirmPurchase reads back. If Setup finds no
 * product or no prefab instance, an error message is shown, clicks are swallowed, and Tick leaves
 * the view once the error pop-up closes.
 */
namespace UiScene
{
    public class ShopMenuEventContentDetailView : ShopMenuView
    {
        /// <summary>
        /// Root object instantiated from the product's prefab; DeleteMenu destroys it.
        /// </summary>
        UnityEngine.GameObject detaileWindowObj = null;
        /// <summary>
        /// Window component found on detaileWindowObj; null after a failed setup, and every use
        /// below is guarded by a null check.
        /// </summary>
        UI.ShopEventContentWindow detaileWindow = null;
        /// <summary>
        /// Set by StartErrorMessage; while true, Tick skips the base tick and OnButtonClicked
        /// consumes every click.
        /// </summary>
        bool isStartError;
        
        protected override bool FadeIn(bool isFirstFrame)
        {
            // Only the first frame does the opening work and returns false; each later frame
            // returns true.
            if (isFirstFrame)
            {
                var gmui = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
                if (gmui != null)
                {
                    gmui.HeaderMenuRoot.HideMenu();
                    gmui.PlayerStatus.SetVisiblePlayerIcon( false );
                }
                if( detaileWindow != null )
                {
                    var vm = this.GetViewModel<ShopMenuEventContentDetailViewModel>();
                    detaileWindow.ShowMenu( vm.IsShowCheckIcon );
                    // The box starts checked when the saved model has the recommend display turned
                    // off, matching what Uninit stores.
                    detaileWindow.SetCheck( Machikoro.MachikoroClient.ViewModel.LocalMiscModel.DisplaysRecommendShopItem == false );
                    detaileWindow.SetProductInfo( viewModel.GetSelectedProduct() );
                    detaileWindow.StartOpenAnimation();
                }
                
                currentState = ShopState.Normal;

                return false;
            }

            return true;
        }
        
        protected override void Tick(bool isFirstFrame)
        {
            if( isStartError )
            {
                // Checks each frame until the error pop-up is gone, then leaves once and clears
                // the flag so OnBack is not repeated.
                if( !EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(UI.PopUpWindowType.Error) )
                {
                    OnBack();
                    isStartError = false;
                }
                return;
            }

            base.Tick(isFirstFrame);
        }
        
        public override bool OnButtonClicked(UI.ButtonBase buttonPressed)
        {
            if( isStartError )
            {
                return true;
            }

            // The base class handles the button first; only buttons it does not handle reach the
            // switch below.
            if (base.OnButtonClicked(buttonPressed))
            {
                return true;
            }

            switch (buttonPressed.ButtonID)
            {
                case UI.EButtonID.Shop_Buy:
    				AudioManager.PlaySystemSound(3, 1f, false);
                    SelectButtonConduct(viewModel.GetSelectedProduct());
                    return true;
                case UI.EButtonID.Shop_RecommendCheck:
                    AudioManager.PlaySystemSound(3, 1f, false);
                    if( detaileWindow != null )
                    {
                        // Toggles the checkbox; the value is only persisted when the view is
                        // uninitialised.
                        detaileWindow.SetCheck( detaileWindow.IsChecked == false );
                    }
                    return true;
            }

            return false;
        }
        
        public override void Uninit()
        {
            if (detaileWindow != null)
            {
                // Checked turns the recommend display off, unchecked resets it. Nothing is saved
                // when no window exists, so a failed setup leaves the stored state untouched.
                if(detaileWindow.IsChecked)
                {
                    Machikoro.MachikoroClient.ViewModel.LocalMiscModel.DisplayOffRecommendShopItem();
                }
                else
                {
                    Machikoro.MachikoroClient.ViewModel.LocalMiscModel.ResetRecommendShopItemDisplayState();
                }
                EngineSingleton<Machikoro.MachikoroClient>.Instance.SaveMiscModel();
            }
            // Destroys the window object before the base teardown runs.
            DeleteMenu();
            base.Uninit();
        }
        
        protected override void Setup()
        {
            isStartError = false;
            // Reset before any early return, so the null checks elsewhere treat a failed setup as
            // having no window.
            detaileWindow = null;

            var p = viewModel.GetSelectedProduct();
            if( p == null )
            {
                StartErrorMessage();
                return;
            }
            UnityEngine.GameObject prefab = ResourceManager.GetShopEventItemPrefab( p.ProductId );
            detaileWindowObj = EngineBehaviour.InstantiateUiPrefab( prefab, true );
            if (detaileWindowObj == null)
            {
                StartErrorMessage();
                return;
            }
            detaileWindow = detaileWindowObj.GetComponent<UI.ShopEventContentWindow>();
            // A prefab without the window component is destroyed, but unlike the other failures no
            // error message is started, so the view stays open with no window.
            if (detaileWindow == null)
            {
                DeleteMenu();
            }
            else
            {
                detaileWindow.RegisterButtons(detaileWindowObj);
            }
        }
        
        void StartErrorMessage()
        {
            // Set before the message starts so Tick begins waiting for this pop-up.
            isStartError = true;
            StartMessage(
                ResourceManager.LocalErrorTextTable.GetText("CanNotSellContent"),
                MessageButtonType.OneButton, MessageErrorType.Error);
        }
        
        protected override void ShowTutorialHelpMessage()
        {
        }

        protected override bool ConfirmPurchase(Machikoro.ShopProductViewModel product)
        {
            string descTextKey = "";
            // Builds the confirmation text by price type: the Money text takes only the title,
            // Diamond and Gold take price text and title. Any other price type returns false and
            // opens no confirmation.
            switch( product.Price.Type )
            {
                default:
                    return false;
                case Machikoro.ItemType.Money:
                    descTextKey = ResourceManager.CommonTextTable.GetFormatText(
                            "ShopBayEventContentToMoney", product.Title);
                    break;
                case Machikoro.ItemType.Diamond:
                    descTextKey = ResourceManager.CommonTextTable.GetFormatText(
                            "ShopBayEventContentToDiamond", product.PriceText, product.Title);
                    break;
                case Machikoro.ItemType.Gold:
                    descTextKey = ResourceManager.CommonTextTable.GetFormatText(
                            "ShopBayEventContentToGold", product.PriceText, product.Title);
                    break;
            }
            var presentListVM = UiSceneManager.Instance.GetViewModel<UiScenePresentListViewModel>(52);
            // The list scene calls CreateItemSetPresentList to fill its items, then is stacked on
            // top of this scene.
            presentListVM.Setup(
                PresentListType.ShopSetItem, descTextKey,
                this.CreateItemSetPresentList);
            UiSceneManager.Instance.CreateScene(52, SceneId, false);

            return true;
        }

        /// <summary>
        /// Callback for the confirmation list: clears the caller's list and refills it with the
        /// selected product's items, skipping nulls and nested ItemSet entries. A null list is left
        /// alone; a missing product or item list leaves it empty.
        /// </summary>
        void CreateItemSetPresentList(ref System.Collections.Generic.List<Machikoro.ItemViewModel> list)
        {
            if (list == null)
                return;
            
            list.Clear();
            var p =  viewModel.GetSelectedProduct();
            if (p == null || p.Items == null)
            {
                return;
            }
            
            for (int i = 0; i < p.Items.Count; i++)
            {
                if (p.Items[i] == null)
                {
                    continue;
                }
                if (p.Items[i].ItemType == Machikoro.ItemType.ItemSet)
                {
                    continue;
                }
                list.Add(p.Items[i]);
            }
        }
        
        protected override bool IsDecideBuyPurchase()
        {
            // While scene 52 is still stacked the player has not answered the confirmation.
            if( UiSceneManager.Instance.IsSceneStacked( 52 ) )
            {
                // 購入確認中
                return false;
            }
            return true;
        }
        
        public override void OnConfirmPurchase()
        {
            var presentListVM = UiSceneManager.Instance.GetViewModel<UiScenePresentListViewModel>(52);
            // Any answer other than the Yes button returns to the Normal state without buying.
            bool isYes = (presentListVM.SelectButtonID == UI.EButtonID.Common_Window_Yes);
            if( isYes == false )
            {
                currentState = ShopState.Normal;
                return;
            }
            OnSelectPurchaseYes();
        }

        protected override void ShowPurchaseMessage(Machikoro.ShopProductViewModel product)
        {
            var textId = "ShopBayEventContentResult";
            var resultText = ResourceManager.CommonTextTable.GetFormatText(
                               textId, product.Title);
            StartMessage(resultText, MessageButtonType.OneButton, MessageErrorType.None);
            
    		AudioManager.PlaySystemSound(606, 1f, false);
            // Player status is refreshed once the result message is up.
            EngineSingleton<Machikoro.MachikoroClient>.Instance.RefreshPlayerStatus();
        }
        
        protected override void EndPurchaseMessage()
        {
            var vm = UiSceneView.GetViewModel<ShopMenuEventContentViewModel>(43);
            // Both the normal end and the error path ask scene 43's list to refresh before going
            // back.
            vm.ReqRefreshList();
            OnBack();
        }
        
        protected override void OnPurchaseBuyError()
        {
            var vm = UiSceneView.GetViewModel<ShopMenuEventContentViewModel>(43);
            vm.ReqRefreshList();
            OnBack();
        }
        
        public override bool IsPlayingAnimation
        {
            get
            {
                // Reports false when no window exists.
                return ( detaileWindow != null && detaileWindow.IsPlayingAnimation );
            }
        }

        public override void PlayCloseAnimation()
        {
            if( detaileWindow != null )
                detaileWindow.StartCloseAnimation();
        }

        public override  void HideMenu()
        {
            if( detaileWindow != null )
                detaileWindow.HideMenu();
        }
        
        /// <summary>
        /// Drops the component reference and destroys the instantiated object; a second call does
        /// nothing because both fields are null afterwards.
        /// </summary>
        void DeleteMenu()
        {
            if( detaileWindow != null )
            {
                detaileWindow = null;
            }
            if( detaileWindowObj != null )
            {
                UnityEngine.Object.DestroyObject( detaileWindowObj );
                detaileWindowObj = null;
            }
        }
    }
}
