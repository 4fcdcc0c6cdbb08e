using System;
using LitJson;

namespace Machikoro.Model
{
	/// <summary>
	/// 報酬のアイテム: type の名前を ItemType に直したものを持つ
	/// </summary>
	[Serializable]
	public class ItemModelEx : ItemModel
	{
		[JsonIgnore] public ItemType item_type;

		public ItemModelEx()
		{
		}

		public ItemModelEx(ItemModel model)
		{
			id = model.id;
			type = model.type;
			num = model.num;
			Setup();
		}

		/// <summary>
		/// JSON から読んだ後に呼ぶ。type が ItemType の名前でなければ item_type は既定値のまま
		/// </summary>
		public void Setup()
		{
			item_type = Utils.ToEnum(type, default(ItemType));
		}
	}
}
