/*
 * Runs the base shop scene as a state machine driven by Tick. Fading in requests the product list.
 * Each Tick while the scene is on top moves currentState through list loading, list display and
 * purchase restore, ending at Normal. Pressing a product selects it, and a virtual hook in a
 * subclass shows a Yes/No confirmation. On Yes, the balance is checked and a buy request is sent;
 * success shows a result message and reloads the list, while failures go to retry or message
 * states. Waiting states hold until the matching Normal or Error popup closes before reading its
 * button. Subclasses supply the menu root, title, help text and confirmation text through Setup
 * and the virtual hooks.
 */
using UnityEngine;
using System.Linq;
using Machikoro;
using UI;

namespace UiScene
{
public class ShopMenuView : HomeMenuViewBase
{
	/// <summary>
	/// The order matters: PurchaseRestore and PurchaseRestoreProcessing advance with currentState +
	/// 1, so PurchaseRestore must stay directly before PurchaseRestoreProcessing, and that directly
	/// before Normal.
	/// </summary>
	public enum ShopState
	{
		Close = 0,
		ApiRequestProductListWaiting,        // 商品リストAPI(通信中)
		ApiRequestProductListError,          // 商品リストAPI(エラー)
		ShowProductList,                     // 商品リスト表示
		PurchaseRestore,                     // 購入処理の復旧
		PurchaseRestoreProcessing,           // 購入処理の復旧(通信中)
		Normal,                              // 諸々の受付(その他の項目押してしまった時の処置)
		ApiShopBuyWaiting,                   // 購入処理(通信中)
		ApiShopBuyError,                     // 購入処理(エラー)
		ConfirmPurchaseWaiting,              // Yes/No購入確認選択待ち
		ShowUnpayableMessageWaiting,         // 購入できない状態のメッセージ
		ShowPurchaseResultWaiting,           // 購入完了表示
		PassportLimitMessageWaiting,         // パスポート購入上限メッセージ表示
	}

	/// <summary>
	/// Resolved in Init before Setup runs, because subclass Setup reads viewModel.ShopType.
	/// </summary>
	public ShopMenuViewModel viewModel;
	public ShopMenuUi ShopMenu;
	public CommonMenuUi CommonMenu;
	/// <summary>
	/// Assigned by the subclass Setup and left null in the base class, which is why most uses check
	/// it for null first.
	/// </summary>
	public ShopMenuRootBase ShopMenuRoot;

	/// <summary>
	/// Advanced by ExecState on each Tick while this is the top scene. OnButtonClicked and
	/// OnTopSceneChanged also read it to gate input.
	/// </summary>
	public ShopState currentState = ShopState.Close;

	/// <summary>
	/// Kept across frames so PurchaseRestoreProcessing can poll the task that PurchaseRestore
	/// created.
	/// </summary>
	private WebApi.PurchaseRestoreApiTask purchaseRestoreApiTask;

	// Settings
	public override void SetAutoClosing()
	{
		base.SetAutoClosing ();

		// Hides the product menu first, then the shared window background.
		SetProductAutoClosing ();

		// ウィンドウが閉じる際に下の階層の背景が消えるので消さないように
		// ただ、店舗シーンとディアマントの間の背景が見えるのを防止している(背景消すのを消さないと駄目なので仕方なし)
		if(CommonMenu.BGToWindowRoot != null)
		{
			CommonMenu.BGToWindowRoot.SetActive(false);
		}
	}

	// 商品一覧のメニューを強制的に閉じる
	public virtual void SetProductAutoClosing()
	{
		if(ShopMenuRoot != null)
		{
			ShopMenuRoot.HideMenu();
		}
	}

	protected override bool Init(bool isFirstFrame)
	{
		viewModel = GetViewModel<ShopMenuViewModel>();

		CommonMenu = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();
		ShopMenu = EngineSingleton<UIManager>.Instance.GetShopMenuUi();
		// Runs the subclass Setup after viewModel, CommonMenu and ShopMenu are resolved, since the
		// overrides read them.
		Setup ();	// 子シーン

		return true;
	}


	protected override bool FadeIn(bool isFirstFrame)
	{
		base.FadeIn (isFirstFrame);
		
		// On the first frame this starts the list request and returns false to keep fading. Later
		// frames return true without checking base's result.
		if (isFirstFrame) {
			// API処理(商品リスト)

			ApiShopItemList();

			GlobalMenuUi globalMenu = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
			if(globalMenu != null)
			{
				globalMenu.HeaderMenuRoot.HideMenu();
			}
			
			
			return false;
		}
		return true;
	}

	protected override void OnTopSceneChanged(bool isTopScene)
	{
		if(ShopMenuRoot != null)
		{
			ShopMenuRoot.SetInputEnabled(isTopScene);

			// While a list or buy request is pending, the root stays marked as top even when
			// another scene covers this one; input still follows isTopScene.
			bool isTopRoot = isTopScene;
			if(currentState == ShopState.ApiRequestProductListWaiting
			   || currentState == ShopState.ApiShopBuyWaiting)
			{
				isTopRoot = true;
			}

			ShopMenuRoot.ChangeTopRoot(isTopRoot);
		}
	}

	protected override void Tick(bool isFirstFrame)
	{
		base.Tick (isFirstFrame);

		// Auto-closing takes priority: OnBack runs on every Tick and the state machine is skipped.
		if(IsAutoClosing)
		{
			OnBack();
			return;
		}

		// Stacking a child scene, such as the diamond shop or the detail scene, pauses this state
		// machine until this scene is on top again.
		if(!IsTopScene)
		{
			return;
		}

		ExecState();

	}

	protected override bool FadeOut(bool isFirstFrame)
	{
		// 金の流れで強制的に閉じる時は演出を飛ばす
		if(IsAutoClosing)
		{
			return true;
		}

		if(isFirstFrame)
		{
			PlayCloseAnimation();
			return false;
		}
		
		if(IsPlayingAnimation)
		{
			return false;
		}
		return true;
	}

	public override void Uninit()
	{
		HideMenu ();

		// 背景類のリセット
		if(IsCanCloseBGWindow() && CommonMenu.BGToWindowRoot != null)
		{
			CommonMenu.BGToWindowRoot.SetActive(false);
		}
		GlobalMenuUi globalMenu = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
		if(globalMenu != null)
		{
			globalMenu.HeaderMenuRoot.HideMenu();
		}
	}

	// 済
	private bool IsCanCloseBGWindow()
	{
		// 下に店舗シーンがあるのに、背景のウィンドウを消すと表示がおかしくなる
		// 店舗シーン - ディアマント
		if(SceneId != (int)UiSceneId.ShopMenuDiamond)
		{
			if(EngineSingleton<UiSceneManager>.Instance.IsSceneStacked((int)UiSceneId.ShopMenuDiamond))
			{
				return false;
			}
		}
		if(SceneId != 33)
		{
			if(EngineSingleton<UiSceneManager>.Instance.IsSceneStacked(33))
			{
				return false;
			}
		}
		if(SceneId != 34)
		{
			if(EngineSingleton<UiSceneManager>.Instance.IsSceneStacked(34))
			{
				return false;
			}
		}
		if(SceneId != 32)
		{
			if(EngineSingleton<UiSceneManager>.Instance.IsSceneStacked(32))
			{
				return false;
			}
		}

		return true;
	}

	// ステート毎の状態
	private void ExecState()
	{
		// バナーの表示とAPI処理
		switch (currentState)
		{
			case ShopState.ApiRequestProductListWaiting:           // Wait for receive api response of product list.
			{
				// 商品リストAPIの終了したか？
				OnApiShopItemList();		// リスト再構築
				break;
			}
			case ShopState.ApiRequestProductListError:				// Waiting when an error has occurred in the API processing.
			{
				// リトライメッセージの表示中は何もしない
				if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(UI.PopUpWindowType.Normal))
				{
					break;
				}
				
				// The retry starts only after the Normal popup closes.
				ApiShopItemList();	// リトライメッセージの終了後のリトライ
				break;
			}
			case ShopState.ShowProductList:
			{
				ShowProductList();	// 商品リスト表示
				// This overrides the Normal state that ShowProductList just set, so the restore
				// check runs after every list display, including the one after a purchase.
				currentState = ShopState.PurchaseRestore;		// 購入処理リセット
				break;
			}
			case ShopState.PurchaseRestore:
			{
				// Only ItemSet, Diamond and Passport shops run the restore task. If ExecWebApiTask
				// returns false, the state stays the same and a new task is built on the next
				// Tick.
				if(viewModel.ShopType == ShopType.ItemSet
				   || viewModel.ShopType == ShopType.Diamond
				   || viewModel.ShopType == ShopType.Passport)
				{
					purchaseRestoreApiTask = new WebApi.PurchaseRestoreApiTask();
					if(ExecWebApiTask(purchaseRestoreApiTask))
					{
						currentState = currentState + 1;
					}
				}
				else
				{
					currentState = ShopState.Normal;
				}
				break;
			}
			case ShopState.PurchaseRestoreProcessing:
			{
				if(purchaseRestoreApiTask.IsFinished)
				{
					// Moves to Normal once the task is finished, whether or not it succeeded.
					currentState = currentState + 1;
				}
				break;
			}
			// default shares Normal's empty branch, so Close, the only state without its own case,
			// does nothing.
			default:
			case ShopState.Normal:  // 諸々の受付
			{
				break;
			}
			case ShopState.ConfirmPurchaseWaiting:        // Yes/No購入確認選択待ち
			{
				// 購入確認の二択メッセージ選択待ち
				if (!IsDecideBuyPurchase())
				{
					break;
				}
				OnConfirmPurchase();	// Yes/Noメッセージのボタンを押した時の処理
				break;
			}
			case ShopState.ShowUnpayableMessageWaiting:          // 購入できない状態のメッセージの二択メッセージ選択待ち
			{
				// Waits on the Error popup, matching the MessageErrorType.Error used by
				// ShowUnpayableMessage.
				if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(UI.PopUpWindowType.Error))
				{
					// Waiting until the error message is finished because the error message is showing.
					break;
				}

				OnUnpayableForProduct();
				break;
			}
			case ShopState.ApiShopBuyWaiting:                   // API購入処理中
			{
				OnApiShopBuy();					// バックグラウンド側での購入関係処理
				break;
			}
			case ShopState.ApiShopBuyError:						// バックグラウンド側での購入関係処理でエラー
			{
				// リトライメッセージ表示中は何もしない
				if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(UI.PopUpWindowType.Normal))
				{
					break;
				}

				// The base handling reloads the product list rather than repeating the purchase.
				OnPurchaseBuyError();
				break;
			}
			case ShopState.ShowPurchaseResultWaiting:			// 購入完了表示の終了待ち
			{
				// 購入完了のメッセージの終了待ち(基本的に戻りだけ)
				if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(UI.PopUpWindowType.Normal))
				{
					break;
				}
				// After the result popup closes, the list is rebuilt and the flow goes back
				// through ShowProductList and the restore check.
				EndPurchaseMessage();
				break;
			}
			case ShopState.PassportLimitMessageWaiting:			// パスポート購入上限メッセージの終了待ち
			{
				if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(UI.PopUpWindowType.Error))
				{
					// Waiting until the error message is finished because the error message is showing.
					break;
				}
				OnPassportLimitMessage();
				break;
			}
		}
	}

	// 商品リストAPI
	private bool ApiShopItemList()
	{
		// Requests with ShopType.None whatever this view's shop type is.
		WebApi.ShopList shopListParam = new WebApi.ShopList(ShopType.None);
		if(ExecWebApi(shopListParam))
		{
			currentState = ShopState.ApiRequestProductListWaiting;
			// The button blocker stays up until OnApiShopItemList fails or ShowProductList hides
			// it.
			ShowPreventableButtonBG();
			return true;
		}

		currentState = ShopState.ApiRequestProductListError;
		return false;
	}
	
	// 商品リストAPIのバックグラウンド処理
	private void OnApiShopItemList()
	{
		WebApi.WebApiBase webApi = WebApi.WebApiManager.WebApi;
		if (webApi != null && webApi.IsSucceeded)
		{
			viewModel.UpdateShopProducts();  // リスト再構成
			OnSetupAfterCreatedList();       // SE・表示処理(商品リストは表示済みと思う)
		}
		else
		{
			currentState = ShopState.ApiRequestProductListError;		// リトライメッセージ表示へ移動
			HidePreventableButtonBG();
		}
	}
	
	// 購入リクエストの終了
	private void OnSetupAfterCreatedList()
	{
		// Scene 29 keeps the top menu root's top status; every other scene clears it.
		if(SceneId != 29)
		{
			if(ShopMenu != null && ShopMenu.TopMenuRoot != null)
			{
				ShopMenu.TopMenuRoot.ChangeTopRoot(false);
			}
		}

		// Loads sprites and shows help before setting ShowProductList, so the list appears on the
		// next Tick.
		SetupAfterCreatedList();
		
		ShowTutorialHelpMessage();

		currentState = ShopState.ShowProductList;
	}

	protected bool OnPressedProduct(ButtonBase buttonPressed)
	{
		// The sound plays before any check, so rejected presses also play it.
		AudioManager.PlaySystemSound(3, 1);
		ShopProductListButtonBase component = buttonPressed.GetComponent<ShopProductListButtonBase>();
		if (component == null)
		{
			return false;
		}
		int selectedProductId = component.ProuctId;
		var products = viewModel.ShopProducts;
		if (products == null)
		{
			return false;
		}
		
		var product = products.FirstOrDefault(elem  => elem.ProductId == selectedProductId);
			
		if (product == null)
		{
			return false;
		}

		// Sold-out products are always rejected. Only Passport products show a message, which also
		// moves the state to PassportLimitMessageWaiting.
		if (product.IsSoldOut)
		{
			// パスポートメニューの購入上限エラー
			if(product.ShopType == ShopType.Passport)
			{
				ShowPassportLimitMessage();		// パスポートの購入上限のエラーメッセージを表示
			}
			return false;
		}

		viewModel.SelectedProdocutId = product.ProductId;
	    // The result is inverted: when SelectButtonConduct starts a confirmation or a scene, this
	    // returns false, and when it declines, this returns true.
	    return !SelectButtonConduct(product);               // 購入選択時の処理
	}

	// 購入選択時の処理
	protected virtual bool SelectButtonConduct(ShopProductViewModel product)
	{
		// 二択メッセージを表示して、それに対して、Yesなら購入に進む
		if (!ConfirmPurchase(product))			// ガチャの確認メッセージを表示して、ボタンを押すと、current_stateの状態が変わる
		{
			return false; 
		}
		// Set only after a confirmation popup has started, so ExecState waits for its answer.
		currentState = ShopState.ConfirmPurchaseWaiting;
		return true;
	}

	// 購入確定待ち
	protected virtual bool IsDecideBuyPurchase()
	{
		// 二択(Yes,No)メッセージ確認待ち中は何もしない
		if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(UI.PopUpWindowType.Normal))
		{
			return false; // Waiting until the message window of select Yes, No is closed.
		}
		return true;
	}
	
	public virtual void OnConfirmPurchase()
	{
		// MenuBase.IsPressedYesButtonで済むが、nullチェックを入れていないので、変更は避けたい
		bool isYesPressed = EngineSingleton<UIManager>.Instance.GetPopUpWindowButtonID(UI.PopUpWindowType.Normal) == UI.EButtonID.Common_Window_Yes;
		
		// バックする
		if (!isYesPressed)
		{
			currentState = ShopState.Normal;
			return;
		}
		
		OnSelectPurchaseYes();
	}

	// 購入メッセージのYesを押した時の処理
	protected virtual void OnSelectPurchaseYes()
	{
		ShopProductViewModel viewModel = this.viewModel.GetSelectedProduct();
		if(viewModel == null)
		{
			currentState = ShopState.Normal;
			return;
		}

		// 支払えないならメッセージ表示
		if(!CanPayForProduct(viewModel))
		{
			ShowUnpayableMessage(viewModel);		// 買うことが出来ないメッセージを表示する
			// For a price type with no message, no popup opens, so the next Tick goes straight
			// through OnUnpayableForProduct back to Normal.
			currentState = ShopState.ShowUnpayableMessageWaiting;
			return;
		}

		ApiShopBuy(viewModel);

	}

	protected virtual void OnPurchaseBuyError()
	{
		// リトライ
		ApiShopItemList();
	}

	// 商材を買えるか
	protected bool CanPayForProduct(ShopProductViewModel product)
	{
		switch (product.Price.Type)
		{
			case ItemType.Money:
			{
				return true;
			}
			case ItemType.Gold:
			{
				// A balance equal to the price is enough; for example, 100 gold buys an item
				// priced at 100 gold.
				return MachikoroClient.ViewModel.PlayerInfo.Gold >= product.Price.Num;
			}
			case ItemType.Ticket:
			{
				return MachikoroClient.ViewModel.PlayerInfo.Ticket >= product.Price.Num;
			}
			case ItemType.Diamond:
			{
				return MachikoroClient.ViewModel.PlayerInfo.Diamond >= product.Price.Num;
			}
		}
		
		// Any other price type is treated as unpayable.
		return false;
	}
	
	// 買えなかったメッセージを表示する
	protected void ShowUnpayableMessage(ShopProductViewModel product)
	{
		string message = null;
		MessageButtonType buttonType = MessageButtonType.YesNo;
		switch (product.Price.Type)
		{
			case ItemType.Diamond:
			{
				// A Yes/No prompt appears only when diamonds can be bought, so Yes can open the
				// diamond shop. Otherwise a one-button notice is shown.
				if(MachikoroClient.IsEnableBuyDiamond())
				{
					message = "ShopRestoreError";
				}
				else
				{
					message = "ShopRestoreError_DisableAccounting";
					buttonType = MessageButtonType.OneButton;
				}
				break;
			}
			case ItemType.Gold:
			{
				message = "ShopErrorToGold";
				buttonType = MessageButtonType.OneButton;
				break;
			}
			case ItemType.Ticket:
			{
				message = "ShopErrorToTicket";
				buttonType = MessageButtonType.OneButton;
				break;
			}
		}	
		if(message != null)
		{
			string buyErrorText = ResourceManager.CommonTextTable.GetText(message);
		    StartMessage(buyErrorText, buttonType, MessageErrorType.Error);	
			currentState = ShopState.ShowUnpayableMessageWaiting;
		}
	}
	
	// 支払えない商品のメッセージが終了時の処理
	protected void OnUnpayableForProduct()
	{
		// MenuBase.IsPressedYesButtonで済むが、nullチェックを入れていないので、変更は避けたい
		bool isPressed = EngineSingleton<UIManager>.Instance.GetPopUpWindowButtonID(UI.PopUpWindowType.Error) == UI.EButtonID.Common_Window_Yes;

		// Yes leads somewhere only for Diamond prices with diamond buying enabled. Gold and other
		// types just return to Normal.
		if(isPressed)
		{
			ShopProductViewModel viewModel = this.viewModel.GetSelectedProduct();
			switch (viewModel.Price.Type)
			{
				case ItemType.Gold:
				break;
				
				case ItemType.Diamond:
				{
					if(MachikoroClient.IsEnableBuyDiamond())
					{
						// 宝石購入画面に移動
						ShopMenuDiamondViewModel diamondViewModel = GetViewModel<ShopMenuDiamondViewModel>((int)UiSceneId.ShopMenuDiamond);
						// The diamond view model receives this scene's id as its previous scene
						// before the diamond scene is created on top.
						diamondViewModel.Setup(SceneId);
						EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.ShopMenuDiamond, SceneId, false);
					}
				}
				break;
			}
		}
		currentState = ShopState.Normal;
	}

	protected void ShowPassportLimitMessage()
	{
		string message = "PassportLimit";
		MessageButtonType buttonType = MessageButtonType.OneButton;
		// This text comes from the web API error table, unlike the other messages, which use the
		// common table.
		string text = ResourceManager.WebApiErrorTextTable.GetText(message);
		StartMessage(text, buttonType, MessageErrorType.Error);	
		currentState = ShopState.PassportLimitMessageWaiting;
	}

	protected void OnPassportLimitMessage()
	{
		currentState = ShopState.Normal;
	}

	// 商品のリクエスト
	public virtual bool ApiShopBuy(ShopProductViewModel product)
	{
		WebApi.ShopBuyApiTask mypageParam = new WebApi.ShopBuyApiTask(product);
		// On success, OnApiShopBuy polls the shared WebApi each frame in ApiShopBuyWaiting.
		if(ExecWebApiTask(mypageParam))
		{
			currentState = ShopState.ApiShopBuyWaiting;
			return true;
		}

		currentState = ShopState.ApiShopBuyError;
		return false;
	}

	// 商品のリクエストのバックグラウンド処理
	public virtual void OnApiShopBuy()
	{
		WebApi.WebApiBase webApi = WebApi.WebApiManager.WebApi;
		if (webApi != null && webApi.IsSucceeded)
		{
			// 完了メッセージを表示
			ShopProductViewModel viewModel = this.viewModel.GetSelectedProduct();

			// 購入結果表示
			ShowPurchaseMessage(viewModel);

			// (ここより前にストップするのは結構面倒くさそうなので、とりあえず、後から処理を実行する)
			currentState = ShopState.ShowPurchaseResultWaiting;

			// チケット交換回数(購入回数ではない)
			MachikoroClient.ViewModel.Stats.ExchangeTicketCount++;

		}
		else
		{
			// This state waits for the Normal popup to close, then OnPurchaseBuyError runs.
			currentState = ShopState.ApiShopBuyError;		// リトライメッセージ
		}
	}

	protected virtual void Setup()
	{

	}

	// 商品リストを作ってリクエストが終了した後の処理
	protected virtual void SetupAfterCreatedList()
	{
		// Clears earlier shop sprites, then loads one sprite per product whose AssetName is
		// neither null nor empty.
		EngineSingleton<ShopResourceManager>.Instance.DeleteAllSprite();

		var products = this.viewModel.ShopProducts;
		if (products == null)
		{
			return;
		}

		for (int index = 0; index < viewModel.ShopProducts.Count; index++)
		{
			if (viewModel.ShopProducts[index].AssetName != null && viewModel.ShopProducts[index].AssetName != string.Empty)
			{
				EngineSingleton<ShopResourceManager>.Instance.LoadSpriteData(viewModel.ShopProducts[index].AssetName);
			}
		}
	
	}
	
	// チュートリアルのヘルプメッセージのセット
	protected virtual void ShowTutorialHelpMessage()
	{
		
	}
	
	// 二択メッセージ(Yes,No)を表示する
	protected virtual bool ConfirmPurchase(ShopProductViewModel product)
	{
		// Returning false means nothing starts unless a subclass shows a confirmation.
		return false;
	}

	// 購入再度を押した時のバックグラウンド処理
	protected virtual void ShowPurchaseMessage(ShopProductViewModel product)
	{
		
	}
	
	// チュートリアルのヘルプメッセージの表示
	protected void ShowTutorialHelpMessage(HelpFlags flag, string textKey)
	{
		if(EngineSingleton<TutorialManager>.Instance.ShowsHelp(flag))
		{
			EngineSingleton<TutorialManager>.Instance.ShowHelp(textKey, flag);
		}
	}

	// 購入用の確認メッセージを表示
	protected void ConfirmPurchase(string textKey, params object[] args)
	{
		// 確認メッセージの表示
		string message = ResourceManager.CommonTextTable.GetFormatText(textKey, args);
		// Opens a Yes/No popup of the Normal type, which IsDecideBuyPurchase and OnConfirmPurchase
		// then wait on and read.
		StartMessage(message, MessageButtonType.YesNo, MessageErrorType.None);
	}

	// 商品リスト表示
	protected virtual void ShowProductList()
	{
		if(ShopMenuRoot != null)
		{
			// The first display opens the menu and plays its start animation; later reloads only
			// update the list.
			if(!ShopMenuRoot.IsOpened)
			{
				ShopMenuRoot.ShowMenu();
				ShopMenuRoot.PlayStartAnimation();
			}
			else
			{
				ShopMenuRoot.UpdateList();
			}
		}
		// Releases the button blocker shown when the list request started.
		HidePreventableButtonBG();
		currentState = ShopState.Normal;
	}

	// 完了したメッセージの処理
	// 購入した時に呼ばれる
	protected virtual void EndPurchaseMessage()
	{
		viewModel.UpdateShopProducts();  // リスト再構成
		OnSetupAfterCreatedList();       // SE・表示処理(商品リストは表示済みと思う)
	}

	// ボタン押下処理
	public override bool OnButtonClicked(ButtonBase buttonPressed)
	{
		// Clicks are swallowed while the list is loading or being displayed and when the restore
		// step is starting; PurchaseRestoreProcessing does not block them.
		if(currentState == ShopState.ShowProductList
		   || currentState == ShopState.ApiRequestProductListWaiting
		   || currentState == ShopState.PurchaseRestore)
		{
			return true;
		}

		// The base handler gets the first chance to consume the click.
		if(base.OnButtonClicked(buttonPressed))
		{
			return true;
		}

		switch (buttonPressed.ButtonID)
		{
		        case EButtonID.Shop_ContentItem:
		        {
		            // Returns OnPressedProduct's inverted result as the click result.
		            return OnPressedProduct(buttonPressed);
		        }
				case EButtonID.Shop_AgreementMoney:
				{
					ShopAgreementMoney();
					return true;
				}
				case EButtonID.Shop_AgreementShop:
				{
					ShopAgreementShop();
					return true;
				}

		}
		
		return false;
	}

	// メニュー表示等のアニメージョン
	public virtual bool IsPlayingAnimation
	{
		get
		{
			// False while no root is assigned, so FadeOut can finish at once.
			return ShopMenuRoot != null && ShopMenuRoot.IsPlayingAnimation;
		}
	}

	// 下の階層シーン用の共通アニメーション
	public virtual void PlayCloseAnimation()
	{
		if(ShopMenuRoot != null)
		{
			ShopMenuRoot.PlayCloseAnimation();
		}
	}

	// 下の階層シーン用の共通アニメーション
	public virtual void HideMenu()
	{
		if(ShopMenuRoot != null)
		{
			ShopMenuRoot.HideMenu();
		}
	}


	// 済
	protected void RefreshList()
	{
		ApiShopItemList();
	}

	public void ShopAgreementMoney()
	{
		AudioManager.PlaySystemSound(3, 1);
		AgreementMenuViewModel viewModel = GetViewModel<AgreementMenuViewModel>((int)UiSceneId.ShopAgreement);
		viewModel.Setup(AgreementMenuViewModel.Type.Money);
	    EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.ShopAgreement, SceneId, false);
	}

	public void ShopAgreementShop()
	{
		AudioManager.PlaySystemSound(3, 1);
		AgreementMenuViewModel viewModel = GetViewModel<AgreementMenuViewModel>((int)UiSceneId.ShopAgreement);
		viewModel.Setup(AgreementMenuViewModel.Type.Shop);
	    EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.ShopAgreement, SceneId, false);
	}

	// ヘッダー表示
	public void ShowHeader(string CommonTextIndex)
	{
		// ヘッダ表示
		GlobalMenuUi globalMenu = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
		UI.CommonMenuUi commonMenu = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();
		if(commonMenu != null)
		{
			// Shows the header without the player icon and sets the title from the common text
			// table.
			globalMenu.PlayerStatus.SetVisiblePlayerIcon(false);
			globalMenu.HeaderMenuRoot.ShowMenu(false);
			commonMenu.TitleMenuRoot.SetTitle(ResourceManager.CommonTextTable.GetText(CommonTextIndex));
			commonMenu.TitleMenuRoot.ShowMenu(false, false);
		}
	}
	
	// ヘッダー非表示
	public void HideHeader()
	{
		GlobalMenuUi globalMenu = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
		if(globalMenu != null)
		{
			globalMenu.HeaderMenuRoot.HideMenu();
		}
		
		// ショップのヘッダー非表示
		UI.CommonMenuUi commonMenu = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();
		if(commonMenu != null)
		{
			// Hides both the global header and the shop title header, each only if its menu
			// exists.
			commonMenu.TitleMenuRoot.HideMenu(false);
		}
		
	}

	/// <summary>
	/// Requires ShopMenuRoot and CommonMenu.BGToWindowRoot to be set. Exactly one of the root's own
	/// background and the shared window background ends up active.
	/// </summary>
	public void ShowWindowBG(bool isUseShopMenuRootBg)
	{
		ShopMenuRoot.SetActiveBG(isUseShopMenuRootBg);
		CommonMenu.BGToWindowRoot.SetActive(!isUseShopMenuRootBg);
		return;

	}

	// ボタンを押下出来なくする
	public void ShowPreventableButtonBG()
	{
		SystemUi menu = EngineSingleton<UIManager>.Instance.GetSystemUi();
		if(menu != null)
		{
			// Blocks button presses while the product list request is pending.
			menu.PreventableButtonBG.ShowMenu();
		}
	}
	
	// ボタンを押下出来なくする
	public void HidePreventableButtonBG()
	{
		SystemUi menu = EngineSingleton<UIManager>.Instance.GetSystemUi();
		if(menu != null)
		{
			menu.PreventableButtonBG.HideMenu();
		}
	}
}

}
