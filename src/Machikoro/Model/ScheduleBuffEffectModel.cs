/*
 * A time-limited buff effect, with its value and end time, all held as strings.
 */
using System;

namespace Machikoro.Model
{
	/// <summary>
	/// 期間限定の効果
	/// </summary>
	[Serializable]
	public class ScheduleBuffEffectModel
	{
		public string buff_effect;
		public string value;
		public string end_at;
	}
}
