/*
 * Keeps gacha product view models for the tutorial, keyed by product id.
 * SetupTutorialGachaProducts passes the received product list to the shared SetupGachaProducts. In
 * tutorial mode, that method overwrites each product's price with diamonds at the configured
 * tutorial price before building its view model. The map is created with the object and only ever
 * added to, so running setup twice with the same product ids throws on Dictionary.Add.
 */
using System.Collections.Generic;

namespace Machikoro
{
	[System.Serializable]
	public class GachaDatabase
	{
		public List<GachaProductModel> GachaProductModels { get { return gachaProductModels; } }

		// tutorial
		private Dictionary<int, GachaProductViewModel>	tutorialGachaProductMap = new Dictionary<int, GachaProductViewModel>();

		private List<GachaProductModel> gachaProductModels = new List<GachaProductModel>();

		#region ダウンロード制御項目

		/// <summary>
		/// Serverから受け取ったガチャ情報(初期ガチャ品付き)。チュートリアル時に使用
		/// </summary>
		/// <returns>チュートリアルガチャ商品情報</returns>
		/// <param name="gachaId">ガチャID</param>
		public GachaProductViewModel GetTutorialGachaProduct( int gachaId )
		{
			GachaProductViewModel result = null;
			if ( this.tutorialGachaProductMap.TryGetValue( gachaId, out result ) == true ) {
				return result;
			}

			return null;
		}

		/// <summary>
		/// チュートリアルガチャ品の設定
		/// </summary>
		/// <param name="gachaList">Gacha list.</param>
		public void SetupTutorialGachaProducts( GachaList gachaList )
		{
			// No destination list is given, so tutorial products go only into the map.
			this.SetupGachaProducts( gachaList, null, this.tutorialGachaProductMap, true );
		}

		#endregion

		private void SetupGachaProducts(GachaList gachaList, List<GachaProductModel> destList, Dictionary<int, GachaProductViewModel> destMap, bool forTutorial)
		{
			var itemTypeDiamond = ItemType.Diamond.ToString();
			// Read once from ResourceManager.GameDatabase.GameConfig, so the game config must be
			// loaded before this runs.
			var tutorialGachaDiamondPrice = ResourceManager.GameDatabase.GameConfig.TutorialGachaDiamondPrice;
			for ( int i = 0; i < gachaList.gacha_products.Length; ++i ) {
				var product = new GachaProductViewModel();
				GachaProductModel productModel = gachaList.gacha_products[i];

				if( forTutorial ) {
					productModel.price.type = itemTypeDiamond;
					productModel.price.num = tutorialGachaDiamondPrice;
				}

				product.Setup( productModel );

				if( destList != null ){
					destList.Add( productModel );
				}

				if( destMap != null ){
					// Keyed by ProductId as set by product.Setup; a duplicate id throws.
					destMap.Add( product.ProductId, product );
				}
			}
		}

		[System.Serializable]
		public class GachaList
		{
			public GachaProductModel[] gacha_products;
		}
	}
}
