/*
 * A team board thread with its title, update time and posts. The nested Message and Poster types
 * let each post carry its sender's id, name and avatar number.
 */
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
		/// <summary>
		/// 掲示板の書き込み
		/// </summary>
		public Message[] messages;

		[Serializable]
		public class Message
		{
			public ulong id;
			public Poster player;
			public string message;
			public string send_at;
		}

		/// <summary>
		/// 投稿者
		/// </summary>
		[Serializable]
		public class Poster
		{
			public ulong id;
			public string name;
			public int avatar;
		}
	}
}
