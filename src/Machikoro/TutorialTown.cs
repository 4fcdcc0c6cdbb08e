/*
 * Runs the deck editing tutorial as a per-frame state machine. Init hides chat and sets Start, and
 * each Tick refreshes the input-blocking background, then runs the current step. The steps play
 * DeckTutorial1-1, wait for the deck edit view to be in DeckEdit mode and point at the
 * edit-from-all button, and react when the card list window opens. After that window closes, a
 * last talk plays and the CreateTown help flag is saved. Uninit clears arrows and shows chat again
 * when the home menu is unlocked.
 */
using UnityEngine;
using UI;
using UiScene;

namespace Machikoro
{
	public class TutorialTown : TutorialBase
	{
		public enum State
		{
			Start,
			Select,
			Intro,
			AddAll,
			EditComplete,
			Complete,
			End,
		}

		private State						currentState	= State.Start;
		private UI.TalkMessageWindowRoot	tutorialMsg		= null;
		private TextTable					textTable		= null;
		private float						waitTimer		= 0;
		private bool						setInteractable	= false;

		public State CurrentState
		{
			get
			{
				return currentState;
			}
		}

		public bool CanProceed()
		{
			return ( !tutorialMsg.IsPlaying() );
		}

		public void HideWindow()
		{
			tutorialMsg.HideMenu();
		}

		public void ClearNaviagtion()
		{
			UI.ButtonBase.ShowNavigationForButton( false, UI.EButtonID.None, UI.ButtonBase.ENavigationType.Bottom, true );
		}

		#region Tutorial things
		// Initialize.
		protected override bool Init()
		{
			tutorialMsg	= UIManager.Instance.GetGlobalMenuUi().TalkMessageWindowRoot;
			currentState = State.Start;

			ChatRoot chat = UIManager.Instance.GetGlobalMenuUi().Chat;
			// Hidden for the tutorial; Uninit shows it again only when TutorialManager reports the
			// home menu unlocked.
			chat.HideChat();

			return true;
		}

		protected override bool Tick()
		{
			UpdatePreventableButtonBG(true);

			switch ( currentState )
			{
				case State.Start:			ExecStart();		break;
				case State.Select:			ExecSelect();		break;
				case State.Intro:			ExecIntro();		break;
				case State.AddAll:			ExecAddAll();		break;
				case State.EditComplete:	ExecEditComplete();	break;
				case State.Complete:		ExecComplete();		break;
				case State.End:				return false;
				default:
					break;
			}	
		
			return true;
		}

		private void ExecStart()
		{
			if ( CanProceed() )
			{
				HideWindow();

				tutorialMsg.ResetAssigmentText();
				tutorialMsg.ShowMenu();

				tutorialMsg.StartPlayTalkData("DeckTutorial1-1", false, false, false);
				// Goes straight to Intro; Select is not entered from here.
				currentState = State.Intro;
			}
		}
		
		private void ExecSelect()
		{
		}

		private void ExecIntro()
		{
			UiScene.UiSceneDeckEdit deck = UiSceneManager.Instance
				.GetView<UiScene.UiSceneDeckEdit>(17);

			// deck is used without a null check, so the deck edit view must exist while in Intro.
			if ( CanProceed()
				&& deck.State == UiScene.UiSceneDeckEdit.EState.DeckEdit)
			{
				HideWindow();

				ClearNaviagtion();
				// Pointing to button.
				UI.ButtonBase.ShowNavigationForButton( true, UI.EButtonID.Deck_EditFromAll, UI.ButtonBase.ENavigationType.Left, true );

				currentState = State.AddAll;
			}
		}

		private void ExecAddAll()
		{
			UI.CardListRoot cardList = UIManager.Instance.GetCommonMenuUi().CardListWindow;
			bool cardListShowing = cardList.MenuShowing;

			// No CanProceed check: the talk switches as soon as the card list window is showing.
			if ( cardListShowing )
			{
				ClearNaviagtion();

				tutorialMsg.ResetAssigmentText();
				tutorialMsg.ShowMenu();

				tutorialMsg.StartPlayTalkData("DeckTutorial1-2", false, false, false);
				currentState = State.EditComplete;
			}
		}

		private void ExecEditComplete()
		{
			if (CanProceed())
			{
				ClearNaviagtion();

				UI.CardListRoot cardList = UIManager.Instance.GetCommonMenuUi().CardListWindow;
				// Makes all buy-list buttons interactable once the talk ends; while the list stays
				// open, the return below keeps this state, so these calls repeat each frame.
				cardList.BuyList.SetAllButtonsInteractable(true);

				HideWindow();

				if ( cardList.MenuShowing )
				{
					return;
				}

				tutorialMsg.ResetAssigmentText();
				tutorialMsg.ShowMenu();

				tutorialMsg.StartPlayTalkData("DeckTutorial1-3", false, false, false);
				currentState = State.Complete;
			}
		}

		private void ExecComplete()
		{
			if ( CanProceed() )
			{
				ClearNaviagtion();

                HideWindow();

				// Records CreateTown in the saved help flags once the last talk finishes, just
				// before End.
				EngineSingleton<MachikoroClient>.Instance.SaveHelpFlag( HelpFlags.CreateTown );

				currentState = State.End;
			}
		}

		#endregion Tutorial things

		public override void Uninit()
		{
			base.Uninit();

			ClearNaviagtion();

			HidePreventableButtonBG();

			TutorialManager tm = TutorialManager.Instance;
			// Chat comes back only when the home menu is unlocked; otherwise it stays hidden after
			// the tutorial.
			if (tm.IsHomeMenuUnlocked)
			{
				ChatRoot chat = UIManager.Instance.GetGlobalMenuUi().Chat;
				chat.ShowChat( chat.OpenButtonPosY );
			}
		}
		protected override bool End()
		{
			return true;
		}
	}
}
