using System;
using Machikoro.Model;

namespace Machikoro
{
    /// <summary>
    /// ショップ商品データ
    /// </summary>
    public class ShopProductModel
    {
        public ShopType shop_type;				// 商品のタイプ
        public int id;							// 商品ID
        public PriceModel price;				// 購入にかかる価格
        public string title;					// タイトル
        public string description;				// 説明文
        public string recommendation;			// おすすめテキスト
        public bool login_sell;					// ログイン時に強制販売するか
        public string asset_name;				// 画像アセットのファイル名
        public int stock;						// 在庫
        public int stock_max;					// 在庫最大数
        public string stock_cycle;				// 在庫補充サイクル(毎日・毎週・毎月)
        public long start_at;                   // 開始日時
        public long end_at;                     // 終了日時
        public ItemModel[] items;               // 商品データ
        public bool novice_only;                // 初心者専用か
        public bool sold_out;                   // 売り切れか
    }

    [Serializable]
    public class PriceModel
    {
        public string type;	// 価格を支払うアイテムタイプ
        public int id;		// 支払うアイテムのマスタDB ID
        public int num;		// 支払う額
    }

    /// <summary>
    /// ガチャ商品（ガチャセット）情報
    /// </summary>
    [Serializable]
    public class GachaProductModel
    {
        // ガチャセットの基本情報
        public int id;				// ガチャセットID
        public int sort_key;				// 商品ソートID
        public PriceModel price;				// 購入にかかるアイテム
        public string title;				// 商品タイトル
        public string titleJPN;				// 商品タイトル
        public string description;			// 商品説明
        public string descriptionJPN;			// 商品説明
        public string recommendation;			// おすすめテキスト
        public string recommendationJPN;			// おすすめテキスト
        /// <summary>
        /// The runtime stock is what is left in the current cycle. stock_max is the master limit it
        /// refills to.
        /// </summary>
        public int stock;				// 購入可能数（runtime）
        public int stock_max;				// 購入可能数（master）
        public string stock_cycle;			// 在庫補充サイクル(毎日・毎週・毎月)
        /// <summary>
        /// Unlike ShopProductModel, these times are strings and not long values, so they are parsed
        /// in a different way.
        /// </summary>
        public string start_at;				// 開始日時
        public string end_at;				// 終了日時

        // ガチャの詳細情報
        public string gacha_type;			// enum {gold, diamond, ticket, ticket_gold, trade}
        public string draw_pattern;			// enum {sequential, random, limited}
        /// <summary>
        /// This is used only for the sequential and limited draw patterns. pickup is used only for
        /// random.
        /// </summary>
        public int draw_max;			// {pattern: sequential/limited}
        public CardRarity[] draw_max_rarity_list;
        public string pickup;				// {pattern: random}
        public int wait_time;				// 次回引ける時間（秒）
        public string wait_end_at;			// 次回引ける時間
    }

    /// <summary>
    /// ラインナップのカードデータ
    /// </summary>
    public class GachaLineupCardModel
    {
        public int CardDataId;
        public int Rate;
        public string RateText;
    }

    /// <summary>
    /// ラインナップ定義データ
    /// </summary>
    public class GachaLineupModel
    {
        public int[] RarerityRateList;
        public GachaLineupCardModel[] CardTable;
    }
}
