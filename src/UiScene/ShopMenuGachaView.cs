/*
 * Runs the gacha shop screen as a per-frame state machine. FadeIn fetches the gacha list, or
 * builds the tutorial gacha locally, and Tick runs ExecState while this scene is on top, moving
 * the State field through list fetch, normal browsing, confirmation popups, the purchase request
 * and error recovery. Button clicks only start a transition; each popup is then polled on later
 * ticks until it closes, and the button that closed it is read. Switching gachas runs a second
 * state machine that waits for an out animation, refreshes the menu, then waits for the in
 * animation. selectGacha, selectGachaId and gachaCount are written when a draw starts and read by
 * the purchase request and the unpayable popup.
 */
using System;
using System.Collections.Generic;
using Machikoro;
using UI;
using UnityEngine;
using WebApi;

namespace UiScene
{
    /// <summary>
    /// Shop view for the gacha menu, layered on HomeMenuWithBgViewBase for fades, chat, popups and
    /// web API calls.
    /// </summary>
    public class ShopMenuGachaView : HomeMenuWithBgViewBase
    {
        /// <summary>
        /// Fetched in Init. Holds the previous scene, the initial and selected gacha, the product
        /// list and the tutorial and button flags that drive every step below.
        /// </summary>
        private ShopMenuGahcaViewModel viewModel;

        private ShopMenuUi ShopMenu;                            //ショップメニュー
        /// <summary>
        /// Set in FadeIn from the active Unity scene name. ChangeHomeLevel reads it to go straight
        /// to HomeMenuMain instead of the base behaviour.
        /// </summary>
        private bool calledFromHomeScene;
        /// <summary>
        /// Starts at Normal, but FadeIn moves it to a list fetch state on the first frame.
        /// </summary>
        private State state = State.Normal;

        /// <summary>
        /// Written by StartGachaConfirm. OnConfirmGacha reads its price to decide whether the
        /// cards-in-town check is needed.
        /// </summary>
        private GachaProductViewModel selectGacha;
        private int selectGachaId;      //選んだガチャID
        /// <summary>
        /// Holds the draw count passed to StartGachaConfirm. It is multiplied by the price per draw
        /// and sent as the count in GachaApiTask.
        /// </summary>
        private int gachaCount;         //ガチャチケットの枚数
        /// <summary>
        /// Reused between calls, so PushedDetaileButton clears it before adding the three ids.
        /// </summary>
        private List<int> parkingGachaIds = new List<int>();

        //ガチャ切り替え状態
        private enum GachaChangeState
        {
            None,
            ChangeStart,
            ChangeStartWait,
            ChangeEndWait,
            End,
        }
        /// <summary>
        /// Only used while state is ChangeGachaWait. IsCanProcessingButton compares it with &lt;=,
        /// so the declared order None, ChangeStart, ChangeStartWait decides which steps block
        /// buttons.
        /// </summary>
        private GachaChangeState gachaChangeState;

        /// <summary>
        /// Declared order matters: OnTopSceneChanged uses state &gt;= Normal, so GachaListApi and
        /// GachaListApiFailed, which come before Normal, keep the back button from being restored.
        /// </summary>
        private enum State
        {
            GachaListApi,
            GachaListApiFailed,
            Normal,
            ChangeGachaWait,
            UnparchasableError,
            ConfirmGacha,
            ConfrimGachaUseInTownCard,
            GachaBuyApi,
            ErrorGacha,
            ErrorSelectGahca,
            End,
        }


        /// <summary>
        /// Created lazily by CreateMaterialDatas and refilled each time the menu starts. It is
        /// passed to both the list setup and the menu setup.
        /// </summary>
        public GachaResourceManager GachaResourceManager { get; private set; }

        /// <summary>
        /// Caches the view model and the shop menu UI that every later step uses, and reports true
        /// at once.
        /// </summary>
        protected override bool Init(bool isFirstFrame)
        {
            viewModel = GetViewModel<ShopMenuGahcaViewModel>();
            ShopMenu = EngineSingleton<UIManager>.Instance.GetShopMenuUi();

            return true;
        }

        /// <summary>
        /// All work runs on the first frame only. The list request it starts is completed on later
        /// ticks through ExecState.
        /// </summary>
        protected override bool FadeIn(bool isFirstFrame)
        {
            if (isFirstFrame)
            {
                PrevSceneId = viewModel.PrevSceneId;

                //子scene側でリセットがかからないケースがあるため、ここでもリセットしておく
                if (viewModel != null) viewModel.IsOpened = false;

                //ショップメニュー物理リセット
                ShopMenu.GachaMenuRoot.Reset();

                var globalUi = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
                if (globalUi != null) globalUi.PlayerStatus.SetVisiblePlayerIcon(false); // hack: ショップメニューが裏で気まずかった(1/2)

                // An exact match on the scene name "Home". Any other active scene leaves
                // ChangeHomeLevel on the base path.
                calledFromHomeScene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Home";

                //Api呼び出し
                GetGachaListApi();

                // The chat is reset before SetupGlobalChat so the new chat settings start from an
                // empty chat.
                ShopMenu.GachaMenuRoot.ResetChat();
                SetupGlobalChat(true, 3.5f);
                SetPauseGlobalChat(false);

                // Paired with ShowTown in FadeOut.
                HideTown();
            }

            return true;
        }

        /// <summary>
        /// Runs when a child scene (detail, diamond shop, card overflow) closes and this view is on
        /// top again. It restores the back button and the hidden player icon, but only once the
        /// list has loaded.
        /// </summary>
        protected override void OnTopSceneChanged(bool isTopScene)
        {
            if (isTopScene
                && state >= State.Normal)
            {
                ShowBackButton();
                var globalUi = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
                if (globalUi != null) globalUi.PlayerStatus.SetVisiblePlayerIcon(false); // hack: ショップメニューが裏で気まずかった(2/2)
            }
        }

        /// <summary>
        /// ExecChangeGacha runs on every tick, so a change animation finishes even while a child
        /// scene covers this view. ExecState runs only while this view is on top, so popup polling
        /// and API handling pause under a child scene.
        /// </summary>
        protected override void Tick(bool isFirstFrame)
        {
            base.Tick(isFirstFrame);

            if (state == State.ChangeGachaWait)
            {
                ExecChangeGacha();
            }

            if (IsTopScene)
            {
                ExecState();
            }
        }

        /// <summary>
        /// The first frame starts the close animation, hides the header, title and any unfinished
        /// building window, shows the town and returns false. Later frames return true once the
        /// close animation has stopped.
        /// </summary>
        protected override bool FadeOut(bool isFirstFrame)
        {
            if (isFirstFrame)
            {
                //ショップメニューを閉じる
                ShopMenu.GachaMenuRoot.CloseAnimation();

                var global_ui = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
                var common_ui = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();
                if (common_ui != null)
                {
                    global_ui.HeaderMenuRoot.HideMenu();
                    common_ui.TitleMenuRoot.HideMenu(false);
                }
                var card_detail = EngineSingleton<UIManager>.Instance.GetBuildingWindow();
                if (card_detail != null && !card_detail.IsMenuComplete)
                    card_detail.HideMenu();

                ShowTown();

                return false;
            }

            //ショップメニューが閉じるまで待つ
            if(ShopMenu.GachaMenuRoot.IsPlayingAnimation())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Repeats the hiding done in FadeOut, because Uninit may also run without it. Here the
        /// title is hidden with true instead of false, and IsOpened is cleared.
        /// </summary>
        public override void Uninit()
        {
            if (viewModel != null) viewModel.IsOpened = false;

            if (ShopMenu.GachaMenuRoot != null)
                ShopMenu.GachaMenuRoot.HideMenu();

            var global_ui = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
            var common_ui = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();
            if (common_ui != null)
            {
                global_ui.HeaderMenuRoot.HideMenu();
                common_ui.TitleMenuRoot.HideMenu(true);
            }
            var card_detail = EngineSingleton<UIManager>.Instance.GetBuildingWindow();
            if (card_detail != null && !card_detail.IsMenuComplete)
                card_detail.HideMenu();
        }

        /// <summary>
        /// Returns false without acting while an unfinished building window is open. Otherwise it
        /// returns true, even when the button is blocked, when the base class handles it, or when
        /// no case matches.
        /// </summary>
        public override bool OnButtonClicked(ButtonBase buttonPressed)
        {
            var card_detail = EngineSingleton<UIManager>.Instance.GetBuildingWindow();
            if (card_detail != null && !card_detail.IsMenuComplete)
                return false;

            // Blocked clicks still report true, so the click is treated as handled.
            if (!IsCanProcessingButton(buttonPressed.ButtonID))
                return true;    //処理したことにしてスキップ

            if (base.OnButtonClicked(buttonPressed))
                return true;    //処理したことにしてスキップ

            switch (buttonPressed.ButtonID)
            {
                case EButtonID.Shop_Gacha_Detail:
                    PushedDetaileButton();
                    break; 
                case EButtonID.Shop_Gacha_BoxGachaDetail:
                    PushedBoxGachaDetaileButton();
                    break; 
                case EButtonID.Shop_GachaListButton:
                    PushedGachaChangeButton(buttonPressed);
                    break;
                case EButtonID.Shop_Single_Gacha:
                    PushedSingleGachaButton();
                    break;
                case EButtonID.Shop_Ten_Gacha:
                    PushedMultiGachaButton();
                    break;
                case EButtonID.Shop_Gacha_Button:
                    PushedGachaButton(buttonPressed);
                    break;
                case EButtonID.Building_Type:
                    break;
                default:
                    break;
            }
            return true;
        }

        /// <summary>
        /// Held buttons are never handled here.
        /// </summary>
        public override bool OnButtonHeld(ButtonBase buttonPressed)
        {
            return false;
        }


        /// <summary>
        /// Constructor.
        /// </summary>
        public ShopMenuGachaView()
        {

        }


        /// <summary>
        /// For a parking gacha the detail view gets three ids built from the selected id. With base
        /// 100 and ShopParkingGachaGroupRangeNum 10 the list is [120, 110, 100]: the current-rate
        /// id, the next-rate id, then the base id. Other gachas pass one id and title. The detail
        /// scene opens as a child of this scene.
        /// </summary>
        private void PushedDetaileButton()
        {
            AudioManager.PlaySystemSound((int)Sound.SeId.SE_100);

            var detailViewModel = GetViewModel<ShopMenuGachaListViewModel>((int)UiSceneId.ShopMenuGachaDetail);
            if (viewModel.SelectGachaProduct.GachaType.IsParkingGacha())
            {
                parkingGachaIds.Clear();

                var baseGachaId = viewModel.SelectGachaProduct.GachaId;

                var currentRateGachaId = baseGachaId + MachikoroClient.GameConfig.ShopParkingGachaGroupRangeNum * 2;
                var nextRateGachaId = baseGachaId + MachikoroClient.GameConfig.ShopParkingGachaGroupRangeNum;

                parkingGachaIds.Add(currentRateGachaId);
                parkingGachaIds.Add(nextRateGachaId);
                parkingGachaIds.Add(baseGachaId);

                detailViewModel.Setup(ResourceManager.CommonTextTable.GetText("ShopParkingGachaDetailTitle"), parkingGachaIds);
            }
            else
            {
                detailViewModel.Setup(viewModel.SelectGachaProduct.GachaId, viewModel.SelectGachaProduct.Title);
            }
            EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.ShopMenuGachaDetail, SceneId, false);
        }

        /// <summary>
        /// Uses InitialGachaId, not the currently selected product.
        /// </summary>
        private void PushedBoxGachaDetaileButton()
        {
            AudioManager.PlaySystemSound((int)Sound.SeId.SE_100);

            var detailViewModel = GetViewModel<ShopMenuBoxGachaListViewModel>((int)UiSceneId.ShopMenuBoxGachaDetail);
            detailViewModel.Setup(viewModel.InitialGachaId);
            EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.ShopMenuBoxGachaDetail, SceneId, false);
        }

        /// <summary>
        /// The gacha id comes from the GachaMenuListButtonRoot above the pressed button. A missing
        /// button or root does nothing, so no sound plays.
        /// </summary>
        private void PushedGachaChangeButton(ButtonBase buttonPressed)
        {
            if (buttonPressed == null)
                return;

            var gachaListButtonRoot = buttonPressed.GetComponentInParent<GachaMenuListButtonRoot>();
            if (gachaListButtonRoot == null)
                return;

            AudioManager.PlaySystemSound((int)Sound.SeId.SE_100);

            StartChangeGacha(gachaListButtonRoot.GachaId);
        }

        /// <summary>
        /// When cards overflow, the overflow scene opens instead of a draw. Otherwise one draw is
        /// requested, unless the product allows only multi draws, in which case
        /// MaxGachaDrawableCount is used.
        /// </summary>
        private void PushedSingleGachaButton()
        {
            if (IsCardOverflow())
            {
                // This local viewModel hides the field inside this branch only; the else branch
                // uses the field.
                var viewModel = EngineSingleton<UiSceneManager>.Instance.GetViewModel<OverMaxCardNumMenuViewModel>((int)UiSceneId.OverMaxCardNum);
                viewModel.Setup();
                EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.OverMaxCardNum, SceneId, false);
            }
            else
            {
                int drawCount = 1;
                if(!viewModel.SelectGachaProduct.IsSingleDrawEnabled 
                    && viewModel.SelectGachaProduct.IsMultiDrawEnabled)
                {
                    drawCount = viewModel.MaxGachaDrawableCount;
                }
                StartGachaConfirm(viewModel.SelectGachaProduct, drawCount);
                AudioManager.PlaySystemSound((int)Sound.SeId.SE_04);
            }
        }

        /// <summary>
        /// Same overflow check as the single draw, but it always requests MaxGachaDrawableCount
        /// draws.
        /// </summary>
        private void PushedMultiGachaButton()
        {
            if (IsCardOverflow())
            {
                var viewModel = EngineSingleton<UiSceneManager>.Instance.GetViewModel<OverMaxCardNumMenuViewModel>((int)UiSceneId.OverMaxCardNum);
                viewModel.Setup();
                EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.OverMaxCardNum, SceneId, false);
            }
            else
            {
                StartGachaConfirm(viewModel.SelectGachaProduct, viewModel.MaxGachaDrawableCount);
                AudioManager.PlaySystemSound((int)Sound.SeId.SE_04);
            }
        }

        /// <summary>
        /// The product comes from the client view model by the GachaId of the
        /// GachaMenuDeicedButtonRoot above the button, not from the selected product. The draw
        /// count rule matches PushedSingleGachaButton.
        /// </summary>
        private void PushedGachaButton(ButtonBase buttonPressed)
        {
            if (IsCardOverflow())
            {
                var viewModel = EngineSingleton<UiSceneManager>.Instance.GetViewModel<OverMaxCardNumMenuViewModel>((int)UiSceneId.OverMaxCardNum);
                viewModel.Setup();
                EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.OverMaxCardNum, SceneId, false);
            }
            else
            {
                var gachaDeciedButtonRoot = buttonPressed.GetComponentInParent<GachaMenuDeicedButtonRoot>();
                if (gachaDeciedButtonRoot == null)
                    return;

                var gacha = MachikoroClient.ViewModel.GetGachaProduct(gachaDeciedButtonRoot.GachaId);
                int drawCount = 1;
                if (!gacha.IsSingleDrawEnabled && gacha.IsMultiDrawEnabled)
                {
                    // Here viewModel is the field, so the maximum draw count is this screen's
                    // value even for a product looked up by id.
                    drawCount = viewModel.MaxGachaDrawableCount;
                }
                StartGachaConfirm(gacha, drawCount);
                AudioManager.PlaySystemSound((int)Sound.SeId.SE_04);
            }
        }

        /// <summary>
        /// 任意ボタンが現在押せるか
        /// </summary>
        /// <param name="buttonId"></param>
        /// <returns></returns>
        private bool IsCanProcessingButton(EButtonID buttonId)
        {
            //常に押せるボタン
            if (buttonId == EButtonID.Shop_GachaListButton)
                return true;

            // While a switch is None, ChangeStart or ChangeStartWait, every button except the list
            // button is ignored. From ChangeEndWait on, during the in animation, buttons work
            // again.
            if (state == State.ChangeGachaWait && gachaChangeState <= GachaChangeState.ChangeStartWait)
            {
                //ガチャ切り替え開始待ち中はボタン無効
                return false;
            }

            return true;
        }

        /// <summary>
        /// Each case polls once per tick. Normal, ChangeGachaWait and End do nothing here, and End
        /// has no case at all, so the view stops acting.
        /// </summary>
        private void ExecState()
        {
            switch (state)
            {
                case State.GachaListApi:
                    OnGachaListApi();
                    break;
                case State.GachaListApiFailed:
                    // Waits until no error popup is showing, then refetches the list. If that
                    // request fails to start, the state stays GachaListApiFailed and the retry
                    // repeats on the next tick without an error popup.
                    if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(PopUpWindowType.Error))
                        break;
                    GetGachaListApi();
                    break;
                case State.Normal:
                    break;
                case State.ChangeGachaWait:
                    break;
                case State.UnparchasableError:
                    ExecUnpayableMessage();
                    break;
                case State.ConfirmGacha:
                    OnConfirmGacha();
                    break;
                case State.ConfrimGachaUseInTownCard:
                    OnConfirmGachaUseInTownCard();
                    break;
                case State.GachaBuyApi:
                    OnGachaBuyApi();
                    break;
                case State.ErrorGacha:
                    // Handled the same way as GachaListApiFailed: the list is refetched once the
                    // error popup closes.
                    if(EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(PopUpWindowType.Error))
                         break;
                    GetGachaListApi();
                    break;
                case State.ErrorSelectGahca:
                    ExecErrorSelectGacha();
                    break;
            }
        }

        /// <summary>
        /// Runs after StartGachaMenu showed its selection error. Once the popup closes it goes back
        /// and sets End, so ExecState does nothing more.
        /// </summary>
        private void ExecErrorSelectGacha()
        {
            if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(PopUpWindowType.Error))
                return;


            OnBack();

            state = State.End;
        }


        /// <summary>
        /// ガチャリストを取得
        /// </summary>
        /// <returns></returns>
        private bool GetGachaListApi()
        {
            //チュートリアルガチャはapi叩かない
            if (viewModel.IsTutorialGacha)
            {
                // The tutorial gacha is built locally. GachaListApi is still set so the next
                // tick's OnGachaListApi opens the menu the same way as after a real request.
                MachikoroClient.ViewModel.SetupTutorialGachaViewModel(viewModel.TutorialGachaId);
                state = State.GachaListApi;
                return true;
            }

            var gachaList = new GachaList();
            if (ExecWebApi(gachaList))
            {
                // The result is read on later ticks in OnGachaListApi.
                state = State.GachaListApi;
                return true;
            }
            else
            {
                state = State.GachaListApiFailed;
                return false;
            }
        }

        /// <summary>
        /// ガチャリストAPI受信時
        /// </summary>
        private void OnGachaListApi()
        {
            //チュートリアルガチャはメニューを開く
            if (viewModel.IsTutorialGacha)
            {
                StartGachaMenu();
                return;
            }

            // A missing web API object is handled like a failure, which leads to a retry through
            // GachaListApiFailed.
            WebApiBase webApi = WebApiManager.WebApi;
            if (webApi != null &&  webApi.IsSucceeded)
            {
                StartGachaMenu();
            }
            else
            {
                state = State.GachaListApiFailed;
            }
        }

        /// <summary>
        /// ガチャメニュー開始
        /// </summary>
        private void StartGachaMenu()
        {
            //ガチャプロダクトで表示できないガチャを消す
            viewModel.UpdateGachaProductList();

            // CreateMaterialDatas may also remove products whose material fails to load, so the
            // list can shrink here.
            if (!CreateMaterialDatas())
            {
                //表示可能なガチャがないので全て表示出来ない場合、エラーで抜ける
                StartMessage(ResourceManager.CommonTextTable.GetText("ShopGachaSelectError"), MessageButtonType.OneButton, MessageErrorType.Error);
                state = State.ErrorSelectGahca;
                return;
            }

            // The initial gacha is looked up only after that pruning. A false result is handled
            // the same way as an empty list.
            if (!viewModel.ChangeSelectGacha(viewModel.InitialGachaId))
            {
                //初期指定されてるガチャがない
                StartMessage(ResourceManager.CommonTextTable.GetText("ShopGachaSelectError"), MessageButtonType.OneButton, MessageErrorType.Error);
                state = State.ErrorSelectGahca;
                return;
            }

            // The rest of the setup runs only after both checks pass.
            ShopMenu.GachaMenuRoot.ShowMenu();

            ShowBackButton();
            var global_ui = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
            var common_ui = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();
            if (common_ui != null)
            {
                global_ui.PlayerStatus.SetVisiblePlayerIcon(false);
                common_ui.TitleMenuRoot.SetTitle(ResourceManager.CommonTextTable.GetText("Gacha"));
                common_ui.TitleMenuRoot.ShowMenu(false, false);
            }
            // Set only after the menu is shown; FadeIn and Uninit clear it.
            if (viewModel != null) viewModel.IsOpened = true;

            // SelectGachaProduct was set by ChangeSelectGacha above, so UpdateGachaMenu shows the
            // initial gacha.
            UpdateGachaTypeList();
            UpdateGachaMenu();
            // With DisableInAnimation the menu jumps to its opened pose instead of playing the
            // opening animation.
            if (viewModel.DisableInAnimation)
            {
                ShopMenu.GachaMenuRoot.OpenedAnimation();
            }
            else
            {
                ShopMenu.GachaMenuRoot.StartAnimation();
            }

            // Normal lets OnTopSceneChanged restore the back button from now on.
            state = State.Normal;
        }

        /// <summary>
        /// ガチャリスト表示更新
        /// </summary>
        private void UpdateGachaTypeList()
        {
            // Passes InitialGachaId, not the current selection, to the list setup.
            ShopMenu.GachaMenuRoot.SetupList(viewModel.GachaProductList, GachaResourceManager, viewModel.InitialGachaId);
        }

        /// <summary>
        /// ガチャメニュー表示更新
        /// </summary>
        private void UpdateGachaMenu()
        {
            // Reads the selection made by ChangeSelectGacha; ExecChangeGacha calls this after the
            // out animation ends.
            var gacha = viewModel.SelectGachaProduct;
            ShopMenu.GachaMenuRoot.SetupGachaMenu(gacha, GachaResourceManager, viewModel.MaxGachaDrawableCount);
        }

        /// <summary>
        /// Does nothing without the global UI. Otherwise the header is shown when back is enabled,
        /// and its argument is the negation of the home button flag.
        /// </summary>
        private void ShowBackButton()
        {
            var globalUi = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
            if (globalUi == null)
                return;

            if (viewModel.IsBackButtonEnabled)
            {
                globalUi.HeaderMenuRoot.ShowMenu(!viewModel.IsHomeButtonEnabled);
            }
            else
            {
                globalUi.HeaderMenuRoot.HideMenu();
            }
        }

        /// <summary>
        /// ガチャリストで表示できたガチャのインフォを作成する
        /// </summary>
        private bool CreateMaterialDatas()
        {
            if (GachaResourceManager == null)
                GachaResourceManager = new GachaResourceManager();

            // Clears earlier loads so the count below covers only the current list.
            GachaResourceManager.DeleteAllData();
            for (int i = 0; i < viewModel.GachaProductList.Count; i++)
            {
                int gachaId = viewModel.GachaProductList[i].GachaId;
                if (!GachaResourceManager.LoadMaterialData(gachaId))
                {
                    //表示ガチャ対象から消す
                    viewModel.DeleteGachaProductFromList(gachaId);
                    // Stepping i back re-reads index i, which after a deletion from
                    // GachaProductList holds the next product. With ids [5, 6, 7] and 6 failing, i
                    // goes 1 → 0 → 1 and then reads 7.
                    i--;
                }
            }

            //表示できるガチャが０なので、エラーにしてメニュー終了
            if (GachaResourceManager.GetMaterialDataCount() <= 0)
            {
                // A false result makes StartGachaMenu show the selection error.
                return false;
            }

            return true;
        }

        /// <summary>
        /// ガチャ更新確認メッセージ表示
        /// </summary>
        private void StartGachaConfirm(GachaProductViewModel product, int gachaCount)
        {
            // A null product leaves state and the stored selection unchanged.
            if (product == null)
                return;

            // These three fields feed PostGachaBuyApi, OnConfirmGacha and ShowUnpayableMessage on
            // later ticks.
            selectGacha = product;
            this.gachaCount = gachaCount;

            selectGachaId = product.GachaId;

            //チュートリアル時は確認なしで直接ガチャを引く
            if (EngineSingleton<TutorialManager>.Instance.IsGachaTutorialMode)
            {
                // In gacha tutorial mode the price check and the confirmation popup are both
                // skipped.
                PostGachaBuyApi();
                return;
            }

            //ガチャを弾けるか
            if (!CanGacha(product, gachaCount))
            {
                // ShowUnpayableMessage sets the error state, so the confirmation below is not
                // shown.
                ShowUnpayableMessage();
                return;
            }

            PriceInfo price = product.Price;
            var gachaName = product.Title;

            // Items and cards use the item template with the item or card name. Diamond, gold and
            // other types use the common template, and other types leave priceName null.
            string stringId = null;
            string priceName = null;
            switch (price.Type)
            {
                //ダイアの場合
                case ItemType.Diamond:
                    {
                        priceName = ResourceManager.CommonTextTable.GetFormatText("PriceTypeDiamond");
                        stringId = "ShopCommonGachaConfirm";
                    }
                    break;
                //ゴールドの場合
                case ItemType.Gold:
                    {
                        priceName = ResourceManager.CommonTextTable.GetFormatText("PriceTypeGold");
                        stringId = "ShopCommonGachaConfirm";
                    }
                    break;
                //アイテムの場合
                case ItemType.Item:
                    {
                        MiscItemData data = ResourceManager.MiscItemDatabase.GetData(price.Id);
                        // Unknown item data leaves priceName null in the formatted text.
                        if (data != null)
                            priceName = data.Name;

                        stringId = "ShopCommonGachaConfirmToItem";
                    }
                    break;
                //カードの場合
                case ItemType.Card:
                    {
                        var data = ResourceManager.CardDatabase.GetCardData(price.Id);
                        if (data != null)
                            priceName = data.FullName;

                        stringId = "ShopCommonGachaConfirmToItem";
                    }
                    break;
                default:
                    stringId = "ShopCommonGachaConfirm";
                    break;
            }

            // Total cost shown to the player; a price of 300 per draw with 10 draws gives 3000.
            // The argument order fills format slots 0 to 3 as total, price name, gacha name and
            // count.
            var requireItemNum = price.Num * gachaCount;
            string content = ResourceManager.CommonTextTable.GetFormatText(stringId, new object[] { requireItemNum, priceName, gachaName, gachaCount });

            StartMessage(content, MessageButtonType.YesNo, MessageErrorType.None);
            // The Yes/No answer is read on later ticks by OnConfirmGacha.
            state = State.ConfirmGacha;
        }

        /// <summary>
        /// ガチャ更新確認メッセージの結果を待つ
        /// </summary>
        private void OnConfirmGacha() 
        {
            // Waits while the popup is open. Any closing button other than Yes returns to Normal
            // without drawing.
            if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(PopUpWindowType.Normal))
                return;

            var button = EngineSingleton<UIManager>.Instance.GetPopUpWindowButtonID(PopUpWindowType.Normal);

            bool isTrue = (button == EButtonID.Common_Window_Yes);
            if (!isTrue)
            {
                state = State.Normal;
                return;
            }

            //デッキに組み込まれているカード使用する場合は確認ポップアップを出す
            if (selectGacha != null
                && selectGacha.Price.Type == ItemType.Card
                && IsUseFromPutInTown(selectGacha.Price.Id, selectGacha.Price.Num * gachaCount))
            {
                // The amount checked is price.Num * gachaCount, the same total CanGacha tested.
                // The second Yes/No is polled by OnConfirmGachaUseInTownCard.
                StartGachaConfirmUseInTownCard();
                return;
            }

            PostGachaBuyApi();
            return;
        }

        /// <summary>
        /// ガチャ更新確認メッセージ(デッキのカードを更新に使うか)を表示する
        /// </summary>
        private void StartGachaConfirmUseInTownCard()
        {
            // Reuses the normal popup, so the polling is the same as in OnConfirmGacha.
            string content = ResourceManager.CommonTextTable.GetText("ShopGachaConfirmUseCardInTown");
            StartMessage(content, MessageButtonType.YesNo, MessageErrorType.None);
            state = State.ConfrimGachaUseInTownCard;
        }

        /// <summary>
        /// デッキのカードを更新に使うか確認を待つ
        /// </summary>
        private void OnConfirmGachaUseInTownCard()
        {
            // Same polling as OnConfirmGacha. Only Yes leads to the purchase request.
            if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(PopUpWindowType.Normal))
                return;

            var button = EngineSingleton<UIManager>.Instance.GetPopUpWindowButtonID(PopUpWindowType.Normal);

            bool isTrue = (button == EButtonID.Common_Window_Yes);
            if (!isTrue)
            {
                state = State.Normal;
                return;
            }

            //ガチャを引くぞ！
            PostGachaBuyApi();
            return;
        }

        /// <summary>
        /// ガチャを取得するAPI
        /// </summary>
        private bool PostGachaBuyApi()
        {
            // The chat stays paused while the purchase runs. OnGachaBuyApi resumes it only on
            // failure, since on success the scene ends.
            SetPauseGlobalChat(true);

            int productId = selectGachaId;
            int num = gachaCount;

            // Uses the id and count saved by StartGachaConfirm, not the values in the current view
            // model.
            var task = new GachaApiTask(productId, num);
            if (ExecWebApiTask(task))
            {
                state = State.GachaBuyApi;
                return true;
            }
            else
            {
                //API呼び出しに失敗
                state = State.GachaListApiFailed;
                // A purchase that cannot start goes to GachaListApiFailed, which refetches the
                // gacha list rather than retrying the purchase.
                return false;
            }
        }

        /// <summary>
        /// Polled each tick while state is GachaBuyApi. On success it sets the next level and the
        /// home return point and ends; otherwise it resumes the chat and refetches the list.
        /// </summary>
        private void OnGachaBuyApi()
        {
            WebApiBase webApi = WebApiManager.WebApi;
            if (webApi != null && webApi.IsSucceeded)
            {
                //HomeSceneにリザルトメッセージを消さずにそのまま表示したいので
                EngineSingleton<UiSceneManager>.Instance.SetNextLevel("Gacha");
                // Tutorial draws return to the view model's tutorial point; other draws return to
                // the gacha point.
                if (viewModel.IsTutorialGacha)
                {
                    //チュートリアルの場合だけ復帰位置を変える
                    EngineSingleton<MachikoroClient>.Instance.HomeStartPoint = viewModel.TutorialReturnPoint;
                }
                else
                {
                    //ガチャシーン復帰位置再設定
                    EngineSingleton<MachikoroClient>.Instance.HomeStartPoint = HomeSceneStartPoint.Gacha;
                }

                // End has no case in ExecState, so the view makes no more calls.
                state = State.End;
            }
            else
            {
                SetPauseGlobalChat(false);
                state = State.GachaListApiFailed;
            }
        }

        #region ガチャ切り替え

        /// <summary>
        /// ガチャ切り替え開始
        /// </summary>
        /// <param name="gachaId"></param>
        private void StartChangeGacha(int gachaId)
        {
            //アウトアニメ開始
            ShopMenu.GachaMenuRoot.StartChangeAnimationOut();
            // The selection changes at once, but the menu contents are refreshed only after the
            // out animation ends in ExecChangeGacha.
            viewModel.ChangeSelectGacha(gachaId);

            gachaChangeState = GachaChangeState.ChangeStart;
            state = State.ChangeGachaWait;
        }


        /// <summary>
        /// A switch takes at least three ticks. ChangeStart only moves to ChangeStartWait, which
        /// delays the first animation check by one tick. ChangeStartWait waits for the out
        /// animation, refreshes the menu and starts the in animation. ChangeEndWait waits for it to
        /// end and returns to Normal.
        /// </summary>
        private void ExecChangeGacha()
        {
            switch (gachaChangeState)
            {
                case GachaChangeState.None:
                    // A None entry ends the switch at once without refreshing the menu.
                    gachaChangeState = GachaChangeState.End;
                    state = State.Normal;
                    break;
                case GachaChangeState.ChangeStart:
                    gachaChangeState = GachaChangeState.ChangeStartWait;
                    break;
                case GachaChangeState.ChangeStartWait:
                    if (ShopMenu.GachaMenuRoot.IsPlayingAnimation())
                        break;

                    UpdateGachaMenu();
                    
                    //インアニメ開始
                    ShopMenu.GachaMenuRoot.StartChangeAnimationIn();
                    gachaChangeState = GachaChangeState.ChangeEndWait;
                    break;
                case GachaChangeState.ChangeEndWait:
                    if (ShopMenu.GachaMenuRoot.IsPlayingAnimation())
                        break;

                    gachaChangeState = GachaChangeState.End;
                    state = State.Normal;
                    break;
                case GachaChangeState.End:

                    break;
            }
        }

        #endregion


        /// <summary>
        /// ガチャを引けるか
        /// </summary>
        /// <param name="product"></param>
        /// <param name="gachaCount"></param>
        /// <returns></returns>
        private bool CanGacha(GachaProductViewModel product, int gachaCount)
        {
            // Compares the amount held of the price's currency with price.Num * gachaCount.
            // Unknown price types keep haveNum at 0, so they pass only when the requirement is 0
            // or less. Holding 250 diamonds with a price of 300 and one draw gives false.
            PriceInfo price = product.Price;
            int haveNum = 0;
            switch (price.Type)
            {
                case ItemType.Diamond: haveNum = MachikoroClient.ViewModel.PlayerInfo.Diamond; break;
                case ItemType.Gold: haveNum = MachikoroClient.ViewModel.PlayerInfo.Gold; break;
                // Cards count only non-favorite copies, through GetCardCount.
                case ItemType.Card: haveNum = GetCardCount(product.Price.Id); break;
                case ItemType.Item: haveNum = MachikoroClient.ViewModel.GetItemNum(product.Price.Id); break;
                default: break;
            }

            int requireItemNum = price.Num * gachaCount;
            return haveNum >= requireItemNum;
        }

        /// <summary>
        /// ガチャに使えるカードの枚数
        /// </summary>
        /// <param name="cardId"></param>
        /// <returns></returns>
        private int GetCardCount(int cardId)
        {
            // The favorites of this card are kept back: they are taken off its count.
            int favoriteNum = 0;
            // Scans every owned card entry to count favorite copies of cardId.
            for (int i = 0; i < MachikoroClient.ViewModel.CardCount; i++)
            {
                var card = MachikoroClient.ViewModel.GetCardByIndex(i);
                if (card != null && card.Id == cardId && card.IsFavorite)
                    favoriteNum++;
            }

            // Clamped at zero; 5 copies with 2 favorites gives 3, and 2 copies with 3 favorites
            // gives 0.
            int num = MachikoroClient.ViewModel.GetCardNum(cardId) - favoriteNum;
            if (num <= 0)
                num = 0;

            return num;
        }


        /// <summary>
        /// Usable copies minus copies placed in town gives the free copies. With 3 usable and 2 in
        /// town, one copy is free, so using 2 returns true and the in-town confirmation is shown.
        /// </summary>
        private bool IsUseFromPutInTown(int cardId, int useCount)
        {
            int cardCountInTown = MachikoroClient.ViewModel.GetCardCountInTownByCardDataId(cardId);  //町に入っているカードの枚数を取得
            return (GetCardCount(cardId) - cardCountInTown) < useCount;     //カード数のうち、デッキに入っているカードの方が多い
        }


        /// <summary>
        /// Opened from the Home scene, going home changes straight to HomeMenuMain; otherwise the
        /// base class decides.
        /// </summary>
        protected override bool ChangeHomeLevel()
        {
            if (calledFromHomeScene)
            {
                ChangeNextScene((int)UiSceneId.HomeMenuMain, false);
                return true;
            }

            return base.ChangeHomeLevel();
        }

        /// <summary>
        /// The overflow check is skipped while the CharaGacha tutorial is playing, so the tutorial
        /// draw is never blocked by it.
        /// </summary>
        private bool IsCardOverflow()
        {
            var tutorialMgr = EngineSingleton<TutorialManager>.Instance;
            if (tutorialMgr.IsPlaying && tutorialMgr.CurrentId == TutorialId.CharaGacha)
                return false;

            return MachikoroClient.ViewModel.IsCardOverflow;
        }


        #region 支払い不能ポップアップ

        /// <summary>
        /// 支払い不能ポップアップを表示する
        /// </summary>
        private void ShowUnpayableMessage()
        {
            // The price is looked up again by selectGachaId instead of using selectGacha. With no
            // product or price it returns before changing state, so state stays as it was.
            GachaProductViewModel gachaProduct = MachikoroClient.ViewModel.GetGachaProduct(selectGachaId);
            PriceInfo priceInfo = gachaProduct == null ? null : gachaProduct.Price;
            if (priceInfo == null)
                return;

            string message = null;
            MessageButtonType buttonType = MessageButtonType.OneButton;
            switch (priceInfo.Type)
            {
                case ItemType.Diamond:
                    // When diamond purchase is enabled the popup asks Yes/No, and Yes opens the
                    // diamond shop in ExecUnpayableMessage; otherwise a single button is shown.
                    if (MachikoroClient.IsEnableBuyDiamond())
                    {
                        message = ResourceManager.CommonTextTable.GetText("ShopRestoreError");
                        buttonType = MessageButtonType.YesNo;
                    }
                    else
                    {
                        message = ResourceManager.CommonTextTable.GetText("ShopRestoreError_DisableAccounting");
                        buttonType = MessageButtonType.OneButton;
                    }
                    break;
                case ItemType.Gold:
                    message = ResourceManager.CommonTextTable.GetText("ShopErrorToGold");
                    buttonType = MessageButtonType.OneButton;
                    break;
                case ItemType.Item:
                {
                    var data = ResourceManager.MiscItemDatabase.GetData(priceInfo.Id);
                    // Unknown item or card data returns before the error state is set.
                    if (data == null)
                        return;
                    message = ResourceManager.CommonTextTable.GetFormatText("ShopErrorToCard", new object[]{data.Name});
                    buttonType = MessageButtonType.OneButton;
                    break;
                }
                case ItemType.Card:
                {
                    var data = ResourceManager.CardDatabase.GetCardData(priceInfo.Id);
                    if (data == null)
                        return;
                    message = ResourceManager.CommonTextTable.GetFormatText("ShopErrorToCard", new object[]{data.FullName});
                    buttonType = MessageButtonType.OneButton;
                    break;
                }
                default:
                    break;
            }

            //エラー発生
            this.state = State.UnparchasableError;
            // Default price types leave message null. The state is still UnparchasableError but no
            // popup is shown, so the next ExecUnpayableMessage finds no error popup and returns to
            // Normal.
            if (string.IsNullOrEmpty(message))
                return;

            this.StartMessage(message, buttonType, MessageErrorType.Error);
        }

        /// <summary>
        /// Runs once the error popup is gone. Yes can only come from the diamond Yes/No popup and
        /// opens the diamond shop; every path ends in Normal.
        /// </summary>
        private void ExecUnpayableMessage()
        {
            if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(PopUpWindowType.Error))
                return;

            var button = EngineSingleton<UIManager>.Instance.GetPopUpWindowButtonID(PopUpWindowType.Error);
            bool isYes = (button == EButtonID.Common_Window_Yes);
            if (isYes)
            {                         
                GachaProductViewModel gachaProduct = MachikoroClient.ViewModel.GetGachaProduct(selectGachaId);
                PriceInfo priceInfo = gachaProduct == null ? null : gachaProduct.Price;
                if (priceInfo != null)
                {
                    switch (priceInfo.Type)
                    {
                        case ItemType.Diamond:
                            // Purchase availability is checked again before the shop opens.
                            if (MachikoroClient.IsEnableBuyDiamond()) { ReqDiamondShop(); }
                            break;
                        case ItemType.Gold:
                            //疑似リクエストにしている特殊仕様のため、表示しない
                            break;
                        default:
                            break;
                    }
                }
            }


            // The diamond shop opens as a child scene, so this view returns to browsing when that
            // scene closes.
            state = State.Normal;
        }


        /// <summary>
        /// ダイアショップを開く
        /// </summary>
        private void ReqDiamondShop()
        {
            // This local viewModel hides the field. The diamond shop is told this gacha scene is
            // its previous scene.
            var viewModel = UiSceneView.GetViewModel<ShopMenuDiamondViewModel>((int)UiSceneId.ShopMenuDiamond);
            viewModel.Setup((int)UiSceneId.ShopMenuGacha);
            EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.ShopMenuDiamond, this.SceneId, false);
        }

        /// <summary>
        /// ゴールドショップを開く
        /// </summary>
        private void ReqGoldShop()
        {
            // Opens the gold shop as a child of this scene, in the same way ReqDiamondShop opens
            // the diamond shop.
            var viewModel = UiSceneView.GetViewModel<ShopMenuGoldViewModel>((int)UiSceneId.ShopMenuGold);
            viewModel.Setup(0);
            EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.ShopMenuGold, this.SceneId, false);
        }

        #endregion

        #region 吹き出し

        /// <summary>
        /// Chat text from the base class is shown in the gacha menu. It is dropped when the menu UI
        /// is missing.
        /// </summary>
        protected override void UpdateViewChat(string chat)
        {
            if (ShopMenu == null || ShopMenu.GachaMenuRoot == null)
                return;

            ShopMenu.GachaMenuRoot.StartChat(chat);
        }

        /// <summary>
        /// Reports false when the menu UI is missing, so nothing counts as being shown.
        /// </summary>
        protected override bool IsViewingChat()
        {
            if (ShopMenu == null || ShopMenu.GachaMenuRoot == null)
                return false;

            return ShopMenu.GachaMenuRoot.IsViewingChat();
        }
        #endregion
    }
}
