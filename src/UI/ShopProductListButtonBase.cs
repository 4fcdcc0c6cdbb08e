/*
 * Base class for shop list cells. SetProductInfo stores the product view model and its sprite,
 * then calls the overridable RefreshProductInfo that subclasses use to draw the cell.
 * LoadCoroutine waits frame by frame until the product's image bundle is loaded, then refreshes
 * again. ChangeTopRoot toggles per-cell objects and animators for the top page, and GetProductIcon
 * picks an icon from the product's main item.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Machikoro;

namespace UI
{
    public class ShopProductListButtonBase : EngineBehaviour
    {
        [SerializeField]
        public GameObject[] TopMenuActiveList = null;

        [SerializeField]
        public Animator[] TopMenuActiveAnimator = null;

        // 商品情報
        protected ShopProductViewModel product;
        protected Sprite assetImage;

        public int ProuctId
        {
            get
            {
                // 0 means no product has been assigned yet.
                return product != null ? product.ProductId : 0;
            }
        }

        /// <summary>
        /// 表示情報を設定
        /// </summary>
        /// <param name="product">Product.</param>
        public virtual void SetProductInfo(ShopProductViewModel product, Sprite assetImage)
        {
            this.product = product;
            this.assetImage = assetImage;

            // 情報更新
            this.RefreshProductInfo();

            if (!string.IsNullOrEmpty(product.ImageAssetName))
            {
            }
        }

        /// <summary>
        /// 商品情報の再設定
        /// </summary>
        public virtual void RefreshProductInfo()
        {
        }

        /// <summary>
        /// TOPページかどうか変更
        /// </summary>
        /// <param name="isTopMenu">If set to <c>true</c> is top menu.</param>
        public virtual void ChangeTopRoot(bool isTopMenu)
        {
            if (this.TopMenuActiveList != null)
            {
                for (int i = 0; i < this.TopMenuActiveList.Length; i++)
                {
                    // Only objects whose state differs are changed; every element must be
                    // non-null.
                    if (this.TopMenuActiveList[i].activeSelf != isTopMenu)
                    {
                        this.TopMenuActiveList[i].SetActive(isTopMenu);
                    }
                }
            }

            if (this.TopMenuActiveAnimator != null)
            {
                for (int i = 0; i < this.TopMenuActiveAnimator.Length; i++)
                {
                    if (this.TopMenuActiveAnimator[i].enabled != isTopMenu)
                    {
                        this.TopMenuActiveAnimator[i].enabled = isTopMenu;
                    }
                }
            }
        }

        /// <summary>
        /// 商品情報をリソースのロードが完了するまで監視
        /// </summary>
        public virtual IEnumerator LoadCoroutine(ShopProductViewModel product)
        {
            // Checks once per frame with no timeout, so it runs until the bundle reports loaded or
            // the coroutine is stopped.
            while (!ResourceManager.IsBundleWithAssetLoaded(product.ImageAssetName))
            {
                yield return null;
            }

            // 情報更新
            this.RefreshProductInfo();
        }

        /// <summary>
        /// プロダクトに関連するアイコンを取得（現状はAPROMのみ）
        /// ガシャやコロパスに関しては個別に実装
        /// </summary>
        public static Sprite GetProductIcon(ShopProductViewModel product) {
            ItemViewModel item = product.MainItem;
            // A product with no main item gets no icon.
            if (item == null) {
                return null;
            }
            if (item.ItemType.IsCardType()) {
                CardData data = ResourceManager.CardDatabase.GetCardData(item.ItemId);
                // For card-type items, magic cards use the bust image and other cards the card
                // icon, both keyed by Bid; items that are not cards use the misc icon by ItemId.
                if (data.Category == CardCategory.Magic) {
                    return ResourceManager.GetMagicCardBustImage(data.Bid);
                }
                return ResourceManager.GetCardIcon(data.Bid);
            }
            return ResourceManager.GetMiscItemIcon(item.ItemId);
        }
    }
}
