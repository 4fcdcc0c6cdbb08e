/*
 * Holds one banner's URL, sort priority, display window as strings, and a client action with its
 * option string.
 */
using System;

namespace Machikoro.Model
{
	/// <summary>
	/// バナー
	/// </summary>
	[Serializable]
	public class BannerModel
	{
		public string url;
		public int priority;
		public string start_at;
		public string end_at;
		public string client_action;
		public string client_option;
	}
}
