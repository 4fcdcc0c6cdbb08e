/*
 * Keeps the player's mission counters on the client and changes them as logins, gacha draws, card
 * placements and battles occur. Setup must run first: it stores the server's mission_stats
 * snapshot on ServerModel, copies it into a private MissionStatsViewModel, then counts login days
 * both in those stats and in the local save's streak. Until Setup has run, every counter property
 * throws. StatsPlayBattle updates battle counters and per-mission progress after a match.
 * IsMissionUpdated and GetMissionUpdatedString compare the working copy against that stored
 * snapshot. GetMissionUpdatedString also writes the changed values into the snapshot, so each call
 * reports only what changed since the previous one.
 */
namespace Machikoro
{
	using System;
	using System.Collections.Generic;

	public class StatsViewModel
	{
		Machikoro.Model.MachikoroModel Model
		{
			get { return MachikoroClient.ViewModel.ServerModel; }
		}
		MachikoroViewModel ViewModel
		{
			get { return MachikoroClient.ViewModel; }
		}

		/// <summary>
		/// Null until Setup creates it. Setup reuses it afterwards, so its cached field list
		/// survives repeated logins.
		/// </summary>
		private MissionStatsViewModel MissionStats;

		public Dictionary<string, int> stats;

		public StatsViewModel()
		{
		}

		/// <summary>再生回数</summary>
		public int ReplayCount {
			get { return this.MissionStats.replayCount; }
			set { this.MissionStats.replayCount = value; }
		}

		/// <summary>お気に入りのセット登録回数</summary>
		public int FavoriteSetCount {
			get { return this.MissionStats.favoriteSetCount; }
			set { this.MissionStats.favoriteSetCount = value; }
		}

		/// <summary>チーム参加日時</summary>
		public long TeamJoinAt {
			get { return this.MissionStats.teamJoinAt; }
			set { this.MissionStats.teamJoinAt = value; }
		}

		/// <summary>チームに居る日数</summary>
		public int TeamEnrolledDays {
			get {
				// This getter has a side effect. When the player is in a team with no join time,
				// it writes the last login time as the join time. Days is whole elapsed 24-hour
				// periods: 36 hours gives 1 and 23 hours gives 0.
				if (IsJoinedTeam) {
					if (TeamJoinAt == 0) {
						TeamJoinAt = MissionStats.loginAt;
					}
					var joind = MachikoroClient.UnixTimeToDateTime(TeamJoinAt);
					var now = MachikoroClient.UnixTimeToDateTime(MachikoroClient.ServerUnixTime);
					return (now - joind).Days;
				}
				return 0;
			}
		}

		/// <summary>城の覚醒可能にした回数</summary>
		public int AwakenTryCount {
			get { return this.MissionStats.awakenTryCount; }
			set { this.MissionStats.awakenTryCount = value; }
		}

		/// <summary>城の覚醒した回数</summary>
		public int AwakenCount {
			get { return this.MissionStats.awakenCount; }
			set { this.MissionStats.awakenCount = value; }
		}

		/// <summary>進化建物を所持した回数</summary>
		public int EvolveCount {
			get { return this.MissionStats.evolveCount; }
			set { this.MissionStats.evolveCount = value; }
		}

		/// <summary>合成した回数</summary>
		public int CombineCount {
			get { return this.MissionStats.combineCount; }
			set { this.MissionStats.combineCount = value; }
		}

		/// <summary>合成で得た経験値の合計</summary>
		public int CombineExp {
			get { return this.MissionStats.combineExp; }
			set { this.MissionStats.combineExp = value; }
		}

		/// <summary>売却した回数</summary>
		public int SellCount {
			get { return this.MissionStats.sellCount; }
			set { this.MissionStats.sellCount = value; }
		}

		/// <summary>ログインした日数</summary>
		public int LoginDays {
			get { return this.MissionStats.loginDays; }
			set { this.MissionStats.loginDays = value; }
		}

		/// <summary>ゴールドガチャを引いた回数</summary>
		public int GoldGachaCount {
			get { return this.MissionStats.goldGachaCount; }
			set { this.MissionStats.goldGachaCount = value; }
		}

		/// <summary>ダイアモンドガチャを引いた回数</summary>
		public int DiamondGachaCount {
			get { return this.MissionStats.diamondGachaCount; }
			set { this.MissionStats.diamondGachaCount = value; }
		}

		/// <summary>交換ボックスを利用した回数</summary>
		public int ExchangeTicketCount {
			get { return this.MissionStats.exchangeTicketCount; }
			set { this.MissionStats.exchangeTicketCount = value; }
		}

		/// <summary>ランキングバトルに参加した回数 [1v1]</summary>
		public int RankingBattle11PlayCount {
			get { return this.MissionStats.btl1play; }
		}

		/// <summary>ランキングバトルに参加した回数 [2v2]</summary>
		public int RankingBattle22PlayCount {
			get { return this.MissionStats.btl2play; }
		}

		/// <summary>ランキングバトルに参加した回数 [4P]</summary>
		public int RankingBattle4PlayCount {
			get { return this.MissionStats.btl4play; }
		}

		/// <summary>ランキングバトルに参加した回数</summary>
		public int RankingBattlePlayCount {
			// Only the three ranking modes are summed. Free battles (btlFplay) are not included.
			get { return RankingBattle11PlayCount + RankingBattle22PlayCount + RankingBattle4PlayCount; }
		}

		/// <summary>ランキングバトルで勝利した回数 [1v1]</summary>
		public int RankingBattle11VictoryCount {
			get { return this.MissionStats.btl1victory; }
		}

		/// <summary>ランキングバトルで勝利した回数 [2v2]</summary>
		public int RankingBattle22VictoryCount {
			get { return this.MissionStats.btl2victory; }
		}

		/// <summary>ランキングバトルで勝利した回数 [4P]</summary>
		public int RankingBattle4VictoryCount {
			get { return this.MissionStats.btl4victory; }
		}

		/// <summary>ランキングバトルで勝利した回数</summary>
		public int RankingBattleVictoryCount {
			get { return RankingBattle11VictoryCount + RankingBattle22VictoryCount + RankingBattle4VictoryCount; }
		}

		/// <summary>2vs2のチームが勝利した回数</summary>
		public int RankingBattle22TeamWinCount {
			get { return this.MissionStats.btl2teamwin; }
		}

		/// <summary>対人戦で連勝した最高記録</summary>
		public int RankingBattleMaxWinStreakCount {
			get { return this.MissionStats.btl_maxstreak; }
		}

		/// <summary>バトル中の最大コンボ数</summary>
		public int RankingBattleMaxComboCount {
			get { return this.MissionStats.btl_maxcombo; }
			set { this.MissionStats.btl_maxcombo = value; }
		}

		/// <summary>バトル中に破産した回数</summary>
		public int RankingBattleBankruptCount {
			get { return this.MissionStats.btl_bankrupt; }
			set { this.MissionStats.btl_bankrupt = value; }
		}

		/// <summary>フリー対戦に参加した回数</summary>
		public int FreeBattlePlayCount {
			get { return this.MissionStats.btlFplay; }
		}

		/// <summary>自動プレイ無しで対人戦に参加した回数</summary>
		public int BattlePlayCountWithoutAuto {
			get { return this.MissionStats.btl_noauto; }
			set { this.MissionStats.btl_noauto = value; }
		}

		/// <summary>戦闘中に配置した青の建物の累計数</summary>
		public int GetPlacedBCount {
			get { return this.MissionStats.placedBCount; }
		}

		/// <summary>戦闘中に配置した緑の建物の累計数</summary>
		public int GetPlacedGCount {
			get { return this.MissionStats.placedGCount; }
		}

		/// <summary>戦闘中に配置した赤の建物の累計数</summary>
		public int GetPlacedRCount {
			get { return this.MissionStats.placedRCount; }
		}

		/// <summary>戦闘中に配置した紫の建物の累計数</summary>
		public int GetPlacedPCount {
			get { return this.MissionStats.placedPCount; }
		}

		/// <summary>戦闘中に配置したランドマークの累計数</summary>
		public int GetPlacedLCount {
			get { return this.MissionStats.placedLCount; }
		}

		/// <summary>戦闘中に配置した建物の累計数</summary>
		public int GetPlacedCardCount {
			// Landmarks (placedLCount) are left out of this total.
			get { return GetPlacedBCount + GetPlacedGCount + GetPlacedRCount + GetPlacedPCount; }
		}

		/// <summary>バトル中に入れ替えた累計数</summary>
		public int ReplacedCardCount {
			get { return this.MissionStats.replacedCardCount; }
			set { this.MissionStats.replacedCardCount = value; }
		}

		/// <summary>ボックス拡張した回数</summary>
		public int ExpandBoxCount {
			get { return this.MissionStats.expandBoxCount; }
			set { this.MissionStats.expandBoxCount = value; }
		}

		/// <summary>参加チームID</summary>
		public ulong CurrentTeamId { get; set; }

		public void UpdatePlacedCardCount(CardType cardType)
		{
			// Card types other than the five listed change no counter.
			switch (cardType) {
			case CardType.Blue:
				MissionStats.placedBCount++;
				break;
			case CardType.Green:
				MissionStats.placedGCount++;
				break;
			case CardType.Red:
				MissionStats.placedRCount++;
				break;
			case CardType.Purple:
				MissionStats.placedPCount++;
				break;
			case CardType.Landmark:
				MissionStats.placedLCount++;
				break;
			}
		}

		public void UpdateGachaCount(GachaProductViewModel gacha, int count)
		{
			// Only Gold and Diamond prices add to a counter. The mission notification below is
			// sent for every price type, with the same count.
			switch (gacha.Price.Type)
			{
			case ItemType.Gold:
				MissionStats.goldGachaCount += count;
				break;
			case ItemType.Diamond:
				MissionStats.diamondGachaCount += count;
				break;
			}
			MachikoroClient.ViewModel.UpdateMissionViewModel(MissionType.GachaCount, gacha.ProductId, count);
		}

		public bool IsClearedQuest(int questId)
		{
			var quest = MachikoroClient.ViewModel.GetQuestStatus(questId);
			// A quest with no status is treated as not cleared.
			return quest != null && quest.IsCleared;
		}

		public int GetCurrentRankingRank()
		{
			return ViewModel.PlayerInfo.Ranking.Rank;
		}

		public int GetCurrentRankingPoint()
		{
			return ViewModel.PlayerInfo.Ranking.Point;
		}

		public int GetMaxRankingRank()
		{
			// No separate maximum is kept. The max getters return the current rank and point.
			return GetCurrentRankingRank();
		}

		public int GetMaxRankingPoint()
		{
			return GetCurrentRankingPoint();
		}

		/// <summary>チームに参加しているか</summary>
		public bool IsJoinedTeam
		{
			get { return MachikoroClient.ViewModel.PlayerInfo.TeamId != 0; }
		}

		public void Setup(Machikoro.Model.MissionStatsModel mission_stats)
		{
			var model = MachikoroClient.ViewModel.ServerModel;
			// The server snapshot stored here becomes the baseline that IsMissionUpdated and
			// GetMissionUpdatedString compare against.
			model.mission_stats = mission_stats;
			if (MissionStats == null) {
				MissionStats = new MissionStatsViewModel();
			}
			MissionStats.Setup(model.mission_stats);

			// This runs before loginAt is overwritten below, so a missing join time falls back to
			// the previous login rather than to now.
			if (IsJoinedTeam) {
				if (TeamJoinAt == 0) {
					TeamJoinAt = MissionStats.loginAt;
				}
			} else {
				if (TeamJoinAt > 0) {
					TeamJoinAt = 0;
				}
			}
			CurrentTeamId = MachikoroClient.ViewModel.PlayerInfo.TeamId;
			
			long now = MachikoroClient.ServerUnixTime;
			// loginAt of 0 counts as a first login. Otherwise a day is added only after 24 full
			// hours: last login 23:00 and now 01:00 the next day gives 0 days, so there is no
			// increment.
			if (MissionStats.loginAt == 0) {
				MissionStats.loginDays += 1;
			} else {
				var last = MachikoroClient.UnixTimeToDateTime(MissionStats.loginAt);
				var current = MachikoroClient.UnixTimeToDateTime(now);
				if ((current - last).Days > 0) {
					MissionStats.loginDays += 1;
				}
			}
			// Set on every Setup, so the next comparison measures from this call.
			MissionStats.loginAt = now;
			
			var localSave = MachikoroClient.ViewModel.LocalSaveModel;
			// The local save keeps a separate consecutive-day streak. A first login starts it at 1
			// and saves at once.
			if (localSave.LoginAt <= 0) {
				localSave.LoginAt = now;
				localSave.LoginDays = 1;
				EngineSingleton<MachikoroClient>.Instance.SaveSaveModel();
			} else if (localSave.LoginAt > 0) {
				var last = MachikoroClient.UnixTimeToDateTime(localSave.LoginAt);
				var current = MachikoroClient.UnixTimeToDateTime(now);
				// LoginAt is moved to the login that last changed the count, so span is measured
				// from that login. span 1 adds a day. span above 1 starts the count again at 1.
				var span = (current - last).Days;
				if (span == 1) {
					localSave.LoginDays++;
					localSave.LoginAt = now;
				} else if (span > 1) {
					localSave.LoginAt = now;
					localSave.LoginDays = 1;
				}
				// Saved even when span is 0 and nothing changed.
				EngineSingleton<MachikoroClient>.Instance.SaveSaveModel();
			}
		}

		/// <summary>
		/// placement is 0-based. Values outside 0–3 and replays return false and change nothing.
		/// Otherwise counters and active missions are updated and true is returned.
		/// </summary>
		public bool StatsPlayBattle(Machikoro.Battle.BattleContext battle, int placement)
		{
			// 順位は 0 オリジン
			if (placement < 0)
				return false;
			if (placement >= 4)
				return false;
			if (battle.IsReplayMode)
				return false;
			int playerIdx = battle.GetMyPlayerIndex();

			// Codes: 11 is a 1v1 ranking battle, 22 is 2v2, 4 is four players, and -1 is a
			// Friend-category quest. A ranking battle in another mode, or any other quest, stays 0
			// and skips play and victory counting.
			int playType = 0;
			if (battle.Settings.IsRankingBattle)	{
				switch (battle.Settings.BattleMode) {
				case BattleMode.TwoPlayers: playType = 11; break;
				case BattleMode.TwoOnTwo: playType = 22; break;
				case BattleMode.FourPlayers: playType = 4; break;
				}
			} else {
				QuestData quest = ResourceManager.QuestDatabase.GetQuest(battle.Settings.QuestId);
				if (quest.QuestCategory == QuestCategory.Friend) {
					playType = -1;
				}
			}

			// pv and vv are play and victory increments, each 0 or 1. tv counts the other players
			// on the player's team when they finish first, so a 2v2 win with one teammate adds 1.
			int pv = 0, vv = 0, tv = 0;
			if (playType != 0) {
				++pv;
				if (placement == 0) {
					++vv;
					// One streak is shared by all counted modes, free battles included. Any
					// placement other than first resets it.
					MissionStats.btl_winstreak++;
					if (MissionStats.btl_maxstreak < MissionStats.btl_winstreak) {
						MissionStats.btl_maxstreak = MissionStats.btl_winstreak;
					}
					for (int i=0; i<battle.PlayerCount; ++i) {
						if (i == playerIdx) continue;
						if (battle.IsSameTeam(i, playerIdx))
							++tv;
					}
				} else {
					MissionStats.btl_winstreak = 0;
				}
				switch (playType) {
				case 11:
					MissionStats.btl1play += pv;
					MissionStats.btl1victory += vv;
					break;
				case 22:
					MissionStats.btl2play += pv;
					MissionStats.btl2victory += vv;
					MissionStats.btl2teamwin += tv;
					break;
				case 4:
					MissionStats.btl4play += pv;
					MissionStats.btl4victory += vv;
					break;
				case -1:
					MissionStats.btlFplay += pv;
					break;
				}
			}

			// Counted for every non-replay battle the player did not leave with zero auto-play
			// attempts, whatever the playType.
			if (! battle.LeftGame && battle.Players[playerIdx].TryAutoPlayCount == 0) {
				MissionStats.btl_noauto ++;
			}

			if (battle != null) {
				// ミッション
				List<MissionViewModel> missions = MachikoroClient.ViewModel.Missions;
				// Only active, uncleared missions advance. Their progress accumulates in _tmp.
				for (int n=0; n<missions.Count; ++n) {
					MissionViewModel mission = missions[n];
					if (! mission.IsActive) continue;
					if (mission.IsCleared) continue;

					switch (mission.MissionType) {
					case MissionType.RankingBattleVictoryCardCount:
						if (battle.Settings.IsRankingBattle && placement == 0) {
							int clientIdx = battle.ClientIndex;
							// i holds _tmp's starting value, so the outer loop stops as soon as
							// _tmp is incremented. Each win therefore adds at most 1. The loop
							// scans second index 0–4 and, for each, first index 0–11 for a cell
							// placed by this client whose card Id equals _idx.
							for (int i=mission._tmp, l=0; l<5 && i==mission._tmp; l++) {
								for (int m=0; m<12; m++) {
									var pinfo = battle.Model.Stage.PlacementTable[m][l];
									if (pinfo.PlayerIndex != clientIdx) continue;
									var card = battle.GetBattleCard(pinfo.BattleCardId);
									if (card.Id == mission._idx) {
										mission._tmp ++;
										break;
									}
								}
							}
						}
						break;
					case MissionType.RankingBattleMaxComboBattle:
						if (battle.Settings.IsRankingBattle) {
							// Keeps the highest combo seen in any ranking battle.
							if (mission._tmp < battle.Players[playerIdx].MaxmumComboCount) {
								mission._tmp = battle.Players[playerIdx].MaxmumComboCount;
							}
						}
						break;
					case MissionType.IncomeCoins:
						// Added for every counted battle, not only ranking battles.
						mission._tmp += battle.Players[playerIdx].TotalIncomeCoin;
						break;
					case MissionType.QuestClearPoint:
						// The quest is looked up by QuestId for every battle type, ranking battles
						// included.
						QuestData quest = ResourceManager.QuestDatabase.GetQuest(battle.Settings.QuestId);
						mission._tmp += battle.GetQuestPoint(quest);
						break;
					}
				}
			}

			return true;
		}

		/// <summary>直前の MissionStats から値が更新されているか</summary>
		public bool IsMissionUpdated()
		{
			var model = MachikoroClient.ViewModel.ServerModel;
			// Compares against the snapshot set in Setup and refreshed by GetMissionUpdatedString.
			return MissionStats.IsUpdated(model.mission_stats);
		}

		/// <summary>直前の MissionStats から更新された値を取得</summary>
		public string GetMissionUpdatedString()
		{
			var model = MachikoroClient.ViewModel.ServerModel;
			return MissionStats.GetUpdatedString(model.mission_stats);
		}
	}


	/// <summary>
	/// Mirrors the base model's fields and copies or compares them by reflection, using the counter
	/// names in ResourceManager.CounterKeys.
	/// </summary>
	public class MissionStatsViewModel : Machikoro.Model.MissionStatsModel
	{
		public int size;
		public System.Reflection.FieldInfo[] field;

		public MissionStatsViewModel() : base()
		{
		}

		public void Setup(Machikoro.Model.MissionStatsModel mission_stats)
		{
			size = ResourceManager.CounterKeys.Length;
			if (field == null) {
				field = new System.Reflection.FieldInfo[size];
			}

			for (int i=0; i<size; i++) {
				// Each key must name a public instance field visible on this type; otherwise
				// GetField returns null and the next line throws.
				field[i] = GetType().GetField(ResourceManager.CounterKeys[i]);
				var val = field[i].GetValue(mission_stats);
				field[i].SetValue(this, val);
			}
		}

		public bool IsUpdated(Machikoro.Model.MissionStatsModel mission_stats)
		{
			for (int i=0; i<size; i++) {
				var val1 = field[i].GetValue(this);
				// A null snapshot reports no update.
				if (mission_stats != null && !val1.Equals(field[i].GetValue(mission_stats)))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Builds a JSON-style object of the changed counters, such as {"k1":3,"k2":5}, and copies
		/// each changed value into mission_stats. Calling again with nothing new returns "{}".
		/// </summary>
		public string GetUpdatedString(Machikoro.Model.MissionStatsModel mission_stats)
		{
			int count = 0;
			var sb = "{";
			for (int i=0; i<size; i++) {
				var val1 = field[i].GetValue(this);
				if (! val1.Equals(field[i].GetValue(mission_stats))) {
					if (count > 0) {
						sb += ",";
					}
					sb += "\"" + ResourceManager.CounterKeys[i] + "\":" + val1;
					field[i].SetValue(mission_stats, val1);
					count++;
				}
			}
			sb += "}";
			return sb;
		}
	}
}
