/*
 * A ranking position: league name, group, rank, and a long point total.
 */
using System;

namespace Machikoro.Model
{
	/// <summary>
	/// ランキングの順位
	/// </summary>
	[Serializable]
	public class RankingInfo
	{
		public string league;
		public int group;
		public int rank;
		public long point;
	}
}
