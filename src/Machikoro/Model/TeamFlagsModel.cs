using System;

namespace Machikoro.Model
{
	/// <summary>
	/// チームのエンブレム (CSV)
	/// </summary>
	[Serializable]
	public class TeamFlagsModel
	{
		public string team_emblem_1;
		public string team_emblem_2;
		public string team_emblem_3;
	}
}
