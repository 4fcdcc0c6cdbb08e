/*
 * Takes a snapshot of whether the passport is active and when it ends, from player info. Setup and
 * PassportLimitReload refresh that snapshot. GetTimeLimitLongText formats the stored end time, so
 * it reflects the last reload.
 */
namespace UiScene
{
    public class ShopMenuPassportStatusViewModel : UiSceneViewModel
    {
        public ShopMenuPassportStatusViewModel()
        {
        }

        public bool IsPassportActive { get; private set; }
        public long EndPassportTime { get; private set; }

        public void Setup()
        {
            this.PassportLimitReload();
        }

        public void PassportLimitReload()
        {
            this.IsPassportActive = Machikoro.MachikoroClient.ViewModel.PlayerInfo.IsPassportActive;
            this.EndPassportTime = Machikoro.MachikoroClient.ViewModel.PlayerInfo.PassportEndAt;
        }

        public string GetTimeLimitLongText()
        {
            return Machikoro.MachikoroClient.GetTimePassportLimitString(this.EndPassportTime);
        }
    }
}
