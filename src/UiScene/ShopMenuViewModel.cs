/*
 * Holds the state of a shop menu: the scene to return to, the shop type, the shop types to request
 * and the products for that shop type. A subclass calls one of the protected Setup overloads,
 * which also clears the selection to -1. UpdateShopProducts then loads ShopProducts from the
 * client view model, and GetSelectedProduct finds SelectedProdocutId in that list.
 */
using System.Collections.Generic;
using System.Linq;
using Machikoro;
using WebApi;

namespace UiScene
{
    /// <summary>
    /// ショップメニューのViewModel.
    /// </summary>
    public class ShopMenuViewModel : UiSceneViewModel
    {
        public int PrevSceneId { get; protected set; }

        public ShopType ShopType { get; set; }

        public List<ShopType> RequestingShopProductList { get; protected set; }

        public List<ShopProductViewModel> ShopProducts { get; protected set; }

        public int SelectedProdocutId { get; set; }

        /// <summary>
        /// Viewの初期化時に使用.
        /// </summary>
        public virtual void Setup(int prevSceneId = 0)
        {
        }

        /// <summary>
        /// 商品情報の更新.
        /// </summary>
        public void UpdateShopProducts()
        {
            ShopProducts = MachikoroClient.ViewModel.GetShopProducts(ShopType);
        }

        /// <summary>
        /// 選択中の商品情報を取得する.
        /// </summary>
        public virtual ShopProductViewModel GetSelectedProduct()
        {
            // Returns null before UpdateShopProducts has run. FirstOrDefault also gives null when
            // nothing matches, which includes the -1 left by Setup.
            if (ShopProducts == null) return null;
            var product = ShopProducts.FirstOrDefault(it => it.ProductId == SelectedProdocutId);
            return product;
        }

        protected void Setup(int prevSceneId, ShopType shopType, ShopType requestShopType)
        {
            // Wraps the single request type in a one-element list, so both overloads share the
            // same assignments.
            Setup(prevSceneId, shopType, new List<ShopType>(new[] { requestShopType }));
        }

        protected void Setup(int prevSceneId, ShopType shopType, List<ShopType> requestShopTypes)
        {
            PrevSceneId = prevSceneId;
            ShopType = shopType;
            RequestingShopProductList = requestShopTypes;
            SelectedProdocutId = -1;
        }
    }
}
