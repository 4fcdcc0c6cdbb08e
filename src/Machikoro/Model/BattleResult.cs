/*
 * Values after a battle result is applied: rank, gold and exp, the affected cards, ranking point
 * changes per player, and the doubles partner.
 */
using System;

namespace Machikoro.Model
{
	/// <summary>
	/// バトル結果の反映後の値
	/// </summary>
	[Serializable]
	public class BattleResult
	{
		public ulong battle_id;
		public int rank;
		public int gold;
		public int exp;
		public CardModel[] cards;
		public BattleResultRankingPoints[] ranking_points;
		public BattleResultPartner partner;
	}
}
