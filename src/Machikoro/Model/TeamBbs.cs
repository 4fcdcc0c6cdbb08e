using System;

namespace Machikoro.Model
{
	/// <summary>
	/// チーム掲示板
	/// </summary>
	[Serializable]
	public class TeamBbs
	{
		public ulong id;
		public string title;
		public string updated_at;
	}
}
