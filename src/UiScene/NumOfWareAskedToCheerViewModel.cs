/*
 * Fills the shared notification model with the player's cheered count, a diamond reward of
 * CheeredDiamond and the supported-reward message key, then runs the base Setup.
 */
using Machikoro;
using UI;
using UiScene;

namespace UiScene
{
    /// <summary>ビューモデルクラス</summary>
	public class NumOfWareAskedToCheerViewModel : StatusNotificationAfterLoginViewModel
	{
        public override void Setup ()
		{
            this.SetCount(Machikoro.MachikoroClient.ViewModel.PlayerInfo.CheeredCount);
            this.SetRewardItem(Machikoro.ItemType.Diamond, 00, Machikoro.MachikoroClient.ViewModel.PlayerInfo.CheeredDiamond);
            this.SetMessageKey("SupportedRewardMessage");

            base.Setup ();
        }
    }
}
