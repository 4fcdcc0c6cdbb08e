/*
 * A login bonus: id, type, end time, whether it was claimed, page and reward counts, and nested
 * reward item arrays for current and next.
 */
using System;

namespace Machikoro.Model
{
	/// <summary>
	/// ログインボーナス
	/// </summary>
	[Serializable]
	public class LoginBonusModel
	{
		public int id;
		public string type;
		public string end_at;
		public bool is_get;
		public int page_size;
		public int rewards_count;
		public ItemModel[][] current;
		public ItemModel[][] next;
	}
}
