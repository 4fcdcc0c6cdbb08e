/*
 * Fills the shared notification model with the player's help count, a gold reward of HelpGold and
 * its message key, then runs the base Setup.
 */
namespace UiScene
{
    /// <summary>ビューモデルクラス</summary>
	public class NumOfSelectedAsHelpMenuViewModel : StatusNotificationAfterLoginViewModel
	{
		public override void Setup ()
		{
            this.SetCount(Machikoro.MachikoroClient.ViewModel.PlayerInfo.HelpCount);
            this.SetRewardItem(Machikoro.ItemType.Gold, 00, Machikoro.MachikoroClient.ViewModel.PlayerInfo.HelpGold);
            this.SetMessageKey("SelectedHelpRewardMessage");

            base.Setup ();
        }
    }
}
