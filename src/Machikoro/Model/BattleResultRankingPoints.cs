/*
 * A player's ranking points, with diff holding the change from the battle.
 */
using System;

namespace Machikoro.Model
{
	/// <summary>
	/// ランキングポイントの増減
	/// </summary>
	[Serializable]
	public class BattleResultRankingPoints
	{
		public ulong player_id;
		public int point;
		public int diff;
	}
}
