/*
 * An owned miscellaneous item: item id, quantity and an expiry time string.
 */
using System;

namespace Machikoro.Model
{
	/// <summary>
	/// 所持しているその他アイテム
	/// </summary>
	[Serializable]
	public class MiscItemModel
	{
		public int id;
		public int quantity;
		public string expire_at;
	}
}
