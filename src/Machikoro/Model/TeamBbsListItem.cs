/*
 * A team board list entry: thread id, title, a counts value and the last update time.
 */
using System;

namespace Machikoro.Model
{
	/// <summary>
	/// チーム掲示板の一件
	/// </summary>
	[Serializable]
	public class TeamBbsListItem
	{
		public ulong id;
		public string title;
		public int counts;
		public string updated_at;
	}
}
