/*
 * Recycled scroll list of shop products built on BasicListSide. UpdateList fetches the products
 * for a shop type from the client view model and keeps only those whose sprite ShopResourceManager
 * finds. It then resizes the list, redraws the visible cells and restores the previous scroll
 * position. UpdateObjects maps each pooled cell to a product starting at the top index and hides
 * cells beyond the data. Awake caches one button script per pooled object, and UpdateObjects and
 * ChangeTopRoot index that array in step with objectList.
 */
using UnityEngine;
using Machikoro;
using System.Collections.Generic;

namespace UI
{
    public class ShopProductList : BasicListSide
    {
        public GameObject NoneProductListRoot;

        //--------------------------------------
        // コマ情報
        //--------------------------------------
        private ShopProductListButtonBase[] ButtonList;

        // 一覧
        private List<ShopProductViewModel> ProductList = new List<ShopProductViewModel>();

        public int ListSize { get { return this.ObjectListNum; } }

        public void SetVisible(bool visible)
        {
            this.gameObject.SetActive(visible);
        }

        public void SetInputEnabled(bool enable)
        {
            if (ParentCanvasGroupComponent != null)
            {
                ParentCanvasGroupComponent.interactable = enable;
            }
        }

        //------------------------------------------------------------
        // 更新
        //------------------------------------------------------------
        public void UpdateList(ShopType shopType)
        {
            // Read before the data is replaced so the same position can be applied again after
            // ResetList and UpdateObjects.
            float scrollRate = this.GetScrollRate();

            this.ProductList.Clear();

            List<ShopProductViewModel> products = MachikoroClient.ViewModel.GetShopProducts(shopType);

            for (int i = 0; i < products.Count; i++)
            {
                // Products that fail the filter are dropped, so the cell count and the empty
                // notice count only drawable items.
                if (!CanAddData(products[i]))
                {
                    continue;
                }

                this.ProductList.Add(products[i]);
            }

            int dataNum = Utils.SafeCount(this.ProductList);

            ResetList(dataNum); // サイズ調整
            UpdateObjects(0);   // 表示更新

            this.SetScrollRate(scrollRate); // スクロール座標復元

            if (NoneProductListRoot != null) {
                // The empty notice shows when nothing passed the filter, for example when 3
                // products all lack sprites.
                NoneProductListRoot.SetActive(dataNum <= 0);
            }
        }


        /// <summary>
        /// 表示データを追加できるか
        /// 真で画像があるデータ
        /// </summary>
        /// <returns><c>true</c> if this instance can add data the specified product; otherwise, <c>false</c>.</returns>
        /// <param name="product">Product.</param>
        protected virtual bool CanAddData( ShopProductViewModel product)
        {
            // Overridable filter; by default a product needs a sprite for its AssetName.
            return GetAssetImage(product.AssetName) != null;
        }

        //------------------------------------------------------------
        //  初期化
        //------------------------------------------------------------
        protected override void Awake()
        {
            base.Awake();

            // One entry per pooled object; an entry is null if its object has no
            // ShopProductListButtonBase.
            this.ButtonList = new ShopProductListButtonBase[objectList.Length];
            for( int i = 0; i < ButtonList.Length; i++)
            {
                ButtonList[i] = objectList[i].GetComponentInChildren<ShopProductListButtonBase>();
            }

            this.SetScrollRate(0);
            this.RegisterButtons(this.gameObject);
        }

        //------------------------------------------------------------
        // パネル表示更新
        //------------------------------------------------------------
        protected override void UpdateObjects(int topIndex)
        {
            int dataNum = Utils.SafeCount(this.ProductList);

            for (int i = 0; i < this.objectList.Length; i++)
            {
                // Example: with topIndex 4, 6 cells and 8 products, cells 0 to 3 show products 4
                // to 7 and cells 4 and 5 are hidden.
                int itemIndex = topIndex + i;

                bool active = itemIndex < dataNum;

                this.objectList[i].SetActive(active);

                if (active)
                {
                    ShopProductListButtonBase script = ButtonList[i];
                    ShopProductViewModel productData = this.ProductList[itemIndex];

                    // The sprite is looked up again on every draw rather than kept from the filter
                    // step.
                    script.SetProductInfo(productData, GetAssetImage(productData.AssetName));
                }
            }
        }

        protected Sprite GetAssetImage(string assetName)
        {
            return EngineSingleton<ShopResourceManager>.Instance.GetSprite(assetName);
        }

        public virtual void ChangeTopRoot(bool isTopMenu)
        {
            // Guards against calls made before Awake has built the array.
            if (this.ButtonList == null)
            {
                return;
            }

            for (int i = 0; i < this.ButtonList.Length; i++)
            {
                this.ButtonList[i].ChangeTopRoot(isTopMenu);
            }
        }
    }
}
