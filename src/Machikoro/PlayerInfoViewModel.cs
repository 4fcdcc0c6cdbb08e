/*
 * Exposes the logged-in player's server status to the UI, mostly as properties that read
 * MachikoroClient.ViewModel.ServerModel.player on every access. Refresh rebuilds the snapshot
 * objects (helper card, rankings, team ranking, battle record) from the current server model, so
 * it has to run after that model changes for them to be current. Update is meant to be called
 * repeatedly; about once a second it recomputes stamina and heart by projecting recovery since the
 * last server heal time. Stamina, Heart and their time texts read those cached results, so they
 * hold defaults until Update has run. Level and experience progress are cached and recomputed only
 * when the experience total changes, and BattleRecordViewModel turns total and weekly battle
 * counts into per-mode rank lists.
 */
using System;
using Machikoro.Model;

namespace Machikoro {
	public class PlayerInfoViewModel {
		/// <summary>
		/// Ranking and RankingBest start as empty instances so they are non-null before Refresh
		/// runs; TeamRanking, BattleRecord and HelperCard stay null until then.
		/// </summary>
		public PlayerInfoViewModel() {
			Ranking = new RankingInfoViewModel();
			RankingBest = new RankingInfoViewModel();
		}

		/// <summary>
		/// Resolved through the static client on every access, so each property reflects whichever
		/// server model is current at the moment it is read.
		/// </summary>
		MachikoroViewModel viewModel {
			get {
				return MachikoroClient.ViewModel;
			}
		}

		MachikoroModel serverModel {
			get {
				return viewModel.ServerModel;
			}
		}

		PlayerStatus _p {
			get {
				return serverModel.player;
			}
		}

		GameDatabase gameDb {
			get {
				return ResourceManager.GameDatabase;
			}
		}

		/// <summary>
		/// Set only through SetLocalDiamond and added on top of the server counts in Diamond;
		/// nothing in this class resets it.
		/// </summary>
		public int LocalDiamond { get; private set; }

		public string UniqueId {
			get {
				return viewModel.s_id;
			}
		}

		public ulong PlayerId {
			get {
				return _p.id;
			}
		}

		public string PlayerSearchId {
			get {
				return _p.s_id;
			}
		}

		public ulong TeamId {
            get
            {
                return MachikoroClient.ViewModel.MyTeamId;
            }
		}

		public string Name {
			get {
				return _p.safe_name;
			}
		}

		public string Comment {
			get {
				return _p.safe_comment;
			}
		}

		public int AvatarCardId {
			get {
				return _p.avatar_id;
			}
		}

		public int AvatarImageId {
			get {
				return ResourceManager.CardDatabase.GetAvatarId(AvatarCardId);
			}
		}

		public int PlayerTitleId {
			get {
				return _p.title_id;
			}
        }

        public int Gold
        {
            get
            {
                return _p.gold;
            }
        }

		/// <summary>
		/// Example: 10 free, 5 iOS and 3 Android diamonds plus a local value of 2 give 20.
		/// </summary>
		public int Diamond {
			get {
                return FreeDiamond + BoughtDiamond + LocalDiamond;
			}
		}

        public int FreeDiamond {
            get {
                return _p.diamond_free;
            }
        }

        /// <summary>
        /// Both platform counts are summed regardless of which platform the client runs on.
        /// </summary>
        public int BoughtDiamond {
            get {
                return _p.diamond_ios + _p.diamond_android;
            }
        }

		public int Ticket {
			get {
				return _p.koro_ticket;
			}
		}

        public int ExpPoint
        {
            get
            {
                return _p.exp;
            }
        }

		public int FriendMax {
			get {
				return _p.friend_max;
			}
		}

        public int CheerCount
        {
            get
            {
                return _p.cheer.sent_count;
            }
        }

		/// <summary>
		/// An end time of 0 means no passport. An end time equal to the current server time still
		/// counts as active. For example, with an end of 1000, the result is true at time 1000 and
		/// false at 1001.
		/// </summary>
		public bool IsPassportActive
        {
	        get
            {
                return PassportEndAt > 0 && PassportEndAt >= MachikoroClient.ServerUnixTime;
            }
        }

		public long PassportEndAt
        {
            get
            {
                return _p.passport_end_at_;
            }
        }

		/// <summary>
		/// Only checks that an end time is set; it is not compared with the current time, unlike
		/// IsPassportActive.
		/// </summary>
		public bool IsNoviceMode
        {
            get
            {
                return NoviceEndAt > 0;
            }
        }

		public long NoviceEndAt
        {
            get
            {
                return _p.novice_end_at_;
            }
        }

		/// <summary>
		/// True when the after-login status reports any help or any cheers received.
		/// </summary>
		public bool NeedsToShowHelperCount {
			get {
                return HelpCount > 0 || CheeredCount > 0;
			}
		}

		public int HelpCount {
			get {
				return serverModel.after_login_status.help_count;
			}
		}

		public int HelpGold {
			get {
				return serverModel.after_login_status.help_gold;
			}
		}

        public int CheeredCount
        {
            get
            {
                return serverModel.after_login_status.cheer_count;
            }
        }

        public int CheeredDiamond
        {
            get
            {
                return serverModel.after_login_status.cheer_diamond;
            }
        }

        public bool HasRankingBattlePlayed
        {
            get
            {
                return true;
            }
        }

        public RankingInfoViewModel Ranking { get; private set; }
        public RankingInfoViewModel RankingBest { get; private set; }

        public RankingInfoViewModel TeamRanking { get; private set; }

        public bool IsRankIn
        {
            get
            {
                return MachikoroClient.IsRankInPlayerRanking(Ranking.Rank);
            }
        }

		public BattleRecordViewModel BattleRecord { get; private set; }

        /// <summary>
        /// cachedExp starts at -1 so that the first read differs from a non-negative experience
        /// value and fills the cache.
        /// </summary>
        int cachedExp = -1;
        int cachedLevel = -1;
        int cachedCurrentExpPoints;
        int cachedNextExpPoints = 1;

        /// <summary>
        /// Experience earned inside the current level; NextExpPoint is the size of that level. Both
        /// are 1 at the maximum level, so their ratio reads as full.
        /// </summary>
        public int CurrentExpPoint {
            get {
                updateLevelCache();
                return cachedCurrentExpPoints;
            }
        }

        public int NextExpPoint
        {
            get {
                updateLevelCache();
                return cachedNextExpPoints;
            }
        }

        public int Level {
            get {
                updateLevelCache();
                return cachedLevel;
            }
        }

        /// <summary>
        /// Compares the projected value that Update computes, not the raw server stamina.
        /// </summary>
        public bool IsStaminaFull {
            get {
                return Stamina >= StaminaMax;
            }
        }

        public int Stamina {
            get {
                return stamina;
            }
        }

        public int StaminaMax {
            get {
                return serverModel.player.stamina_max;
            }
        }

        /// <summary>
        /// Uses raw server values because the projected Stamina is clamped to the maximum whenever
        /// a heal time is set. Example: stamina 12 with a maximum of 10 gives 2, and stamina 8
        /// gives 0.
        /// </summary>
        public int OverStamina {
			get {
				int excess = serverModel.player.stamina - serverModel.player.stamina_max;
				return Math.Max(excess, 0);
			}
		}

        public string StaminaTime {
            get {
                return staminaTimeText;
            }
        }

        public bool IsHeartFull {
            get {
                return Heart >= HeartMax;
            }
        }

        public int Heart {
            get {
                return heart;
            }
        }

        public int HeartMax {
            get {
                return serverModel.player.heart_max;
            }
        }

        public int OverHeart  {
			get {
				int excess = serverModel.player.heart - serverModel.player.heart_max;
				return Math.Max(excess, 0);
			}
		}

        public string HeartTime {
            get {
                return heartTimeText;
            }
        }

		public int MaxFriends {
			get {
				return LevelData.MaxFriends;
			}
		}

		public int MaxDeckCost {
			get {
				return LevelData.MaxDeckCost;
			}
		}

        public int InitialIncome
        {
            get
            {
                return LevelData.Battle.InitialIncome;
            }
        }

        public int TurnIncome
        {
            get
            {
                return LevelData.Battle.TurnIncome;
            }
        }

        /// <summary>
        /// Looked up on every access from the cached Level; MaxFriends, MaxDeckCost and the income
        /// properties all go through it.
        /// </summary>
        public PlayerLevelData LevelData {
			get {
				int lv = Level;
				PlayerLevelData pl = gameDb.GetPlayerLevelData(lv);
				return pl;
			}
		}

        public CardViewModel HelperCard { get; private set; }

        public int TeamMembersCount
        {
            get
            {
                // Like the next three properties, yields zero or None when the player has no team
                // rather than touching MyTeam.
                return viewModel.IsJoinedTeam ? viewModel.MyTeam.Members.Count : 0;
            }
        }

        public int TeamLevel
        {
            get
            {
                return viewModel.IsJoinedTeam ? viewModel.MyTeam.Level : 0;
            }
        }

        public RankingLeagueType TeamRankingLeague
        {
            get
            {
                return viewModel.IsJoinedTeam ? viewModel.MyTeam.Ranking.League : RankingLeagueType.None;
            }
        }

        public int TeamDonationGold
        {
            get
            {
                // Finds this player's own member entry in the team by PlayerId.
                return viewModel.IsJoinedTeam ? viewModel.MyTeam.GetMemberById(PlayerId).TeamDonationGold : 0;
            }
        }

        /// <summary>
        /// HelperCard is cleared when the server sends none, but Ranking and RankingBest keep their
        /// previous objects when their data is absent.
        /// </summary>
        public void Refresh() {
            var cardInfo = serverModel.player.helper_card;
            if(cardInfo != null) {
                HelperCard = new CardViewModel(cardInfo);
            } else {
                HelperCard = null;
            }
            var rankingInfo = serverModel.player.ranking;
            if (rankingInfo != null)
            {
                Ranking = new RankingInfoViewModel(rankingInfo);
            }
            rankingInfo = serverModel.player.ranking_best;
            if (rankingInfo != null)
            {
                RankingBest = new RankingInfoViewModel(rankingInfo);
            }

            if(viewModel.IsJoinedTeam) {
                TeamRanking = viewModel.MyTeam.Ranking;
            } else {
                // The cast picks the constructor overload that takes RankingInfo, so players
                // without a team get a ranking object built from no data.
                TeamRanking = new RankingInfoViewModel((RankingInfo)null);
            }

            // The constructor handles a missing battle summary by producing zero counts.
            BattleRecord = new BattleRecordViewModel(serverModel.player.battle_summary);
        }

        public void SetLocalDiamond(int diamond) {
            LocalDiamond = diamond;
        }

        /// <summary>
        /// Recomputes only when ExpPoint has changed since the last call. Example: with 250
        /// experience, level 3 at 200 and level 4 at 300, current becomes 50 and next becomes 100.
        /// </summary>
        void updateLevelCache() {
            if(cachedExp != ExpPoint) {
                cachedExp = ExpPoint;
                cachedLevel = gameDb.GetPlayerLevel(cachedExp);
                if(cachedLevel < gameDb.MaxLevel) {
                    var p1 = gameDb.GetPlayerLevelData(cachedLevel);
                    var p2 = gameDb.GetPlayerLevelData(cachedLevel + 1);
                    cachedCurrentExpPoints = cachedExp - p1.Exp;
                    cachedNextExpPoints = p2.Exp - p1.Exp;
                } else {
                    cachedCurrentExpPoints = 1;
                    cachedNextExpPoints = 1;
                }
            }
        }

		/// <summary>
		/// Written only by Update. updateTimer starts at 0, so the first Update call computes the
		/// values immediately.
		/// </summary>
		float updateTimer;
        int stamina;
        string staminaTimeText;
        int heart;
        string heartTimeText;

        /// <summary>
        /// The timer is reset to 1 rather than increased by 1, so any overshoot past zero is
        /// dropped and the refresh rate stays at about once a second.
        /// </summary>
        public void Update() {
            updateTimer -= Engine.RealDeltaTime;
            if (updateTimer <= 0.0f) {
                updateTimer = 1.0f;
                UpdateStamina(true); // for stamina
                UpdateStamina(false); // for heart
            }
        }

        /// <summary>
        /// One routine serves both resources by choosing the interval, last heal time, server value
        /// and maximum up front. If there is no server model or player yet, it returns and the
        /// previous values stay in place.
        /// </summary>
        void UpdateStamina(bool forStamina) {
            if(serverModel == null || serverModel.player == null) {
                return;
            }

            var g = ResourceManager.GameDatabase;
            var config = g.GameConfig;
            var player = serverModel.player;
            int healingInterval;
            long lastHealingTime;
            int staminaInServer;
            int staminaMax;
            if(forStamina) {
                healingInterval = config.stamina_healing_interval;
                lastHealingTime = player.last_stamina_heal_at_;
                staminaInServer = player.stamina;
                staminaMax = player.stamina_max;
            } else {
                healingInterval = config.heart_healing_interval;
                lastHealingTime = player.last_heal_at_;
                staminaInServer = player.heart;
                staminaMax = player.heart_max;
            }

            int s = staminaInServer;
            int nextTime = 0;
            // Units healed are the whole intervals elapsed since the last heal. Example: last heal
            // at 1000, now 1250, interval 100 gives 2 healed, so a server value of 5 becomes 7;
            // the last heal falls at 1200, the next at 1300, and nextTime is 50. When no heal time
            // is set, the server value is used as is and nextTime stays 0.
            if(lastHealingTime > 0) {
                long now = MachikoroClient.ServerUnixTime;
                long e = now - lastHealingTime;
                int healed = (int)(e / healingInterval);
                s = staminaInServer + healed;
                if(s >= staminaMax) {
                    s = staminaMax;
                } else {
                    long lastHealedTime = lastHealingTime + (healed * healingInterval);
                    long nextHealingTime = lastHealedTime + healingInterval;
                    nextTime = (int)(nextHealingTime - now);
                }
            }

            // The countdown text is built only below the maximum and is empty otherwise. Example:
            // nextTime 125 gives 2 minutes and 5 seconds.
            string stamina_time_text = string.Empty;
            if(s < staminaMax) {
                int m = nextTime / 60;
                int ss = nextTime - (m * 60);
                stamina_time_text = ResourceManager.CommonTextTable.GetFormatText("StaminaTime", m, ss);
            }

            if(forStamina) {
                stamina = s;
                staminaTimeText = stamina_time_text;
            } else {
                heart = s;
                heartTimeText = stamina_time_text;
            }
        }

        /// <summary>
        /// Counts from the raw server value, so time already elapsed since the last heal is not
        /// subtracted. Example: a maximum of 10, stamina 7 and an interval of 300 give 900. The
        /// result is 0 when stamina is full or there is no player.
        /// </summary>
        public int GetStaminaRecoveryTime() {
            if(serverModel.player != null && serverModel.player.stamina_max > serverModel.player.stamina) {
                return (serverModel.player.stamina_max - serverModel.player.stamina) * gameDb.GameConfig.stamina_healing_interval;
            }
            return 0;
        }

        public int GetHeartRecoveryTime() {
            if (serverModel.player != null && serverModel.player.heart_max > serverModel.player.heart) {
                return (serverModel.player.heart_max - serverModel.player.heart) * gameDb.GameConfig.heart_healing_interval;
            }
            return 0;
        }
	}

	/// <summary>
	/// Holds the counts for one battle mode. RankList is indexed by finishing place, with index 0
	/// holding wins.
	/// </summary>
	public class BattleRecordInfoViewModel
	{
		public int BattleCount;
		public int[] RankList;

		public int WinCount {
			get {
				return GetRankCount(0);
			}
		}

		/// <summary>
		/// Returns 0 for instances built without data, whose RankList is null, and for places past
		/// the end of the list.
		/// </summary>
		public int GetRankCount(int rankIndex) {
			if(RankList == null) {
				return 0;
			}
			if(rankIndex >= RankList.Length) {
				return 0;
			}
			return RankList[rankIndex];
		}
	}

	public class BattleRecordViewModel
	{
		/// <summary>
		/// Total and weekly records are filled independently. A missing model or a missing section
		/// gives zero counts and empty info objects whose rank lists are null.
		/// </summary>
		public BattleRecordViewModel(BattleAchievementModel model) {
			if(model != null) {
				BattleAchievementInfo data = model.total;
				if(data != null) {
					Count = data.battle_count;
					WinCount = data.battle_win_count;

					FourPlayers = new BattleRecordInfoViewModel();
					FourPlayers.BattleCount = data.four_players_count;
					// The fourth place is derived: four-player battles minus first to third places.
					// Example: 40 battles with 10, 8 and 7 gives 15.
					FourPlayers.RankList = new int[]{
						data.four_players_1st_count,
						data.four_players_2nd_count,
						data.four_players_3rd_count,
						data.four_players_count - (
							data.four_players_1st_count +
							data.four_players_2nd_count +
							data.four_players_3rd_count
						)
					};

					TwoPlayers = new BattleRecordInfoViewModel();
					TwoPlayers.BattleCount = data.two_players_count;
					// Losses are derived as battles minus wins. For example, 12 battles and 5 wins
					// give [5, 7]; team records follow the same rule.
					TwoPlayers.RankList = new int[]{
						data.two_players_win_count,
						data.two_players_count - data.two_players_win_count
					};

					TeamRecord = new BattleRecordInfoViewModel();
					TeamRecord.BattleCount = data.doubles_count;
					TeamRecord.RankList = new int[]{
						data.doubles_win_count,
						data.doubles_count - data.doubles_win_count
					};
				} else {
					Count = 0;
					WinCount = 0;
					FourPlayers = new BattleRecordInfoViewModel();
					TwoPlayers = new BattleRecordInfoViewModel();
					TeamRecord = new BattleRecordInfoViewModel();
				}

				// Weekly data is laid out exactly like the totals above.
				data = model.this_week;
				if(data != null) {
					CountWeekly = data.battle_count;
					WinCountWeekly = data.battle_win_count;

					FourPlayersWeekly = new BattleRecordInfoViewModel();
					FourPlayersWeekly.BattleCount = data.four_players_count;
					FourPlayersWeekly.RankList = new int[]{
						data.four_players_1st_count,
						data.four_players_2nd_count,
						data.four_players_3rd_count,
						data.four_players_count - (
							data.four_players_1st_count +
							data.four_players_2nd_count +
							data.four_players_3rd_count
						)
					};

					TwoPlayersWeekly = new BattleRecordInfoViewModel();
					TwoPlayersWeekly.BattleCount = data.two_players_count;
					TwoPlayersWeekly.RankList = new int[]{
						data.two_players_win_count,
						data.two_players_count - data.two_players_win_count
					};

					TeamWeekly = new BattleRecordInfoViewModel();
					TeamWeekly.BattleCount = data.doubles_count;
					TeamWeekly.RankList = new int[]{
						data.doubles_win_count,
						data.doubles_count - data.doubles_win_count
					};
				} else {
					CountWeekly = 0;
					WinCountWeekly = 0;
					FourPlayersWeekly = new BattleRecordInfoViewModel();
					TwoPlayersWeekly = new BattleRecordInfoViewModel();
					TeamWeekly = new BattleRecordInfoViewModel();
				}
			} else {
				Count = 0;
				WinCount = 0;
				FourPlayers = new BattleRecordInfoViewModel();
				TwoPlayers = new BattleRecordInfoViewModel();
				TeamRecord = new BattleRecordInfoViewModel();

				CountWeekly = 0;
				WinCountWeekly = 0;
				FourPlayersWeekly = new BattleRecordInfoViewModel();
				TwoPlayersWeekly = new BattleRecordInfoViewModel();
				TeamWeekly = new BattleRecordInfoViewModel();
			}
		}

		public int Count { get; private set; }
		public int WinCount { get; private set; }
		/// <summary>
		/// Integer division truncates, so 7 wins out of 9 gives 77. No battles gives 0 instead of
		/// dividing by zero.
		/// </summary>
		public int WinPercentage {
			get {
				return Count > 0 ? WinCount * 100 / Count : 0;
			}
		}

		public int CountWeekly { get; private set; }
		public int WinCountWeekly { get; private set; }
		public int WinPercentWeekly {
			get {
				return CountWeekly > 0 ? WinCountWeekly * 100 / CountWeekly : 0;
			}
		}

        public BattleRecordInfoViewModel FourPlayers { get; private set; }
        public BattleRecordInfoViewModel TwoPlayers { get; private set; }
        public BattleRecordInfoViewModel TeamRecord { get; private set; }

        public BattleRecordInfoViewModel FourPlayersWeekly { get; private set; }
        public BattleRecordInfoViewModel TwoPlayersWeekly { get; private set; }
        public BattleRecordInfoViewModel TeamWeekly { get; private set; }
	}
}
