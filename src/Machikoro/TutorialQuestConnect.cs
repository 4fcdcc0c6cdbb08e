/*
 * Drives the quest-screen tutorial as a per-frame state machine. Init picks an entry state from
 * TutorialManager's current progress (Tutorial002, 003, 004, otherwise the home-return part) and
 * runs one Tick at once. Each Exec method waits for a condition, such as talk finished, quest info
 * visible, battle menu left, battle result ready or home scene reached, then updates the talk
 * window and the button navigation arrows and sets the next state. Parts 2 to 4 go through
 * Complete to End without a server call; the home-return part posts TutorialCompleted and waits
 * for success before End.
 */
using UnityEngine;

namespace Machikoro
{
	public class TutorialQuestConnect : TutorialBase
	{
		public enum State
		{
			Start,

			Tutorial2,
			Tutorial2_Button,

			Tutorial2_Start,
			Tutorial2_Start_Button,
			
			Tutorial3_Prep,
			Tutorial3,
			Tutorial3_Button,

			Tutorial3_Start,
			Tutorial3_Start_Button,
			
			Tutorial3_WaitEnd,
			Tutorial3_Post_Battle,

			Tutorial4_Prep,
			Tutorial4,
			Tutorial4_Button,

			Tutorial4_Start,
			Tutorial4_Start_Button,
			
			Tutorial4_WaitEnd,
			Tutorial4_Post_Battle,

			HomeReturn_Prep,
			HomeReturn,
			HomeReturn_Button,
			HomeMessage,

			PostApi,
			WaitApi,

			Complete,
			End,
		}

		/// <summary>
		/// Current step, which Tick dispatches on; Init overwrites this Start default from the
		/// tutorial progress.
		/// </summary>
		private State						currentState	= State.Start;
		private UI.TalkMessageWindowRoot	tutorialMsg		= null;
		private TextTable					textTable		= null;
		private float						waitTimer		= 0;
		/// <summary>
		/// Top UI scene id saved in ExecPostApi; ExecWaitApi does nothing until the top scene is
		/// back to this id.
		/// </summary>
		private int							currentTopUISceneId;

		/// <summary>
		/// Read-only view of the current step for code outside this class.
		/// </summary>
		public State CurrentState
		{
			get
			{
				return currentState;
			}
		}

		/// <summary>
		/// True once the talk window has finished its current talk; most steps wait on this before
		/// moving on. tutorialMsg must be set, since it is used without a check.
		/// </summary>
		public bool CanProceed()
		{
			return ( !tutorialMsg.IsPlaying() );
		}

		public void HideWindow()
		{
			tutorialMsg.HideMenu();
		}

		/// <summary>
		/// Hides the navigation arrows by passing false with EButtonID.None; steps call this before
		/// pointing at a new button so earlier arrows are removed.
		/// </summary>
		public void ClearNaviagtion()
		{
			UI.ButtonBase.ShowNavigationForButton( false, UI.EButtonID.None, UI.ButtonBase.ENavigationType.Bottom, true );
		}

		#region Tutorial things
		// Initialize.
		protected override bool Init()
		{
			tutorialMsg = UIManager.Instance.GetGlobalMenuUi().TalkMessageWindowRoot;
			
			if ( tutorialMsg != null )
			{
				// Sets the speaker avatar and name used by the talk window.
				tutorialMsg.SetInfoToTalkMode(MachikoroClient.GameConfig.MachikoAvatarId, MachikoroClient.MachikoName);
				tutorialMsg.ClearText();
			}

			// Maps the saved progress to an entry state, so a resumed tutorial skips finished
			// parts; any other progress value goes to the home-return part.
			switch (TutorialManager.Instance.CurrentProgress)
			{
				case TutorialProgress.Tutorial002:	currentState = State.Start;				break;
				case TutorialProgress.Tutorial003:	currentState = State.Tutorial3_Prep;	break;
				case TutorialProgress.Tutorial004:	currentState = State.Tutorial4_Prep;	break;
				default:							currentState = State.HomeReturn_Prep;	break;
			}

			// Runs the first step at once instead of waiting a frame; with Tutorial002 and an idle
			// talk window, ExecStart already starts talk ConnectTutorial1-1 here.
			Tick();

			return true;
		}

		protected override bool Tick()
		{
			// Keeps the input-blocking background updated every frame, including the frame that
			// returns false at End.
			UpdatePreventableButtonBG(true);

			switch ( currentState )
			{
				case State.Start:							ExecStart();							break;
				case State.Tutorial2:						ExecTutorial2();						break;
				case State.Tutorial2_Button:				ExecTutorial2_Button();					break;

				case State.Tutorial2_Start:					ExecTutorial2_Start();					break;
				case State.Tutorial2_Start_Button:			ExecTutorial2_Start_Button();			break;

				case State.Tutorial3_Prep:					ExecTutorial3_Prep();					break;
				case State.Tutorial3:						ExecTutorial3();						break;
				case State.Tutorial3_Button:				ExecTutorial3_Button();					break;

				case State.Tutorial3_Start:					ExecTutorial3_Start();					break;
				case State.Tutorial3_Start_Button:			ExecTutorial3_Start_Button();			break;

				case State.Tutorial3_WaitEnd:				ExecTutorial3_WaitEnd();				break;
				case State.Tutorial3_Post_Battle:			ExecTutorial3_Post_Battle();			break;

				case State.Tutorial4_Prep:					ExecTutorial4_Prep();					break;
				case State.Tutorial4:						ExecTutorial4();						break;
				case State.Tutorial4_Button:				ExecTutorial4_Button();					break;

				case State.Tutorial4_Start:					ExecTutorial4_Start();					break;
				case State.Tutorial4_Start_Button:			ExecTutorial4_Start_Button();			break;

				case State.Tutorial4_WaitEnd:				ExecTutorial4_WaitEnd();				break;
				case State.Tutorial4_Post_Battle:			ExecTutorial4_Post_Battle();			break;

				case State.HomeReturn_Prep:					ExecHomeReturn_Prep();					break;
				case State.HomeReturn:						ExecHomeReturn();						break;
				case State.HomeReturn_Button:				ExecHomeReturn_Button();				break;
				case State.HomeMessage:						ExecHomeMessage();						break;

				case State.PostApi:							ExecPostApi();							break;
				case State.WaitApi:							ExecWaitApi();							break;

				case State.Complete:						ExecComplete();							break;
				case State.End:								return false;
			}	
		
			return true;
		}

		public override void Uninit()
		{
			base.Uninit();

			HidePreventableButtonBG();
		}
		#endregion Tutorial things

		private void ExecStart()
		{
			if ( CanProceed() )
			{
				HideWindow();

				tutorialMsg.ResetAssigmentText();
				// Fills the player's name into placeholder 0 of the talk text.
				tutorialMsg.SetAssigmentText( MachikoroClient.ViewModel.PlayerInfo.Name, 0 );
				tutorialMsg.ShowMenu();
				tutorialMsg.StartPlayTalkData("ConnectTutorial1-1", false, false, false);


				currentState = State.Tutorial2;
			}
		}
		
		private void ExecTutorial2()
		{
			if ( CanProceed() )
			{
				HideWindow();
				tutorialMsg.ClearText();

				ClearNaviagtion();

				// Points to button.
				UI.BattleMenuUi ui = UIManager.Instance.GetBattleMenuUi();
				// Points at the OK button with the arrow on top, and turns off scrolling of the
				// quest list.
				UI.ButtonBase.ShowNavigationForButton( true, UI.EButtonID.Common_Window_Ok, UI.ButtonBase.ENavigationType.Top, true );
				ui.SingleQuestSelect.SetEnableScroll( false );

				currentState = State.Tutorial2_Button;
			}
		}

		private void ExecTutorial2_Button()
		{
			UI.BattleMenuUi ui	= UIManager.Instance.GetBattleMenuUi();
			// Polls each frame until the quest info panel is visible, then moves the arrow to the
			// battle-start button, going straight to Tutorial2_Start_Button.
			if ( ui.QuestInfo.IsVisible() )
			{
				tutorialMsg.ClearText();

				ClearNaviagtion();

				// Points to button.
				UI.ButtonBase.ShowNavigationForButton( true, UI.EButtonID.BattleMenuBattleStart, UI.ButtonBase.ENavigationType.Left, true );

				currentState = State.Tutorial2_Start_Button;
			}
		}

		private void ExecTutorial2_Start()
		{
			if ( CanProceed() )
			{
				HideWindow();

				tutorialMsg.ClearText();

				ClearNaviagtion();
				UI.ButtonBase.ShowNavigationForButton( true, UI.EButtonID.BattleMenuBattleStart, UI.ButtonBase.ENavigationType.Left, true );

				currentState = State.Tutorial2_Start_Button;
			}
		}

		private void ExecTutorial2_Start_Button()
		{
			// During a scene transition the arrow is cleared each frame, but this does not stop
			// the scene check below.
			if( !TransitionManager.Instance.IsReady )
			{
				ClearNaviagtion();
			}

			BattleMenuScene battleMenu	= Engine.SceneBase as BattleMenuScene;
			// Stays in this state while the battle menu scene is current; any other scene counts
			// as the battle having started.
			if ( battleMenu != null )
			{
				return;
			}
			// Battle begins.

			HideWindow();
			tutorialMsg.ClearText();
			ClearNaviagtion();

			// Tutorial 2 finishes here without waiting for the battle to end.
			currentState = State.Complete;
		}

		private void ExecTutorial3_Prep()
		{
			if ( CanProceed() )
			{
				HideWindow();

				tutorialMsg.ResetAssigmentText();
				tutorialMsg.SetAssigmentText( MachikoroClient.ViewModel.PlayerInfo.Name, 0 );
				tutorialMsg.ShowMenu();
				tutorialMsg.StartPlayTalkData("ConnectTutorial2-1", false, false, false);


				currentState = State.Tutorial3;
			}
		}
		
		private void ExecTutorial3()
		{
			if ( CanProceed() )
			{
				HideWindow();
				tutorialMsg.ClearText();

				ClearNaviagtion();

				// Points to button.
				UI.BattleMenuUi ui = UIManager.Instance.GetBattleMenuUi();
				UI.ButtonBase.ShowNavigationForButton( true, UI.EButtonID.Common_Window_Ok, UI.ButtonBase.ENavigationType.Top, true );
				ui.SingleQuestSelect.SetEnableScroll( false );

				currentState = State.Tutorial3_Button;
			}
		}

		private void ExecTutorial3_Button()
		{
			UI.BattleMenuUi ui	= UIManager.Instance.GetBattleMenuUi();
			// Same wait as ExecTutorial2_Button, then the arrow moves to the battle-start button.
			if ( ui.QuestInfo.IsVisible() )
			{
				tutorialMsg.ClearText();

				ClearNaviagtion();

				// Points to button.
				UI.ButtonBase.ShowNavigationForButton( true, UI.EButtonID.BattleMenuBattleStart, UI.ButtonBase.ENavigationType.Left, true );

				currentState = State.Tutorial3_Start_Button;
			}
		}

		private void ExecTutorial3_Start()
		{
			if ( CanProceed() )
			{
				HideWindow();

				tutorialMsg.ClearText();
				ClearNaviagtion();

				UI.ButtonBase.ShowNavigationForButton( true, UI.EButtonID.BattleMenuBattleStart, UI.ButtonBase.ENavigationType.Left, true );

				currentState = State.Tutorial3_Start_Button;
			}
		}

		private void ExecTutorial3_Start_Button()
		{
			if( !TransitionManager.Instance.IsReady )
			{
				ClearNaviagtion();
			}

			BattleMenuScene battleMenu	= Engine.SceneBase as BattleMenuScene;
			if ( battleMenu != null )
			{
				return;
			}
			// Battle Start.

			HideWindow();
			tutorialMsg.ClearText();
			ClearNaviagtion();

			// Unlike tutorial 2, this part goes on to wait for the battle's end.
			currentState = State.Tutorial3_WaitEnd;
		}

		private void ExecTutorial3_WaitEnd()
		{
			BattleScene battle = Engine.SceneBase as BattleScene;
			// Waits for a battle scene at EndingState or later (compared by enum order) whose
			// result-screen Next button is interactable, then plays talk ConnectTutorial2-3.
			if( battle == null || battle.GetCurrentState() < BattleScene.State.EndingState ) return;
			// Battle Result.
			if( !battle.battleResult.BottomMenu.ButtonNext.interactable ) return;

			tutorialMsg.ResetAssigmentText();
			tutorialMsg.ShowMenu();
			tutorialMsg.StartPlayTalkData("ConnectTutorial2-3", false, false, false);

			currentState = State.Tutorial3_Post_Battle;
		}

		private void ExecTutorial3_Post_Battle()
		{
			if ( CanProceed() )
			{
				HideWindow();

				tutorialMsg.ClearText();

				ClearNaviagtion();

				// Complete sets End on the next Tick, after which Tick returns false.
				currentState = State.Complete;
			}
		}

		/// <summary>
		/// Tutorial 4 repeats the tutorial 3 sequence, with talks ConnectTutorial3-1 and
		/// ConnectTutorial3-3.
		/// </summary>
		private void ExecTutorial4_Prep()
		{
			if ( CanProceed() )
			{
				HideWindow();

				tutorialMsg.ResetAssigmentText();
				tutorialMsg.SetAssigmentText( MachikoroClient.ViewModel.PlayerInfo.Name, 0 );
				tutorialMsg.ShowMenu();
				tutorialMsg.StartPlayTalkData("ConnectTutorial3-1", false, false, false);


				currentState = State.Tutorial4;
			}
		}
		
		private void ExecTutorial4()
		{
			if ( CanProceed() )
			{
				HideWindow();
				tutorialMsg.ClearText();
				ClearNaviagtion();

				// Points to button.
				UI.BattleMenuUi ui = UIManager.Instance.GetBattleMenuUi();
				UI.ButtonBase.ShowNavigationForButton( true, UI.EButtonID.Common_Window_Ok, UI.ButtonBase.ENavigationType.Top, true );

				ui.SingleQuestSelect.SetEnableScroll( false );

				currentState = State.Tutorial4_Button;
			}
		}

		private void ExecTutorial4_Button()
		{
			UI.BattleMenuUi ui	= UIManager.Instance.GetBattleMenuUi();
			if ( ui.QuestInfo.IsVisible() )
			{
				tutorialMsg.ClearText();

				ClearNaviagtion();

				// Points to button.
				UI.ButtonBase.ShowNavigationForButton( true, UI.EButtonID.BattleMenuBattleStart, UI.ButtonBase.ENavigationType.Left, true );

				currentState = State.Tutorial4_Start_Button;
			}
		}

		private void ExecTutorial4_Start()
		{
			if ( CanProceed() )
			{
				HideWindow();
				tutorialMsg.ClearText();
				ClearNaviagtion();

				// Points to button.
				UI.ButtonBase.ShowNavigationForButton( true, UI.EButtonID.BattleMenuBattleStart, UI.ButtonBase.ENavigationType.Left, true );

				currentState = State.Tutorial4_Start_Button;
			}
		}

		private void ExecTutorial4_Start_Button()
		{
			if( !TransitionManager.Instance.IsReady )
			{
				ClearNaviagtion();
			}

			BattleMenuScene battleMenu	= Engine.SceneBase as BattleMenuScene;
			if ( battleMenu != null )
			{
				return;
			}
			// Battle Start.

			HideWindow();
			tutorialMsg.ClearText();
			ClearNaviagtion();

			currentState = State.Tutorial4_WaitEnd;
		}

		private void ExecTutorial4_WaitEnd()
		{
			BattleScene battle = Engine.SceneBase as BattleScene;
			// Same end-of-battle wait as in tutorial 3.
			if( battle == null || battle.GetCurrentState() < BattleScene.State.EndingState ) return;
			// Battle Result.
			if( !battle.battleResult.BottomMenu.ButtonNext.interactable ) return;

			tutorialMsg.ResetAssigmentText();
			tutorialMsg.ShowMenu();
			tutorialMsg.StartPlayTalkData("ConnectTutorial3-3", false, false, false);

			currentState = State.Tutorial4_Post_Battle;
		}

		private void ExecTutorial4_Post_Battle()
		{
			if ( CanProceed() )
			{
				HideWindow();

				tutorialMsg.ClearText();

				ClearNaviagtion();

				currentState = State.Complete;
			}
		}

		/// <summary>
		/// Runs without waiting on CanProceed and hides any open window first, so an entry from an
		/// unlisted progress value starts talk ConnectTutorial4-1 at once.
		/// </summary>
		private void ExecHomeReturn_Prep()
		{
			HideWindow();

			ClearNaviagtion();

			tutorialMsg.ResetAssigmentText();
			tutorialMsg.SetAssigmentText( MachikoroClient.ViewModel.PlayerInfo.Name, 0 );
			tutorialMsg.ShowMenu();

			tutorialMsg.StartPlayTalkData("ConnectTutorial4-1", false, false, false);

			currentState = State.HomeReturn;
		}

		private void ExecHomeReturn()
		{
			if ( CanProceed() )
			{
				HideWindow();

				tutorialMsg.ClearText();

				ClearNaviagtion();

				// Pointing to button.
				UI.ButtonBase.ShowNavigationForButton( true, UI.EButtonID.Common_Home, UI.ButtonBase.ENavigationType.Left, true );
				currentState = State.HomeReturn_Button;
			}
		}

		private void ExecHomeReturn_Button()
		{
			// Unlike the battle-start steps, this returns during a transition, so the home scene
			// is checked only when the transition is ready.
			if( !TransitionManager.Instance.IsReady )
			{
				ClearNaviagtion();
				return;
			}

			HomeScene home = Engine.SceneBase as HomeScene;
			// Keeps waiting until the current scene is the home scene.
			if ( home == null )
			{
				return;
			}

			HideWindow();
			tutorialMsg.ClearText();
			ClearNaviagtion();
			tutorialMsg.ResetAssigmentText();
			tutorialMsg.SetAssigmentText( MachikoroClient.ViewModel.PlayerInfo.Name, 0 );
			tutorialMsg.ShowMenu();

			tutorialMsg.StartPlayTalkData("ConnectTutorial4-2", false, false, false);
			currentState = State.HomeMessage;
		}

		private void ExecHomeMessage()
		{
			if ( CanProceed() )
			{
				HideWindow();
				tutorialMsg.ClearText();

				ClearNaviagtion();

				currentState = State.PostApi;
			}
		}

		private void ExecPostApi()
		{
			// Always asks for TutorialCompleted, whichever step the tutorial was entered at.
			GameProgress targetProgress = GameProgress.TutorialCompleted;

			// Saved so that ExecWaitApi waits until this scene is on top again before reading the
			// result.
			currentTopUISceneId	= UiSceneManager.Instance.TopSceneId;

			WebApi.TutorialNextStep api = new WebApi.TutorialNextStep(targetProgress);
			bool bCallApi = UiScene.AppUiSceneView.ExecWebApi(api, 0, true);
			// If ExecWebApi returns false, the state stays PostApi and the call is attempted again
			// next frame.
			if ( bCallApi )
			{
				currentState = State.WaitApi;
			}
			else
			{
			}
		}

		private void ExecWaitApi()
		{
			if ( UiSceneManager.Instance.TopSceneId != currentTopUISceneId )
			{
				return;
			}
			
			WebApi.WebApiBase api = WebApi.WebApiManager.WebApi;
			// Success ends the tutorial; a missing or failed WebApiManager.WebApi sends it back to
			// PostApi to post again, with no retry limit.
			if ( api != null && api.IsSucceeded )
			{
				currentState = State.End;
			}
			else
			{
				currentState = State.PostApi;
			}
		}

		/// <summary>
		/// One-frame step: the Tick after this one reaches End and returns false.
		/// </summary>
		private void ExecComplete()
		{
			currentState = State.End;
		}
	}
}
