using System;

namespace Machikoro.Model
{
	/// <summary>
	/// プレゼント (item は ItemModel[] の JSON)
	/// </summary>
	[Serializable]
	public class PresentModel
	{
		public ulong id;
		public string title;
		public string send_at;
		public string sender;
		public int avatar_id;
		public string item;
	}
}
