/*
 * Holds two shop calls: ShopList fetches products, optionally for one shop type, and ShopBuy buys
 * a product by id. ShopList parses the reply with Unity's JsonUtility and converts each raw item
 * into a ShopProductModel grouped by its shop_group. It then writes the groups into the server
 * model's shop map and sets up each group's shop view. With no type the map is rebuilt from
 * scratch; with a type, the other types' entries are kept.
 */
using System;
using System.Collections.Generic;
using Machikoro;
using Machikoro.Model;
using UnityEngine;
using LitJson;

namespace WebApi
{
	public class ShopList : AppWebApi
	{
		//==========================================================================================

		[Serializable]
		public class ShopItem
		{
			public int id;
			public string name;
			public string description;
			public string shop_group; // enum ShopType 相当
			public string ticket_group; // enum ShopType 相当
			public string recommendation;
			public string stock_cycle;
			public int stock_max;
			public int stock_count;
			public int bought_count;
			public bool novice_only;
			public bool sold_out;
			public bool login_sell;

			// json自体はStringだが、展開後のJSONのままでOKなので変換の意味がない
			public string product;

			// json自体はStringだが、展開後のJSONのままでOKなので変換の意味がない
			public string cost;

			public string start_at; // json ではISO8601で入ってくる
			public string end_at;
			public string asset_name;
		}

		[Serializable]
		public class ResponseBody
		{
			public ShopItem[] shop_items;
		}

		[Serializable]
		public class Response : WebApiResponseBase
		{
			public ResponseBody body;
		}
		//==========================================================================================

		private ShopType ShopType;

		public ShopList(ShopType type = ShopType.None) : base(ApiId.ShopList, true)
		{
			ShopType = type;
		}

		private static string shopTypeToGroup(ShopType type)
		{
			return Utils.ToString(type);
		}

        public override string ApiUrl
        {
			get
			{
				string param = string.Empty;
				// With no type the placeholder receives an empty string; otherwise it receives a
				// slash and the enum name, e.g. a member X gives "/X".
				if (ShopType != ShopType.None) {
					param = "/" + ShopType.ToString(); ;
				}

				return string.Format(ApiUrlFormat, param);
            }
        }
        /// <summary>ショップ一覧応答です。</summary>
        public Response response { get; private set; }

		protected override WebApiResponseBase ParseResponse(string wwwText)
		{
			Response r = null;
			try {
				// Any exception is swallowed. r is null only if FromJson threw; if
				// JsonMapper.Verify throws, the already parsed object is still returned.
				r = JsonUtility.FromJson<Response>(wwwText);
				JsonMapper.Verify(wwwText, r);
			} catch (Exception) {
			}
			return r;
		}

		protected override WebApiErrorCode ProcResponse(WebApiResponseBase responseBase)
		{
			var shopItemMap = new Dictionary<ShopType, List<ShopProductModel>>();
			response = responseBase as Response;
			
            try {
				// タイプでソートしてShopProductModel型へ変換、サーバーモデルに格納する
				ShopItem[] json = response != null ? response.body != null ? response.body.shop_items : null : null;
				for (int i = 0; i < Utils.SafeLength(json); ++i) {
					var data = json[i];
					if (data == null) {
						// ここに来ることはないけど
						continue;
					}

					// The raw shop_group string picks the map key. cost and product are nested
					// JSON text mapped into PriceModel and ItemModel[], and the ISO start and end
					// times become Unix times.
					var shopType = Utils.ToEnum<ShopType>(data.shop_group);
                    ShopProductModel shopProductModel = new ShopProductModel {
                        shop_type = shopType,
                        id = data.id,
                        price = JsonMapper.ToObject<PriceModel>(data.cost),
                        title = data.name,
                        description = data.description,
                        recommendation = data.recommendation,
                        asset_name = data.asset_name,
                        stock = data.stock_count,
                        stock_max = data.stock_max,
                        stock_cycle = data.stock_cycle,
                        start_at = MachikoroClient.IsoTimeToUnixTime(data.start_at),
                        end_at = MachikoroClient.IsoTimeToUnixTime(data.end_at),
                        items = JsonMapper.ToObject<ItemModel[]>(data.product),
                        novice_only = data.novice_only,
                        sold_out = data.sold_out,
                        login_sell = data.login_sell,
                    };

					List<ShopProductModel> productList;
					// Creates one list per shop type on first sight, and keeps items within a type
					// in reply order.
					if (!shopItemMap.TryGetValue(shopType, out productList)) {
						productList = new List<ShopProductModel>();
						shopItemMap.Add(shopType, productList);
					}

					productList.Add(shopProductModel);
				}


			} catch (Exception) {
				return WebApiErrorCode.JsonParamError;
			}

			var tempShopItemMap = MachikoroClient.ViewModel.ServerModel.shop_item_map;
			// A fresh map is made for a full fetch or when none exists yet, so types absent from a
			// full reply disappear.
			if (tempShopItemMap == null || ShopType == ShopType.None) {
				tempShopItemMap = new Dictionary<ShopType, ShopProductModel[]>();
				MachikoroClient.ViewModel.ServerModel.shop_item_map = tempShopItemMap;
			}

			// 指定したショップ以外は上書きしない
			if (ShopType != ShopType.None) {
				// Clears the requested type first, so a reply with no items of that type leaves
				// its entry null instead of keeping old products.
				tempShopItemMap[ShopType] = null;
			}

			// Each group in the reply replaces its map entry, and then that type's shop view is
			// set up.
			foreach (var item in shopItemMap) {
				var type = item.Key;
				var productList = item.Value;
				tempShopItemMap[type] = productList.ToArray();

                MachikoroClient.ViewModel.SetupShopViewModel(type);
			}

			return WebApiErrorCode.OK; ;

		}
	}

	public class ShopBuy : AppWebApi
	{
		public ShopBuy(int productId) : base(ApiId.ShopBuy, false)
		{
			this.productId = productId;
        }

        public int productId { get; set; }

        public override string ApiUrl
        {
            get
            {
                return string.Format(ApiUrlFormat, productId);
            }
        }
        public Response response { get; private set; }

		protected override WebApiErrorCode ProcResponseBody(string bodyJson)
        {
            // The result of UpdatePlayerModel is discarded, so this returns OK whenever it runs.
            UpdatePlayerModel(bodyJson);

            return WebApiErrorCode.OK;
        }

		//==========================================================================================
		// nested class
		//==========================================================================================

		/// <summary>応答JSONに相当するクラスです。</summary>
		public class Response
		{
			// 省略されています。
		}
	}
}
