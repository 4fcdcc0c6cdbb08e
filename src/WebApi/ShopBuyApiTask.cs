/*
 * Builds its steps from the product's price type. Money products go through purchase init (if
 * needed), the store purchase and a player reload. Other products use ShopBuy. Both paths then
 * reload the list of the product's shop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Machikoro;

namespace WebApi
{
    /// <summary>
    /// ショップの購入. 現金の商品はストアで購入してから (宝石はストアからサーバーに届く) プレイヤーを取り直す.
    /// それ以外の商品はサーバーで交換する
    /// </summary>
    public class ShopBuyApiTask : AppWebApiTask
    {
        public ShopBuyApiTask(ShopProductViewModel product)
        {
            this.Product = product;
        }

        public ShopProductViewModel Product { get; private set; }

        public override bool UsesInputBlockPlane { get { return true; } }

        public override IEnumerator TaskCoroutine()
        {
            var steps = new List<Func<WebApiBase>>();
            if (Product.Price.Type == ItemType.Money)
            {
                // This is computed once, when TaskCoroutine is called and before any step runs, so
                // it reflects the count before this purchase. For example, BoughtDiamond 0 gives
                // true for the whole task.
                bool isFirstPurchase = MachikoroClient.ViewModel.PlayerInfo.BoughtDiamond == 0;
                steps.Add(() => LinkManager.IsPurchaseInitialized ? null : new CoLinkPurchaseInit());
                steps.Add(() => new CoLinkPurchaseItem(Product.ProductId.ToString(), Product.Price.Num, isFirstPurchase));
                steps.Add(() => new Player(Player.Flags.None, true));
            }
            else
            {
                steps.Add(() => new ShopBuy(Product.ProductId));
            }
            // This step is added on both paths, so the shop list is always refreshed after the
            // purchase steps.
            steps.Add(() => new ShopList(Product.ShopType));
            return RunSteps(steps);
        }
    }
}
