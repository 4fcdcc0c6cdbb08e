/*
 * An owned card instance: its own id, the card id, level, exp, x and y, and the new and protected
 * flags.
 */
using System;

namespace Machikoro.Model
{
	/// <summary>
	/// 所持カード
	/// </summary>
	[Serializable]
	public class CardModel
	{
		public ulong id;
		public int card_id;
		public int level;
		public int exp;
		public int x;
		public int y;
		public bool new_flg;
		public bool protected_flg;
	}
}
