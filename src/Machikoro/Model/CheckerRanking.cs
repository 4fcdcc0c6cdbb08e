/*
 * A ranking id with new and old ids and a need_update flag from the periodic check.
 */
using System;

namespace Machikoro.Model
{
	/// <summary>
	/// ランキングの更新要否
	/// </summary>
	[Serializable]
	public class CheckerRanking
	{
		public ulong ranking_id;
		public ulong new_id;
		public ulong old_id;
		public bool need_update;
	}
}
