/*
 * Shows one team facility card in the common TeamCardWindow and lets the team build it, when its
 * level is 0, or raise it with team points. The Ok button compares the cost to the next level with
 * the team's available points and opens either a confirm popup or an insufficient-funds popup.
 * Tick polls those popups: confirming sends a create or build-up request, declining funds can jump
 * to the donation scene, and any other answer re-shows the card. After a request succeeds, the
 * card is reloaded from MyTeam, a result popup is shown, the town is rebuilt on a new building or
 * level up, and closing the popup goes back.
 */
using UnityEngine;

namespace UiScene
{
    /// <summary>
    /// チーム施設の建築ビュークラス
    /// </summary>
    public class TeamCardStatusView : TeamMenuViewBase
    {
        /// <summary>
        /// Moves from View to Confirm or ErrorFunds on Ok, then from Confirm to SendDonation and
        /// Result, and back to View on any other popup answer.
        /// </summary>
        private enum EState
        {
            View,               ///< 通常
            Confirm,            ///< 確認
            ErrorFunds,         ///< 資金不足エラー表示
            SendDonation,       ///< 寄付送信
            Result,             ///< 建てた結果表示
        }

        /// <summary>
        /// ビューモデル
        /// </summary>
        private TeamCardStatusViewModel viewModel;
        /// <summary>
        /// Only used to hide the donation window on fade out.
        /// </summary>
        private UI.TeamMenuUi teamMenu;
        private UI.CommonMenuUi commonMenu;

        /// <summary>
        /// 選択状態
        /// </summary>
        private EState state;

        /// <summary>
        /// 入力した金額
        /// </summary>
        private int addValue;

        /// <summary>
        /// 以前のレベル
        /// </summary>
        private int prevLevel;

        /// <summary>
        /// 新規貢献かどうか
        /// </summary>
        private bool newBuild;


        /// <summary>
        /// 追加しようとする金額定数
        /// </summary>
        private int[] addValues = { 1000, 5000, 10000, 50000 };

        public TeamCardStatusView() { }


        /// <summary>
        /// リソースロード完了時処理
        /// </summary>
        /// <param name="isFirstFrame"></param>
        /// <returns></returns>
        protected override bool Init(bool isFirstFrame)
        {
            this.SetDisableBottombutton(false);
            // The view model's card and flags must be set before this scene is created; FadeIn
            // reads them at once.
            this.viewModel = base.GetViewModel<TeamCardStatusViewModel>();
            this.teamMenu = EngineSingleton<UIManager>.Instance.GetTeamMenuUi();
            this.commonMenu = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();
            this.ShowsBg = false;
            return true;
        }


        /// <summary>
        /// FadeIn時の初回呼び出し
        /// </summary>
        protected override bool FadeIn(bool isFirstFrame)
        {
            this.PrevSceneId = (int)this.viewModel.PrevSceneId;

            this.commonMenu.TeamCardWindow.ShowMenu();
            this.commonMenu.TeamCardWindow.Setup(this.viewModel.TeamCard, this.viewModel.CanUpgrade);

            // Fixed once on entry, it selects the create or build-up request and the popup texts
            // for the whole visit.
            this.newBuild = (this.viewModel.TeamCard.Level == 0);
            this.state = EState.View;

            return true;
        }


        /// <summary>
        /// シーンがトップに来た時に呼び出される関数
        /// </summary>
        /// <param name="isTopScene"></param>
        protected override void OnTopSceneChanged(bool isTopScene)
        {
        }

        /// <summary>
        /// 描画前の更新
        /// </summary>
        protected override void Tick(bool isFirstFrame)
        {
            if (!this.IsTopScene)
            {
                return;
            }

            var uiManager = EngineSingleton<UIManager>.Instance;
            switch (this.state)
            {
                case EState.View:
                    break;
                case EState.Confirm:
                    // Waits for the confirm popup to close; Yes starts the request, and any other
                    // button refills the card window and returns to View.
                    if (!uiManager.IsShowingPopUpWindow(UI.PopUpWindowType.Normal))
                    {
                        if (uiManager.GetPopUpWindowButtonID(UI.PopUpWindowType.Normal) == UI.EButtonID.Common_Window_Yes)
                        {
                            // If the request cannot be started, the state stays Confirm and this
                            // check repeats on the next Tick.
                            this.ApiAddPoints();
                        }
                        else
                        {
                            this.commonMenu.TeamCardWindow.ShowMenu();
                            this.commonMenu.TeamCardWindow.Setup(this.viewModel.TeamCard, this.viewModel.CanUpgrade);
                            this.state = EState.View;
                        }
                    }
                    break;
                case EState.ErrorFunds:
                    if (!uiManager.IsShowingPopUpWindow(UI.PopUpWindowType.Normal))
                    {
                        // Yes leaves for the donation scene with this scene as its return target;
                        // any other answer returns to the card view.
                        if (uiManager.GetPopUpWindowButtonID(UI.PopUpWindowType.Normal) == UI.EButtonID.Common_Window_Yes)
                        {
                            //ターゲットのシーンのビューモデルを取得
                            TeamDonationViewModel rvm = UiSceneView.GetViewModel<TeamDonationViewModel>((int)UiSceneId.TeamDonation);
                            rvm.Setup(UiSceneId.TeamCardStatus);
                            //ターゲットのシーンへ遷移
                            this.ChangeNextScene((int)UiSceneId.TeamDonation, false);
                            AudioManager.PlaySystemSound((int)Sound.SeId.SE_01, 1.0f, false);
                        }
                        else
                        {
                            this.commonMenu.TeamCardWindow.ShowMenu();
                            this.commonMenu.TeamCardWindow.Setup(this.viewModel.TeamCard, this.viewModel.CanUpgrade);
                            this.state = EState.View;
                        }
                    }
                    break;
                case EState.SendDonation:
                    // Called on every Tick in this state; until the last request reports success
                    // it returns early and the state stays SendDonation.
                    this.OnApiAddPoints();
                    break;
                case EState.Result:
                    if (!uiManager.IsShowingPopUpWindow(UI.PopUpWindowType.Normal))
                    {
                        // Once the result popup is closed, the view goes back to the previous
                        // scene.
                        this.OnBack();
                    }
                    break;
            }

            // Base tick processing runs after the state handling on every top-scene tick.
            base.Tick(isFirstFrame);
        }


        /// <summary>
        /// Saves the level before sending so the result handler can detect a level change; creation
        /// sends only the card id, while build-up also sends addValue, the cost computed when Ok
        /// was pressed.
        /// </summary>
        private void ApiAddPoints()
        {
            this.prevLevel = this.viewModel.TeamCard.Level;
            if (this.newBuild)
            {
                var api = new WebApi.TeamCardCreate(this.viewModel.TeamCard.CardID);
                if (this.ExecWebApi(api))
                {
                    this.state = EState.SendDonation;
                }
            }
            else
            {
                var api = new WebApi.TeamCardBuildUp(this.viewModel.TeamCard.CardID, this.addValue);
                if (this.ExecWebApi(api))
                {
                    this.state = EState.SendDonation;
                }
            }
        }

        /// <summary>
        /// On success builds the result popup and sets Result; for a new building it reports the
        /// card name and team level and rebuilds the town.
        /// </summary>
        private void OnApiAddPoints()
        {
            var webApi = WebApi.WebApiManager.WebApi;
            if (!webApi.IsSucceeded)
            {
                return;
            }

            var ui = EngineSingleton<UIManager>.Instance;
            AudioManager.PlaySystemSound((int)Sound.SeId.SE_01, 1.0f, false);
            if (this.newBuild)
            {
                var cardName = this.viewModel.TeamCard.ReferenceCard.Name;
                int lv = Machikoro.MachikoroClient.ViewModel.MyTeam.Level;
                var text = ResourceManager.CommonTextTable.GetFormatText("TeamCardCreateResult", cardName, lv);
                var info = new UI.PopUpInfo(UI.EPopUpLayout.Button1, text);
                ui.ShowPopUpWindow(info, true, false);
                UpdateTown();
            }
            else
            {
                bool lvUp = false;
                var team = Machikoro.MachikoroClient.ViewModel.MyTeam;
                var list = team.TeamCardList;
                // The refreshed card is found in MyTeam by card id, compared to the saved level,
                // and put back in the view model; if no match exists, lvUp stays false and the old
                // card data is kept.
                for (int i = 0; i < list.Count; ++i)
                {
                    if (list[i].CardID == this.viewModel.TeamCard.CardID)
                    {
                        lvUp = (list[i].Level != this.prevLevel);
                        this.viewModel.Setup(list[i], (UiSceneId)this.PrevSceneId, this.viewModel.CanUpgrade);
                        break;
                    }
                }
                var total = team.AvailableTeamPoint;
                string text = string.Empty;

                if (lvUp)
                {
                    var cardName = this.viewModel.TeamCard.ReferenceCard.Name;
                    // Points still needed for the next level, clamped at zero: Next 30000 and
                    // Current 32000 give -2000, shown as 0.
                    int val = this.viewModel.TeamCard.NextTeamPoint - this.viewModel.TeamCard.CurrentTeamPoint;
                    if (val < 0) { val = 0; }
                    int lv = Machikoro.MachikoroClient.ViewModel.MyTeam.Level;
                    text = ResourceManager.CommonTextTable.GetFormatText("TeamCardUpgradeLvup", cardName, val, lv);
                    UpdateTown();
                }
                else
                {
                    int val = this.viewModel.TeamCard.NextTeamPoint - this.viewModel.TeamCard.CurrentTeamPoint;
                    if (val < 0) { val = 0; }
                    text = ResourceManager.CommonTextTable.GetFormatText("TeamCardUpgradeResult", val);
                }
                var info = new UI.PopUpInfo(UI.EPopUpLayout.Button1, text);
                ui.ShowPopUpWindow(info, true, false);
            }
            this.state = EState.Result;
        }

        /// <summary>
        /// Casts the current engine scene to HomeScene to reach its TownEditor, then rebuilds the
        /// town from the team's current card list and restarts it in preview mode.
        /// </summary>
        internal static void UpdateTown()
        {
            HomeScene scene = Engine.SceneBase as HomeScene;

            //タウンの見た目を更新
            TownEditor town = scene.TownEditor;
            TownCreation.TownData townData = new TownCreation.TownData();
            townData.SetTeamData(Machikoro.MachikoroClient.ViewModel.MyTeam.TeamCardList);
            town.ResetTown(townData, TownNpcActorManager.SceneType.TeamScene);
            town.StartNoneMode(true, TownNpcActorManager.SceneType.TeamScene, TownEditor.ViewMode.Preview, 12);
            town.SetCurrentTime(12f);
        }

        /// <summary>
        /// FadeOut時の呼び出し
        /// </summary>
        protected override bool FadeOut(bool isFirstFrame)
        {
            // The first frame hides the donation and card windows and returns false; later frames
            // return true only once the card window is no longer showing.
            if (isFirstFrame)
            {
                if (this.teamMenu != null)
                {
                    this.teamMenu.DonationWindow.HideMenu();
                }
                this.commonMenu.TeamCardWindow.HideMenu();
                return false;
            }
            else
            {
                if (this.commonMenu.TeamCardWindow.IsShowing)
                {
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// 終了処理
        /// </summary>
        public override void Uninit()
        {
        }


        /// <summary>
        /// ボタンが押された時の処理
        /// </summary>
        /// <param name="buttonPressed"></param>
        /// <returns></returns>
        public override bool OnButtonClicked(UI.ButtonBase buttonPressed)
        {
            if (base.OnButtonClicked(buttonPressed))
            {
                return true;
            }

            switch (buttonPressed.ButtonID)
            {
                // Only handled in View state. The cost is NextTeamPoint minus CurrentTeamPoint,
                // for example 15000 - 12000 = 3000; with 3000 or more available points a confirm
                // popup opens, otherwise an insufficient-funds popup. This case returns false
                // after handling.
                case UI.EButtonID.Common_Window_Ok:
                    if (this.state == EState.View)
                    {
                        AudioManager.PlaySystemSound((int)Sound.SeId.SE_01, 1.0f, false);
                        var cardName = this.viewModel.TeamCard.ReferenceCard.Name;
                        int val = this.viewModel.TeamCard.NextTeamPoint - this.viewModel.TeamCard.CurrentTeamPoint;
                        var total = Machikoro.MachikoroClient.ViewModel.MyTeam.AvailableTeamPoint;
                        if (total >= val)
                        {
                            if (this.newBuild)
                            {
                                this.addValue = val;
                                var text = ResourceManager.CommonTextTable.GetFormatText("TeamCardCreateConfirm", cardName, val, total);
                                var info = new UI.PopUpInfo(UI.EPopUpLayout.Button2, text);
                                EngineSingleton<UIManager>.Instance.ShowPopUpWindow(info, false, false);
                                this.state = EState.Confirm;
                            }
                            else
                            {
                                this.addValue = val;
                                var text = ResourceManager.CommonTextTable.GetFormatText("TeamCardUpgradeConfirm", cardName, val, total);
                                var info = new UI.PopUpInfo(UI.EPopUpLayout.Button2, text);
                                EngineSingleton<UIManager>.Instance.ShowPopUpWindow(info, false, false);
                                this.state = EState.Confirm;
                            }
                        }
                        else
                        {
                            if (this.newBuild)
                            {
                                var text = ResourceManager.CommonTextTable.GetFormatText("TeamCardInsufficient", cardName);
                                var info = new UI.PopUpInfo(UI.EPopUpLayout.Button2, text);
                                EngineSingleton<UIManager>.Instance.ShowPopUpWindow(info, false, false);
                                this.state = EState.ErrorFunds;
                            }
                            else
                            {
                                var text = ResourceManager.CommonTextTable.GetFormatText("TeamCardInsufficientUpgrade", cardName);
                                var info = new UI.PopUpInfo(UI.EPopUpLayout.Button2, text);
                                EngineSingleton<UIManager>.Instance.ShowPopUpWindow(info, false, false);
                                this.state = EState.ErrorFunds;
                            }
                        }
                    }
                    break;
                // Leaves only from View state, but reports the click as handled in every state.
                case UI.EButtonID.Common_Window_Close:
                    if (this.state == EState.View)
                    {
                        this.OnBack();
                    }
                    return true;
            }

            return false;
        }
    }
}
