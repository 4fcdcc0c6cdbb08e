/*
 * Keeps the gacha list shown in the shop and the currently selected gacha. UpdateGachaProductList
 * filters the client's full product list into viewList, hiding the higher parking tiers and
 * listing a Parking1 entry only when both its higher tiers exist. The Setup overloads turn a gacha
 * type or id into a start id and all end in SetupBase, which also sets tutorial and navigation
 * flags. ChangeSelectGacha and ChangeSelectGachaFromIndex pick a product from viewList and derive
 * the maximum draw count from its price and the player's balance, so UpdateGachaProductList must
 * run before any selection.
 */
using System.Collections.Generic;
using Machikoro;

namespace UiScene
{
    public class ShopMenuGahcaViewModel : UiSceneViewModel
    {
        /// <summary>
        /// Assigned only when a tutorial gacha step is active; otherwise it keeps its earlier
        /// value.
        /// </summary>
        public Machikoro.HomeSceneStartPoint TutorialReturnPoint;
        /// <summary>
        /// Filtered list built by UpdateGachaProductList; empty until it runs.
        /// </summary>
        private List<Machikoro.GachaProductViewModel> viewList = new List<Machikoro.GachaProductViewModel>();
        public GachaType InitialGachaType { get; private set; }
        public int InitialGachaId { get; private set; }

        public bool IsTutorialGacha
        {
            get
            {
                // Zero means no tutorial step applies; SetupBase sets 1 or 2 otherwise.
                return ( TutorialGachaId != 0 );
            }
        }
        public int TutorialGachaId { get; private set; }

        public List<Machikoro.GachaProductViewModel> GachaAllProducts
        {
            get
            {
                // Read from the client view model on each access, unfiltered.
                return MachikoroClient.ViewModel.GachaProducts;
            }
        }

        public List<Machikoro.GachaProductViewModel> GachaProductList
        {
            get
            {
                return viewList;
            }
        }
        
        public Machikoro.GachaProductViewModel SelectGachaProduct { get; private set; }

        public int MaxGachaDrawableCount { get; private set; }

        public void UpdateGachaProductList()
        {
            viewList.Clear();
            for( int i = 0; i < GachaAllProducts.Count; ++i )
            {
                var p = GachaAllProducts[i];
                // 駐車場(LEGEND以上)ガチャは一覧に表示しない
                if( p.GachaType == GachaType.Parking2 || p.GachaType == GachaType.Parking3 )
                {
                    continue;
                }
                bool isAddable = true;

                // A Parking1 id is the base of a group whose Parking2 and Parking3 siblings sit
                // one and two ShopParkingGachaGroupRangeNum above it. For example, with a range of
                // 100, a Parking1 id 7 is listed only if ids 107 and 207 are present as Parking2
                // or Parking3.
                if( p.GachaType == GachaType.Parking1 )
                {
                    // 駐車場(PREMIUM)ガチャの場合
                    // 対応するガチャが開催中でなければ表示しない
                    int baseGachaId = p.GachaId;
                    int activeCount = 0;
                    for( int j = 0; j < GachaAllProducts.Count; ++j )
                    {
                        if( GachaAllProducts[ j ].GachaId == baseGachaId + MachikoroClient.GameConfig.ShopParkingGachaGroupRangeNum
                            || GachaAllProducts[ j ].GachaId == baseGachaId + MachikoroClient.GameConfig.ShopParkingGachaGroupRangeNum * 2)
                        {
                            if( GachaAllProducts[ j ].GachaType == GachaType.Parking2 || GachaAllProducts[ j ].GachaType == GachaType.Parking3 )
                            {
                                ++activeCount;
                            }
                        }
                    }
                    // Both sibling entries must be found; one alone hides the group.
                    isAddable = ( activeCount >= 2 );
                }

                if( isAddable )
                {
                    viewList.Add( GachaAllProducts[ i ] );
                }
            }
        }

        public void DeleteGachaProductFromList(int gachaId)
        {
            // Removes only the first entry with that id; an unknown id leaves the list unchanged.
            int listIndex = -1;
            for( int i = 0; i < viewList.Count; ++i )
            {
                if( viewList[i].GachaId == gachaId )
                {
                    listIndex = i;
                    break;
                }
            }
            if( listIndex < 0 )
            {
                return;
            }
            viewList.RemoveAt( listIndex );
        }

        public bool DisableInAnimation { get; private set; }

        public bool IsOpened { get; set; }

        public int PrevSceneId { get; private set; }

        public bool IsHomeButtonEnabled { get; private set; }
        public bool IsBackButtonEnabled { get; private set; }

        public void Setup( bool disableInAnimation, int prevSceneId )
        {
            // Reuses the current InitialGachaId, so the previous start gacha is kept.
            SetupBase( InitialGachaId, disableInAnimation, prevSceneId );
        }

        public void Setup( GachaType gachaType, bool disableInAnimation, int prevSceneId )
        {
            int gachaId = this.InitialGachaId;
            // The index is into the full product list, not viewList; with no product of that type
            // the current InitialGachaId is kept.
            int index = GetGachaIndexFromGachaType( gachaType );
            if( index >= 0 )
            {
                gachaId = GachaAllProducts[index].GachaId;
            }
            SetupBase( gachaId, disableInAnimation, prevSceneId );
        }

        public void Setup( int gachaId, bool disableInAnimation, int prevSceneId )
        {
            var gachaProduct = MachikoroClient.ViewModel.GetGachaProduct( gachaId );
            // An id not found among the client's products passes through unchanged. Example with a
            // range of 100: a Parking3 id 207 becomes 7, the Parking1 id that appears in the list.
            // Parking1 ids are kept as given.
            if( gachaProduct != null && gachaProduct.GachaType.IsParkingGacha() )
            {
                // 駐車場ガチャを基準IDで指定しようとしている場合に、基準IDに置き換える
                if( gachaProduct.GachaType == GachaType.Parking2 )
                {
                    gachaId = gachaProduct.GachaId - MachikoroClient.GameConfig.ShopParkingGachaGroupRangeNum;
                }
                else if( gachaProduct.GachaType == GachaType.Parking3 )
                {
                    gachaId = gachaProduct.GachaId - MachikoroClient.GameConfig.ShopParkingGachaGroupRangeNum * 2;
                }
            }
            SetupBase( gachaId, disableInAnimation, prevSceneId );
        }

        void SetupBase( int gachaId, bool disableInAnimation, int prevSceneId )
        {
            // Looked up in the full product list; an id not found gives None.
            InitialGachaType = GetGachaTypeFromGachaId( gachaId );
            InitialGachaId = gachaId;

            // チュートリアルガチャ
            TutorialGachaId = 0;
            var progress = TutorialManager.Instance.CurrentProgress;
            // Only Gacha1 and CharaGacha1 set a tutorial gacha; any other progress leaves
            // TutorialGachaId at 0.
            switch( progress )
            {
                case TutorialProgress.Gacha1:
                    TutorialGachaId = 1;
                    TutorialReturnPoint = HomeSceneStartPoint.Home;
                    break;
                case TutorialProgress.CharaGacha1:
                    TutorialGachaId = 2;
                    TutorialReturnPoint = HomeSceneStartPoint.Home;
                    break;
            }
            DisableInAnimation = disableInAnimation;
            PrevSceneId = prevSceneId;
            IsBackButtonEnabled = true;
            IsHomeButtonEnabled = true;
            // Back is always enabled, while Home stays enabled only when coming from scene 11 or
            // 29.
            if( PrevSceneId != 11 && PrevSceneId != 29 )
            {
                // グローバルメニューから遷移してきたときのホームボタンには戻れるようにしておく
                IsHomeButtonEnabled = false;
            }
        }

        public bool ChangeSelectGacha(int gachaId)
        {
            List<Machikoro.GachaProductViewModel> gachaProductList = this.GachaProductList;
            // Searches viewList, so a gacha hidden by UpdateGachaProductList cannot be selected by
            // id.
            int listIndex = gachaProductList.FindIndex((Machikoro.GachaProductViewModel item)=> {
                return (item.GachaId == gachaId);
            });
            if (listIndex >= 0)
            {
                ChangeSelectGachaFromIndex(listIndex);
                return true;
            }
            else if (gachaId < 0)
            {
                // LEGENDガチャ(GachaID:-1)のように存在しなくても遷移する場合があるため、デフォルトと同じ場所を特殊状態として扱う
                ChangeSelectGachaFromIndex(0);
                return true;
            }
            // A non-negative id not in the list returns false and leaves the selection unchanged.
            return false;
        }

        public void ChangeSelectGachaFromIndex(int gachaIndex)
        {
            if( gachaIndex < 0 )
            {
                return;
            }
            List<Machikoro.GachaProductViewModel> gachaProductList = this.GachaProductList;

            // An index past the end keeps the previous selection, which may still be null; the
            // block below then works from that previous product.
            if ( 0 <= gachaIndex && gachaIndex < gachaProductList.Count)
            {
                this.SelectGachaProduct = gachaProductList[gachaIndex];
            }
            else
            {
                // LEGENDガチャ(GachaID:-1)のように存在しなくても遷移する場合があるため、デフォルトと同じ場所を特殊状態として扱う
            }

            if( this.SelectGachaProduct != null )
            {
                this.InitialGachaId = this.SelectGachaProduct.GachaId;
                this.InitialGachaType = this.SelectGachaProduct.GachaType;

                this.MaxGachaDrawableCount = this.SelectGachaProduct.MaxDrawNum;
                // For a variable draw count the cap drops to what the player can afford. Example:
                // MaxDrawNum 10, price 300 Diamond and 1000 diamonds give 1000 / 300 = 3, so the
                // cap becomes 3; with 200 diamonds it becomes 0. Other price types, or a price of
                // 0, keep MaxDrawNum.
                if( ! this.SelectGachaProduct.GachaPattern.IsMultiDrawCountFixed() )
                {
                    // Local value with the same name as the property, starting at MaxDrawNum.
                    int MaxGachaDrawableCount = this.MaxGachaDrawableCount;
                    PlayerInfoViewModel player = MachikoroClient.ViewModel.PlayerInfo;
                    switch( this.SelectGachaProduct.Price.Type )
                    {
                        case ItemType.Gold:
                            if( this.SelectGachaProduct.Price.Num > 0 )
                            {
                                MaxGachaDrawableCount = player.Gold / this.SelectGachaProduct.Price.Num;
                            }
                            break;
                        case ItemType.Diamond:
                            if( this.SelectGachaProduct.Price.Num > 0 )
                            {
                                MaxGachaDrawableCount = player.Diamond / this.SelectGachaProduct.Price.Num;
                            }
                            break;
                    }
                    this.MaxGachaDrawableCount = System.Math.Min( MaxGachaDrawableCount, this.MaxGachaDrawableCount );
                }
            }
        }

        private int GetGachaIndexFromGachaType( GachaType gachaType )
        {
            // Returns the index of the first product of that type in GachaAllProducts, or -1 if
            // there is none.
            if( this.GachaProductList == null )
            {
                return -1;
            }
            for( int i = 0; i < this.GachaAllProducts.Count; ++i )
            {
                if( this.GachaAllProducts[ i ].GachaType == gachaType )
                {
                    return i;
                }
            }
            return -1;
        }

        private GachaType GetGachaTypeFromGachaId( int gachaId )
        {
            // The first matching id wins; a null list or an id not found gives None.
            if( this.GachaAllProducts == null )
            {
                return GachaType.None;
            }
            for( int i = 0; i < this.GachaAllProducts.Count; ++i )
            {
                if( this.GachaAllProducts[ i ].GachaId == gachaId )
                {
                    return this.GachaAllProducts[ i ].GachaType;
                }
            }
            return GachaType.None;
        }
    }
}
