/*
 * Drives the reward info window shown over the battle menu through the scene phases Init, FadeIn,
 * Tick, FadeOut and Uninit. Init fetches the view model and the battle menu UI. On its first
 * frame, FadeIn hides the global header, fills the reward panel from viewModel.RewardData and
 * builds the buff balloons, then returns false on later frames until the panel reports it is open.
 * The State field gates input: while it is Start, clicks are swallowed so nothing reacts during
 * the opening animation. Clicks in the Normal state open card, title or item detail windows as
 * child scenes of this one.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Machikoro;
using UI;

namespace UiScene {

    //----------------------------------------------------
    /// <summary>
    /// RewardInfoウィンドウのビュー
    /// </summary>
    public class BattleMenuRewardInfoView : HeaderMenuViewBase {

        /// <summary>
        /// Start covers the opening animation and Normal is set only once FadeIn sees the panel
        /// open. OnButtonClicked compares these values by enum order, so Start must stay declared
        /// before Normal.
        /// </summary>
        enum State {
            Start,
            Normal,
        }

        private BattleMenuRewardInfoViewModel viewModel;
        private UI.BattleMenuUi battleMenu;
        private State currentState = State.Start;

        /// <summary>
        /// Kept as fields and cleared at the start of each UpdateQuestBalloon call, so the same
        /// list instances are reused every time the window opens.
        /// </summary>
        private List<string> dropBalloonTextList = new List<string>();
        private List<string> rankingBalloonTextList = new List<string>();
        private List<string> goldBalloonTextList = new List<string>();

        public BattleMenuRewardInfoView() {

        }

        //----------------------------------------------------
        //UISceneView実装

        protected override bool Init(bool isFirstFrame)
        {
            // The view model's RewardData must already be filled before this scene fades in,
            // because FadeIn and UpdateQuestBalloon read RewardData and its mode without a null
            // check.
            viewModel = GetViewModel<BattleMenuRewardInfoViewModel>();

            battleMenu = EngineSingleton<UIManager>.Instance.GetBattleMenuUi();

            return true;
        }

        protected override bool FadeIn(bool isFirstFrame)
        {
            // Reset on every fade-in so input stays blocked until the panel has finished opening
            // again.
            currentState = State.Start;

            if (isFirstFrame) {
                var globalMenu = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
                if (globalMenu != null) {
                    globalMenu.HeaderMenuRoot.HideMenu();
                }

                if (battleMenu != null) {
                    // Balloons are reset before the reward data is applied so texts from an
                    // earlier opening do not linger; UpdateQuestBalloon then sets only the
                    // balloons that have text.
                    battleMenu.RewardInfoRoot.ResetBalloon();
                    battleMenu.RewardInfoRoot.ShowMenu();
                    battleMenu.RewardInfoRoot.SetRewardInfo(viewModel.RewardData);
                }

                UpdateQuestBalloon();

                // Returning false makes the framework call FadeIn again on later frames, and those
                // frames poll IsOpened below.
                return false;
            }

            if (!battleMenu.RewardInfoRoot.IsOpened()) {
                return false;
            }
            
            // Input is enabled only at this point, after the open animation has completed.
            currentState = State.Normal;
            return true;
        }

        protected override void OnTopSceneChanged(bool isTopScene)
        {
        }

        protected override void Tick(bool isFirstFrame)
        {
        }

        protected override bool FadeOut(bool isFirstFrame)
        {
            if (isFirstFrame) {
                // Mirrors FadeIn: the first frame starts the close animation, and later frames
                // return false until IsClosed reports that it has finished.
                battleMenu.RewardInfoRoot.StartClose();
                return false;
            }

            if (!battleMenu.RewardInfoRoot.IsClosed()) {
                return false;
            }

            return true;
        }

        public override void Uninit() {

            //Close中にも表示が戻ってしまい残るので、強制的に非表示とする
            if(battleMenu != null && battleMenu.RewardInfoRoot != null) {
                battleMenu.RewardInfoRoot.HideMenu();
            }
        }

        //----------------------------------------------------
        //ユーザー入力

        public override bool OnButtonClicked(ButtonBase buttonPressed)
        {
            //演出状態に左右される処理はスキップさせる
            if (currentState < State.Normal) {
                // Returning true reports the click as consumed, so during the opening it reaches
                // neither the base class nor the switch below.
                return true;
            }

            var cardDetail = EngineSingleton<UIManager>.Instance.GetBuildingWindow();
            //カードの内容表示中に、戻るボタンが押された時だけ特別処理が必要
            if (cardDetail != null && cardDetail.IsMenuComplete == false && buttonPressed.ButtonID == EButtonID.Common_Back) {
                // Only the Back button is diverted while the card window is showing; any other
                // button falls through to the normal handling.
                cardDetail.HideMenu();
                return true;
            }

            // The base header handling gets the click next, and if it consumes the click this view
            // does nothing more.
            if (base.OnButtonClicked(buttonPressed)) {
                return true;
            }

            switch (buttonPressed.ButtonID) {

                case EButtonID.CreateTown_Building: {
                        var battleMenuLandmark = buttonPressed.GetComponent<UI.BattleMenuLandmark>();

                        if (cardDetail != null) {
                            cardDetail.ShowMenu(UI.CardDetailBase.SoundMode.Anytime);

                            // A temporary card model is built only to feed the detail window: id
                            // is set to 1, and card_id is taken from the landmark's card data.
                            Machikoro.Model.CardModel cardModel = new Machikoro.Model.CardModel();
                            cardModel.id = 1;
                            cardModel.card_id = battleMenuLandmark.CardData.Id;

                            CardViewModel cardVM = new CardViewModel(cardModel);
                            cardDetail.SetCard(cardVM, false);
                        }

                        return true;
                    }

                case EButtonID.Building_Type: {

                        var button = buttonPressed.GetComponent<UI.BuildingListButton>();

                        if (cardDetail != null) {
                            cardDetail.ShowMenu(UI.CardDetailBase.SoundMode.Anytime);
                            cardDetail.SetCard(button.GetCard(), false);
                        }
                        return true;
                    }
                    
                case EButtonID.Mission_ItemIcon: {

                        // GetComponentInParent searches the icon and its ancestors, so the icon
                        // button can sit anywhere inside the reward entry.
                        var reward = buttonPressed.GetComponentInParent<UI.MissionListReward>();
                        if (reward != null) {

                        
                            // Only the Flag and Item types open a detail window; a reward of any
                            // other ItemType is still consumed, with no sound or window.
                            if (reward.ItemType == ItemType.Flag) {
                                AudioManager.PlaySystemSound((int)Sound.SeId.SE_04);

                                //称号の表示
                                int titleId = reward.TitleId;

                                // 称号情報窓のViewModel取得
                                var viewModel = UiSceneView.GetViewModel<PlayerTitleDetailWindowViewModel>((int)UiSceneId.PlayerTitleDetailWindow);

                                // 称号情報窓にパラメータ設定
                                viewModel.Setup(titleId);

                                // 称号情報窓を表示
                                EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.PlayerTitleDetailWindow, this.SceneId);


                            }
                            else if(reward.ItemType == ItemType.Item) {
                                AudioManager.PlaySystemSound((int)Sound.SeId.SE_04);

                                //ITEMの表示
                                var viewModel = UiSceneView.GetViewModel<UiSceneItemDetaileWindowViewModel>((int)UiSceneId.ItemDetaileWindow);
                                // The item detail window receives both the item id and the count
                                // from the reward entry.
                                viewModel.Setup(reward.ItemId, reward.ItemNum);

                                // アイテム情報窓を表示
                                EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.ItemDetaileWindow, this.SceneId);
                            }
                        }
                        return true;
                    }
            }

            // Unhandled button IDs return false so the click is not reported as consumed.
            return false;
        }

        public override bool OnButtonHeld(ButtonBase buttonPressed)
        {
            return false;
        }                  

        /// <summary>
        /// Builds the three balloon text lists from the current buff state and passes each
        /// non-empty list to the panel. Example: with the passport active, the scheduled gold buff
        /// on, Quest mode and a non-empty drop list, the drop list gets the passport text, the
        /// ranking list gets the gold text and the gold list stays empty. In that case only
        /// SetDropBalloon and SetRankingBalloon are called.
        /// </summary>
        void UpdateQuestBalloon() {

            dropBalloonTextList.Clear();
            rankingBalloonTextList.Clear();
            goldBalloonTextList.Clear();


            //Dropバルーン更新
            if (viewModel.IsActivePassportEffect) {
                dropBalloonTextList.Add(ResourceManager.CommonTextTable.GetText("PassportBuff_BattleRewardDropUp"));
            }

            if (MachikoroClient.ViewModel.ScheduleBuffEffect.IsBattleDropAdditionalEffected) {
                dropBalloonTextList.Add(ResourceManager.BattleTextTable.GetText("EventItemEffect"));
            }

            if (MachikoroClient.ViewModel.ScheduleBuffEffect.IsBattleGoldAddionalEffected) {
                // In Quest mode the gold buff text goes to the ranking balloon instead of the gold
                // balloon; the Ranking and Friend modes use the gold balloon.
                if(viewModel.RewardData.mode == BattleMenuRewardViewMode.Quest) {
                    rankingBalloonTextList.Add(ResourceManager.BattleTextTable.GetText("EventGoldEffect"));
                }
                else {
                    goldBalloonTextList.Add(ResourceManager.BattleTextTable.GetText("EventGoldEffect"));
                }
            }




            // Drop texts are discarded when there are no drops, so no drop balloon appears even
            // when the passport or drop buff is active.
            if(viewModel.RewardData.dropItemList == null || viewModel.RewardData.dropItemList.Count <= 0) {
                dropBalloonTextList.Clear();
            }


            // Empty lists are skipped instead of passed, leaving those balloons as ResetBalloon
            // left them.
            if(dropBalloonTextList.Count > 0) {
                battleMenu.RewardInfoRoot.SetDropBalloon(dropBalloonTextList);
            }

            if(goldBalloonTextList.Count > 0) {
                battleMenu.RewardInfoRoot.SetGoldBalloon(goldBalloonTextList);
            }

            if(rankingBalloonTextList.Count > 0) {
                battleMenu.RewardInfoRoot.SetRankingBalloon(rankingBalloonTextList);
            }
        }

    }
}
