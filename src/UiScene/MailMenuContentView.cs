/*
 * Shows one mail's body. MailMenuContentViewModel holds the text given to Setup, and the view puts
 * it into the home menu's mail contents panel during FadeIn. FadeIn also hides the header menu and
 * player icon. The Ok button ends the scene, and FadeOut hides the panel and refreshes player
 * status.
 */
using DeNA.Anjin.Utilities;
using Machikoro;
using UI;

namespace UiScene
{
	public class MailMenuContentViewModel : UiSceneViewModel
	{
		public string Body { get; private set; }

		public void Setup( string body )
		{
			Body = body;
		}
	}

	public class MailMenuContentView : HomeMenuWithBgViewBase
	{
		MailMenuContentViewModel viewModel;

		enum State
		{
			None,
		}

		HomeMenuUi homeMenu;
		State currentState;

		protected override bool Init( bool isFirstFrame )
		{
			viewModel = GetViewModel<MailMenuContentViewModel>();
			homeMenu = UIManager.Instance.GetHomeMenuUi();
			return true;
		}
		protected override bool FadeIn( bool isFirstFrame )
		{
			// Set on each fade-in, so this scene always records the mail list scene as the one
			// before it.
			PrevSceneId = (int)UiSceneId.MailMenuMain;
			homeMenu.MailContentsRoot.ShowMenu();
			homeMenu.MailContentsRoot.SetInfo( viewModel.Body );

			var gmu = UIManager.Instance.GetGlobalMenuUi();
			if ( gmu != null )
			{
				gmu.HeaderMenuRoot.HideMenu();
				gmu.PlayerStatus.SetVisiblePlayerIcon( false );
			}
			currentState = State.None;

			return true;
		}
		protected override void OnTopSceneChanged( bool isTopScene )
		{
		}
		/// <summary>
		/// State has only None, so Tick does nothing each frame.
		/// </summary>
		protected override void Tick( bool isFirstFrame )
		{
			switch( currentState )
			{
			case State.None:
				break;
			}
		}
		/// <summary>
		/// Takes two frames: the first hides the panel and asks for a player status refresh, and
		/// the next reports completion.
		/// </summary>
		protected override bool FadeOut( bool isFirstFrame )
		{
			if( isFirstFrame )
			{
				homeMenu.MailContentsRoot.HideMenu();
				MachikoroClient.Instance.RefreshPlayerStatus();
				return false;
			}
			return true;
		}
		public override void Uninit()
		{
			if( homeMenu.MailContentsRoot != null )
			{
				homeMenu.MailContentsRoot.HideMenu();
			}
			var gmu = UIManager.Instance.GetGlobalMenuUi();
			if ( gmu != null )
			{
				gmu.HeaderMenuRoot.HideMenu();
			}
		}
		public override bool OnButtonClicked( ButtonBase buttonPressed )
		{
			// The base class gets the click first; if it handles it, Ok is never checked here.
			if( base.OnButtonClicked( buttonPressed ) ) return true;

			switch( buttonPressed.ButtonID )
			{
			case EButtonID.Common_Window_Ok:
				AudioManager.PlaySystemSound( 4, 1f, false );
				End();
				break;
			}
			return false;
		}
		public override bool OnButtonHeld( ButtonBase buttonPressed )
		{
			return false;
		}
	}
}
