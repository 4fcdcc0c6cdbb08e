/*
 * Wraps one mission's master data and its progress, and derives what the mission screen shows.
 * Setup reads the goal and target from the master options and lets a well-formed server progress
 * string override them. It then runs Update and records the progress string as sent. Update
 * recomputes period, lock and rate from the time it is given. Types that mirror a player state
 * take their count straight from the view model or stats, while event-counted types keep the _tmp
 * that other code adds to. IsUpdated compares the current progress string with the recorded one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Machikoro.Model;

namespace Machikoro
{
    /// <summary>
    /// One mission of the player: its master data and its progress. The progress travels to and
    /// from the server as "rate,_num,_btm,_idx,_tmp,_dbg,_new" (MachikoroViewModel.GetMissionProgressString):
    /// _num is the goal, _btm the count the mission started from, _idx the id the mission counts
    /// (a card or product id, -1 for any), _tmp the running count, _new whether it is still unread.
    /// </summary>
    public class MissionViewModel
    {
        private MissionData data;
        /// <summary>
        /// Null until Setup records it, so the Update call inside the first Setup skips the
        /// IsUpdated comparison.
        /// </summary>
        private string sentProgress;

        public int _num;
        public int _btm;
        public int _idx = -1;
        public int _tmp;
        public int _dbg;
        public bool _new = true;

        public int Id { get { return data.id; } }
        public MissionType MissionType { get; private set; }
        public string Title { get { return data.title; } }
        public string Content { get { return data.content; } }
        public string ClearedContent { get { return data.cleared_content; } }
        public string Condition { get { return data.condition; } }
        public int ClientNpcId { get { return data.client_npc_Id; } }
        public int ClearedNpcId { get { return data.clear_npc_Id; } }
        public bool IsPassportOnly { get { return data.passport_only; } }
        public bool IsDaily { get { return data.group == MissionGroup.Daily; } }
        public long StartAt { get { return data.start_at; } }
        public long EndAt { get { return data.end_at; } }
        public bool HasTimeLimit { get { return data.end_at > 0; } }
        public ShortcutType ShortcutType { get; private set; }
        public int ShortcutParam { get { return data.shortcut_param; } }
        public List<ItemViewModel> Rewards { get; private set; }

        /// <summary>報酬受け取り済み</summary>
        public bool IsCompleted { get { return data.iscompleted; } }
        /// <summary>期間内</summary>
        public bool IsActive { get; private set; }
        /// <summary>開放条件を満たしていない</summary>
        public bool IsLocked { get; private set; }
        public bool IsNew { get { return _new; } }
        public float ProgressRate { get; private set; }
        public string ProgressText { get; private set; }
        public bool IsCleared { get { return ProgressRate >= 1.0f; } }
        /// <summary>サーバーへ送った進捗から変わった</summary>
        public bool IsUpdated { get; private set; }

        public void Setup(MissionData data)
        {
            this.data = data;
            MissionType = Utils.ToEnum<MissionType>(data.type);
            ShortcutType = Utils.ToEnum<ShortcutType>(data.shortcut_type);
            Rewards = new List<ItemViewModel>();
            if (data.rewards != null)
            {
                foreach (ItemModel reward in data.rewards)
                {
                    var item = new ItemViewModel();
                    item.Setup(reward);
                    Rewards.Add(item);
                }
            }

            // 目標値と対象IDはマスターの options から（サーバーの進捗があればそちらを使う）
            if (data.options != null && data.options.Length > 0) { _num = data.options[0]; }
            if (data.options != null && data.options.Length > 1) { _idx = data.options[1]; }
            // Empty progress gives no fields; a string with fewer than 7 fields is ignored and the
            // master values stay.
            string[] fields = string.IsNullOrEmpty(data.progress) ? new string[0] : data.progress.Split(',');
            if (fields.Length >= 7)
            {
                // Field 0, the rate, is never read back because it is recomputed. int.Parse and
                // bool.Parse throw on a malformed field.
                _num = int.Parse(fields[1]);
                _btm = int.Parse(fields[2]);
                _idx = int.Parse(fields[3]);
                _tmp = int.Parse(fields[4]);
                _dbg = int.Parse(fields[5]);
                _new = bool.Parse(fields[6]);
            }
            // Runs before sentProgress is set, so _tmp and the rate are current when the progress
            // string is recorded.
            Update(MachikoroClient.ServerUnixTime);
            sentProgress = MachikoroClient.ViewModel.GetMissionProgressString(this);
            IsUpdated = false;
        }

        /// <summary>
        /// Recomputes the period, the lock, the rate and whether the progress differs from the one
        /// the server has; time is a unix time.
        /// </summary>
        public void Update(long time)
        {
            // A zero start or end means no bound on that side, and the end is exclusive.
            IsActive = (data.start_at == 0 || data.start_at <= time) && (data.end_at == 0 || time < data.end_at);
            IsLocked = !IsUnlocked();

            // A mission of a state counts what the player has now; one of events keeps what UpdateMissionViewModel added.
            int? state = StateCount();
            // An inactive or cleared mission keeps its last count, so a state that later drops
            // cannot un-clear it; IsCleared here reads the rate from the previous Update.
            if (state.HasValue && IsActive && !IsCleared)
            {
                _tmp = state.Value;
            }

            // Progress counts from _btm: with _btm 3, _tmp 8 and _num 10, done is 5, the rate is
            // 0.5 and the text is "5/10".
            int done = Math.Max(0, _tmp - _btm);
            // A goal of zero or less gives rate 0, so such a mission never clears.
            ProgressRate = (_num > 0) ? Mathf.Clamp01((float)done / _num) : 0.0f;
            // The shown count stops at the goal: 12 done out of 10 shows "10/10".
            ProgressText = Math.Min(done, _num) + "/" + _num;

            if (sentProgress != null)
            {
                IsUpdated = MachikoroClient.ViewModel.GetMissionProgressString(this) != sentProgress;
            }
        }

        /// <summary>
        /// The count of a mission type that is a state of the player (its level, its ranking points, the stats' totals);
        /// null for a type counted by its events, and for the stats' counts before the stats come.
        /// </summary>
        private int? StateCount()
        {
            MachikoroViewModel viewModel = MachikoroClient.ViewModel;
            StatsViewModel stats = viewModel.Stats;
            switch (MissionType)
            {
            // These three come from the view model itself, ahead of the stats null check, so they
            // work before stats arrive; the friend and cleared counts still wait for their lists.
            case MissionType.PlayerLevel: return viewModel.PlayerInfo.Level;
            case MissionType.FriendCount: return viewModel.FriendList == null ? (int?)null : viewModel.FriendCount;
            case MissionType.MissionClearCount: return viewModel.ClearedMissionCount == null ? (int?)null : viewModel.ClearedMissionCount[(int)MissionGroup.Total];
            }
            if (stats == null)
            {
                return null;
            }
            switch (MissionType)
            {
            case MissionType.RankingPoint: return stats.GetCurrentRankingPoint();
            case MissionType.BestRankingPoint: return stats.GetMaxRankingPoint();
            case MissionType.ReplayCount: return stats.ReplayCount;
            case MissionType.FavoriteSetCount: return stats.FavoriteSetCount;
            case MissionType.ExpandBoxCount: return stats.ExpandBoxCount;
            case MissionType.AwakenTryCount: return stats.AwakenTryCount;
            case MissionType.AwakenCount: return stats.AwakenCount;
            case MissionType.EvolveCount: return stats.EvolveCount;
            case MissionType.CombineCount: return stats.CombineCount;
            case MissionType.CombineExp: return stats.CombineExp;
            case MissionType.SellCount: return stats.SellCount;
            case MissionType.LoginDays: return stats.LoginDays;
            case MissionType.GoldGachaCount: return stats.GoldGachaCount;
            case MissionType.DiamondGachaCount: return stats.DiamondGachaCount;
            case MissionType.ExchangeTicketCount: return stats.ExchangeTicketCount;
            case MissionType.BattlePlayCountWithoutAuto: return stats.BattlePlayCountWithoutAuto;
            case MissionType.ReplacedCardCount: return stats.ReplacedCardCount;
            case MissionType.PlacedCardCount: return stats.GetPlacedCardCount;
            case MissionType.FreeBattlePlayCount: return stats.FreeBattlePlayCount;
            case MissionType.RankingBattleBankruptCount: return stats.RankingBattleBankruptCount;
            case MissionType.RankingBattleMaxWinStreakCount: return stats.RankingBattleMaxWinStreakCount;
            case MissionType.RankingBattle11PlayCount: return stats.RankingBattle11PlayCount;
            case MissionType.RankingBattle22PlayCount: return stats.RankingBattle22PlayCount;
            case MissionType.RankingBattle4PlayCount: return stats.RankingBattle4PlayCount;
            case MissionType.RankingBattlePlayCount: return stats.RankingBattlePlayCount;
            case MissionType.RankingBattle11VictoryCount: return stats.RankingBattle11VictoryCount;
            case MissionType.RankingBattle22VictoryCount: return stats.RankingBattle22VictoryCount;
            case MissionType.RankingBattle4VictoryCount: return stats.RankingBattle4VictoryCount;
            case MissionType.RankingBattleVictoryCount: return stats.RankingBattleVictoryCount;
            case MissionType.RankingBattle22TeamWinCount: return stats.RankingBattle22TeamWinCount;
            case MissionType.TeamEnrolledDays: return stats.TeamEnrolledDays;
            // A flag type counts 1 while joined, so a goal of 1 clears it.
            case MissionType.IsJoiningTeam: return stats.IsJoinedTeam ? 1 : 0;
            }
            // Any other type is counted by events, so Update leaves _tmp alone.
            return null;
        }

        private bool IsUnlocked()
        {
            MissionRequiredData required = data.required;
            if (required == null)
            {
                return true;
            }
            MachikoroViewModel viewModel = MachikoroClient.ViewModel;
            // The level check is skipped while no player is loaded and the cleared-count check
            // while the counts are absent, so a missing source never locks a mission.
            if (viewModel.ServerModel != null && viewModel.ServerModel.player != null && viewModel.ServerModel.player.level < required.level)
            {
                return false;
            }
            if (viewModel.ClearedMissionCount != null && viewModel.ClearedMissionCount[(int)MissionGroup.Total] < required.cleared_mission_num)
            {
                return false;
            }
            if (required.missions != null)
            {
                foreach (int missionId in required.missions)
                {
                    // Any listed mission for which GetCompletedMissionViewModel returns null keeps
                    // this one locked.
                    if (viewModel.GetCompletedMissionViewModel(missionId) == null)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
