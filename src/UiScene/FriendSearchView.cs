/*
 * Runs a friend search screen where the user picks a search by numeric id or by name, sends the
 * matching web request, and on success opens the friend menu scene in search-result mode. A small
 * state machine in currentState drives Tick. FadeIn sets Main, the Kick methods move to an API
 * state once a request starts, and Tick then checks the shared WebApi result, going to End on
 * success or to the error state otherwise. Buttons are disabled while a request is out and enabled
 * again after success or once the error pop-up closes. The search kind is read and written through
 * the view model, not kept in a field.
 */
using UnityEngine;

namespace UiScene
{
	public class FriendSearchView : HomeMenuWithBgViewBase
	{
		public enum SearchKind
		{
			Id,
			Name,
		}

		private FriendSearchViewModel viewModel;
		private UI.FriendSearchMenuRoot friendSearchMenu;

		/// <summary>
		/// Both the display update and the Search button branch read this value, so changing it
		/// through ChangeSearchKind keeps the menu and the request type in step.
		/// </summary>
		private SearchKind currentSearchKind
		{
			get{ return viewModel.SearchKind; }
			set{ viewModel.SearchKind = value; }
		}
		

		/// <summary>
		/// None lasts until FadeIn finishes and End follows the hand-off. Tick does nothing in
		/// Main, None or End. OnButtonClicked handles scene buttons only in Main.
		/// </summary>
		private enum State
		{
			None,
			Main,
			ApiSearchId,
			ApiSearchName,
			CommonErrer,
			End
		}
		private State currentState;

		protected override bool Init(bool isFirstFrame)
		{
			SetDisableBottombutton( false );

			viewModel = GetViewModel<FriendSearchViewModel>();

			friendSearchMenu = UIManager.Instance.GetHomeMenuUi().FriendSearchMenu;
			currentState = State.None;

			// Text is cleared only when IsBacked is false, so a return through back keeps whatever
			// was typed before.
			if ( !IsBacked )
			{
				friendSearchMenu.ResetInputFieldText();
			}

			return true;
		}

		protected override bool FadeIn (bool isFirstFrame)
		{
			PrevSceneId = (int)UiSceneId.HomeMenuMain;
			friendSearchMenu.ShowMenu();
			friendSearchMenu.UpdateDisp( currentSearchKind );
			friendSearchMenu.StartAnimation();

			var globalUi = UIManager.Instance.GetGlobalMenuUi();
			if(globalUi != null)
			{
				globalUi.HeaderMenuRoot.ShowMenu(false);
				globalUi.PlayerStatus.SetVisiblePlayerIcon(false);
			}
			var commonUi = UIManager.Instance.GetCommonMenuUi();
			if(commonUi != null)
			{
				commonUi.TitleMenuRoot.SetTitle( ResourceManager.CommonTextTable.GetText("FriendTitleSearch") );
				commonUi.TitleMenuRoot.ShowMenu(false,false);
			}

			if (Machikoro.TutorialManager.Instance.ShowsHelp(Machikoro.HelpFlags.TeamFriendSearch))
			{
				Machikoro.TutorialManager.Instance.ShowHelp("SceneTips_Team_Friend_Search", Machikoro.HelpFlags.TeamFriendSearch);
			}

			// Until this line runs, currentState is None and the search buttons are ignored.
			currentState = State.Main;

			HideTown();
			return true;
		}
		
		protected override void OnTopSceneChanged(bool isTopScene)
		{
			if (isTopScene)
			{
				var globalUi = UIManager.Instance.GetGlobalMenuUi();
				if(globalUi != null)
				{
					globalUi.HeaderMenuRoot.ShowMenu(false);
				}
			}
		}

		protected override void Tick (bool isFirstFrame)
		{
			// Returns before base.Tick as well, so state handling pauses while another scene is on
			// top.
			if ( !IsTopScene ){ return; }

			base.Tick (isFirstFrame);

			switch(currentState)
			{
				case State.ApiSearchId:
					OnStateApiSearchId();
					break;

				case State.ApiSearchName:
					OnStateApiSearchName();
					break;

				case State.CommonErrer:
					OnStateCommonError();
					break;
			}
		}



		private void OnStateApiSearchId()
		{
			// Anything other than a succeeded PlayerSearchSid (a different request type, or one
			// not marked succeeded) sends the view to the error state.
			var api = WebApi.WebApiManager.WebApi as WebApi.PlayerSearchSid;
			if (api != null && api.IsSucceeded)
			{
				OnEndSearchIdApi();
				friendSearchMenu.SetAllButtonInterracterble( true ); 
			}
			else
			{
				currentState = State.CommonErrer;
			}
		}

		private void OnStateApiSearchName()
		{
			var api = WebApi.WebApiManager.WebApi as WebApi.PlayerSearchName;
			if (api != null && api.IsSucceeded)
			{
				OnEndSearchNameApi();
				friendSearchMenu.SetAllButtonInterracterble( true ); 
			}
			else
			{
				currentState = State.CommonErrer;
			}
		}
		
		private void OnStateCommonError()
		{
			// Stays in the error state on each Tick until the normal pop-up has closed, then
			// enables the buttons and returns to Main.
			if ( UIManager.Instance.IsShowingPopUpWindow(UI.PopUpWindowType.Normal) ){ return; }
			
			friendSearchMenu.SetAllButtonInterracterble( true ); 
			currentState = State.Main; 
		}


		
		protected override bool FadeOut (bool isFirstFrame)
		{
			// The first frame starts the close animation, hides the header and title, and shows
			// the town. Later frames return false until the menu animation stops.
			if (isFirstFrame)
			{
				friendSearchMenu.CloseAnimation();

				var globalUi = UIManager.Instance.GetGlobalMenuUi();
				if(globalUi != null)
				{
					globalUi.HeaderMenuRoot.HideMenu();
				}
				var commonUi = UIManager.Instance.GetCommonMenuUi();
				if(commonUi != null)
				{
					commonUi.TitleMenuRoot.HideMenu(false);
				}
				ShowTown();
				return false;
			}
			else if ( friendSearchMenu.IsPlayingAnimation() )
			{
				return false;
			}
			return true;
		}

		public override void Uninit()
		{
			if (friendSearchMenu != null)
			{
				friendSearchMenu.HideMenu();
			}

			var globalUi = UIManager.Instance.GetGlobalMenuUi();
			if(globalUi != null)
			{
				globalUi.HeaderMenuRoot.HideMenu();
			}

			var commonUi = UIManager.Instance.GetCommonMenuUi();
			if(commonUi != null)
			{
				// Passes true here, where FadeOut passes false, so the title is hidden differently
				// when the scene is torn down.
				commonUi.TitleMenuRoot.HideMenu(true);
			}
		}


		public override bool OnButtonClicked (UI.ButtonBase buttonPressed)
		{
			// The base class sees every click first; a click it handles never reaches the search
			// buttons.
			if (base.OnButtonClicked (buttonPressed)){ return true; }
			
			if ( currentState != State.Main ){ return false; }


			switch( buttonPressed.ButtonID ) 
			{
				case UI.EButtonID.Friend_Search_Search:
					AudioManager.PlaySystemSound( 3 );
					if( currentSearchKind == SearchKind.Id )
					{
						KickSearchIdApi();
					}
					else if( currentSearchKind == SearchKind.Name )
					{
						KickSearchNameApi();
					}
					return true;

				case UI.EButtonID.Friend_Search_Name:
					AudioManager.PlaySystemSound( 3 );
					ChangeSearchKind( SearchKind.Name );
					return true;
						
				case UI.EButtonID.Friend_Search_Id:
					AudioManager.PlaySystemSound( 3 );
					ChangeSearchKind( SearchKind.Id );
					return true;
					
				default:
					return false;
			}
		}

		private void ChangeSearchKind( SearchKind kind )
		{
			// Picking the kind already active is a no-op, so the input text is kept. Picking the
			// other kind redraws the menu and clears the input.
			if ( currentSearchKind == kind ) { return; }
			currentSearchKind = kind;
			friendSearchMenu.UpdateDisp( currentSearchKind );
			friendSearchMenu.ResetInputFieldText();
		}
		
		/// <summary>
		/// Held buttons are never handled by this view.
		/// </summary>
		public override bool OnButtonHeld (UI.ButtonBase buttonPressed)
		{
			return false;
		}

		public override bool OnBack ()
		{
			// The close animation starts before the base back handling runs; OnHome below does the
			// same.
			friendSearchMenu.CloseAnimation();
			return base.OnBack ();
		}

		public override bool OnHome ()
		{
			friendSearchMenu.CloseAnimation();
			return base.OnHome ();
		}



		private void KickSearchIdApi()
		{
			var inputString = friendSearchMenu.GetInputFieldText();
			ulong inputId;
			// Empty, non-numeric or negative text, or a value above ulong's maximum, returns
			// without a request and leaves the buttons as they were. For example, "12a" is
			// rejected and "0042" is sent as 42.
			if ( !ulong.TryParse( inputString, out inputId ) )
			{
				return;
			}
			
			var webApi = new WebApi.PlayerSearchSid( inputId );
			// Buttons are disabled before the call; if ExecWebApi returns false the state stays
			// Main and the buttons are enabled again here.
			friendSearchMenu.SetAllButtonInterracterble( false ); 
			if (ExecWebApi (webApi))
			{
				currentState = State.ApiSearchId;
			}
			else
			{
				friendSearchMenu.SetAllButtonInterracterble( true );
			}
		}
		
		private void OnEndSearchIdApi()
		{
			// The friend menu's view model is set to SearchResult before the scene change, so that
			// scene opens on the result list. End stops Tick from dispatching again.
			var model = GetViewModel<FriendMenuViewModel>( (int)UiSceneId.FriendMenuMain );
			model.Setup( FriendMenuView.ListState.SearchResult );
			ChangeNextScene( (int)UiSceneId.FriendMenuMain, false );
			currentState = State.End;
		}
	

		private void KickSearchNameApi()
		{
			// The name is sent exactly as typed, with no check for empty text.
			var inputString = friendSearchMenu.GetInputFieldText();
			
			var webApi = new WebApi.PlayerSearchName( inputString );
			friendSearchMenu.SetAllButtonInterracterble( false ); 
			if (ExecWebApi (webApi))
			{
				currentState = State.ApiSearchName;
			}
			else
			{
				friendSearchMenu.SetAllButtonInterracterble( true );
			}
		}
		
		private void OnEndSearchNameApi()
		{
			var model = GetViewModel<FriendMenuViewModel>( (int)UiSceneId.FriendMenuMain );
			model.Setup( FriendMenuView.ListState.SearchResult );
			ChangeNextScene( (int)UiSceneId.FriendMenuMain, false );
			currentState = State.End;
		}
	}
}
