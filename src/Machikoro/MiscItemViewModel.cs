using Machikoro.Model;

namespace Machikoro
{
	public class MiscItemViewModel
	{
		/// <summary>
		/// Null until Setup has run; the data-backed getters throw if the id is not in the
		/// database.
		/// </summary>
		private MiscItemData data = null;

		public MiscItemViewModel(MiscItemModel model) {
			Setup(model);
		}
		
		/// <summary>
		/// アイテムID.
		/// </summary>
		public int Id { get; private set; }
		/// <summary>
		/// 数量.
		/// </summary>
		public int Num { get; private set; }
		/// <summary>
		/// ソートキー.
		/// </summary>
		public int SortKey { get { return data.SortKey; } }
		/// <summary>
		/// 名前.
		/// </summary>
		public string Name { get { return data.Name; } }
		/// <summary>
		/// ヘルプ.
		/// </summary>
		public string Help { get { return data.Help; } }
		/// <summary>
		/// アセット名.
		/// </summary>
		public string AssetName { get { return data.FileName; } }
		/// <summary>
		/// サブアイテムタイプ.
		/// </summary>
		public MiscItemType MiscItemType { get { return data.MiscItemType; } }

		/// <summary>
		/// Returns SubItemOption, the same value as MiscItemOption.
		/// </summary>
		public int MiscItemId { get { return data.SubItemOption; } }

		public int MiscItemOption { get { return data.SubItemOption; } }
					
		/// <summary>
		/// 時限アイテムかどうか.
		/// </summary>
		public bool HasTimeLimit { get { return ExpireAt > 0; } }

		/// <summary>
		/// 期限の「表示用」文字列.
		/// </summary>
		public string ExprireAtText { get { return MachikoroClient.GetTimeLongString(ExpireAt); } }

		/// <summary>
		/// 有効期限.
		/// </summary>
		public long ExpireAt { get; private set; }

		/// <summary>
		/// このアイテムを使えるか.
		/// </summary>
		public bool CanUse { get { return data.CanUse; } }

		/// <summary>
		/// ユーザーの持ち物一覧に表示されないか.
		/// </summary>
		public bool Hides { get { return data.Hides; } }

		public void Setup(MiscItemModel model) {
			Id = model.id;
			Num = model.quantity;
			ExpireAt = MachikoroClient.IsoTimeToUnixTime(model.expire_at);

			// Display fields come from the local item database, keyed by the server id.
			data = ResourceManager.MiscItemDatabase.GetData(model.id);
		}
	}
}
