/*
 * Ranking master data and the view models built from server ranking results. RankingData splits
 * into individual and team RankingTypeData. Each holds a leagues array ordered SSS to D, whose
 * RankingRankData entries are placement thresholds with rewards. Extension methods classify
 * RankingInfoListType and RankingState values. The view-model classes wrap Model.Ranking,
 * Model.RankingInfo and Model.RankingLeagueMotion and replace missing parts with defaults or empty
 * lists, so screens can read them without null checks on the lists. Login bonus data and the
 * RankingReward namespace's RankingRewardData sit alongside.
 */
using System;

using Machikoro;
using Machikoro.Battle;
using Machikoro.Model;

using System.Collections.Generic;
using System.Linq;

namespace Machikoro
{
    // ランキング
    [Serializable]
    public class RankingData
    {
        public UInt64 id;
        public RankingTypeData individual;
        public RankingTypeData team;

        public RankingTypeData GetRankingTypeData(RankingType type)
        {
            // Any RankingType other than Individual or Team yields null.
            switch (type)
            {
                case RankingType.Individual: return individual;
                case RankingType.Team: return team;
            }
            return null;
        }
    }

    [Serializable]
    public class RankingTypeData
    {
        public RankingLeagueData[] leagues;

        public RankingLeagueData GetRankingLeagueData(RankingLeagueType leagueType)
        {
            // -1 stays the index for a league with no case below. The leagues array must be
            // ordered SSS, SS, S, A, B, C, D; for example, B maps to 4 and needs at least five
            // entries.
            int t = -1;

            switch (leagueType)
            {
                case RankingLeagueType.SSS: t = 0; break;
                case RankingLeagueType.SS: t = 1; break;
                case RankingLeagueType.S: t = 2; break;
                case RankingLeagueType.A: t = 3; break;
                case RankingLeagueType.B: t = 4; break;
                case RankingLeagueType.C: t = 5; break;
                case RankingLeagueType.D: t = 6; break;
            }
            // Relies on IsValidIndex rejecting -1 and indexes past the end, so an unmapped league
            // or a short array gives null.
            if (!leagues.IsValidIndex(t))
            {
                return null;
            }

            return leagues[t];
        }
    }

    [Serializable]
    public class RankingLeagueData
    {
        public string league;
        public RankingLeagueType league_type;
        public RankingRankData[] ranks;

        public RankingRankData GetRakingRankData(int placement)
        {
            // Walks ranks from the last entry to the first and returns the first one whose rank is
            // at or below placement, so ranks must be sorted ascending. For thresholds [1, 4, 11]
            // and placement 7, 11 fails, then 4 matches. A placement below every threshold returns
            // null.
            for (int i = 0, max = ranks.SafeLength(); i < max; ++i)
            {
                var index = max - i - 1;
                var rankData = ranks[index];
                if (rankData.rank <= placement)
                {
                    return rankData;
                }
            }
            return null;
        }
    }

    [Serializable]
    public class RankingRankData
    {
        public int rank;
        public ItemModelEx[] rewards;
    }

    public class RankingRewardInfo
    {
    }

    public static class RankingInfoListTypeExtension
    {
        /// <summary>
        /// Matches the same two values as IsIndividualRanking.
        /// </summary>
        public static bool IsPlayerRanking(this RankingInfoListType type)
        {
            switch (type)
            {
                case RankingInfoListType.Individual:
                case RankingInfoListType.IndividualLast:
                    return true;
                default:
                    return false;
            }
        }

        public static bool IsTeamRanking(this RankingInfoListType type)
        {
            switch (type)
            {
                case RankingInfoListType.Team:
                case RankingInfoListType.TeamLast:
                    return true;
                default:
                    return false;
            }
        }

        public static bool IsIndividualRanking(this RankingInfoListType type)
        {
            switch (type)
            {
                case RankingInfoListType.Individual:
                case RankingInfoListType.IndividualLast:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// True for all four list types that IsPlayerRanking and IsTeamRanking cover between them.
        /// </summary>
        public static bool UsesRankingClass(this RankingInfoListType type)
        {
            switch (type)
            {
                case RankingInfoListType.Individual:
                case RankingInfoListType.Team:
                case RankingInfoListType.IndividualLast:
                case RankingInfoListType.TeamLast:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// True only for the two Last variants.
        /// </summary>
        public static bool IsPastRanking(this RankingInfoListType type)
        {
            switch (type)
            {
                case RankingInfoListType.IndividualLast:
                case RankingInfoListType.TeamLast:
                    return true;

                default:
                    return false;
            }
        }
    }

    public static class RankingStateExtension
    {
        /// <summary>
        /// Only Played returns true; NotPlayed and any other value return false.
        /// </summary>
        public static bool HasPlayed(this RankingState type)
        {
            switch (type)
            {
                case RankingState.Played:
                    return true;
                case RankingState.NotPlayed:
                default:
                    return false;
            }
        }
    }

    /// <summary>
    /// ランキング一人用ViewModel
    /// </summary>
    public class PlayerRankingViewModel
    {
        /// <summary>
        /// Resets with no model, giving a MyPlayer built by RefreshMyPlayerStatus and an empty
        /// Rankers list.
        /// </summary>
        public PlayerRankingViewModel()
        {
            Reset();
        }

        public PlayerRankingViewModel(Model.Ranking model)
        {
            this.Reset(model);
        }

        public PlayerListItemViewModel MyPlayer { get; private set; }
        public List<PlayerListItemViewModel> Rankers { get; private set; }
        /// <summary>
        /// True only when at least one ranker was loaded.
        /// </summary>
        public bool IsValid { get { return Rankers.SafeCount() > 0; } }

        public void Reset(Model.Ranking model = null)
        {
            // Without my_player, MyPlayer is created empty and filled by RefreshMyPlayerStatus, so
            // MyPlayer is never null after Reset; TeamRankingViewModel sets MyTeam to null
            // instead.
            if (model != null && model.my_player != null)
            {
                MyPlayer = new PlayerListItemViewModel(model.my_player);
            }
            else
            {
                MyPlayer = new PlayerListItemViewModel();
                MyPlayer.RefreshMyPlayerStatus();
            }

            // Each call builds a new Rankers list, so references to the old list no longer reflect
            // the view model.
            if (model != null && model.rankers != null && model.rankers.solo != null)
            {
                // Both rankers and its solo list are checked for null.
                Rankers = model.rankers.solo.Select(a => new PlayerListItemViewModel(a)).ToList();
            }
            else
            {
                Rankers = new List<PlayerListItemViewModel>();
            }
        }

        /// <summary>
        /// Refreshes MyPlayer and then every ranker in order.
        /// </summary>
        public void RefreshMyPlayerStatus()
        {
            if (MyPlayer != null)
            {
                MyPlayer.RefreshMyPlayerStatus();
            }
            if (Rankers != null)
            {
                for (int i = 0; i < Rankers.Count; ++i)
                {
                    Rankers[i].RefreshMyPlayerStatus();
                }
            }
        }

        /// <summary>
        /// Linear search over Rankers; the first item whose Id matches wins, and null comes back
        /// when none does.
        /// </summary>
        public PlayerListItemViewModel GetRanker(UInt64 id)
        {
            if (Rankers != null)
            {
                for (int i = 0; i < Rankers.Count; ++i)
                {
                    if (Rankers[i].Id == id)
                    {
                        return Rankers[i];
                    }
                }
            }
            return null;
        }
    }

    /// <summary>
    /// ランキングチーム用ViewModel
    /// </summary>
    public class TeamRankingViewModel
    {
        public TeamRankingViewModel()
        {
            Reset();
        }

        public TeamRankingViewModel(Model.Ranking model)
        {
            this.Reset(model);
        }

        public TeamListItemViewModel MyTeam { get; private set; }
        public List<TeamListItemViewModel> Rankers { get; private set; }
        public bool IsValid { get { return Rankers.SafeCount() > 0; } }

        public void Reset(Model.Ranking model = null)
        {
            if (model != null && model.my_team != null)
            {
                MyTeam = new TeamListItemViewModel(model.my_team);
            }
            else
            {
                // MyTeam is null when the player has no team, so callers must check it.
                MyTeam = null;
            }

            if (model != null && model.rankers != null && model.rankers.team != null)
            {
                Rankers = model.rankers.team.Select(a => new TeamListItemViewModel(a)).ToList();
            }
            else
            {
                Rankers = new List<TeamListItemViewModel>();
            }
        }

        public TeamListItemViewModel GetRanker(UInt64 id)
        {
            if (Rankers != null)
            {
                for (int i = 0; i < Rankers.Count; ++i)
                {
                    // Compares TeamId, not a player id; the first match is returned.
                    if (Rankers[i].TeamId == id)
                    {
                        return Rankers[i];
                    }
                }
            }
            return null;
        }


    }

    /// <summary>
    /// ランキング情報のViewModel
    /// </summary>
    public class RankingInfoViewModel
    {
        /// <summary>
        /// Delegates with null, so all properties take the defaults below.
        /// </summary>
        public RankingInfoViewModel() : this(null) { }
        public RankingInfoViewModel(Model.RankingInfo info)
        {
            if (info != null)
            {
                League = Utils.ToEnum<RankingLeagueType>(info.league);
                GroupId = info.group;
                Rank = info.rank;
                Point = (int)info.point;
                // A positive rank means Played; a rank of zero or below means NotPlayed.
                State = info.rank > 0 ? RankingState.Played : RankingState.NotPlayed;
            }
            else
            {
                // Missing info shows as league D, group 0, rank 0, 0 points, not played.
                League = RankingLeagueType.D;
                GroupId = 0;
                Rank = 0;
                Point = 0;
                State = RankingState.NotPlayed;
            }
        }

        public RankingLeagueType League { get; private set; }
        public int GroupId { get; private set; }
        public int Rank { get; private set; }
        public int Point { get; private set; }
        public RankingState State { get; private set; }
    }

    /// <summary>
    /// ランキングリーグ昇格・降格情報のViewModel
    /// </summary>
    public class RankingLeagueMotionViewModel
    {
        public RankingLeagueMotionViewModel(UInt64 rankingId, Model.RankingLeagueMotion model)
        {
            RankingId = rankingId;

            // A missing model, solo part or team part leaves those properties at their enum
            // defaults.
            if (model != null)
            {
                if (model.solo != null)
                {
                    SingleLeagueMotion = ToRankingLeagueMotionType(model.solo.motion);
                    NextSingleLeague = Utils.ToEnum<RankingLeagueType>(model.solo.next);
                    LastSingleLeague = Utils.ToEnum<RankingLeagueType>(model.solo.last);
                }
                if (model.team != null)
                {
                    TeamLeagueMotion = ToRankingLeagueMotionType(model.team.motion);
                    NextTeamLeague = Utils.ToEnum<RankingLeagueType>(model.team.next);
                    LastTeamLeague = Utils.ToEnum<RankingLeagueType>(model.team.last);
                }
            }
        }

        public UInt64 RankingId { get; private set; }

        public RankingLeagueMotionType SingleLeagueMotion { get; private set; }
        public RankingLeagueType NextSingleLeague { get; private set; }
        public RankingLeagueType LastSingleLeague { get; private set; }

        public RankingLeagueMotionType TeamLeagueMotion { get; private set; }
        public RankingLeagueType NextTeamLeague { get; private set; }
        public RankingLeagueType LastTeamLeague { get; private set; }

        /// <summary>
        /// Only the exact lowercase strings match; any other string, including null, maps to None.
        /// </summary>
        public static RankingLeagueMotionType ToRankingLeagueMotionType(string motion)
        {
            switch (motion)
            {
                case "promotion": return RankingLeagueMotionType.Promotion;
                case "demotion": return RankingLeagueMotionType.Demotion;
                default: return RankingLeagueMotionType.None;
            }
        }
    }

    public class LoginBonusData
    {
        public int id;
        public string type;
        public string name;
        public int page_size;
        public long start_at;
        public long end_at;
        public LoginBonusRewardData[] reward_table;
    }

    public class LoginBonusRewardData
    {
        public int index;
        public ItemModelEx[] items;
    }
}

namespace RankingReward
{
    public class RankingRewardData
    {
        public int uniqueId;
        public EType type;
        public ERankType rankType;
        public int rank0;
        public int rank1;
        public string rankText;
        public ItemType prizeType;				                     // 景品の種類
        public int prizeParam;					                       // 景品のタイプに応じたパラメータ
        public string msg;

        public Machikoro.RankingTypeData BaseInfo;
    }
}
