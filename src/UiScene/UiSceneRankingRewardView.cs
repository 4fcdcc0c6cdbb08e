/*
 * Shows ranking rewards for one ranking type and league of the current ranking. The view model
 * loads that league's reward data from the ranking database and finds the highest reward tier
 * reached by the player's placement in that league. The view opens the reward menu with the view
 * model and selects the matching tabs. Type and league tabs call Reset, reselect the tabs and
 * refresh the list. Reward icons open a title or item detail scene, and auto-closing makes Tick
 * leave through OnBack.
 */
using System;
using WebApi;
using Machikoro;

namespace UiScene
{
    public class UiSceneRankingRewardViewModel : UiSceneViewModel
    {
        /// <summary>
        /// Player league and placement properties read through this on each access, so they always
        /// reflect the latest player info.
        /// </summary>
        PlayerInfoViewModel PlayerInfo { get { return MachikoroClient.ViewModel.PlayerInfo; } }

        /// <summary>
        /// Read live from the client view model, so each Reset uses the current ranking id.
        /// </summary>
        public ulong RankingId { get { return MachikoroClient.ViewModel.CurrentRankingId; } }
        public RankingType RankingType { get; private set; }
        public RankingLeagueType RankingLeague { get; private set; }
        public RankingLeagueType PlayerRankingLeague { get { return PlayerInfo.Ranking.League; } }
        public int PlayerRankingPlacement { get { return PlayerInfo.Ranking.Rank; } }
        /// <summary>
        /// Set only by Setup, from whether the player's TeamId is nonzero.
        /// </summary>
        public bool HasTeam { get; private set; }
        public RankingLeagueType TeamRankingLeague { get { return PlayerInfo.TeamRanking.League; } }
        public int TeamRankingPlacement { get { return PlayerInfo.TeamRanking.Rank; } }
        public RankingLeagueData RankingLeagueData { get; private set; }
        /// <summary>
        /// 0 means the player has no placement in the league being shown; the index stays -1 when
        /// no tier is found.
        /// </summary>
        public int DefaultScrollRankingPlacement { get; private set; }
        public int DefaultScrollRankingPlacementIndex { get; private set; }
        public RankingLeagueType MaxRankingLeagueType { get; private set; }

        // 規定のリーグを取得する
        public RankingLeagueType GetDefaultLeague(RankingType rankingType)
        {
            RankingLeagueType league = RankingLeagueType.S;
            switch (rankingType)
            {
                case RankingType.Individual: league = MachikoroClient.ViewModel.PlayerInfo.Ranking.League; break;
                case RankingType.Team: league = MachikoroClient.ViewModel.PlayerInfo.TeamRanking.League; break;
            }

            if (league == RankingLeagueType.None) league = RankingLeagueType.S;
            return league;
        }

        public void Setup()
        {
            // Setup starts on the individual ranking in the player's default league.
            HasTeam = MachikoroClient.ViewModel.PlayerInfo.TeamId != 0;
            var type = RankingType.Individual;
            var league = GetDefaultLeague(type);
            Reset(type, league);
        }

        public void Reset(RankingType type, RankingLeagueType league)
        {
            // Computed for the requested type before RankingType is replaced.
            MaxRankingLeagueType = GetMaxLeagueType(RankingId, type);

            RankingType = type;
            RankingLeague = league;
            RankingLeagueData = ResourceManager.RankingDatabase.GetRankingLeagueData(RankingId, RankingType, RankingLeague);
            DefaultScrollRankingPlacement = 0;
            DefaultScrollRankingPlacementIndex = -1;

            var profile = MachikoroClient.ViewModel.PlayerProfile;

            switch (RankingType)
            {
                case RankingType.Individual:
                    // A placement is taken only when the player's league equals the league being
                    // shown. Otherwise it stays 0 and the tier search below is skipped. The
                    // individual case also requires a non-null Ranking.
                    if (profile.Ranking != null && profile.Ranking.League == RankingLeague)
                    {
                        DefaultScrollRankingPlacement = profile.Ranking.Rank;
                    }
                    break;
                case RankingType.Team:
                    if (profile.TeamRankingLeague == RankingLeague)
                    {
                        DefaultScrollRankingPlacement = profile.TeamRankingPlacement;
                    }
                    break;
            }

            // The loop walks ranks from last to first and stops at the first match, so the
            // value is the highest index whose rank threshold is at or below the placement.
            // With thresholds 1, 11, 51 and placement 20, indices 1 and 0 both qualify; index 1
            // (rank 11) is found first, so the result is 1.
            if (DefaultScrollRankingPlacement > 0)
            {
                var ranks = RankingLeagueData.ranks;
                // Utils.SafeLength gives the number of tiers to scan.
                var count = Utils.SafeLength(ranks);
                for (int i = 0; i < count; i++)
                {
                    var index = count - i - 1;
                    var rank = ranks[index];

                    if (DefaultScrollRankingPlacement >= rank.rank)
                    {
                        DefaultScrollRankingPlacementIndex = index;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Changes only the league and keeps the current ranking type.
        /// </summary>
        public void Reset(RankingLeagueType league)
        {
            Reset(RankingType, league);
        }

        /// <summary>
        /// Walks every enum value from 1 up, skipping the value at 0. It keeps the last one for
        /// which the database has league data. Example: if only values 1 and 3 have data, the
        /// result is value 3. If none have data, it stays None.
        /// </summary>
        RankingLeagueType GetMaxLeagueType(ulong rankingId, RankingType rankingType)
        {
            RankingLeagueType maxLeage = RankingLeagueType.None;

            var endType = Utils.EnumLength<RankingLeagueType>();
            for (int typeIndex = 1; typeIndex < endType; typeIndex++)
            {
                var league = (RankingLeagueType)typeIndex;
                var leagueData = ResourceManager.RankingDatabase.GetRankingLeagueData(rankingId, rankingType, league);
                if (leagueData == null)
                    continue;
                maxLeage = league;
            }

            return maxLeage;
        }
    }

    public class UiSceneRankingRewardView : UiScene.HeaderMenuViewBase
    {
        UiSceneRankingRewardViewModel viewModel;
        RewardMenuMainViewModel WindowViewModel;

        public UI.RankingRewardMenuRoot RankingRewardMenuRoot { get; private set; }

        public override void SetAutoClosing()
        {
            base.SetAutoClosing();
        }

        /// <summary>
        /// Counts each opening of this scene toward mission progress.
        /// </summary>
        protected override bool Init(bool isFirstFrame)
        {
            viewModel = GetViewModel<UiSceneRankingRewardViewModel>();
            RankingRewardMenuRoot = EngineSingleton<UIManager>.Instance.GetHomeMenuUi().RewardMenuRoot;

            MachikoroClient.ViewModel.UpdateMissionViewModel(MissionType.OpenRankingRewardCount, -1, 1);

            return true;
        }

        /// <summary>
        /// The base class runs first. The first frame hides the header and player icon, shows the
        /// menu and selects the tabs that match the view model, then returns false. The next call
        /// returns true.
        /// </summary>
        protected override bool FadeIn(bool isFirstFrame)
        {
            // 最初に呼ぶ
            base.FadeIn(isFirstFrame);

            if (isFirstFrame)
            {
                // メニュー表示
                var uiCommonMenu = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();

                if (uiCommonMenu != null)
                {
                    uiCommonMenu.HeaderMenuRoot.HideMenu();
                    uiCommonMenu.PlayerStatus.SetVisiblePlayerIcon(false);
                }

                RankingRewardMenuRoot.ShowMenu(viewModel);
                RankingRewardMenuRoot.SelectRankingTypeTab(viewModel.RankingType);
                RankingRewardMenuRoot.SelectRankingLeagueTab(viewModel.RankingLeague);

                return false;
            }
            else
            {
                return true;
            }

        }

        protected override void OnTopSceneChanged(bool isTopScene)
        {
        }

        protected override void Tick(bool isFirstFrame)
        {
            base.Tick(isFirstFrame);

            if (!IsTopScene)
                return;

            // When auto-closing is set, the scene leaves through OnBack on a tick where it is on
            // top.
            if (IsAutoClosing)
            {
                OnBack();
            }
        }

        protected override bool FadeOut(bool isFirstFrame)
        {
            if (IsAutoClosing)
            {
                return true;
            }

            return true;
        }

        public override void Uninit()
        {
            RankingRewardMenuRoot.HideMenu();
        }

        /// <summary>
        /// Tab buttons break out of the switch to reach the list refresh at the end and return
        /// false. The other handled buttons return true without refreshing.
        /// </summary>
        public override bool OnButtonClicked(UI.ButtonBase buttonPressed)
        {
            // 親クラスの共通ロジック.
            if (base.OnButtonClicked(buttonPressed)) return true;

            var buildingWindow = EngineSingleton<UIManager>.Instance.GetBuildingWindow();
            // A Back press while the building window menu is incomplete closes that window instead
            // of the scene.
            if (buildingWindow != null && !buildingWindow.IsMenuComplete && buttonPressed.ButtonID == UI.EButtonID.Common_Back)
            {
                buildingWindow.HideMenu();
                return true;
            }

            switch (buttonPressed.ButtonID)
            {
                case UI.EButtonID.RewardList_Player:
                case UI.EButtonID.RewardList_Team:
                    AudioManager.PlaySystemSound((int)Sound.SeId.SE_04, 1f);

                    var individual = (buttonPressed.ButtonID == UI.EButtonID.RewardList_Player);
                    var newRankingType = individual ? RankingType.Individual : RankingType.Team;
                    // Switching type resets the league to the player's default for that type; the
                    // previous league is not kept.
                    var newRankingLeague = viewModel.GetDefaultLeague(newRankingType);
                    viewModel.Reset(newRankingType, newRankingLeague);
                    RankingRewardMenuRoot.SelectRankingTypeTab(newRankingType);
                    RankingRewardMenuRoot.SelectRankingLeagueTab(newRankingLeague);
                    break;
                case UI.EButtonID.RewardList_LeagueD:
                case UI.EButtonID.RewardList_LeagueC:
                case UI.EButtonID.RewardList_LeagueB:
                case UI.EButtonID.RewardList_LeagueA:
                case UI.EButtonID.RewardList_LeagueS:
                case UI.EButtonID.RewardList_LeagueSS:
                case UI.EButtonID.RewardList_LeagueSSS:
                    {
                        AudioManager.PlaySystemSound((int)Sound.SeId.SE_04, 1f);
                        var newLeagueType = ButtonIdToLeague(buttonPressed.ButtonID);
                        viewModel.Reset(newLeagueType);
                        RankingRewardMenuRoot.SelectRankingLeagueTab(newLeagueType);
                    }
                    break;
                case UI.EButtonID.Building_Type:
                    AudioManager.PlaySystemSound((int)Sound.SeId.SE_04, 1f);
                    if (buildingWindow != null)
                    {
                        buildingWindow.ShowMenu(UI.CardDetailBase.SoundMode.Anytime);

                        // The pressed object's BuildingListButton supplies the card shown in the
                        // building window.
                        var listbutton = buttonPressed.gameObject.GetComponent<UI.BuildingListButton>();
                        buildingWindow.SetCard(listbutton.GetCard(), false);
                    }
                    return true;
                case UI.EButtonID.Mission_ItemIcon:
                    {
                        var itemIcon = buttonPressed.gameObject.GetComponent<UI.RankingRewardListItemIcon>();
                        if (itemIcon != null && itemIcon.ItemData != null)
                        {
                            // Flag rewards open the title detail scene, and Item rewards open the
                            // item detail scene with id and count. Any other type does nothing but
                            // is still consumed.
                            if (itemIcon.ItemData.item_type == ItemType.Flag)
                            {
                                AudioManager.PlaySystemSound((int)Sound.SeId.SE_04, 1f);

                                var flagData = ResourceManager.FlagDatabase.GetData(itemIcon.ItemData.id);
                                if (flagData != null)
                                {
                                    var flagId = FlagTypeUtils.FlagIdToId(flagData.Type, itemIcon.ItemData.id);
                                    // The target view model is set up before CreateScene, with
                                    // this scene as the parent id.
                                    var flagWindow = UiSceneView.GetViewModel<PlayerTitleDetailWindowViewModel>((int)UiSceneId.PlayerTitleDetailWindow);
                                    flagWindow.Setup(flagId);
                                    EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.PlayerTitleDetailWindow, this.SceneId);
                                }
                            }
                            else if (itemIcon.ItemData.item_type == ItemType.Item)
                            {
                                AudioManager.PlaySystemSound((int)Sound.SeId.SE_04, 1f);
                                var detailWindow = UiSceneView.GetViewModel<UiSceneItemDetaileWindowViewModel>((int)UiSceneId.ItemDetaileWindow);
                                detailWindow.Setup(itemIcon.ItemData.id, itemIcon.ItemData.num);

                                EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.ItemDetaileWindow, this.SceneId);
                            }
                        }
                    }
                    return true;
                default:
                    return false;
            }

            // Reached only after a type or league tab change, so the list shows the data just
            // loaded by Reset.
            RankingRewardMenuRoot.UpdateRewardList();

            return false;
        }

        /// <summary>
        /// Any button not listed maps to D.
        /// </summary>
        static RankingLeagueType ButtonIdToLeague(UI.EButtonID buttonId)
        {
            RankingLeagueType leagueType = RankingLeagueType.D;
            switch (buttonId)
            {
                case UI.EButtonID.RewardList_LeagueD: leagueType = RankingLeagueType.D; break;
                case UI.EButtonID.RewardList_LeagueC: leagueType = RankingLeagueType.C; break;
                case UI.EButtonID.RewardList_LeagueB: leagueType = RankingLeagueType.B; break;
                case UI.EButtonID.RewardList_LeagueA: leagueType = RankingLeagueType.A; break;
                case UI.EButtonID.RewardList_LeagueS: leagueType = RankingLeagueType.S; break;
                case UI.EButtonID.RewardList_LeagueSS: leagueType = RankingLeagueType.SS; break;
                case UI.EButtonID.RewardList_LeagueSSS: leagueType = RankingLeagueType.SSS; break;
            }

            return leagueType;
        }
    }
}
