/*
 * A mail item: id, title, message, send time and a received flag.
 */
using System;

namespace Machikoro.Model
{
	/// <summary>
	/// メール
	/// </summary>
	[Serializable]
	public class WipMailModel
	{
		public ulong id;
		public string title;
		public string message;
		public string send_at;
		public bool receive_flg;
	}
}
