/*
 * The player's team: id, name, status, message, donated gold and the team's ranking.
 */
using System;

namespace Machikoro.Model
{
	/// <summary>
	/// プレイヤーの所属チーム
	/// </summary>
	[Serializable]
	public class PlayerTeamModel
	{
		public ulong id;
		public string name;
		public string status;
		public string message;
		public int donation_gold;
		public RankingInfo ranking;
	}
}
