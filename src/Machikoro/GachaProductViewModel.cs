/*
 * Holds the display and purchase data of one gacha product, and adds extension methods that read a
 * GachaPattern as permission for single draws, for multi draws and for a fixed multi-draw count.
 * Setup converts string codes to enums through Utils.ToEnum and ISO times to Unix time. It also
 * builds a GachaLineupViewModel from the same model and folds the max-bonus rarity list into a bit
 * mask.
 */
using Machikoro.Model;
using UnityEngine;

namespace Machikoro
{
	public static class GachaPatternExtension
	{
		// 単発のみ実行可能か.
		public static bool IsSingleDrawEnabled(this GachaPattern pattern)
		{
			// SingleOnly, SingleOrMax and SingleToMax allow a single draw; MaxOnly and any
			// unlisted pattern do not.
			switch (pattern) {
			case GachaPattern.SingleOnly:
			case GachaPattern.SingleOrMax:
			case GachaPattern.SingleToMax:
				return true;
			default:
				return false;
			}
		}
		// 多発が実行可能か.
		public static bool IsMultiDrawEnabled(this GachaPattern pattern)
		{
			// MaxOnly, SingleOrMax and SingleToMax allow a multi draw; SingleOnly and any unlisted
			// pattern do not.
			switch (pattern) {
			case GachaPattern.MaxOnly:
			case GachaPattern.SingleOrMax:
			case GachaPattern.SingleToMax:
				return true;
			default:
				return false;
			}
		}
		// 多発のみ固定.
		public static bool IsMultiDrawCountFixed(this GachaPattern pattern)
		{
			// SingleToMax and any unlisted pattern return false here, which makes them the
			// patterns whose multi-draw count can be chosen.
			switch (pattern) {
			case GachaPattern.SingleOnly:
			case GachaPattern.MaxOnly:
			case GachaPattern.SingleOrMax:
				return true;
			default:
				return false;
			}
		}
	}

	public class GachaProductViewModel
	{
		/// <summary>
		/// 10,000以上の数字は基本的に無制限という意味.
		/// </summary>
		public const int UnlimitedStockNum = 10000;
		
		/// <summary>
		/// 商品ID.
		/// </summary>
		public int ProductId{ get; set; }
		/// <summary>
		/// 値段.
		/// </summary>
		public PriceInfo Price{ get; private set; }
		/// <summary>
		/// タイトル.
		/// </summary>
		public string Title{ get; private set; }
		/// <summary>
		/// 説明.
		/// </summary>
		public string Description{ get; private set; }
		/// <summary>
		/// 推奨文.
		/// </summary>
		public string Recommendation{ get; private set; }
		/// <summary>
		/// 在庫.
		/// </summary>
		public int Stock{ get; private set; }
		/// <summary>
		/// 最大在庫.
		/// </summary>
		public int StockMax{ get; private set; }
		/// <summary>
		/// 無限か.
		/// </summary>
		public bool IsStockUnlimited { get { return Stock == UnlimitedStockNum; } }
		/// <summary>
		/// 回復周期.
		/// </summary>
		public ShopStockCycle StockCycle{ get; private set; }
		/// <summary>
		/// 開始日時.
		/// </summary>
		public long StartAt{ get; private set; }
		/// <summary>
		/// 終了日時.
		/// </summary>
		public long EndAt{ get; private set; }
		/// <summary>
		/// ガチャID.
		/// </summary>
		public int GachaId { get { return ProductId; } }
		/// <summary>
		/// 最大引ける回数.
		/// </summary>
		public int MaxDrawNum{ get; private set; }
		/// <summary>
		/// ガチャパターン.
		/// </summary>
		public GachaPattern GachaPattern { get; private set; }
		/// <summary>
		/// MaxBonusのレアリティ情報.
		/// </summary>
		public CardRarity[] GachaMaxBonus { get; private set; }
		/// <summary>
		/// GachaMaxBonusをビット単位で表したもの.
		/// </summary>
		public int GachaMaxBonusBits { get; private set; }
		/// <summary>
		/// 単発のみ実行可能か.
		/// </summary>
		public bool IsSingleDrawEnabled { get { return this.GachaPattern.IsSingleDrawEnabled(); } }
		/// <summary>
		/// 多発が実行可能か.
		/// </summary>
		public bool IsMultiDrawEnabled { get { return this.GachaPattern.IsMultiDrawEnabled(); } }
		/// <summary>
		/// 多発の回数が選択不能.
		/// </summary>
		public bool IsMultiDrawCountFixed { get { return this.GachaPattern.IsMultiDrawCountFixed(); } }
		/// <summary>
		/// 通常/ペンダント.
		/// </summary>
		public GachaType GachaType { get; private set; }
		/// <summary>
		/// 値段表示.
		/// </summary>
		public string PriceText { get; private set; }
		/// <summary>
		/// ピックアップ情報.
		/// </summary>
		public GachaLineupViewModel GachaLineup { get; private set; }
		/// <summary>
		/// ガチャ画像アドレス情報（クライアントのガチャログインボーナスで表示される）.
		/// </summary>
		public string ImageAssetName { get; private set; }

		public void Setup(GachaProductModel model)
		{
			ProductId = model.id;
			Price = new PriceInfo(model.price);
			// Each text falls back to its JPN field only when the primary field is null; an empty
			// primary string is kept.
			Title = model.title ?? model.titleJPN;
			Description = model.description ?? model.descriptionJPN;
			Recommendation = model.recommendation ?? model.recommendationJPN;
			Stock = model.stock;
			StockMax = model.stock_max;
			StockCycle = Utils.ToEnum<ShopStockCycle>(model.stock_cycle);
			StartAt = MachikoroClient.IsoTimeToUnixTime(model.start_at);
			EndAt = MachikoroClient.IsoTimeToUnixTime(model.end_at);
			GachaType = Utils.ToEnum<GachaType>(model.gacha_type);
			// The lineup is rebuilt on every Setup and parses model.pickup itself, so a failed
			// parse there leaves its lists null without stopping this Setup.
			GachaLineup = new GachaLineupViewModel();
			GachaLineup.Setup(model);
			MaxDrawNum = model.draw_max;
			GachaPattern = Utils.ToEnum<GachaPattern>(model.draw_pattern);
			GachaMaxBonus = model.draw_max_rarity_list;
			// The mask is reset before folding, so a repeated Setup call carries no bits over from
			// the previous model.
			GachaMaxBonusBits = 0;
			for (int i = 0; i < GachaMaxBonus.SafeLength(); i++) {
				int idx = (int)GachaMaxBonus[i];
				// Each rarity sets the bit at its enum value: for rarities 3 and 5 the mask
				// becomes 8 | 32 = 40, and an empty list leaves 0.
				int bit = 1 << idx;
				GachaMaxBonusBits |= bit;
			}
			// PriceText is derived from the PriceInfo built above, so this step must run after
			// Price is set.
			PriceText = MachikoroClient.ToPriceText(Price);
		}
	}
}
