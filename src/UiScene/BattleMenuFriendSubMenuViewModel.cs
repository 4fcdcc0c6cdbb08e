/*
 * Carries the button picked in the friend submenu. Setup resets it to None before each use.
 */
using UI;

namespace UiScene
{
	public class BattleMenuFriendSubMenuViewModel : UiSceneViewModel
	{
		public EButtonID PressedButtonId { get; set; }

		public BattleMenuFriendSubMenuViewModel()
			: base()
		{
		}

		public void Setup()
		{
			this.PressedButtonId = EButtonID.None;
		}
	}
}
