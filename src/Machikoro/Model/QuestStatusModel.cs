/*
 * One quest's challenge status, clear and try counts overall and for today, the try limit, the
 * active window, and whether it is playable.
 */
using System;

namespace Machikoro.Model
{
	/// <summary>
	/// クエストの挑戦状況
	/// </summary>
	[Serializable]
	public class QuestStatusModel
	{
		public int quest_id;
		public string challenge_status;
		public int clear_count;
		public int try_count;
		public int try_count_today;
		public int try_max;
		public string start_at;
		public string end_at;
		public bool playable;
	}
}
