/*
 * Shows a team's facility cards in the shared team building list window, using the deck, card list
 * and return scene that a caller placed in TeamBuildingListViewModel. FadeIn and FadeOut open and
 * close the window and report completion only when its animation ends. Tapping a building icon
 * stacks the card status scene above this one and passes the tapped card and the CanUpgrade flag
 * along. When the view returns to the top with CanUpgrade set, the list is rebuilt from the
 * current MyTeam card list, so changes made in the status scene appear.
 */
using UnityEngine;

namespace UiScene
{
    /// <summary>
    /// チーム > 施設一覧のビュークラス
    /// </summary>
    public class TeamBuildingListView : HomeMenuViewBase
    {
        /// <summary>
        /// ビューモデル
        /// </summary>
        private TeamBuildingListViewModel viewModel;

        /// <summary>
        /// リストウィンドウのUI
        /// </summary>
        private UI.TeamBuildingListWindow ListWindow;

        public TeamBuildingListView() { }


        /// <summary>
        /// リソースロード完了時処理
        /// </summary>
        /// <param name="isFirstFrame"></param>
        /// <returns></returns>
        protected override bool Init(bool isFirstFrame)
        {
            this.viewModel = base.GetViewModel<TeamBuildingListViewModel>();

            // The window belongs to the common menu UI, so this view borrows it rather than owning
            // its own.
            this.ListWindow = EngineSingleton<UIManager>.Instance.GetCommonMenuUi().TeamBuildingListWindow;

            return true;
        }


        /// <summary>
        /// FadeIn時の初回呼び出し
        /// </summary>
        protected override bool FadeIn(bool isFirstFrame)
        {
            // The first frame sets the return scene, opens the window and fills it, then returns
            // false; later frames finish only once the window stops animating.
            if (isFirstFrame)
            {
                this.PrevSceneId = (int)this.viewModel.PrevSceneId;

                var myTeam = Machikoro.MachikoroClient.ViewModel;
                this.ListWindow.ShowMenu();
                this.ListWindow.SetData(this.viewModel.CardList, this.viewModel.Deck);

                if (EngineSingleton<Machikoro.TutorialManager>.Instance.ShowsHelp(Machikoro.HelpFlags.TeamHome_TeamFacility))
                {
                    EngineSingleton<Machikoro.TutorialManager>.Instance.ShowHelp("SceneTips_TeamHome_TeamFacility", Machikoro.HelpFlags.TeamHome_TeamFacility);
                }
                return false;
            }

            if (this.ListWindow.IsAnimating())
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// シーンがトップに来た時に呼び出される関数
        /// </summary>
        /// <param name="isTopScene"></param>
        protected override void OnTopSceneChanged(bool isTopScene)
        {
            if (isTopScene)
            {
                // With CanUpgrade set, the view model is rebuilt from the current MyTeam card list
                // with a null deck; otherwise the list given at setup is kept. The window is
                // refilled in both cases.
                if (this.viewModel.CanUpgrade)
                {
                    this.viewModel.Setup(this.viewModel.PrevSceneId, null, Machikoro.MachikoroClient.ViewModel.MyTeam.TeamCardList, this.viewModel.CanUpgrade);
                }
                this.ListWindow.SetData(this.viewModel.CardList, this.viewModel.Deck);
            }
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

            // Base tick processing runs only while this scene is on top.
            base.Tick(isFirstFrame);
        }


        /// <summary>
        /// FadeOut時の呼び出し
        /// </summary>
        protected override bool FadeOut(bool isFirstFrame)
        {
            // Hides the window on the first frame, then returns false until it is no longer
            // showing.
            if (isFirstFrame)
            {
                this.ListWindow.HideMenu();
                return false;
            }

            if (this.ListWindow.IsShowing())
            {
                return false;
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
            // The Home button returns false before base handling, so this view leaves it
            // unhandled.
            if (buttonPressed.ButtonID == UI.EButtonID.Common_Home)
            {
                return false;
            }

            if (base.OnButtonClicked(buttonPressed))
            {
                return true;
            }

            switch (buttonPressed.ButtonID)
            {
                case UI.EButtonID.Team_Building_Icon:
                    {
                        // The card comes from a TeamBuildingIcon among the button's children; if
                        // none is found nothing opens but the click still counts as handled.
                        var icon = buttonPressed.GetComponentInChildren<UI.TeamBuildingIcon>();

                        if (icon != null)
                        {
                            //ターゲットのシーンのビューモデルを取得
                            TeamCardStatusViewModel rvm = UiSceneView.GetViewModel<TeamCardStatusViewModel>((int)UiSceneId.TeamCardStatus);

                            // The status scene receives None as its return scene id and this
                            // list's CanUpgrade flag.
                            rvm.Setup(icon.Card, UiSceneId.None, this.viewModel.CanUpgrade);

                            //ターゲットのシーンへ遷移
                            EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.TeamCardStatus, this.SceneId, false);
                            AudioManager.PlaySystemSound((int)Sound.SeId.SE_01, 1.0f, false);
                        }
                    }
                    return true;
                default:
                    break;
            }

            return false;
        }
    }
}
