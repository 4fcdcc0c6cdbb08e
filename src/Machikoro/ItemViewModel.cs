/*
 * Holds an item's type, id and count. They come either from an ItemModel, whose string type goes
 * through Utils.ToEnum, or directly from values that are already typed.
 */
using Machikoro.Model;

namespace Machikoro
{
	public class ItemViewModel
	{
		// CONSTRUCTOR
		public ItemViewModel ()
		{
		}
		/// <summary>
		/// アイテム種別.
		/// </summary>
		public ItemType ItemType { get; private set; }
		/// <summary>
		/// アイテムID.
		/// </summary>
		public int ItemId { get; private set; }
		/// <summary>
		/// アイテム数.
		/// </summary>
		public int ItemNum { get; private set; }

		public void Setup(ItemModel model)
		{
			ItemType = Utils.ToEnum<ItemType>(model.type);
			ItemId = model.id;
			ItemNum = model.num;
		}

		public void Setup(ItemType type, int id, int num)
		{
			ItemType = type;
			ItemId = id;
			ItemNum = num;
		}
	}
}
