/*
 * A mission's progress string, clear time, active window and reward items.
 */
using System;

namespace Machikoro.Model
{
	/// <summary>
	/// ミッションの進み具合
	/// </summary>
	[Serializable]
	public class MissionStatusModel
	{
		public int mission_id;
		public string progress;
		public string clear_at;
		public string start_at;
		public string end_at;
		public ItemModel[] rewards;
	}
}
