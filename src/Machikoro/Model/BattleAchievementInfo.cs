/*
 * Battle record counters for one period: totals and wins overall, for two-player games, for
 * four-player games (counts for 1st to 3rd place), and for doubles.
 */
using System;

namespace Machikoro.Model
{
	/// <summary>
	/// 戦績の集計
	/// </summary>
	[Serializable]
	public class BattleAchievementInfo
	{
		public int battle_count;
		public int battle_win_count;
		public int two_players_count;
		public int two_players_win_count;
		public int four_players_count;
		public int four_players_1st_count;
		public int four_players_2nd_count;
		public int four_players_3rd_count;
		public int doubles_count;
		public int doubles_win_count;
	}
}
