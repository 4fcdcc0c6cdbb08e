/*
 * A cleared mission's id, its reward items, and the ids of the missions it unlocks.
 */
using System;

namespace Machikoro.Model
{
	/// <summary>
	/// クリアしたミッションの報酬
	/// </summary>
	[Serializable]
	public class MissionResult
	{
		public int mission_id;
		public ItemModel[] rewards;
		public int[] unlocked_mission_ids;
	}
}
