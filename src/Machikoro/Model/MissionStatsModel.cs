/*
 * Cumulative counters used by mission conditions: login time and days, battle streaks, per-mode
 * play and win counts, and counts for gacha, awaken, combine, evolve, sell, placement and replay,
 * plus the team join time. Names mix snake_case and camelCase because each is matched to its JSON
 * key by exact name, so renaming one breaks its mapping. loginAt and teamJoinAt are longs; all the
 * other fields are ints.
 */
using System;

namespace Machikoro.Model
{
	/// <summary>
	/// ミッションの条件に使う累計カウンター
	/// </summary>
	[Serializable]
	public class MissionStatsModel
	{
		public long loginAt;
		public int btl_winstreak;
		public int btl_maxstreak;
		public int loginDays;
		public int btl_noauto;
		public int diamondGachaCount;
		public int goldGachaCount;
		public int awakenCount;
		public int awakenTryCount;
		public int btl_bankrupt;
		public int btl_maxcombo;
		public int btl1play;
		public int btl1victory;
		public int btl2play;
		public int btl2teamwin;
		public int btl2victory;
		public int btl4play;
		public int btl4victory;
		public int btlFplay;
		public int combineCount;
		public int combineExp;
		public int evolveCount;
		public int exchangeTicketCount;
		public int expandBoxCount;
		public int favoriteSetCount;
		public int placedBCount;
		public int placedGCount;
		public int placedLCount;
		public int placedPCount;
		public int placedRCount;
		public int replacedCardCount;
		public int replayCount;
		public int sellCount;
		public long teamJoinAt;
	}
}
