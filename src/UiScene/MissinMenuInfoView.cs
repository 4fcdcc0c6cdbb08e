/*
 * Shows the details of one mission in the global menu's mission info panel, using the data
 * prepared by MissinMenuInfoViewModel. FadeIn first waits for an optional mission-clear request,
 * then fills the panel and waits for its opening animation. A failed request switches to Error
 * mode, which waits for the error popup to close and then ends the scene. A mission shown in its
 * cleared state moves mode to Clear: Tick waits for the panel's clear display, starts a get-effect
 * for a reward, counts down effectWaitTime, then in GetEfferct refreshes the player status and the
 * mission list and returns to None. FadeOut reports completion or error back to the view model.
 */
using UnityEngine;
using UI;
using WebApi;
using Machikoro;

namespace UiScene
{
    /// <summary>
    /// ミッション情報ビュー
    /// </summary>
    public class MissinMenuInfoView : HeaderMenuViewBase
    {
        /// <summary>
        /// 動作モード
        /// </summary>
        private enum Mode
        {
            /// <summary>
            /// First is set on the first FadeIn frame and is replaced by None once the panel is
            /// filled. Error, Clear and GetEfferct are the modes Tick acts on.
            /// </summary>
            First,      // 初回
            None,       // 通常時モード
            Error,      // エラー発生モード
            Clear,      // クリアモード
            GetEfferct, // クリア演出中モード
        }

        /// <summary>
        /// ViewModelキャッシュ
        /// </summary>
        private MissinMenuInfoViewModel viewModel;

        /// <summary>
        /// Starts at None; FadeIn sets First on its first frame.
        /// </summary>
        private Mode mode = Mode.None;
        /// <summary>
        /// メニューUI
        /// </summary>
        private GlobalMenuUi globalMenuUi;

        /// <summary>
        /// 報酬演出用待ち時間
        /// </summary>
        private float effectWaitTime;

        /// <summary>
        /// 報酬演出用index
        /// </summary>
        private int effectRewardIndex;

        /// <summary>
        /// 初期化
        /// </summary>
        protected override bool Init(bool isFirstFrame)
        {
            viewModel = GetViewModel<MissinMenuInfoViewModel>();

            // メニューUI
            globalMenuUi = UIManager.Instance.GetGlobalMenuUi();

            return true;
        }

        /// <summary>
        /// フェードイン
        /// </summary>
        protected override bool FadeIn(bool isFirstFrame)
        {
            MissionListData data = viewModel.MissionData;
            // Without mission data, FadeIn finishes at once and nothing is shown; mode keeps its
            // current value, None on a first show, so Tick does nothing.
            if (data == null)
            {
                return true;
            }

            if (isFirstFrame)
            {
                mode = Mode.First;
            }

            // 初回はAPIタスクの完了を待つ
            if (mode == Mode.First)
            {
                // Waits only when a clear request was attached. Returning false keeps FadeIn
                // running on the next frame until the task finishes, and a failed task switches to
                // Error.
                if (viewModel.MissionClearApiTask != null)
                {
                    if (viewModel.MissionClearApiTask.IsFinished)
                    {
                        if (viewModel.MissionClearApiTask.IsFailed)
                        {
                            mode = Mode.Error;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            // エラー発生時
            if (mode == Mode.Error)
            {
                // In Error mode the fade-in counts as done once the error popup is showing; Tick
                // then ends the scene after the popup closes.
                return UIManager.Instance.IsShowingPopUpWindow(PopUpWindowType.Error);
            }
            // 初回
            else if (mode == Mode.First)
            {
                // サウンド
                AudioManager.PlaySystemSound((int)Sound.SeId.SE_100);

                // 表示開始
                globalMenuUi.MissionInfoRoot.ShowMenu();
                // mode becomes None here, so the next FadeIn call, which sees isFirstFrame as
                // false, takes the last branch and waits for the open animation.
                bool ternEnable = viewModel.EnableShortcut;
                mode = Mode.None;
                // The panel gets a bool for whether the mission state is New, and ternEnable
                // carries the view model's EnableShortcut value.
                globalMenuUi.MissionInfoRoot.SetInfo(
                    data.uniqueId,
                    viewModel.MissionTabType,
                    data.title,
                    data.npcId,
                    data.info,
                    data.condition,
                    data.state == MissionListState.New,
                    data.isPassport,
                    data.hasTimeLimit,
                    ternEnable
                    );

                globalMenuUi.MissionInfoRoot.UpdateProgress(data.progressRate, data.progressText);
                globalMenuUi.MissionInfoRoot.UpdateTime(data.timeText);

                // 報酬リストをセットアップ
                int rewardCount = globalMenuUi.MissionInfoRoot.GetRewardNum();
                // The panel has a fixed number of reward slots, and slots past the end of
                // rewardList are hidden. For example, 3 slots and 2 rewards fill slots 0 and 1 and
                // hide slot 2; rewards beyond the slot count are not shown.
                for (int index = 0; index < rewardCount; index++)
                {
                    bool active = (index < data.rewardList.Count);
                    globalMenuUi.MissionInfoRoot.SetRewardVisible(index, active);
                    if (active)
                    {
                        globalMenuUi.MissionInfoRoot.SetRewardInfo(index, data.rewardList[index]);
                    }                
                }
                var ui = UIManager.Instance.GetGlobalMenuUi();
                if(ui != null){
                    // Hides the header menu while the info panel is shown.
                    ui.HeaderMenuRoot.HideMenu();
                }

                // 新たな情報画面をチェックしていたならばミッション情報を更新する
                if (data.state == MissionListState.New)
                {
                    // The mission list view model is fetched by the MissionMenuMain scene id and
                    // refreshed.
                    MissionListViewModel missionViewModel = GetViewModel<MissionListViewModel>((int)UiSceneId.MissionMenuMain);
                    missionViewModel.RefreshMissionList();
                }

                // Returning false keeps the fade-in going for at least one more frame.
                return false;
            }
            else
            {
                // Waits for the panel's opening animation before deciding whether to start the
                // clear sequence.
                if (globalMenuUi.MissionInfoRoot.IsOpenPlayingAnim())
                {
                    return false;
                }
                mode = Mode.None;

                // クリアしていたら演出行なう
                if (data.state == MissionListState.Clear)
                {
                    // Clear mode hands the reward effect over to Tick, starting with the first
                    // reward at index 0.
                    mode = Mode.Clear;
                    // タイトル変更
                    globalMenuUi.MissionInfoRoot.StartClear();
                    effectRewardIndex = 0;
                }
                return true;
            }
        }

        /// <summary>
        /// 表示シーンが切り替わった時
        /// </summary>
        /// <param name="isTopScene"></param>
        protected override void OnTopSceneChanged(bool isTopScene)
        {

        }

        /// <summary>
        /// ティック
        /// </summary>
        protected override void Tick(bool isFirstFrame)
        {
            switch (mode)
            {
                case Mode.Error:
                    // The scene ends only after the error popup has closed.
                    if (!UIManager.Instance.IsShowingPopUpWindow(PopUpWindowType.Error))
                    {
                        End();
                    }
                    break;
                case Mode.Clear:
                // ExecModeClear and ExecModeGetEffect run one after the other. Clear starts a
                // reward effect and switches to GetEfferct, which waits and then returns to None.
                ExecModeClear();
                    break;
                case Mode.GetEfferct:
                ExecModeGetEffect();
                    break;
            }
        }

        /// <summary>
        /// フェードアウト
        /// </summary>
        protected override bool FadeOut(bool isFirstFrame)
        {
            if (mode == Mode.Error)
            {
                // After an error, the view model is flagged and the hide animation is skipped; the
                // code goes straight to HideMenu and SetMenuComplete below.
                viewModel.SetError();
            }
            else
            {
                // The first frame starts the hide animation, plays the sound and closes any open
                // card detail popup. Later frames return false until the animation ends.
                if (isFirstFrame)
                {
                    globalMenuUi.MissionInfoRoot.StartHide();

                    AudioManager.PlaySystemSound((int)Sound.SeId.SE_03);

                    CardDetailPopup ui = UIManager.Instance.GetBuildingWindow();
                    if (ui != null && !ui.IsMenuComplete)
                    {
                        ui.HideMenu();
                    }
                    return false;
                }
                else
                {
                    if (globalMenuUi.MissionInfoRoot.IsPlayingAnim())
                    {
                        return false;
                    }
                }
            }

            // Both paths end by hiding the panel and marking the view model as complete.
            globalMenuUi.MissionInfoRoot.HideMenu();
            viewModel.SetMenuComplete();

            return true;
        }

        /// <summary>
        /// 後始末
        /// </summary>
        public override void Uninit()
        {
            // たまにタブ切り替えのタイミングでここに来てしまう対策
            if (globalMenuUi.MissionInfoRoot != null)
            {
                globalMenuUi.MissionInfoRoot.HideMenu();
            }
            
            // 念の為ビルドリストビューも非表示にする
            CardDetailPopup ui = UIManager.Instance.GetBuildingWindow();
            if (ui != null && !ui.IsMenuComplete)
            {
                ui.HideMenu();
            }
        }

        /// <summary>
        /// ボタン押下
        /// </summary>
        public override bool OnButtonClicked(ButtonBase buttonPressed)
        {
            // ※ 閉じ中かビルド確認ウィンドウが出てたら何もしなくて良い
            CardDetailPopup cardInfo = UIManager.Instance.GetBuildingWindow();
            // While the card detail popup is open, clicks are reported as not handled here.
            if (cardInfo != null && !cardInfo.IsMenuComplete)
            {
                return false;
            }

            // ※ クリア演出中に入力かかるとおかしくなるのでここで
            if (mode == Mode.Clear || mode == Mode.GetEfferct)
            {
                // During the clear sequence every click is swallowed before the base class sees
                // it.
                return true;
            }

            if (base.OnButtonClicked(buttonPressed))
            {              
                return true;
            }

            switch (buttonPressed.ButtonID)
            {
                case EButtonID.Common_Window_Ok:   // ウインドウを閉じる
                    {
                        // SE
                        AudioManager.PlaySystemSound((int)Sound.SeId.SE_04);

                        // Closes this scene; FadeOut then plays the hide animation.
                        OnBack();
                    }
                    return true;

                case EButtonID.Mission_Shortcut:        // ショートカット
                    {
                        ReqShortcut();
                    }
                    return true;

                case EButtonID.Building_Type:
                    {
                        // Puts the card from the pressed BuildingListButton into the card detail
                        // popup. If the button has no BuildingListButton component, the popup
                        // opens without a new card.
                        if (cardInfo != null)
                        {
                            cardInfo.ShowMenu(CardDetailBase.SoundMode.Anytime);

                            // 選択されたビルドリストボタンのカードIDを渡してあげる
                            BuildingListButton listButton = buttonPressed.GetComponent<BuildingListButton>();
                            if (listButton != null)
                            {
                                cardInfo.SetCard(listButton.GetCard(), false);
                            }
                        }
                    }
                    return true;

                case EButtonID.Mission_ItemIcon:
                    {
                        // The reward slot is found from the icon's parent. Only Flag and Item
                        // rewards open a detail window; other item types do nothing, but the click
                        // still counts as handled.
                        MissionListReward missionReward = buttonPressed.GetComponentInParent<MissionListReward>();
                        if (missionReward != null)
                        {
                            // 称号アイコンだったら
                            if (missionReward.ItemType == ItemType.Flag)
                            {
                                AudioManager.PlaySystemSound((int)Sound.SeId.SE_04);
                                int titleId = missionReward.TitleId;

                                // ビューモデルを取り、設定する
                                PlayerTitleDetailWindowViewModel viewModel = GetViewModel<PlayerTitleDetailWindowViewModel>((int)UiSceneId.PlayerTitleDetailWindow);
                                // This local viewModel belongs to the title detail window, not to
                                // this view. It is set up before the window's scene is created
                                // with this scene's SceneId.
                                viewModel.Setup(titleId);

                                // シーン生成
                                EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.PlayerTitleDetailWindow, SceneId);
                            }
                            // アイテムアイコンだったら
                            else if (missionReward.ItemType == ItemType.Item)
                            {
                                AudioManager.PlaySystemSound((int)Sound.SeId.SE_04);
                                int itemId = missionReward.ItemId;
                                int num = missionReward.ItemNum;
                                // ビューモデルを取り、設定する
                                UiSceneItemDetaileWindowViewModel viewModel = GetViewModel<UiSceneItemDetaileWindowViewModel>((int)UiSceneId.ItemDetaileWindow);
                                // Same pattern for items, passing the item id and the count.
                                viewModel.Setup(itemId, num);

                                // シーン生成
                                EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.ItemDetaileWindow, SceneId);
                            }
                         }
                    }
                    return true;

                default:
                    // Other buttons are left unhandled.
                    return false;
            }
        }

        /// <summary>
        /// ロング押し
        /// </summary>
        public override bool OnButtonHeld(ButtonBase buttonPressed)
        {
            return false;
        }

        /// <summary>
        /// ショートカット
        /// </summary>
        private void ReqShortcut()
        {
            ShortcutType type = viewModel.MissionData.shortcutType;
            int param = viewModel.MissionData.shortcutParam;
            // The shortcut type and parameter come from the mission data, and "Home" is passed as
            // the third argument.
            EngineSingleton<ShortcutManager>.Instance.StartShortcut(type, param, "Home");
        }

        /// <summary>
        /// モードクリア
        /// </summary>
        private void ExecModeClear()
        {
            // Returns while the panel is still in the clear state started by StartClear in FadeIn.
            if (globalMenuUi.MissionInfoRoot.IsStateClear())
            {
                return;
            }

            // クリアしたリワードごとに
            if (effectWaitTime > 0.0f)
            {
                // Counts the wait down by the game delta time once per Tick.
                effectWaitTime -= Engine.GameDeltaTime;
                return;
            }

            // 規定期間待ってから変える
            float waitTime = 0.5f;
            float appearTime = 0.6f;
            PlayerStatusRoot playerStatusRoot = UIManager.Instance.GetGlobalMenuUi().PlayerStatus;
            BattleMedalEffect getEffect = null;
            Vector3 targetPosition = Vector3.zero;
            // Only the reward at effectRewardIndex is handled in this pass. Its ItemNum and icon
            // position feed the effect and the counter update.
            int itemNum = viewModel.MissionData.rewardList[effectRewardIndex].ItemNum;
            // アイコン位置取得
            Vector3 iconPos = globalMenuUi.MissionInfoRoot.GetRewardIconPos(effectRewardIndex);

            switch (viewModel.MissionData.rewardList[effectRewardIndex].ItemType)
            {
                case ItemType.Diamond:
                    // Diamond and Gold each add the amount to their status bar counter, using
                    // waitTime and appearTime, and send the effect to their icon.
                    getEffect = UIManager.Instance.GetGlobalMenuUi().DiamondGetEffect;
                    targetPosition = playerStatusRoot.Diamond.DiamondIcon.transform.position;
                    playerStatusRoot.AddDiamondValue(itemNum, waitTime, appearTime);
                    break;
                case ItemType.Heart:
                    break;
                case ItemType.Stamina:
                    break;
                case ItemType.Gold:
                    getEffect = UIManager.Instance.GetGlobalMenuUi().GoldGetEffect;
                    targetPosition = playerStatusRoot.Coin.CoinIcon.transform.position;
                    playerStatusRoot.AddCoinValue(itemNum, waitTime, appearTime);
                    break;
                case ItemType.Ticket:
                    getEffect = UIManager.Instance.GetGlobalMenuUi().TicketGetEffect;
                    // Ticket sends the effect to the avatar image but adds no counter value.
                    // Heart, Stamina and any other type get no effect.
                    targetPosition = playerStatusRoot.Avatar.AvatarImage.transform.position;
                    break;
            }

            // エフェクトなし
            if (getEffect == null)
            {
                // Without an effect the index does not advance, and GetEfferct starts with no
                // wait, so the refresh happens on the next tick.
                effectWaitTime = 0.0f;
                mode = Mode.GetEfferct;
            }
            // エフェクトあり
            else
            {
                // The effect runs from the reward icon to the status bar target. After the index
                // advances, GetEfferct waits 0.65 of game time; with a GameDeltaTime of 1/60 that
                // is 39 ticks.
                MachikoroClient.StartGetEffect(getEffect, iconPos, targetPosition, itemNum, 0.014f);
                effectRewardIndex++;
                effectWaitTime = 0.65f;
                mode = Mode.GetEfferct;
            }
        }

        /// <summary>
        /// モードエフェクト
        /// </summary>
        private void ExecModeGetEffect()
        {
            // 規定期間演出待ち
            if (effectWaitTime > 0.0f)
            {
                effectWaitTime -= Engine.GameDeltaTime;
                return;
            }

            // After the wait, the player status and the MissionMenuMain list are refreshed, and
            // mode returns to None so Tick stops acting.
            EngineSingleton<MachikoroClient>.Instance.RefreshPlayerStatus();

            // ミッション情報を更新する
            MissionListViewModel missionViewModel = GetViewModel<MissionListViewModel>((int)UiSceneId.MissionMenuMain);
            missionViewModel.RefreshMissionList();

            mode = Mode.None;
        }
    }
}
