/*
 * Pairs the all-time battle counters with the counters for the current week.
 */
using System;

namespace Machikoro.Model
{
	/// <summary>
	/// 戦績
	/// </summary>
	[Serializable]
	public class BattleAchievementModel
	{
		public BattleAchievementInfo total;
		public BattleAchievementInfo this_week;
	}
}
