/*
 * Shows the home menu's avatar window for the avatar held in this scene's view model, and hides it
 * again. Init caches the view model and home menu. FadeIn builds a display record from the
 * avatar's id, its name and the image id from the card database, then opens the window. The back
 * button plays a sound, hides the window and calls OnBack, and Uninit hides the window again if
 * the scene ends some other way.
 */
using Machikoro;
using UI;

namespace UiScene
{
	public class AvatarWindowView : AppUiSceneView
	{
		private enum State
		{
			Start,
			Normal
		}

		private UiSceneAvatarWindowViewModel viewModel;

		private AvatarWindow avatarWindow;

		private HomeMenuUi homeMenu;

		private State currentState;

		public AvatarWindowView()
			: base()
		{

		}

		protected override bool Init(bool isFirstFrame)
		{
			this.viewModel = GetViewModel<UiSceneAvatarWindowViewModel>();
			this.homeMenu = UIManager.Instance.GetHomeMenuUi();
			this.avatarWindow = UIManager.Instance.GetHomeMenuUi().AvatarWindow;
			return true;
		}
		protected override bool FadeIn(bool isFirstFrame)
		{
			// If the home menu has no avatar window, FadeIn still finishes at once, with nothing
			// shown.
			if (this.avatarWindow != null) {
				var avatar = viewModel.avatar;
				var data = new LocalAvatarData();
				data.avatarCardId = avatar.Id;
				data.avatarImageId = ResourceManager.CardDatabase.GetAvatarId(avatar.Id);
				data.name = avatar.Name;
				avatarWindow.ShowMenu(true, data);
			}
			return true;
		}
		protected override void OnTopSceneChanged(bool isTopScene)
		{
		}
		protected override void Tick(bool isFirstFrame)
		{
		}
		protected override bool FadeOut(bool isFirstFrame)
		{
			return true;
		}
		public override void Uninit()
		{
			if (this.homeMenu != null && homeMenu.AvatarWindow != null) {
				homeMenu.AvatarWindow.HideMenu();
			}
		}
		public override bool OnButtonClicked(ButtonBase buttonPressed)
		{
			switch (buttonPressed.ButtonID) {
			case EButtonID.Common_Back:
				AudioManager.PlaySystemSound((int)Sound.SeId.SE_03, 1.0f);
				homeMenu.AvatarWindow.HideMenu();
				OnBack();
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
