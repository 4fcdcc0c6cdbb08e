/*
 * The deck list, plus the ids of the decks chosen for display and for the ghost.
 */
using System;

namespace Machikoro.Model
{
	/// <summary>
	/// デッキ一覧と表示・ゴーストに使うデッキ
	/// </summary>
	[Serializable]
	public class DecksModel
	{
		public DeckHeaderModel[] deck_list;
		public ulong display;
		public ulong ghost;
	}
}
