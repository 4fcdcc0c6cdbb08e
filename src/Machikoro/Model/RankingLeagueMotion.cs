/*
 * League moves for the solo ranking and the team ranking.
 */
using System;

namespace Machikoro.Model
{
	/// <summary>
	/// リーグの昇格・降格
	/// </summary>
	[Serializable]
	public class RankingLeagueMotion
	{
		public LeagueMotion solo;
		public LeagueMotion team;
	}
}
