using System;

namespace Machikoro.Model
{
	/// <summary>
	/// 報酬・価格などのアイテム (type は ItemType の名前)
	/// </summary>
	[Serializable]
	public class ItemModel
	{
		public int id;
		public string type;
		public int num;
	}
}
