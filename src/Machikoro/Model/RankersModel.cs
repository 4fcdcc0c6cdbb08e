/*
 * The top rankers, split into solo players and teams.
 */
using System;

namespace Machikoro.Model
{
	/// <summary>
	/// ランキングの上位
	/// </summary>
	[Serializable]
	public class RankersModel
	{
		public PlayerDataModel[] solo;
		public Team[] team;
	}
}
