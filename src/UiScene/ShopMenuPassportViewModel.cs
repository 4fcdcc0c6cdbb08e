/*
 * Passport shop view model. Setup runs the shared shop setup for the passport type and caches
 * whether a passport is active and when it ends. The label texts and the remaining-day flag are
 * rebuilt from that cache on every read, so UpdateTimeLimit must run to pick up a new purchase.
 */
namespace UiScene
{
	public class ShopMenuPassportViewModel : ShopMenuViewModel
	{
        private const int ViewLimitDay = 3;

		/************************************************************************//**
		* @brief コンストラクタ
		****************************************************************************/
		public ShopMenuPassportViewModel()
        {
        }

        public string ExpirationDateText
        {
            get
            {
                // Without an active passport, a fixed text replaces the formatted expiry date.
                return this.HasPassport ? ResourceManager.CommonTextTable.GetFormatText("ShopPassportTimeLimit", this.GetTimeLimitLongText())
                                        : ResourceManager.CommonTextTable.GetText("ShopHaveNotPassport");
            }
        }

        public string ReainingDayText
        {
            get 
            { 
                return ResourceManager.CommonTextTable.GetFormatText("ShopPassportTimeLimitDay", this.GetOverTheFinalDay());
            }
        }

        public bool HasPassport { get; private set; }

        public bool IsViewOverTheFinalDay
        {
            // Example: 3 days left shows the remaining-days label and 4 days does not. Without a
            // passport the label is always hidden.
            get { return this.HasPassport && this.GetOverTheFinalDay() <= ViewLimitDay; }
        }

        public long EndPassportTime { get; private set; }
        
        public override void Setup(int prevSceneId)
        {
			this.Setup(prevSceneId, Machikoro.ShopType.Passport, Machikoro.ShopType.Passport);
            this.UpdateTimeLimit();
        }

        public void UpdateTimeLimit()
        {
            this.HasPassport = Machikoro.MachikoroClient.ViewModel.PlayerInfo.IsPassportActive;
            this.EndPassportTime = Machikoro.MachikoroClient.ViewModel.PlayerInfo.PassportEndAt;
        }

        public string GetTimeLimitLongText()
        {
            return Machikoro.MachikoroClient.GetTimePassportLimitString(this.EndPassportTime);
        }

        public int GetOverTheFinalDay()
        {
            if (this.HasPassport)
            {
                return Machikoro.MachikoroClient.GetLastUpdateTimeDayNum(this.EndPassportTime);
            }
            // No active passport counts as 0 days.
            return 0;
        }
    }
}
