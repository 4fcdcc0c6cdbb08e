/*
 * One replay list entry: ids, quest id, battle type and mode as strings, member ids with their
 * names and ranks, the player's own rank, start and end times, and a protected flag.
 */
using System;

namespace Machikoro.Model
{
	/// <summary>
	/// リプレイ一覧の一件
	/// </summary>
	[Serializable]
	public class BattleReplayInfo
	{
		public ulong id;
		public ulong battle_id;
		public ulong player_id;
		public int quest_id;
		public string battle_type;
		public string battle_mode;
		public ulong[] members;
		public string[] member_names;
		public int[] member_ranks;
		public int my_rank;
		public string start_at;
		public string end_at;
		public bool is_protected;
	}
}
