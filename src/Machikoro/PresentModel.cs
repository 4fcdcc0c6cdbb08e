/*
 * Builds display models for gifts: PresentViewModel copies id, title, sender and avatar, converts
 * the ISO send time, and parses the JSON item field into a PresentItemViewModel holding type,
 * count and id.
 */
using LitJson;
using Machikoro.Model;
using Machikoro;
using Machikoro.LocalModel;

namespace Machikoro {
	public class PresentViewModel
	{
		public ulong Id { get; private set; }
		public string Title { get; private set; }
		public long SendAt { get; private set; }
		public string Sender { get; private set; }
		public PresentItemViewModel Item { get; private set; }
		public int AvatarId { get; private set; }


		public PresentViewModel ()
		{
			
		}

		public PresentViewModel (PresentModel model)
		{
			Setup (model);
		}
		public void Setup (PresentModel model) {
			Id = model.id;
			Title = model.title;
			SendAt = MachikoroClient.IsoTimeToUnixTime (model.send_at);
			Sender = model.sender;

			ItemModel presentItemModel = null;
			// 複数配列で返してくることがあるので対応
			if (!model.item.StartsWith ("[")) {
				presentItemModel = JsonMapper.ToObject<ItemModel> (model.item);
			}else {
				ItemModel[] itemModels = JsonMapper.ToObject<ItemModel[]> (model.item);
				presentItemModel = !Utils.IsNullOrEmpty (itemModels) ? itemModels[0] : null;
			}

			Item = new PresentItemViewModel (presentItemModel);

			AvatarId = model.avatar_id;
		}
	}

	public class PresentItemViewModel {
		public ItemType Type { get; private set; }
		public int Num { get; private set; }
		public int Id { get; private set; }

		public PresentItemViewModel() {
			
		}
		public PresentItemViewModel (ItemModel model)
		{
			Setup (model);
		}

		public void Setup(ItemModel model) {
			Type = model.type.ToEnum<ItemType> ();
			// A count of 0 is shown as 1, so an item sent with num 0 displays as one.
			Num = model.num == 0 ? 1 : model.num;
			Id = model.id;
		} 
	}
}
