/*
 * A ranking period: its id and window, the player's own entry and team entry, and the top rankers.
 */
using System;

namespace Machikoro.Model
{
	/// <summary>
	/// ランキング
	/// </summary>
	[Serializable]
	public class Ranking
	{
		public ulong ranking_id;
		public string start_at;
		public string end_at;
		public PlayerDataModel my_player;
		public Team my_team;
		public RankersModel rankers;
	}
}
