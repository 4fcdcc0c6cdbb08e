/*
 * A team as listed: id, name, comment, level, member count and cap, ranking, wanted flag,
 * membership, style, flags, emblem string, team points and the leader's profile.
 */
using System;

namespace Machikoro.Model
{
	/// <summary>
	/// チーム
	/// </summary>
	[Serializable]
	public class Team
	{
		public ulong id;
		public string name;
		public string comment;
		public int level;
		public int member_count;
		public int member_max;
		public RankingInfo ranking;
		public bool wanted_flg;
		public string membership_of;
		public string style;
		public TeamFlagsModel flags;
		public string emblem;
		public int team_point;
		public PlayerDataModel leader;
	}
}
