/*
 * Shows the player's item box on the home menu's item-box panel, filled from
 * ItemBoxViewModel.ItemList at Init. Clicking an item opens a dice or item detail scene. The use
 * button starts a flow that Tick drives through ItemBoxWindowState: a yes/no confirmation, a use
 * request, a result message, then a list refresh. Each waiting step polls the normal pop-up until
 * it closes. selectListIcon carries the chosen item from the click to the request.
 */
using Machikoro;
using UI;
using WebApi;

namespace UiScene
{
    public class ItemBoxView : HeaderMenuViewBase
    {
        /// <summary>
        /// Use flow: UseConfirmation goes to Normal on No, to UseItemResult when the request is
        /// accepted, or else to UseItemError. UseItemResult goes to UseItemResultCloseWait on
        /// success or to UseItemError on failure. The last two both end in Normal.
        /// </summary>
        public enum ItemBoxWindowState
        {
            None,
            Normal,
            UseItemResult,
            UseItemResultCloseWait,
            UseItemError,
            UseConfirmation,
        }

        private ItemBoxViewModel viewModel;

        private ItemBoxRoot ItemBoxRoot;

        /// <summary>
        /// Starts as None, which Tick treats like Normal.
        /// </summary>
        private ItemBoxWindowState State;

        private ItemBoxListIcon selectListIcon;


        protected override bool Init(bool isFirstFrame)
        {
            viewModel = GetViewModel<ItemBoxViewModel>();

            var mainMenuUi = EngineSingleton<UIManager>.Instance.GetHomeMenuUi();

            ItemBoxRoot = mainMenuUi.ItemBoxRoot;
            ItemBoxRoot.ShowMenu();
            ItemBoxRoot.SetItemList(viewModel.ItemList);

            return true;
        }

        protected override bool FadeIn(bool isFirstFrame)
        {

            var tutorialManager = EngineSingleton<TutorialManager>.Instance;
            var flag = Machikoro.HelpFlags.ItemBox;

            if (tutorialManager.ShowsHelp(flag))
            {
                //  チュートリアル.
                tutorialManager.ShowHelp("SceneTips_ItemBox", flag);
            }

            return true;
        }

        protected override void OnTopSceneChanged(bool isTopScene)
        {
        }

        /// <summary>
        /// base.Tick runs before the top-scene check, so only the use flow pauses while another
        /// scene covers this one.
        /// </summary>
        protected override void Tick(bool isFirstFrame)
        {
            base.Tick(isFirstFrame);

            if (!IsTopScene)
            {
                return;
            }

            switch (State)
            {
                case ItemBoxWindowState.Normal:
                    // なし.
                    break;
                case ItemBoxWindowState.UseConfirmation:
                    ExecItemUseConfirm();
                    break;
                case ItemBoxWindowState.UseItemResult:
                    OnItemUse();
                    break;
                case ItemBoxWindowState.UseItemResultCloseWait:
                    ExecItemUsed();
                    break;
                case ItemBoxWindowState.UseItemError:
                    ExecUseItemError();// エラー時.
                    break;
                default:
                    break;
            }
        }

        protected override bool FadeOut(bool isFirstFrame)
        {
            if (isFirstFrame)
            {
                ItemBoxRoot.PlayCloseAnimation();
                return false;
            }

            if (ItemBoxRoot.IsPlayingAnimation)
            {
                return false;
            }

            return true;
        }

        public override void Uninit()
        {
            // アイテム欄ウィンドウを閉じる.
            if (ItemBoxRoot != null)
            {
                ItemBoxRoot.HideMenu();
            }
        }


        /// <summary>
        /// Gives the base class the first chance at the click. Past that point, both handled
        /// buttons still return false. Items without BaseData are ignored, and dice open the dice
        /// window instead of the generic detail window.
        /// </summary>
        public override bool OnButtonClicked(ButtonBase buttonPressed)
        {
            if (base.OnButtonClicked(buttonPressed))
            {
                return true;
            }


            switch (buttonPressed.ButtonID)
            {
                case EButtonID.ItemBoxItemUse:
                    AudioManager.PlaySystemSound((int)Sound.SeId.SE_04);
                    StartItemUseConfirmation(buttonPressed.GetComponentInParent<ItemBoxListIcon>());
                    break;
                case EButtonID.ItemBoxItemList:
                    var itemInfo = buttonPressed.GetComponentInParent<ItemBoxListIcon>();
                    if (itemInfo.BaseData != null)
                    {
                        if (itemInfo.BaseData.ItemType == MiscItemType.Dice)
                        {
                            OpenDiceDetail(itemInfo);
                        }
                        else
                        {
                            OpenItemDetail(itemInfo);
                        }
                    }
                    break;
                default:
                    break;
            }
            return false;

        }

        /// <summary>
        /// Looks the die up by BaseData.Param and fills the dice window's view model with it and
        /// the owned count. It then creates that scene, passing this scene's SceneId.
        /// </summary>
        private void OpenDiceDetail(ItemBoxListIcon DiceData)
        {
            AudioManager.PlaySystemSound((int)Sound.SeId.SE_04);
            var diceData = ResourceManager.DiceDatabase.GetDiceData(DiceData.BaseData.Param);
            var haveNum = DiceData.BaseData.ItemNum;

            var viewModelId = UiSceneId.DiceWindow;

            var viewModel = EngineSingleton<UiSceneManager>.Instance.GetViewModel<UiSceneDiceWindowViewModel>((int)viewModelId);

            viewModel.Setup(diceData, haveNum);

            EngineSingleton<UiSceneManager>.Instance.CreateScene((int)viewModelId, SceneId);
        }

        /// <summary>
        /// Setup runs before CreateScene because the detail window reads ItemId and Stock from this
        /// view model in its FadeIn.
        /// </summary>
        private void OpenItemDetail(ItemBoxListIcon itemData)
        {
            AudioManager.PlaySystemSound((int)Sound.SeId.SE_04);

            var viewModelId = UiSceneId.ItemDetaileWindow;

            var viewModel = EngineSingleton<UiSceneManager>.Instance.GetViewModel<UiSceneItemDetaileWindowViewModel>((int)viewModelId);

            viewModel.Setup(itemData.BaseData.ItemId, itemData.BaseData.ItemNum);

            // 表示.
            EngineSingleton<UiSceneManager>.Instance.CreateScene((int)viewModelId,SceneId);

        }

        #region ItemUse

        /// <summary>
        /// Stores the icon even when it is null. A null icon shows no confirmation and leaves the
        /// state unchanged.
        /// </summary>
        private void StartItemUseConfirmation(ItemBoxListIcon data)
        {
            selectListIcon = data;
            
            if (data != null)
            {
                // 使用確認メッセージ.
                var text = ResourceManager.CommonTextTable.GetFormatText("ItemUseConfirmation");
                StartMessage(text, MessageButtonType.YesNo);
                State = ItemBoxWindowState.UseConfirmation;
            }
        }
        /// <summary>
        /// Runs on every top-scene Tick until the pop-up closes, then reads which button closed it.
        /// Anything but Yes returns to Normal.
        /// </summary>
        private void ExecItemUseConfirm()
        {
            // メッセージが終わるまで待つ.
            if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(PopUpWindowType.Normal))
            {
                return;
            }

            // はい.
            var isYes = EngineSingleton<UIManager>.Instance.GetPopUpWindowButtonID(PopUpWindowType.Normal) == EButtonID.Common_Window_Yes;
            if (isYes == false)
            {
                // いいえ.
                State = ItemBoxWindowState.Normal;
                return;
            }
            UseItemApi();
        }

        /// <summary>
        /// With no selected icon, the flow goes to UseItemError. Otherwise the item's id goes into
        /// an ItemsItemIdUseApiTask, and UseItemResult is entered only if ExecWebApiTask accepts
        /// it.
        /// </summary>
        private void UseItemApi()
        {
            if (selectListIcon == null)
            {
                State = ItemBoxWindowState.UseItemError;
                return;
            }

            var itemID = selectListIcon.BaseData.ItemId;

            var id = new ItemsItemIdUseApiTask(itemID);

            if (ExecWebApiTask(id))
            {
                State = ItemBoxWindowState.UseItemResult;
                return;
            }
            
            State = ItemBoxWindowState.UseItemError;

        }

        /// <summary>
        /// Reads the result from the shared WebApi on the first top-scene Tick after the request.
        /// Success shows the completion message and waits for it to close; failure goes straight to
        /// UseItemError.
        /// </summary>
        private void OnItemUse()
        {
            var api = WebApi.WebApiManager.WebApi;
            if (api.IsSucceeded == true)
            {
                // 完了メッセージ.
                var text = ResourceManager.CommonTextTable.GetText("ItemUseResult");
                StartMessage(text, MessageButtonType.OneButton);
                State = ItemBoxWindowState.UseItemResultCloseWait;
            }
            else
            {
                State = ItemBoxWindowState.UseItemError;
            }
        }

        /// <summary>
        /// After the completion message closes, the view model rebuilds its list from client data
        /// and the panel is refilled with it. The shown counts then follow the data after the use.
        /// </summary>
        private void ExecItemUsed()
        {
            if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(PopUpWindowType.Normal))
            {
                return;
            }

            viewModel.UpdateLise();

            if(ItemBoxRoot !=  null)
            {
                ItemBoxRoot.SetItemList(viewModel.ItemList);
            }

            State = ItemBoxWindowState.Normal;
        }
        /// <summary>
        /// Returns to Normal without showing any message.
        /// </summary>
        public void ExecUseItemError()
        {
            State = ItemBoxWindowState.Normal;
        }
        #endregion


    }
}
