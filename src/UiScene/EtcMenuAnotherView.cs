/*
 * Drives the extra options list screen under the ETC menu. On entry it opens a list built from the
 * view model's DataList, shows the shop background menu and a title, and waits for the open
 * animation before hiding the header and player icon. Clicking a row plays a sound and, by the
 * row's data index, replaces this scene with the diamond balance scene, creates another scene with
 * this scene's id, or starts the link auth token API task. A small State field carries that
 * request across frames: the click sets it, and Tick clears it on the next top-scene frame. Back
 * and Home close the shop background menu before the base navigation.
 */
using UnityEngine;
using UI;
using Machikoro;

namespace UiScene
{
    public class EtcMenuAnotherView : HomeMenuWithBgViewBase
    {
        /// <summary>
        /// None means no request is pending; SaveLinkAuthToken is set only after the API task was
        /// started and is cleared by the first Tick that handles it.
        /// </summary>
        private enum State
        {
            None,
            SaveLinkAuthToken,
        }

        /// <summary>
        /// Fetched in Init; FadeIn hands its DataList to the list UI, and that list stays null
        /// until the view model's Setup has run.
        /// </summary>
        EtcMenuAnotherViewModel viewModel;

        /// <summary>
        /// Cached in Init; every later phase dereferences it without a null check.
        /// </summary>
        EtcMenuUi ETCMenu;
        State state;

        public EtcMenuAnotherView()
        {
        }

        protected override bool Init(bool isFirstFrame)
        {
            viewModel = GetViewModel<EtcMenuAnotherViewModel>();

            ETCMenu = EngineSingleton<UIManager>.Instance.GetETCMenuUi();

            return true;
        }

        /// <summary>
        /// Returns false on the first frame and while the list's open animation plays, and true
        /// only once it has finished and the header and player icon are hidden.
        /// </summary>
        protected override bool FadeIn(bool isFirstFrame)
        {
            CommonMenuUi commonUi = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();

            if (isFirstFrame)
            {
                //1つ前に開いていたシーンID
                PrevSceneId = (int)UiSceneId.EtcMenuOption;


                //BGMのメニューが見えなくならないように表示
                ShopMenuUi shopUi = EngineSingleton<UIManager>.Instance.GetShopMenuUi();
                if (shopUi != null)
                {
                    shopUi.BGMenuRoot.ShowMenu();
                    shopUi.BGMenuRoot.StartAnimation();
                }

                // Show, fill, then animate: the open animation starts with the rows from DataList
                // already in place.
                ETCMenu.AnotherMenuRoot.ShowMenu();
                ETCMenu.AnotherMenuRoot.UpdateList(viewModel.DataList);
                ETCMenu.AnotherMenuRoot.StartOpenAnimation();

                if (commonUi != null)
                {
                    commonUi.TitleMenuRoot.SetTitle(ResourceManager.CommonTextTable.GetText("EtcMenuTop"));
                    commonUi.TitleMenuRoot.ShowMenu(false, false);
                }

                return false;
            }

            if (ETCMenu.AnotherMenuRoot.IsPlayingAnim() == true)
            {
                return false;
            }

            // Reached only after the open animation ends, so the header and player icon are hidden
            // at the end of the fade-in rather than on its first frame.
            GlobalMenuUi globalUi = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
            if (globalUi != null)
            {
                //ETC画面で画面内右上に「ダイヤ所持量」を表示しない(1803090001)
                globalUi.HeaderMenuRoot.ShowMenu(false);
                globalUi.PlayerStatus.SetVisiblePlayerIcon(false);
            }

            return true;
        }

        /// <summary>
        /// Input on the list follows top-scene status; each time this scene becomes top again, the
        /// header is hidden once more as in FadeIn.
        /// </summary>
        protected override void OnTopSceneChanged(bool isTopScene)
        {
            ETCMenu.AnotherMenuRoot.SetEnableInput(isTopScene);
            if (isTopScene)
            {
                GlobalMenuUi globalUi = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
                if (globalUi != null)
                {
                    //ETC画面で画面内右上に「ダイヤ所持量」を表示しない(1803090001)
                    globalUi.HeaderMenuRoot.ShowMenu(false);
                }
            }
        }

        protected override void Tick(bool isFirstFrame)
        {
            base.Tick(isFirstFrame);

            // Nothing below runs while another scene is on top, so a pending SaveLinkAuthToken
            // state waits until this scene is top again.
            if (IsTopScene == false)
            {
                return;
            }

            // フォーカス部分をブロックしていたプリベンタブルボタンBGオブジェクトを非アクティブに変更
            if (viewModel.IsProcessingSaveLinkAuth == false)
            {
                // IsProcessingSaveLinkAuth always returns false, so this call runs on every
                // top-scene frame.
                SetActivePrebentableButtonBG(false);
            }

            // Dispatches a pending request once, since OnSaveLinkAuthToken resets state to None.
            switch (state)
            {
            case State.SaveLinkAuthToken: OnSaveLinkAuthToken(); break;
            }
        }

        /// <summary>
        /// The first frame starts the list close animation and hides header and title; later frames
        /// wait for the title to close and the animation to end, then hide the list and return
        /// true.
        /// </summary>
        protected override bool FadeOut(bool isFirstFrame)
        {
            CommonMenuUi commonUi = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();

            GlobalMenuUi globalUi = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();

            if (isFirstFrame)
            {
                ETCMenu.AnotherMenuRoot.StartCloseAnimation();

                if (globalUi != null)
                {
                    globalUi.HeaderMenuRoot.HideMenu();
                }

                if (commonUi != null)
                {
                    commonUi.TitleMenuRoot.HideMenu();
                }

                return false;
            }

            // When commonUi is null there is nothing to wait on, and the list is hidden on the
            // second frame even if its close animation is still running.
            if (commonUi != null)
            {
                if (commonUi.TitleMenuRoot.IsClosed() == false || ETCMenu.AnotherMenuRoot.IsPlayingAnim() == true)
                {
                    return false;
                }
            }

            ETCMenu.AnotherMenuRoot.HideMenu();

            return true;
        }

        /// <summary>
        /// Hides the list, header and title directly, without waiting for any animation.
        /// </summary>
        public override void Uninit()
        {
            if (ETCMenu.AnotherMenuRoot != null) { ETCMenu.AnotherMenuRoot.HideMenu(); }

            GlobalMenuUi globalUi = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();

            if (globalUi != null)
            {
                globalUi.HeaderMenuRoot.HideMenu();
            }

            CommonMenuUi commonUi = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();

            if (commonUi != null)
            {
                commonUi.TitleMenuRoot.HideMenu(true);
            }
        }

        public override bool OnButtonClicked(ButtonBase buttonPressed)
        {
            if (base.OnButtonClicked(buttonPressed) == true)
            {
                return true;
            }

            // Every list row shares this button ID, so rows are told apart by their data index;
            // true is returned for any such row, even one whose index matches no case.
            if (buttonPressed.ButtonID == EButtonID.Option_OptionListId)
            {
                AudioManager.PlaySystemSound((int)Sound.SeId.SE_04);

                // ボタンデータのインデックスが指定データ
                EtcAnotherListButton pListButton = buttonPressed.GetComponent<EtcAnotherListButton>();
                switch ((Machikoro.EEtcItem)pListButton.GetDataIndex())
                {
                // Only DiamondBalance uses ChangeNextScene; the other scene entries call
                // CreateScene with this scene's id, and each sets up its target view model first.
                case Machikoro.EEtcItem.DiamondBalance:
                    {
                        DiamondBalanceMenuViewModel vm = GetViewModel<DiamondBalanceMenuViewModel>((int)UiSceneId.DiamondBalance);
                        vm.Setup();
                        ChangeNextScene((int)UiSceneId.DiamondBalance);
                    }
                    break;
                case Machikoro.EEtcItem.Copyright:
                    {
                        EtcMenuCopyrightViewModel vm = GetViewModel<EtcMenuCopyrightViewModel>((int)UiSceneId.EtcMenuCopyright);
                        vm.Setup();
                        EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.EtcMenuCopyright, SceneId);
                    }
                    break;
                case Machikoro.EEtcItem.Credit:
                    {
                        EtcMenuCreditViewModel vm = GetViewModel<EtcMenuCreditViewModel>((int)UiSceneId.EtcMenuCredit);
                        vm.Setup();
                        EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.EtcMenuCredit, SceneId);
                    }
                    break;
                // Starts the link auth token API task instead of opening a scene.
                case Machikoro.EEtcItem.DataTakeOver:
                    SaveLinkAuthToken();
                    break;
                case Machikoro.EEtcItem.Inquiry:
                    {
                        EtcMenuInquiryViewModel vm = GetViewModel<EtcMenuInquiryViewModel>((int)UiSceneId.EtcMenuInquiry);
                        vm.Setup();
                        EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.EtcMenuInquiry, SceneId);
                    }
                    break;
                case Machikoro.EEtcItem.Policy:
                    {
                        EtcMenuPolicyViewModel vm = GetViewModel<EtcMenuPolicyViewModel>((int)UiSceneId.EtcMenuPolicy);
                        vm.Setup();
                        EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.EtcMenuPolicy, SceneId);
                    }
                    break;
                }

                return true;
            }

            return false;
        }

        public override bool OnButtonHeld(ButtonBase buttonPressed)
        {
            return false;
        }

        /// <summary>
        /// Closes the shop background menu shown in FadeIn before the base back handling.
        /// </summary>
        public override bool OnBack()
        {
            // 遷移先の画面で表示するBGMオブジェクトをClose
            ShopMenuUi shopUi = EngineSingleton<UIManager>.Instance.GetShopMenuUi();
            if (shopUi != null)
            {
                shopUi.BGMenuRoot.CloseAnimation();
            }

            return base.OnBack();
        }

        /// <summary>
        /// Same closing step as OnBack, ahead of the base home handling.
        /// </summary>
        public override bool OnHome()
        {
            // 遷移先の画面で表示するBGMオブジェクトをClose
            ShopMenuUi shopUi = EngineSingleton<UIManager>.Instance.GetShopMenuUi();
            if (shopUi != null)
            {
                shopUi.BGMenuRoot.CloseAnimation();
            }

            return base.OnHome();
        }

        // ランダム文字列の取得API発行
        private bool SaveLinkAuthToken()
        {
            // ApiTask生成
            viewModel.SetupSaveLinkAuthApiTask();

            // 引継ぎデータ保存開始処理
            if (ExecWebApiTask(viewModel.SaveLinkAuthApiTask))
            {
                // フォーカス部分をブロックオブジェクトをアクティブに変更
                state = State.SaveLinkAuthToken;
                // Each click builds a fresh SaveLinkAuthApiTask, and state is switched only when
                // ExecWebApiTask accepted it, so Tick checks the latest task.
                SetActivePrebentableButtonBG(true);
                return true;
            }
            else
            {
                // Not started: state and the blocking background stay as they were.
                return false;
            }
        }

        private bool OnSaveLinkAuthToken()
        {
            // Cleared before the result check so this handler runs once per started request.
            state = State.None;
            if (viewModel.SaveLinkAuthApiTask.IsSucceeded)
            {
            }
            return true;
        }

        // プリベンタブルボタンをブロック中のUIのアクティブを切り替え
        private void SetActivePrebentableButtonBG(bool isActive)
        {
            PreventableButtonBGMenu preventableButtonBG = null;

            SystemUi systemUi = EngineSingleton<UIManager>.Instance.GetSystemUi();
            if (systemUi != null)
            {
                preventableButtonBG = systemUi.PreventableButtonBG;
            }
        }
    }
}
