/*
 * Three int arrays, one for each of team emblems one to three.
 */
using System;

namespace Machikoro.Model
{
	/// <summary>
	/// チームのエンブレム
	/// </summary>
	[Serializable]
	public class TeamFlagsModel
	{
		public int[] team_emblem_1;
		public int[] team_emblem_2;
		public int[] team_emblem_3;
	}
}
