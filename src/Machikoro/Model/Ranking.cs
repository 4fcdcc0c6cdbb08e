using System;

namespace Machikoro.Model
{
	/// <summary>
	/// ランキング
	/// </summary>
	[Serializable]
	public class Ranking
	{
		public PlayerDataModel my_player;
		public Team my_team;
		public RankersModel rankers;
	}
}
