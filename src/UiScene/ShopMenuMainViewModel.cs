/*
 * Supplies the shop top menu's labels and flags from the client's player info and shop product
 * lists. Setup fills everything once, and the view calls the Update methods again to refresh them.
 * The event banner text rotates through recommended, unsold item-set products using lastIndex. A
 * shop type counts as on sale when any of its products has a recommendation and is not sold out.
 */
namespace UiScene
{
	public class ShopMenuMainViewModel : UiSceneViewModel
	{
        /// <summary>
        /// Remaining-day count at or below which the passport days label is shown.
        /// </summary>
        private const int ViewLimitDay = 3;
        /// <summary>
        /// Index of the last event product shown; -1 makes the next search start at index 0.
        /// </summary>
        private int lastIndex = -1;

		/************************************************************************//**
		* @brief コンストラクタ
		****************************************************************************/
		public ShopMenuMainViewModel()
		{
		}

        public bool IsEventLimit { get; private set; }
        public string EventLimitText { get; private set; }

        public bool IsPassportLimit { get; private set; }

        public string PassportLimitText { get; private set; }

        public bool IsPassportLimitDays
        {
            // Example: a passport with 2 days left gives true and 5 days gives false. Without a
            // passport the result is false, even though the day count is then 0.
            get { return this.HasPassport && this.GetPassportOverTheFinalDay() <= ViewLimitDay; }
        }
        public string PassportLimitDaysText { get; private set; }

        public bool HasPassport
        {
            get { return Machikoro.MachikoroClient.ViewModel.PlayerInfo.IsPassportActive; }
        }

        public long EndPassportTime
        {
            get { return Machikoro.MachikoroClient.ViewModel.PlayerInfo.PassportEndAt; }
        }

        public bool IsDiamondSale { get; private set; }
        public bool IsGoldSale { get; private set; }
        public bool IsStaminaSale { get; private set; }
        public bool IsHeartSale { get; private set; }

        public bool HasEventProduct { get; private set; }

        public bool HasPassportProduct { get; private set; }

        public bool HasDiamondProduct { get; private set; }



        public void Setup()
        {
            UpdateEventLimit();
            UpdatePassportLimt();
            UpdatePassportLimitDays();
            UpdateSaleStamp();
            // The event and diamond product flags are read directly from the client, while the
            // passport flag is set inside UpdatePassportLimt above.
            this.HasEventProduct = Machikoro.MachikoroClient.IsEnableBuyItemSet();
            this.HasDiamondProduct = Machikoro.MachikoroClient.IsEnableBuyDiamond();
        }

        public void UpdateEventLimit(bool reset = false)
        {
            if (reset)
            {
                this.lastIndex = -1;
            }

            // reset only changes where the text rotation starts; the limit flag is recomputed the
            // same way on every call.
            this.IsEventLimit = IsCheckEventLimit();
            this.EventLimitText = GetCheckEventLimitText();
        }

        private bool IsCheckEventLimit()
        {
            return HasCheckRecommendation(Machikoro.ShopType.ItemSet);
        }

        private string GetCheckEventLimitText()
        {
            var products = Machikoro.MachikoroClient.ViewModel.GetShopProducts(Machikoro.ShopType.ItemSet);
            if (products == null) return string.Empty;
            for (var i = 0; i < products.Count; i++)
            {
                // The search starts just after the last shown product and wraps around: with
                // lastIndex 1 and 4 products the order is 2, 3, 0, 1. A null list gives an empty
                // string. A list with no qualifying product gives null and leaves lastIndex
                // unchanged.
                var index = (i + (this.lastIndex + 1)) % products.Count;
                if (products[index].Recommendation != null
                    && products[index].Recommendation != string.Empty
                    && !products[index].IsSoldOut)
                    {
                        this.lastIndex = index;
                        return products[index].Recommendation;
                    }
            }
            return null;
        }

        public void UpdatePassportLimt()
        {
            // The passport button flag and the limit flag are the same value. The text depends
            // only on whether a passport is active.
            this.HasPassportProduct = Machikoro.MachikoroClient.IsEnableBuyPassport();
            this.IsPassportLimit = this.HasPassportProduct;
            if (this.HasPassport)
            {
                PassportLimitText = ResourceManager.CommonTextTable.GetFormatText("ShopPassportTimeLimit_3"
                        , Machikoro.MachikoroClient.GetTimePassportLimitString(this.EndPassportTime));
            }
            else
            {
                PassportLimitText = ResourceManager.CommonTextTable.GetText("ShopHaveNotPassport");
            }
        }

        public void UpdatePassportLimitDays()
        {
            this.PassportLimitDaysText = ResourceManager.CommonTextTable.GetFormatText(
                        "ShopPassportTimeLimitDay", this.GetPassportOverTheFinalDay());
        }

        public int GetPassportOverTheFinalDay()
        {
            if (this.HasPassport)
            {
                // The day count comes from the client helper applied to the stored end time; 0 is
                // returned when no passport is active.
                return Machikoro.MachikoroClient.GetLastUpdateTimeDayNum(this.EndPassportTime);
            }
            return 0;
        }

        public void UpdateSaleStamp()
        {
            this.IsDiamondSale = IsCheckDiamondSale();
            this.IsGoldSale = IsCheckGoldSale();
            this.IsStaminaSale = IsCheckStaminaSale();
            this.IsHeartSale = IsCheckHeartSale();
        }

        private bool IsCheckDiamondSale()
        {
            return HasCheckRecommendation(Machikoro.ShopType.Diamond);
        }

        private bool IsCheckGoldSale()
        {
            return HasCheckRecommendation(Machikoro.ShopType.Gold);
        }

        private bool IsCheckStaminaSale()
        {
            return HasCheckRecommendation(Machikoro.ShopType.Stamina);
        }

        private bool IsCheckHeartSale()
        {
            return HasCheckRecommendation(Machikoro.ShopType.Heart);
        }

        private bool HasCheckRecommendation(Machikoro.ShopType type)
        {
            // A null product list counts as no sale, and the first qualifying product ends the
            // search.
            var products = Machikoro.MachikoroClient.ViewModel.GetShopProducts(type);
            if (products == null) return false;
            for (var i = 0; i < products.Count; i++)
            {
                if (products[i].Recommendation != null
                    && products[i].Recommendation != string.Empty
                    && !products[i].IsSoldOut)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
