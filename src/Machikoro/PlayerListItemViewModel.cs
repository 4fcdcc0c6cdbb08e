/*
 * Holds one row of a player list, built from a server PlayerDataModel and combined with
 * client-wide state read from MachikoroClient.ViewModel. Setup copies the server fields, fills
 * defaults when the team or friendship sections are missing, works out whether the row is the
 * local player and whether it is still unconfirmed, and ends by syncing the mute flag. The Update
 * and Refresh methods later re-read shared client state (mute list, friend lists, cheer data, the
 * local player's info) without needing a new server model. Static comparison methods, grouped into
 * fixed arrays per sort set and handed out by GetComparisons, let list screens order rows.
 */
using Machikoro.Model;
using System;
using System.Linq;
using UnityEngine;

namespace Machikoro
{
    public class PlayerListItemViewModel
    {
        public ulong Id { get; private set; }
        public string Name { get; private set; }
        public int AvatarCardId { get; private set; }
        /// <summary>
        /// Computed on each read from the card database, so changing AvatarCardId (as
        /// RefreshMyPlayerStatus does) also changes this value.
        /// </summary>
        public int AvatarId
        {
            get
            {
                return ResourceManager.CardDatabase.GetAvatarId(AvatarCardId);
            }
        }
        public int Level { get; private set; }
        public string Comment { get; private set; }
        public string SearchId { get; private set; }
        public int PlayerTitleId { get; private set; }
        public RankingInfoViewModel Ranking { get; private set; }
        public RankingInfoViewModel RankingBest { get; private set; }
        public long LastActivityAt { get; private set; }

        // Team Information.
        public bool TeamMember
        {
            // Computed on each read from shared client state: true only while the local player has
            // joined a team and this row's TeamId equals that team's id.
            get
            {
                return MachikoroClient.ViewModel.IsJoinedTeam &&
                    MachikoroClient.ViewModel.MyTeamId == TeamId;
            }
        }
        public ulong TeamId { get; private set; }
        public TeamMemberStatus TeamMemberStatus { get; private set; }
        public string TeamName { get; private set; }
        public string TeamMessage { get; private set; }
        public int TeamDonationGold { get; private set; }

        // Friend Information.
        public FriendState FriendState { get; private set; }
        public int FriendPoint { get; private set; }
        public bool Cheered { get; private set; }

        public bool Mute { get; private set; }

        /// <summary>
        /// True when this row describes the local player; set in Setup by comparing Id with
        /// PlayerInfo.PlayerId.
        /// </summary>
        public bool IsMyData { get; private set; }
        /// <summary>
        /// True while this player's Id is absent from the locally saved confirmed-friend ids;
        /// MarkConfirmedFriend clears it and NewComparison sorts such rows first.
        /// </summary>
        public bool New { get; private set; }

        public CardViewModel HelperCard { get; private set; }

        /// <summary>
        /// Only Ranking is created here, so RankingBest and HelperCard stay null and the other
        /// members keep their defaults until Setup is called.
        /// </summary>
        public PlayerListItemViewModel()
        {
            Ranking = new RankingInfoViewModel();
        }

        // Model からセットアップします.
        public PlayerListItemViewModel(PlayerDataModel playerData)
        {
            Setup(playerData);
        }

        /// <summary>
        /// Setup ends with UpdateMuteState, so the explicit mute argument is assigned afterwards
        /// and takes precedence over the local mute list.
        /// </summary>
        public PlayerListItemViewModel(PlayerDataModel playerData, bool mute)
        {
            Setup(playerData);
            this.Mute = mute;
        }

        // Model からセットアップします.
        public void Setup(PlayerDataModel playerData)
        {
            // Every field is overwritten from the model, so Setup can be called again on an
            // existing item to refresh it.
            Id = playerData.id;
            Name = playerData.name;
            AvatarCardId = playerData.avatar_id;
            Level = playerData.level;
            Comment = playerData.comment;
            SearchId = playerData.s_id;
            // PlayerTitleId is only assigned when title_id is a flag id; otherwise it keeps its
            // previous value, which is 0 on a freshly built item.
            if (FlagTypeUtils.IsFlagId(playerData.title_id))
            {
                PlayerTitleId = FlagTypeUtils.FlagIdToId(FlagType.PlayerTitle, playerData.title_id);
            }
            Ranking = new RankingInfoViewModel(playerData.ranking);
            RankingBest = new RankingInfoViewModel(playerData.ranking_best);

            // The server sends last activity as an ISO time string; storing it as Unix time lets
            // LoginComparisonNew compare two rows by subtraction.
            LastActivityAt = MachikoroClient.IsoTimeToUnixTime(playerData.last_activity_at);

            // Team
            if (playerData.team != null)
            {
                TeamId = playerData.team.id;
                TeamMemberStatus = TeamMemberStatusExtension.FromApiStatus(playerData.team.status);
                TeamName = playerData.team.name;
                TeamMessage = playerData.team.message;
                TeamDonationGold = playerData.team.donation_gold;
            }
            else
            {
                // With no team section, TeamId 0 and empty strings stand for no team, while the
                // member status still comes from the separate team_member field.
                TeamId = 0;
                TeamMemberStatus = TeamMemberStatusExtension.FromApiStatus(playerData.team_member);
                TeamName = string.Empty;
                TeamMessage = string.Empty;
                TeamDonationGold = 0;
            }

            // Friend
            if (playerData.friendship != null)
            {
                // The friendship status string is converted to the FriendState enum; with no
                // friendship section the player counts as nothing with 0 points.
                FriendState = Utils.ToEnum<FriendState>(playerData.friendship.status);
                FriendPoint = playerData.friendship.point;
            }
            else
            {
                FriendState = FriendState.nothing;
                FriendPoint = 0;
            }

            // cheer is read without a null check, so the model must always carry a cheer section.
            Cheered = playerData.cheer.cheered;

            // VM
            var vm = MachikoroClient.ViewModel;
            // Read from shared state at setup time, so IsMyData and New reflect the client view
            // model as it was when this item was built.
            IsMyData = ((Id == vm.PlayerInfo.PlayerId));
            New = !vm.LocalSaveModel.ConfirmedFriendIds.Contains(this.Id);

            // 助っ人.
            if (playerData.helper_card == null)
            {
                HelperCard = null;
            }
            else
            {
                // When the helper card arrives with exp 0 or less and the card database is loaded,
                // the exp needed for the card's current level is computed and written back into
                // the model before the CardViewModel is built.
                if (playerData.helper_card.exp <= 0 && ResourceManager.CardDatabase != null)
                {
                    // 経験値が取得できないので補完する場合.. ※ このロジックはフレンド一覧関数でも使っているので、ロジックを修正する場合はそちらも修正.
                    playerData.helper_card.exp = ResourceManager.CardDatabase.CalcRequiredExp(playerData.helper_card.card_id, playerData.helper_card.level);
                }
                HelperCard = new CardViewModel(playerData.helper_card);
            }

            // Runs last so the mute flag matches the local mute list; when that list is null, Mute
            // keeps its prior value.
            UpdateMuteState();
        }

        // ローカルのミュートリストからミュート状態を更新します.
        public void UpdateMuteState()
        {
            var list = MachikoroClient.ViewModel.MuteList;
            // Mute is only reassigned when the list exists; it becomes true if any entry has this
            // row's Id.
            if (list != null) Mute = list.Any(a => a.Id == Id);
        }

        // 友人状態の更新を行います.
        public void UpdateFriendState()
        {

            // Lists are checked in a fixed priority, friends, then requesting, then requested, and
            // the first match wins; a null list is skipped, and no match leaves nothing.
            var list = MachikoroClient.ViewModel.FriendList;
            if (list != null && list.Any(a => a.Id == Id))
            {
                FriendState = FriendState.friends;
                return;
            }

            list = MachikoroClient.ViewModel.FriendRequestingList;
            if (list != null && list.Any(a => a.Id == Id))
            {
                FriendState = FriendState.requesting;
                return;
            }

            list = MachikoroClient.ViewModel.FriendRequestedList;
            if (list != null && list.Any(a => a.Id == Id))
            {
                FriendState = FriendState.requested;
                return;
            }

            FriendState = FriendState.nothing;
        }

        // 友人の応援状態の更新を行います.
        public void UpdateCheerState()
        {
            // Looks the player up in the server model's friends_friends data; if no entry matches
            // this Id, Cheered keeps its current value.
            var player = MachikoroClient.ViewModel.ServerModel.friends_friends.FirstOrDefault(a => a.id == Id);
            if (player != null) Cheered = player.cheer.cheered;
        }

        // チームメンバーの状態の更新を行います.
        public void UpdateTeamMemberState()
        {
        }

        // 確認したフレンドマークの更新を行います.
        public bool MarkConfirmedFriend()
        {
            // Only friends can be confirmed; for any other state it returns false and leaves New
            // untouched.
            if (FriendState != FriendState.friends) return false;

            // New is cleared locally before the shared view model records the id, and the return
            // value comes from that call.
            New = false;
            return MachikoroClient.ViewModel.MarkConfirmedFriend(Id);
        }

        // 自分自身のプレイヤーデータであれば最新のプレイヤーステータスから値を補正します.
        public void RefreshMyPlayerStatus()
        {
            // For any other player's row this does nothing; for the local player it replaces Name
            // and AvatarCardId with the latest values held in PlayerInfo.
            if (IsMyData)
            {
                var vm = MachikoroClient.ViewModel;
                Name = vm.PlayerInfo.Name;
                AvatarCardId = vm.PlayerInfo.AvatarCardId;
            }
        }

        // ================ コンパレータ =====================

        // フレンドが先頭にくるように並び順を規定するコンパレータ.
        public static int FriendComparison(PlayerListItemViewModel a, PlayerListItemViewModel b)
        {
            // Friends sort before non-friends; two friends, or two non-friends, compare equal so
            // other keys can decide.
            if (a.FriendState == FriendState.friends)
            {
                if (b.FriendState == FriendState.friends) return 0;
                return -1;
            }
            else if (b.FriendState == FriendState.friends) return 1;
            return 0;
        }

        public static int IdComparisonAsc(PlayerListItemViewModel a, PlayerListItemViewModel b)
        {
            // Uses explicit comparisons instead of subtraction because Id is an unsigned 64-bit
            // value; the Desc variant below negates this result.
            return (a.Id < b.Id) ? -1 : ((a.Id == b.Id) ? 0 : 1);
        }
        public static int IdComparisonDesc(PlayerListItemViewModel a, PlayerListItemViewModel b)
        {
            return -1 * IdComparisonAsc(a, b);
        }
        public static int LevelComparisonAsc(PlayerListItemViewModel a, PlayerListItemViewModel b)
        {
            // Returns the raw difference, for example levels 12 and 30 give -18, which puts the
            // lower level first; the Desc variant negates it.
            return a.Level - b.Level;
        }
        public static int LevelComparisonDesc(PlayerListItemViewModel a, PlayerListItemViewModel b)
        {
            return -1 * LevelComparisonAsc(a, b);
        }
        public static int FriendPointComparisonAsc(PlayerListItemViewModel a, PlayerListItemViewModel b)
        {
            return a.FriendPoint - b.FriendPoint;
        }
        public static int FriendPointComparisonDesc(PlayerListItemViewModel a, PlayerListItemViewModel b)
        {
            return -1 * FriendPointComparisonAsc(a, b);
        }
        public static int LeagueComparisonAsc(PlayerListItemViewModel a, PlayerListItemViewModel b)
        {
            // Compares the League enum by its underlying integer value, so the ordering follows
            // the enum's declared numbers.
            return (int)a.Ranking.League - (int)b.Ranking.League;
        }
        public static int LeagueComparisonDesc(PlayerListItemViewModel a, PlayerListItemViewModel b)
        {
            return -1 * LeagueComparisonAsc(a, b);
        }

        public static int NewComparison(PlayerListItemViewModel a, PlayerListItemViewModel b)
        {
            // Rows still marked New sort before confirmed ones, and rows with equal flags compare
            // equal.
            if (a.New)
            {
                if (b.New) return 0;
                return -1;
            }
            else if (b.New) return 1;
            return 0;
        }

        public static int LoginComparisonNew(PlayerListItemViewModel a, PlayerListItemViewModel b)
        {
            // A larger LastActivityAt means more recent activity, so the newer row gets -1 and
            // sorts first; for example 2000 against 1500 gives a diff of 500 and returns -1.
            long diff = (a.LastActivityAt - b.LastActivityAt);
            if (diff > 0) return -1;
            else if (diff == 0) return 0;
            return 1;
        }

        public static int LoginComparisonOld(PlayerListItemViewModel a, PlayerListItemViewModel b)
        {
            return -1 * LoginComparisonNew(a, b);
        }

        // チームメンバーが先頭にくるように並び順を規定するコンパレータ.
        public static int TeamComparison(PlayerListItemViewModel a, PlayerListItemViewModel b)
        {
            // Returns 0 for every pair when the local player has no team, so this key then has no
            // effect; otherwise rows in the local player's team come first.
            if (!MachikoroClient.ViewModel.IsJoinedTeam) return 0;
            ulong teamId = MachikoroClient.ViewModel.MyTeamId;
            if (a.TeamId == teamId)
            {
                if (b.TeamId == teamId) return 0;
                return -1;
            }
            else if (b.TeamId == teamId) return 1;
            return 0;
        }

        public static int RankingRankComparisonAsc(PlayerListItemViewModel a, PlayerListItemViewModel b)
        {
            // A rank of 0 or less sorts ahead of any positive rank; for example ranks 0 and 5 give
            // -1. Two positive ranks compare by difference, so rank 3 comes before rank 7, and the
            // Desc variant reverses all of this.
            if (a.Ranking.Rank <= 0)
            {
                if (b.Ranking.Rank <= 0) return 0;
                return -1;
            }
            else if (b.Ranking.Rank <= 0) return 1;
            return a.Ranking.Rank - b.Ranking.Rank;
        }
        public static int RankingRankComparisonDesc(PlayerListItemViewModel a, PlayerListItemViewModel b)
        {
            return -1 * RankingRankComparisonAsc(a, b);
        }

        public static int RankingPointComparisonAsc(PlayerListItemViewModel a, PlayerListItemViewModel b)
        {
            return a.Ranking.Point - b.Ranking.Point;
        }
        public static int RankingPointComparisonDesc(PlayerListItemViewModel a, PlayerListItemViewModel b)
        {
            return -1 * RankingPointComparisonAsc(a, b);
        }

        public static int DonationGoldComparisonAsc(PlayerListItemViewModel a, PlayerListItemViewModel b)
        {
            return a.TeamDonationGold - b.TeamDonationGold;
        }
        public static int DonationGoldComparisonDesc(PlayerListItemViewModel a, PlayerListItemViewModel b)
        {
            return -1 * DonationGoldComparisonAsc(a, b);
        }

        /// <summary>
        /// Rows with a helper card sort before rows without one; two rows without one compare
        /// equal, and two rows with one also return 0 here.
        /// </summary>
        private static int SetHelperComparison(PlayerListItemViewModel a, PlayerListItemViewModel b)
        {
            if (a.HelperCard == null)
            {
                return (b.HelperCard == null) ? 0 : 1;
            }
            return (b.HelperCard == null) ? -1 : 0;
        }

        public static int HelperIdComparisonAsc(PlayerListItemViewModel a, PlayerListItemViewModel b)
        {
            // When either card is missing, the SetHelperComparison result is returned, so cardless
            // rows go last before any card field is read.
            if (a.HelperCard == null || b.HelperCard == null) return SetHelperComparison(a, b);
            return a.HelperCard.Id - b.HelperCard.Id;
        }
        public static int HelperIdComparisonDesc(PlayerListItemViewModel a, PlayerListItemViewModel b)
        {
            // The null check runs before the negation, so cardless rows stay last in Desc order
            // too; only comparisons between two real cards are reversed.
            if (a.HelperCard == null || b.HelperCard == null) return SetHelperComparison(a, b);
            return -1 * HelperIdComparisonAsc(a, b);
        }

        public static int HelperRarityComparisonAsc(PlayerListItemViewModel a, PlayerListItemViewModel b)
        {
            if (a.HelperCard == null || b.HelperCard == null) return SetHelperComparison(a, b);
            return (int)a.HelperCard.Rarity - (int)b.HelperCard.Rarity;
        }
        public static int HelperRarityComparisonDesc(PlayerListItemViewModel a, PlayerListItemViewModel b)
        {
            // Same pattern as the other helper Desc comparisons: the missing-card ordering is
            // kept, and only rarity order between two cards is reversed.
            if (a.HelperCard == null || b.HelperCard == null) return SetHelperComparison(a, b);
            return -1 * HelperRarityComparisonAsc(a, b);
        }

        public static int HelperLevelComparisonAsc(PlayerListItemViewModel a, PlayerListItemViewModel b)
        {
            if (a.HelperCard == null || b.HelperCard == null) return SetHelperComparison(a, b);
            return a.HelperCard.Level - b.HelperCard.Level;
        }
        public static int HelperLevelComparisonDesc(PlayerListItemViewModel a, PlayerListItemViewModel b)
        {
            if (a.HelperCard == null || b.HelperCard == null) return SetHelperComparison(a, b);
            return -1 * HelperLevelComparisonAsc(a, b);
        }

        public static int HelperTypeComparisonAsc(PlayerListItemViewModel a, PlayerListItemViewModel b)
        {
            if (a.HelperCard == null || b.HelperCard == null) return SetHelperComparison(a, b);
            return (int)a.HelperCard.Type - (int)b.HelperCard.Type;
        }
        public static int HelperTypeComparisonDesc(PlayerListItemViewModel a, PlayerListItemViewModel b)
        {
            if (a.HelperCard == null || b.HelperCard == null) return SetHelperComparison(a, b);
            return -1 * HelperTypeComparisonAsc(a, b);
        }

        public static int HelperDiceValueComparisonAsc(PlayerListItemViewModel a, PlayerListItemViewModel b)
        {
            if (a.HelperCard == null || b.HelperCard == null) return SetHelperComparison(a, b);
            // Compares the minimum dice value from the card's Battle data; a smaller minimum sorts
            // first in Asc order.
            return a.HelperCard.Battle.DiceValueMin - b.HelperCard.Battle.DiceValueMin;
        }
        public static int HelperDiceValueComparisonDesc(PlayerListItemViewModel a, PlayerListItemViewModel b)
        {
            if (a.HelperCard == null || b.HelperCard == null) return SetHelperComparison(a, b);
            return -1 * HelperDiceValueComparisonAsc(a, b);
        }

        public static int HelperWidthComparisonAsc(PlayerListItemViewModel a, PlayerListItemViewModel b)
        {
            if (a.HelperCard == null || b.HelperCard == null) return SetHelperComparison(a, b);
            return a.HelperCard.Battle.Width - b.HelperCard.Battle.Width;
        }
        public static int HelperWidthComparisonDesc(PlayerListItemViewModel a, PlayerListItemViewModel b)
        {
            if (a.HelperCard == null || b.HelperCard == null) return SetHelperComparison(a, b);
            return -1 * HelperWidthComparisonAsc(a, b);
        }


        // ================ コンパレータ配列 =====================

        private static System.Comparison<PlayerListItemViewModel>[] friend_FriendPointComparisons = new System.Comparison<PlayerListItemViewModel>[]
        {
            IdComparisonAsc,
            LevelComparisonDesc,
            LeagueComparisonDesc,
            NewComparison,
            FriendPointComparisonDesc,
        };

        /// <summary>
        /// Every sort-set array begins with IdComparisonAsc and ends with the comparison its sort
        /// set is named after, here LeagueComparisonDesc; how the entries combine into one order is
        /// left to the caller of GetComparisons.
        /// </summary>
        private static System.Comparison<PlayerListItemViewModel>[] friend_LeagueComparisons = new System.Comparison<PlayerListItemViewModel>[]
        {
            IdComparisonAsc,
            LevelComparisonDesc,
            NewComparison,
            LeagueComparisonDesc,
        };

        private static System.Comparison<PlayerListItemViewModel>[] friend_LevelComparisons = new System.Comparison<PlayerListItemViewModel>[]
        {
            IdComparisonAsc,
            LeagueComparisonDesc,
            NewComparison,
            LevelComparisonDesc,
        };

        private static System.Comparison<PlayerListItemViewModel>[] friend_TeamComparisons = new System.Comparison<PlayerListItemViewModel>[]
        {
            IdComparisonAsc,
            LevelComparisonDesc,
            LeagueComparisonDesc,
            NewComparison,
            TeamComparison,
        };

        private static System.Comparison<PlayerListItemViewModel>[] friend_LastLoginComparisons = new System.Comparison<PlayerListItemViewModel>[]
        {
            IdComparisonAsc,
            LevelComparisonDesc,
            LeagueComparisonDesc,
            NewComparison,
            LoginComparisonNew,
        };

        /// <summary>
        /// The helper sets share a block of helper-card keys (level, card id, rarity, width, dice
        /// value) ahead of their final player-based keys; FriendComparison directly precedes
        /// FriendPointComparisonDesc here.
        /// </summary>
        private static System.Comparison<PlayerListItemViewModel>[] helper_FriendPointComparisons = new System.Comparison<PlayerListItemViewModel>[]
        {
            IdComparisonAsc,

            HelperLevelComparisonDesc,
            HelperIdComparisonAsc,
            HelperRarityComparisonDesc,
            HelperWidthComparisonAsc,
            HelperDiceValueComparisonAsc,

            FriendComparison,
            FriendPointComparisonDesc,
        };

        private static System.Comparison<PlayerListItemViewModel>[] helper_PlayerLeagueComparisons = new System.Comparison<PlayerListItemViewModel>[]
        {
            IdComparisonAsc,

            HelperLevelComparisonDesc,
            HelperIdComparisonAsc,
            HelperRarityComparisonDesc,
            HelperWidthComparisonAsc,
            HelperDiceValueComparisonAsc,

            LeagueComparisonDesc,
        };

        private static System.Comparison<PlayerListItemViewModel>[] helper_PlayerLevelComparisons = new System.Comparison<PlayerListItemViewModel>[]
        {
            IdComparisonAsc,
            
            HelperLevelComparisonDesc,
            HelperIdComparisonAsc,
            HelperRarityComparisonDesc,
            HelperWidthComparisonAsc,
            HelperDiceValueComparisonAsc,

            LevelComparisonDesc,
        };

        private static System.Comparison<PlayerListItemViewModel>[] helper_TeamMemberComparisons = new System.Comparison<PlayerListItemViewModel>[]
        {
            IdComparisonAsc,
            
            HelperLevelComparisonDesc,
            HelperIdComparisonAsc,
            HelperRarityComparisonDesc,
            HelperWidthComparisonAsc,
            HelperDiceValueComparisonAsc,

            TeamComparison,
        };

        /// <summary>
        /// For the card-based helper sets, the key named by the set is moved to the end of the
        /// shared helper block instead of player keys being appended.
        /// </summary>
        private static System.Comparison<PlayerListItemViewModel>[] helper_CardRarityComparisons = new System.Comparison<PlayerListItemViewModel>[]
        {
            IdComparisonAsc,
            
            HelperLevelComparisonDesc,
            HelperIdComparisonAsc,
            HelperWidthComparisonAsc,
            HelperDiceValueComparisonAsc,
            HelperRarityComparisonDesc,
        };

        /// <summary>
        /// HelperLevelComparisonDesc is taken out of its usual position at the front of the helper
        /// block and placed last.
        /// </summary>
        private static System.Comparison<PlayerListItemViewModel>[] helper_CardLevelComparisons = new System.Comparison<PlayerListItemViewModel>[]
        {
            IdComparisonAsc,
            
            HelperIdComparisonAsc,
            HelperRarityComparisonDesc,
            HelperWidthComparisonAsc,
            HelperDiceValueComparisonAsc,

            HelperLevelComparisonDesc,
        };

        private static System.Comparison<PlayerListItemViewModel>[] helper_CardTypeComparisons = new System.Comparison<PlayerListItemViewModel>[]
        {
            IdComparisonAsc,

            HelperLevelComparisonDesc,
            HelperIdComparisonAsc,
            HelperRarityComparisonDesc,
            HelperWidthComparisonAsc,
            HelperDiceValueComparisonAsc,
            HelperTypeComparisonAsc,
        };

        private static System.Comparison<PlayerListItemViewModel>[] helper_CardDiceValueComparisons = new System.Comparison<PlayerListItemViewModel>[]
        {
            IdComparisonAsc,
            
            HelperLevelComparisonDesc,
            HelperIdComparisonAsc,
            HelperRarityComparisonDesc,
            HelperWidthComparisonAsc,
            HelperDiceValueComparisonAsc,
        };

        /// <summary>
        /// All team sets place RankingRankComparisonAsc next to their named key; in the rank set it
        /// comes last, and in the others it comes second to last.
        /// </summary>
        private static System.Comparison<PlayerListItemViewModel>[] team_LeagueComparisons = new System.Comparison<PlayerListItemViewModel>[]
        {
            IdComparisonAsc,
            
            RankingRankComparisonAsc,
            LeagueComparisonDesc,
        };

        private static System.Comparison<PlayerListItemViewModel>[] team_RankComparisons = new System.Comparison<PlayerListItemViewModel>[]
        {
            IdComparisonAsc,

            LeagueComparisonDesc,
            RankingRankComparisonAsc,
        };

        private static System.Comparison<PlayerListItemViewModel>[] team_LevelComparisons = new System.Comparison<PlayerListItemViewModel>[]
        {
            IdComparisonAsc,
            
            RankingRankComparisonAsc,
            LevelComparisonDesc,
        };

        private static System.Comparison<PlayerListItemViewModel>[] team_RankingPointComparisons = new System.Comparison<PlayerListItemViewModel>[]
        {
            IdComparisonAsc,
            
            RankingRankComparisonAsc,
            RankingPointComparisonDesc,
        };

        private static System.Comparison<PlayerListItemViewModel>[] team_DonationGoldComparisons = new System.Comparison<PlayerListItemViewModel>[]
        {
            IdComparisonAsc,
            
            RankingRankComparisonAsc,
            DonationGoldComparisonDesc,
        };

        // 指定したソートセットの比較呼び出し配列を取得します.
        public static System.Comparison<PlayerListItemViewModel>[] GetComparisons(ESortSet sortSet)
        {
            // The returned arrays are shared static instances, so a caller that changes one
            // changes it for every later caller too.
            switch (sortSet)
            {
                case ESortSet.Friend_FriendPoint: return friend_FriendPointComparisons;
                case ESortSet.Friend_PlayerRank: return friend_LeagueComparisons;
                case ESortSet.Friend_PlayerLevel: return friend_LevelComparisons;
                case ESortSet.Friend_TeamMember: return friend_TeamComparisons;
                case ESortSet.Friend_LastLogin: return friend_LastLoginComparisons;
                case ESortSet.Helper_FriendPoint: return helper_FriendPointComparisons;
                case ESortSet.Helper_PlayerRank: return helper_PlayerLeagueComparisons;
                case ESortSet.Helper_PlayerLevel: return helper_PlayerLevelComparisons;
                case ESortSet.Helper_TeamMember: return helper_TeamMemberComparisons;
                case ESortSet.Helper_CardRarity: return helper_CardRarityComparisons;
                case ESortSet.Helper_CardLevel: return helper_CardLevelComparisons;
                case ESortSet.Helper_CardType: return helper_CardTypeComparisons;
                case ESortSet.Helper_CardDiceValue: return helper_CardDiceValueComparisons;
                case ESortSet.TeamMember_League: return team_LeagueComparisons;
                case ESortSet.TeamMember_Rank: return team_RankComparisons;
                case ESortSet.TeamMember_Level: return team_LevelComparisons;
                case ESortSet.TeamMember_Point: return team_RankingPointComparisons;
                case ESortSet.TeamMember_Gold: return team_DonationGoldComparisons;
            }
            // Any ESortSet value without a case here yields null, which the caller has to handle.
            return null;
        }
    }
}
