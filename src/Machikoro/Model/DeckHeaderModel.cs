/*
 * A deck list entry holding only a deck's id and name.
 */
using System;

namespace Machikoro.Model
{
	/// <summary>
	/// デッキ一覧の一件
	/// </summary>
	[Serializable]
	public class DeckHeaderModel
	{
		public ulong id;
		public string name;
	}
}
