/*
 * One multiplayer participant's player, deck and helper ids, plus arrays of item ids and battle
 * shop item ids.
 */
using System;

namespace Machikoro.Model
{
	/// <summary>
	/// マルチバトル参加者の詳細
	/// </summary>
	[Serializable]
	public class BattlePlayerDetail
	{
		public ulong player_id;
		public ulong deck_id;
		public ulong helper_id;
		public int[] items;
		public int[] battle_shop_items;
	}
}
