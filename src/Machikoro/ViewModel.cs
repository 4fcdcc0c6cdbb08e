/*
 * Turns server response models into view models that screens read: a player profile, quest
 * progress, a review prompt, time-limited buff effects, prices and shop products. Each class is
 * filled by a Setup, Update or constructor call, and its properties have private setters, so
 * changes go through those methods or the profile's On... mutators. Profile team checks and quest
 * unlock checks read global state through MachikoroClient.ViewModel and ResourceManager databases,
 * so those must be loaded before the getters run. Buff rates are kept as integers in parts per ten
 * thousand, and shop bonus counts are summed from the product's items.
 */
using Machikoro.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Machikoro
{
    /// <summary>
    /// Profile of any player, built either from a server PlayerDataModel through Setup or from the
    /// local player's cached info through SetupMyProfile. The team permission getters compare this
    /// profile with the viewer's own team in MachikoroClient.ViewModel.
    /// </summary>
    public class PlayerProfileViewModel
    {
        public PlayerProfileViewModel() { }
        public bool IsMyProfile { get; private set; }
        public ulong PlayerId { get; private set; }
        public string PlayerSearchId { get; private set; }
        public string Name { get; private set; }
        public string Comment { get; private set; }
        public int AvatarCardId { get; private set; }
        /// <summary>
        /// Looked up from the card database on every read, so it follows whatever AvatarCardId
        /// currently holds.
        /// </summary>
        public int AvatarId { get { return ResourceManager.CardDatabase.GetAvatarId(AvatarCardId); } }
        public int PlayerTitleId { get; private set; }
        public int Level { get; private set; }
        public CardViewModel HelperCard { get; private set; }
        public RankingInfoViewModel Ranking { get; private set; }
        public RankingInfoViewModel RankingBest { get; private set; }

        /// <summary>
        /// A TeamId of zero means no team; SetupMyProfile and OnKicked write zero to clear
        /// membership.
        /// </summary>
        public bool IsJoinedTeam { get { return TeamId != 0; } }
        public ulong TeamId { get; private set; }
        public string TeamName { get; private set; }
        public TeamMemberStatus TeamMemberStatus { get; private set; }
        /// <summary>
        /// For a player with no team this holds the status from Setup's separate team_member field;
        /// otherwise it mirrors TeamMemberStatus. CanInviteTeam, IsInvitingMyTeam and CanPermit
        /// read it.
        /// </summary>
        public TeamMemberStatus MyTeamMemberStatus { get; private set; }
        public RankingLeagueType TeamRankingLeague { get; private set; }
        public int TeamRankingPlacement { get; private set; }

        public BattleRecordViewModel BattleRecord { get; private set; }
        public int FriendPoint { get; private set; }
        public FriendState FriendState { get; private set; }
        public bool Cheered { get; private set; }

        // フレンドとして申請可能
        public bool CanInviteFriend
        {
            get
            {
                // Only the nothing and requested states allow a request; any other FriendState
                // returns false.
                return
                    FriendState == FriendState.nothing ||
                    FriendState == FriendState.requested;
            }
        }

        // チームに誘える
        public bool CanInviteTeam
        {
            // True only when the viewer has a team, this player is someone else with no team, no
            // Accepted relation is pending, and the viewer's own status can manage the team.
            get
            {
                MachikoroViewModel model = MachikoroClient.ViewModel;

                if (IsMyProfile) { return false; }
                if (!model.IsJoinedTeam) { return false; }
                if (IsJoinedTeam) { return false; }

                if (MyTeamMemberStatus == TeamMemberStatus.Accepted) {
                    return false; // 既に承認待ち
                }

                // The result is dereferenced directly, so the viewer must appear in MyTeam's
                // member list when this line is reached.
                PlayerListItemViewModel my_status = model.MyTeam.GetMemberById(model.PlayerInfo.PlayerId);
                return my_status.TeamMemberStatus.CanManageTeam();
            }
        }

        // チームに入って欲しい属性
        public bool IsInvitingMyTeam
        {
            get
            {
                MachikoroViewModel model = MachikoroClient.ViewModel;

                if (IsMyProfile) { return false; }
                if (!model.IsJoinedTeam) { return false; }
                if (IsJoinedTeam) { return false; }

                // The same checks as CanInviteTeam, but this returns true exactly where that
                // getter returns false on an Accepted status.
                return MyTeamMemberStatus == TeamMemberStatus.Accepted;
            }
        }

        // メンバーステータスの変更できる
        public bool CanTeamMemberManage
        {
            // Requires both players to be in the same team (matching TeamId) and the viewer's
            // status to allow managing members.
            get
            {
                MachikoroViewModel model = MachikoroClient.ViewModel;

                if (IsMyProfile) { return false; }
                if (!IsJoinedTeam || !model.IsJoinedTeam) { return false; }
                if (model.MyTeam.TeamId != TeamId) { return false; }

                PlayerListItemViewModel my_status = model.MyTeam.GetMemberById(model.PlayerInfo.PlayerId);
                return my_status.TeamMemberStatus.CanManageTeamMember();
            }
        }

        // メンバーの承認可能
        public bool CanPermit
        {
            // True for a teamless player whose status toward the viewer's team is Requesting,
            // provided the viewer's own status can manage the team.
            get
            {
                MachikoroViewModel model = MachikoroClient.ViewModel;

                if (IsMyProfile) { return false; }
                if (!model.IsJoinedTeam) { return false; }
                if (IsJoinedTeam) { return false; }
                if (MyTeamMemberStatus != TeamMemberStatus.Requesting) { return false; }

                PlayerListItemViewModel my_status = model.MyTeam.GetMemberById(model.PlayerInfo.PlayerId);
                return my_status.TeamMemberStatus.CanManageTeam();
            }
        }

        // 応援状態を更新する
        public void UpdateCheerState()
        {
            // Searches the friends_friends list for this player's id. When there is no match or
            // the match has no cheer data, Cheered keeps its previous value.
            PlayerDataModel find = MachikoroClient.ViewModel.ServerModel.friends_friends.FirstOrDefault(a => a.id == PlayerId);
            if (find != null && find.cheer != null) {
                Cheered = find.cheer.cheered;
            }
        }

        /// <summary>
        /// Fills every field from a server model. model.team, model.team.ranking and
        /// model.friendship are dereferenced without checks, so they must be present; a null
        /// helper_card or cheer is handled.
        /// </summary>
        public void Setup(PlayerDataModel model)
        {
            MachikoroViewModel viewModel = MachikoroClient.ViewModel;
            PlayerInfoViewModel myPlayerInfo = viewModel.PlayerInfo;

            // Compares the id with the local player's id, so viewing your own data through this
            // path still sets IsMyProfile.
            IsMyProfile = (model.id == myPlayerInfo.PlayerId);
            PlayerId = model.id;
            PlayerSearchId = model.s_id;
            Name = model.name;
            Comment = model.comment;
            AvatarCardId = model.avatar_id;

            PlayerTitleId = FlagTypeUtils.FlagIdToId(FlagType.PlayerTitle, model.title_id);
            Level = model.level;
            HelperCard = ((model.helper_card != null) ? new CardViewModel(model.helper_card) : null);
            Ranking = new RankingInfoViewModel(model.ranking);
            RankingBest = new RankingInfoViewModel(model.ranking_best);
            TeamId = model.team.id;
            TeamName = model.team.name;
            TeamMemberStatus = TeamMemberStatusExtension.FromApiStatus(model.team.status);
            TeamRankingPlacement = model.team.ranking.rank;
            TeamRankingLeague = Utils.ToEnum<RankingLeagueType>(model.team.ranking.league);

            // A teamless player has no status of their own, so the status toward the viewer's team
            // comes from team_member. A team member's status is copied instead.
            if (model.team.id == 0) {
                MyTeamMemberStatus = TeamMemberStatusExtension.FromApiStatus(model.team_member);
            }
            else {
                MyTeamMemberStatus = TeamMemberStatus;
            }

            FriendPoint = model.friendship.point;
            FriendState = Utils.ToEnum<FriendState>(model.friendship.status);
            Cheered = (model.cheer == null) ? false : model.cheer.cheered;

            BattleRecord = new BattleRecordViewModel(model.battle_summary);
        }

        /// <summary>
        /// Builds the viewer's own profile from cached local info instead of a server model.
        /// Missing rankings become empty RankingInfoViewModel objects, and a null MyTeam leaves the
        /// profile with no team (TeamId 0).
        /// </summary>
        public void SetupMyProfile()
        {
            MachikoroViewModel viewModel = MachikoroClient.ViewModel;
            PlayerInfoViewModel playerInfo = viewModel.PlayerInfo;
            TeamViewModel team = viewModel.MyTeam;

            IsMyProfile = true;
            PlayerId = playerInfo.PlayerId;
            PlayerSearchId = playerInfo.PlayerSearchId;
            Name = playerInfo.Name;
            Comment = playerInfo.Comment;
            AvatarCardId = playerInfo.AvatarCardId;
            PlayerTitleId = playerInfo.PlayerTitleId;
            Level = playerInfo.Level;
            Ranking = playerInfo.Ranking;
            if (Ranking == null) {
                Ranking = new RankingInfoViewModel();
            }
            RankingBest = playerInfo.RankingBest;
            if (RankingBest == null) {
                RankingBest = new RankingInfoViewModel();
            }
            HelperCard = playerInfo.HelperCard;

            if (team != null) {
                TeamId = team.TeamId;
                TeamName = team.Name;
                TeamMemberStatus = team.MyMemberStatus;
                TeamRankingLeague = team.Ranking.League;
            } else {
                TeamId = 0;
                TeamName = string.Empty;
                TeamMemberStatus = TeamMemberStatus.None;
                TeamRankingLeague = RankingLeagueType.None;
            }
            // Set after the team branch so it matches the value that branch chose.
            MyTeamMemberStatus = TeamMemberStatus;

            BattleRecord = playerInfo.BattleRecord;
        }

        /// <summary>
        /// Copies back only the fields the player can edit. It does nothing for other players'
        /// profiles.
        /// </summary>
        public void RefreshMyPlayerStatus()
        {
            if (!IsMyProfile) { return; }

            MachikoroViewModel viewModel = MachikoroClient.ViewModel;
            PlayerInfoViewModel playerInfo = viewModel.PlayerInfo;

            Name = playerInfo.Name;
            Comment = playerInfo.Comment;
            AvatarCardId = playerInfo.AvatarCardId;
            HelperCard = playerInfo.HelperCard;
            PlayerTitleId = playerInfo.PlayerTitleId;
        }

        /// <summary>
        /// Each of these role changes sets TeamMemberStatus and mirrors it into MyTeamMemberStatus,
        /// so the permission getters see a consistent pair.
        /// </summary>
        public void OnChangeLeader()
        {
            TeamMemberStatus = TeamMemberStatus.Leader;
            MyTeamMemberStatus = TeamMemberStatus;
        }

        public void OnChangeSubLeader()
        {
            TeamMemberStatus = TeamMemberStatus.SubLeader;
            MyTeamMemberStatus = TeamMemberStatus;
        }

        public void OnChangeMember()
        {
            TeamMemberStatus = TeamMemberStatus.Member;
            MyTeamMemberStatus = TeamMemberStatus;
        }

        /// <summary>
        /// Clears team membership the same way SetupMyProfile does for a null team. TeamId 0 makes
        /// IsJoinedTeam false.
        /// </summary>
        public void OnKicked()
        {
            TeamId = 0;
            TeamName = string.Empty;
            TeamMemberStatus = TeamMemberStatus.None;
            TeamRankingLeague = RankingLeagueType.None;
            MyTeamMemberStatus = TeamMemberStatus;
        }
    }

    /// <summary>
    /// Progress on one quest. Reset binds it to a quest id, and Update accepts only server data for
    /// that id.
    /// </summary>
    public class QuestStatusViewModel
    {
        /// <summary>
        /// One entry per challenge, in server order. true means cleared.
        /// </summary>
        List<bool> ChallengeClearedFlags = new List<bool>();

        public QuestStatusViewModel() { }

        public int QuestId { get; private set; }
        public bool IsPlayable { get; private set; }
        public int ClearCount { get; private set; }
        public int TryCount { get; private set; }
        public int TryCountToday { get; private set; }
        public int TryMax { get; private set; }
        public long StartAt { get; private set; }
        public long EndAt { get; private set; }

        /// <summary>
        /// Example: TryMax 3 and TryCountToday 1 give TryableCountToday 2, so CanTry is true.
        /// TryMax 0 means no limit, and CanTry is true whatever the counts.
        /// </summary>
        public bool IsNew { get { return TryCount == 0; } }
        public bool IsCleared { get { return ClearCount > 0; } }
        public bool HasTryLimit { get { return TryMax > 0; } }
        public int TryableCountToday { get { return TryMax - TryCountToday; } }
        public bool CanTry { get { return !HasTryLimit || TryableCountToday > 0; } }

        public int ChallengeItemCount { get { return ChallengeClearedFlags.Count; } }
        /// <summary>
        /// Counts the true entries. Example: status "1,0,1" gives ChallengeItemCount 3 and
        /// ChallengeClearedCount 2.
        /// </summary>
        public int ChallengeClearedCount
        {
            get
            {
                int count = 0;
                for (int i = 0; i < ChallengeClearedFlags.Count; ++i) {
                    if (IsChallengeCleared(i)) {
                        ++count;
                    }
                }
                return count;
            }
        }

        /// <summary>
        /// An index outside the list returns false instead of throwing.
        /// </summary>
        public bool IsChallengeCleared(int challengeIndex)
        {
            if (0 <= challengeIndex && challengeIndex < ChallengeClearedFlags.Count) {
                return ChallengeClearedFlags[challengeIndex];
            }
            return false;
        }

        /// <summary>
        /// Clears progress and sets the quest id that later Update calls must match.
        /// </summary>
        public void Reset(int questId)
        {
            QuestId = questId;
            IsPlayable = false;
            ClearCount = 0;
            TryCount = 0;
            StartAt = 0;
            EndAt = 0;
            ChallengeClearedFlags.Clear();
        }

        /// <summary>
        /// Returns false and changes nothing when the model is for a different quest. Otherwise it
        /// copies counts and times and returns true.
        /// </summary>
        public bool Update(QuestStatusModel model)
        {
            if (QuestId != model.quest_id) { return false; }

            IsPlayable = true;

            // スクリプトによる開放条件設定
            IsPlayable = CheckUnlockScript(model);

            ClearCount = model.clear_count;
            TryCount = model.try_count;
            TryCountToday = model.try_count_today;
            TryMax = model.try_max;
            StartAt = MachikoroClient.IsoTimeToUnixTime(model.start_at);
            EndAt = MachikoroClient.IsoTimeToUnixTime(model.end_at);
            ChallengeClearedFlags.Clear();
            // Each comma-separated token becomes one flag. Only the exact text "1" counts as
            // cleared, so "0", "" or " 1" are false. A null status leaves the list empty.
            if (model.challenge_status != null) {
                string[] statuses = model.challenge_status.Split(',');
                for (int i = 0; i < statuses.Length; ++i) {
                    bool flag = statuses[i] == "1";
                    ChallengeClearedFlags.Add(flag);
                }
            }

            return true;
        }

        /// <summary>
        /// Starts from the server's playable flag and forces it false when the quest data is marked
        /// obsolete. GetQuest's result is dereferenced, so the quest id must exist in the database.
        /// </summary>
        bool CheckUnlockScript(QuestStatusModel model)
        {
            bool playable = model.playable;

            QuestDatabase DB = ResourceManager.QuestDatabase;

            QuestData quest = DB.GetQuest(model.quest_id);

            if (quest.IsObsolete) {
                playable = false;
                return playable;
            }

            return playable;
        }
    }

    /// <summary>
    /// Copy of one server review prompt. The constructor fills it immediately through Setup.
    /// </summary>
    public class ReviewPointViewModel
    {
        public ReviewPointViewModel(ReviewPointModel model) { Setup(model); }
        public int Id { get; private set; }
        public string Label { get; private set; }
        public string Text { get; private set; }
        public string OkText { get; private set; }
        public string CancelText { get; private set; }
        public ReviewPoint Point { get; private set; }
        public bool IsEnable { get; private set; }

        public void Setup(ReviewPointModel model)
        {
            Id = model.id;
            Label = model.label;
            Text = model.text;
            OkText = model.ok_text;
            CancelText = model.cancel_text;
            Point = Utils.ToEnum<ReviewPoint>(model.point);
            IsEnable = model.enebled;
        }
    }


    /// <summary>
    /// Currently active schedule buffs. Each one holds an amount in parts per ten thousand (or a
    /// target) plus a Unix end time. A buff is in effect only while its amount differs from the
    /// neutral value and the server clock is before its end time.
    /// </summary>
    public class ScheduleBuffEffectViewModel
    {
        /// <summary>
        /// The neutral stamina value: 10000 parts per ten thousand means stamina cost is unchanged.
        /// </summary>
        public const int DefaultStaminaRecuePermyriad = 10000;

        int battleGoldAddionalPermyriad;
        long battleGoldAddionalEndAt;

        int battleDropAdditionalPermyriad;
        long battleDropAdditionalEndAt;

        int cardAwakeAdditonalPermyriad;
        long cardAwakeAdditonalEndAt;

        int staminaReducePermyriad;
        long staminaReduceEndAt;

        int friendDropAdditionalPermyriad;
        long friendDropAdditionalEndAt;

        ScheduleBuffEffectTarget helperCardLevelMaxTarget;
        long helperCardLevelMaxEndAt;

        /// <summary>
        /// Example: 1500 gives 0.15 and 10000 gives 1.0.
        /// </summary>
        public static float PermyriadToRate(int permyriad)
        {
            return permyriad / 10000f;
        }

        /// <summary>
        /// Compares with server time, not device time. An end time of 0, as set by Reset, counts as
        /// expired whenever ServerUnixTime is non-negative.
        /// </summary>
        public static bool IsExpired(long time)
        {
            return MachikoroClient.ServerUnixTime >= time;
        }

        public ScheduleBuffEffectViewModel(ScheduleBuffEffectModel[] models) { Setup(models); }

        // バトル取得ゴールド加算率
        public int BattleGoldAddionalPermyriad { get { return battleGoldAddionalPermyriad; } }
        public long BattleGoldAddionalEndAt { get { return battleGoldAddionalEndAt; } }
        public bool IsBattleGoldAddionalEffected { get { return BattleGoldAddionalPermyriad > 0 && !IsExpired(BattleGoldAddionalEndAt); } }
        public float BattleGoldAddionalRate { get { return PermyriadToRate(BattleGoldAddionalPermyriad); } }

        /// <summary>
        /// Returns gold plus the bonus share, using integer division. Example: 200 gold at 1500
        /// gives 200 + 300000/10000 = 230, and 7 gold at 1500 gives 7 + 1 = 8.
        /// </summary>
        public int ReducedGold(int gold)
        {
            int default_ = 10000;
            int backup = gold + (gold * BattleGoldAddionalPermyriad /default_);
            return backup;
        }

        // バトル取得ドロップ加算率
        int BattleDropAdditionalPermyriad { get { return battleDropAdditionalPermyriad; } }
        public long BattleDropAdditionalEndAt { get { return battleDropAdditionalEndAt; } }
        public bool IsBattleDropAdditionalEffected { get { return BattleDropAdditionalPermyriad > 0 && !IsExpired(BattleDropAdditionalEndAt); } }

        // カード進化素材取得重複確率
        public int CardAwakeAdditonalPermyriad { get { return cardAwakeAdditonalPermyriad; } }
        public long CardAwakeAdditonalEndAt { get { return cardAwakeAdditonalEndAt; } }
        public bool IsCardAwakeAdditonalEffected { get { return CardAwakeAdditonalPermyriad > 0 && !IsExpired(CardAwakeAdditonalEndAt); } }
        public float CardAwakeAdditonalRate { get { return PermyriadToRate(CardAwakeAdditonalPermyriad); } }

        // 消費スタミナ軽減
        public int StaminaReducePermyriad { get { return staminaReducePermyriad; } }
        public long StaminaReduceEndAt { get { return staminaReduceEndAt; } }
        /// <summary>
        /// Compared with the neutral 10000 rather than with zero, because stamina holds a
        /// multiplier and not an addition.
        /// </summary>
        public bool IsStaminaReduceEffected {  get { return StaminaReducePermyriad != DefaultStaminaRecuePermyriad && !IsExpired(StaminaReduceEndAt); } }
        public float StaminaReduceRate {  get { return PermyriadToRate(StaminaReducePermyriad); } }

        /// <summary>
        /// The multiplication and division use int arithmetic and truncate. Example: 10 stamina at
        /// 8000 gives 80000/10000 = 8, and the neutral 10000 returns the input unchanged.
        /// </summary>
        public int ReducedStamina(int stamina)
        {
            return (int)(stamina * StaminaReducePermyriad / DefaultStaminaRecuePermyriad);
        }

        // 友情ポイントドロップ加算率
        int FriendDropAdditionalPermyriad { get { return friendDropAdditionalPermyriad; } }
        public long FriendDropAdditionalEndAt { get { return friendDropAdditionalEndAt; } }
        public bool IsFriendDropAdditionalEffected { get { return FriendDropAdditionalPermyriad > 0 && !IsExpired(FriendDropAdditionalEndAt); } }
        public float FriendDropAdditionalRate {  get { return PermyriadToRate(FriendDropAdditionalPermyriad); } }

        // ヘルパー最大レベルアップ
        public ScheduleBuffEffectTarget HelperCardLevelMaxTarget { get { return helperCardLevelMaxTarget; } }
        public long HelperCardLevelMaxEndAt { get { return helperCardLevelMaxEndAt; } }
        public bool IsHelperCardLevelMaxEffected { get { return HelperCardLevelMaxTarget != ScheduleBuffEffectTarget.None && !IsExpired(HelperCardLevelMaxEndAt); } }

        /// <summary>
        /// Restores every buff to its neutral value. Stamina goes to 10000 rather than 0, so
        /// ReducedStamina keeps the full cost.
        /// </summary>
        public void Reset()
        {
            battleGoldAddionalPermyriad = 0;
            battleGoldAddionalEndAt = 0;

            battleDropAdditionalPermyriad = 0;
            battleDropAdditionalEndAt = 0;

            cardAwakeAdditonalPermyriad = 0;
            cardAwakeAdditonalEndAt = 0;

            staminaReducePermyriad = DefaultStaminaRecuePermyriad;
            staminaReduceEndAt = 0;

            friendDropAdditionalPermyriad = 0;
            friendDropAdditionalEndAt = 0;

            helperCardLevelMaxTarget = ScheduleBuffEffectTarget.None;
            helperCardLevelMaxEndAt = 0;
        }

        /// <summary>
        /// Reset runs first, so any buff missing from the array goes back to neutral. Unknown
        /// buff_effect names are skipped, and a repeated name keeps the last entry.
        /// </summary>
        public void Setup(ScheduleBuffEffectModel[] models)
        {
            Reset();

            int num = Utils.SafeLength(models);
            for (int i = 0; i < num; ++i) {
                ScheduleBuffEffectModel model = models[i];
                switch (model.buff_effect) {
                // バトル取得ゴールド加算率
                case "battle_gold_additional_rate":
                    battleGoldAddionalPermyriad = StringToI(model.value);
                    battleGoldAddionalEndAt = MachikoroClient.IsoTimeToUnixTime(model.end_at);
                    break;
                // バトル取得ドロップ加算率
                case "battle_drop_additional_rate":
                    battleDropAdditionalPermyriad = StringToI(model.value);
                    battleDropAdditionalEndAt = MachikoroClient.IsoTimeToUnixTime(model.end_at);
                    break;
                // カード進化素材取得重複確率
                case "card_awake_additional_rate":
                    cardAwakeAdditonalPermyriad = StringToI(model.value);
                    cardAwakeAdditonalEndAt = MachikoroClient.IsoTimeToUnixTime(model.end_at);
                    break;
                // 消費スタミナ軽減
                case "stamina_reduce_rate":
                    staminaReducePermyriad = StringToI(model.value);
                    staminaReduceEndAt = MachikoroClient.IsoTimeToUnixTime(model.end_at);
                    break;
                // 友情ポイントドロップ加算率
                case "friend_drop_additional_rate":
                    friendDropAdditionalPermyriad = StringToI(model.value);
                    friendDropAdditionalEndAt = MachikoroClient.IsoTimeToUnixTime(model.end_at);
                    break;
                // ヘルパー最大レベルアップ
                case "helper_card_level_max":
                    // This buff's value is an enum name, not a number, so it is not parsed with
                    // StringToI.
                    helperCardLevelMaxTarget = Utils.ToEnum<ScheduleBuffEffectTarget>(model.value);
                    helperCardLevelMaxEndAt = MachikoroClient.IsoTimeToUnixTime(model.end_at);
                    break;
                }
            }
        }

        /// <summary>
        /// A null or non-numeric string returns defaultValue instead of throwing.
        /// </summary>
        public static int StringToI(string s, int defaultValue = 0)
        {
            int r;
            if (int.TryParse(s, out r)) { return r; }
            return defaultValue;
        }

        static Dictionary<string, int> rk;
    }
    /// <summary>
    /// Cost of a product as an item type, an id and a quantity.
    /// </summary>
    public class PriceInfo
    {
        public ItemType Type;
        public int Id;
        public int Num;

        public PriceInfo(PriceModel model)
        {
            Type = Utils.ToEnum<ItemType>(model.type);
            Id = model.id;
            Num = model.num;
        }
    }

    /// <summary>
    /// One shop listing. Setup copies the server fields, builds the item list and, for
    /// currency-style shops, splits the granted amount into base and bonus.
    /// </summary>
    public class ShopProductViewModel
    {
        public ShopProductViewModel() { }
        public ShopType ShopType { get; private set; }
        public int ProductId { get; private set; }
        public PriceInfo Price { get; private set; }
        public string Title { get; private set; }
        public string Description { get; private set; }
        public string Recommendation { get; private set; }
        public int Stock { get; private set; }
        public int StockMax { get; private set; }
        public ShopStockCycle StockCycle { get; private set; }
        public long StartAt { get; private set; }
        public long EndAt { get; private set; }
        /// <summary>
        /// The first item, or null when the list is empty.
        /// </summary>
        public ItemViewModel MainItem { get { return Items != null && Items.Count > 0 ? Items[0] : null; } }
        public List<ItemViewModel> Items { get; private set; }
        public bool IsSoldOut { get; private set; }
        public string AssetName { get; private set; }
        public bool IsLoginSellProduct { get; private set; }
        public bool IsNoviceOnly { get; private set; }

        public int TotalNum { get; private set; }
        public int BaseNum { get; private set; }
        public int BonusNum { get; private set; }
        public string BonusText { get; private set; }
        public string PriceText { get; private set; }
        public string ImageAssetName { get; private set; }

        /// <summary>
        /// The ShopType property comes from the model, while the bonus calculation below switches
        /// on the shopType argument.
        /// </summary>
        public void Setup(ShopType shopType, ShopProductModel model)
        {
            ShopType = model.shop_type;
            ProductId = model.id;
            Price = new PriceInfo(model.price);
            Title = model.title;
            Description = model.description;
            Recommendation = model.recommendation;
            AssetName = model.asset_name;
            IsLoginSellProduct = model.login_sell;
            IsNoviceOnly = model.novice_only;
            Stock = model.stock;
            StockMax = model.stock_max;
            StockCycle = Utils.ToEnum<ShopStockCycle>(model.stock_cycle);
            StartAt = model.start_at;
            EndAt = model.end_at;
            IsSoldOut = model.sold_out;
            Items = new List<ItemViewModel>();
            if (model.items != null) {
                for (int i = 0; i < model.items.Length; i++) {
                    ItemViewModel item = new ItemViewModel();
                    item.Setup(model.items[i]);
                    Items.Add(item);
                }
            }

            PriceText = MachikoroClient.ToPriceText(Price);

            // Shop types not listed here leave TotalNum, BaseNum, BonusNum and BonusText unset.
            switch (shopType) {
            case ShopType.Diamond:
                int total = 0;
                int bonus = 0;
                for (int i = 0; i < Items.Count; ++i) {
                    // Both item types add to the total, but only Diamond adds to the bonus.
                    // Example: DiamondCharge 100 and Diamond 20 give total 120, bonus 20 and base
                    // 100.
                    switch (Items[i].ItemType) {
                    case ItemType.DiamondCharge:
                        total += Items[i].ItemNum;
                        break;
                    case ItemType.Diamond:
                        total += Items[i].ItemNum;
                        bonus += Items[i].ItemNum;
                        break;
                    }
                }
                TotalNum = total;
                BaseNum = total - bonus;
                BonusNum = bonus;
                BonusText = ResourceManager.CommonTextTable.GetFormatText("ShopItemBonus", BonusNum);
                break;
            case ShopType.Gold:
            case ShopType.Heart:
            case ShopType.Stamina:
                // Assumes a fixed layout where Items[0] is the base amount and Items[1] is the
                // bonus, so these products need at least two items. Example: 1000 and 200 give
                // total 1200, base 1000 and bonus 200.
                int totalNum = Items[0].ItemNum + Items[1].ItemNum;
                int bonusNum = Items[1].ItemNum;
                TotalNum = totalNum;
                BaseNum = totalNum - bonusNum;
                BonusNum = bonusNum;
                BonusText = ResourceManager.CommonTextTable.GetFormatText("ShopItemBonus", BonusNum);
                break;
            }
        }
    }
}
