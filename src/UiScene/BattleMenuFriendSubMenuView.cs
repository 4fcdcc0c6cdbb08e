/*
 * Runs a friend battle submenu. On its first fade-in frame it shows the battle menu's friend
 * panel. A click on invite or join stores that button in the view model and ends the scene, so the
 * code that reads the view model can act on the choice. FadeIn and FadeOut each take two calls:
 * the first shows or hides the panel, and the next reports done.
 */
using UI;

namespace UiScene
{
	public class BattleMenuFriendSubMenuView : AppUiSceneView
	{
		private BattleMenuFriendSubMenuViewModel viewModel;

		private BattleMenuUi battleMenu;
		
		public BattleMenuFriendSubMenuView()
			: base()
		{
		}

		protected override bool Init(bool isFirstFrame)
		{
			if (isFirstFrame) {
				viewModel = this.GetViewModel<BattleMenuFriendSubMenuViewModel>();
				battleMenu = UIManager.Instance.GetBattleMenuUi();
			}
			return true;
		}

		protected override bool FadeIn(bool isFirstFrame)
		{
			if (isFirstFrame) {
				this.battleMenu.FriendSub.Show();
			}
			return (!isFirstFrame);
		}

		protected override void OnTopSceneChanged(bool isTopScene)
		{
		}

		protected override void Tick(bool isFirstFrame)
		{
		}
		
		protected override bool FadeOut(bool isFirstFrame)
		{
			if (isFirstFrame) {
				this.battleMenu.FriendSub.Hide();
				return false;
			}
			return true;
		}

		public override void Uninit()
		{
			if (this.battleMenu.FriendSub != null) {
				this.battleMenu.FriendSub.Hide();
			}
		}

		public override bool OnButtonClicked(ButtonBase buttonPressed)
		{
			// The base handler gets first claim on every click. Only unclaimed invite and join
			// buttons end the scene here.
			if (base.OnButtonClicked(buttonPressed)) {
				return true;
			}

			switch (buttonPressed.ButtonID) {
			case EButtonID.BattleMenuRoomInvite:
			case EButtonID.BattleMenuFriendRoomJoin:
				viewModel.PressedButtonId = buttonPressed.ButtonID;
				End();
				return true;
			}
			return false;
		}
		public override bool OnButtonHeld(ButtonBase buttonPressed)
		{
			return false;
		}
	}
}
