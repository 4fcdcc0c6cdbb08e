/*
 * Turns a BannerModel into display-ready values. It copies the image URL and priority, converts
 * the ISO start and end times to Unix time through MachikoroClient, and maps client_action to a
 * ShortcutType, which decides how client_option is read.
 */
using Machikoro.Model;
using UnityEngine;

namespace Machikoro
{
	public class BannerViewModel
	{
		public BannerViewModel(BannerModel model)
		{
			Setup(model);
		}

		/// <summary>
		/// バナー画像URL.
		/// </summary>
		public string ImageUrl { get; private set; }
		/// <summary>
		/// 優先度.
		/// </summary>
		public int Priority{ get; private set; }
		/// <summary>
		/// 表示開始日時 (UnixTime).
		/// </summary>
		public long StartAt{ get; private set; }
		/// <summary>
		/// 表示終了日時 (UnixTime).
		/// </summary>
		public long EndAt{ get; private set; }

		/// <summary>
		/// c_action: ShortcutType.
		/// </summary>
		public ShortcutType ShortcutType { get; private set; }
		/// <summary>
		/// c_option: ShortcutParam.
		/// </summary>
		public int ShortcutParam { get; private set; }
		/// <summary>
		/// ExternalSiteModeのURL.
		/// </summary>
		public string ExternalUrl { get; private set; }
		
		public void Setup(BannerModel model)
		{
			ImageUrl = model.url;
			Priority = model.priority;
			StartAt = MachikoroClient.IsoTimeToUnixTime(model.start_at);
			EndAt = MachikoroClient.IsoTimeToUnixTime(model.end_at);

			ShortcutType = Utils.ToEnum<ShortcutType>(model.client_action);
			// For ExternalSite, client_option is kept as a URL string. For every other type it is
			// read as an integer parameter.
			switch (ShortcutType) {
			case ShortcutType.ExternalSite:
				ExternalUrl = model.client_option;
				break;
			default:
				{
					int shortcutParam = 0;
					// If client_option is empty or not an integer, ShortcutParam is not assigned
					// and keeps its current value, which is 0 on a new object.
					if (!string.IsNullOrEmpty(model.client_option)
					    && int.TryParse(model.client_option, out shortcutParam)) {
						// OK.
						ShortcutParam = shortcutParam;
					}
				}
				break;
			}
		}
	}
}
