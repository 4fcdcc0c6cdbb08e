/*
 * Runs a state machine for the screen used while visiting another town. FadeIn hides the header
 * menu and starts a WipeH transition. Tick then waits for that transition to finish, after which
 * OnGoTown hides the home, common and team menus, has HomeScene load the friend town, and shows
 * the in-other-town menu filled from InOtherTownMenuViewModel. Back or Home leads through a Yes/No
 * popup. Yes starts a transition, and once it completes OnReturnMyTown loads the main town, clears
 * UiSceneManager and creates the HomeMenuMain scene.
 */
using System;
using Machikoro;
using UI;
using UnityEngine;

namespace UiScene
{
	public class InOtherTownMenuView : HomeMenuViewBase
	{
		/// <summary>
		/// The order of these values matters: OnButtonClicked ignores input while the state sorts
		/// before InTown or from EndFadeWait on.
		/// </summary>
		private enum State
		{
			None,
			WaitFade,
			GoTown,
			InTown,
			ReqQuestionReturn,
			QuestionReturn,
			ErrorReturn,
			EndFadeWait,
			End
		}

        /// <summary>
        /// viewModel and topMenu are set only on Init's first frame. FadeOut and Uninit use topMenu
        /// without a null check, so they depend on Init having run.
        /// </summary>
        private InOtherTownMenuViewModel    viewModel;
        private UI.HomeMenuUi               topMenu;
        /// <summary>
        /// The state starts at None, so buttons are ignored until OnGoTown moves it to InTown.
        /// </summary>
        private State                       currentState = State.None;

		protected override bool Init(bool isFirstFrame)
		{
			if (isFirstFrame)
			{
				viewModel = GetViewModel<InOtherTownMenuViewModel>();
				topMenu = EngineSingleton<UIManager>.Instance.GetHomeMenuUi();
			}

			return true;
		}

		/// <summary>
		/// The first call starts the transition and returns false. A later call sets WaitFade and
		/// returns true, and only from then does Tick start polling the transition.
		/// </summary>
		protected override bool FadeIn(bool isFirstFrame)
		{
			if (isFirstFrame)
			{
				var globalMenu = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
				if (globalMenu != null)
				{
					globalMenu.HeaderMenuRoot.HideMenu();
				}

				Engine.TransitionManager.SetCurrentType(TransitionManager.Type.WipeH);
				Engine.TransitionManager.StartTransition();

				ShowTown();
				return false;
			}
			else
			{
				currentState = State.WaitFade;
			}
			return true;
		}

		protected override void OnTopSceneChanged(bool isTopScene)	{}

		protected override void Tick(bool isFirstFrame)
		{
			// While another scene is on top, neither the base Tick nor the state machine runs, so
			// the state stays where it is.
			if (!IsTopScene)
			{
				return;
			}

			base.Tick(isFirstFrame);

			switch (currentState)
			{
				case State.None:
					break;

				case State.WaitFade:
					// WaitFade returns early while the transition runs. Once it completes, the
					// state becomes GoTown, so OnGoTown runs on the following tick.
					if (!Engine.TransitionManager.IsCompleted)
					{
						 return;
					}
					currentState = State.GoTown;
					break;

				case State.GoTown:
					OnGoTown();
					break;

				case State.InTown:
					break;

				// ReqQuestionReturn lasts one tick: the button handler sets it, and here the popup
				// opens and the state moves to QuestionReturn.
				case State.ReqQuestionReturn:
					StartConfirmReturnMyTown();
					break;

				case State.QuestionReturn:
				{
					// This case waits while the Yes/No popup is open. Once it closes, Yes starts
					// the return, and any other button sets InTown so buttons are accepted again.
					if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(PopUpWindowType.Normal))
					{
						break;
					}
					var isYes = EngineSingleton<UIManager>.Instance.GetPopUpWindowButtonID(PopUpWindowType.Normal) == EButtonID.Common_Window_Yes;

					if (isYes)
					{
						StartReturnMyTown();
					}
					else
					{
						currentState = State.InTown;
					}
				}
					break;

				case State.ErrorReturn:
					ErrorReturnMyTown();
					break;

				case State.EndFadeWait:
				    // This waits for the transition started by StartReturnMyTown before tearing
				    // down the visited town.
				    if (!Engine.TransitionManager.IsCompleted)
				    {
				        return;
				    }
					OnReturnMyTown();
					break;

				// End is final. Because End sorts after EndFadeWait, every button is ignored from
				// here on.
				case State.End:
					break;

				default:
					break;
			}
		}

		protected override bool FadeOut(bool isFirstFrame)
		{
            topMenu.InOtherTownMenuRoot.HideMenu();
			return true;
		}

		public override void Uninit()
		{
            if (topMenu.InOtherTownMenuRoot != null)
            {
                topMenu.InOtherTownMenuRoot.HideMenu();
            }
		}

		public override bool OnButtonClicked(ButtonBase buttonPressed)
		{
			// Button presses are ignored until the visited town is shown and once the return has started.
			if (currentState < State.InTown || currentState >= State.EndFadeWait)
			{
				return true;
			}

			// Back and Home do not leave at once; they both request the confirmation popup.
			// Home_Profile opens the profile for viewModel.Id, and Machi_PlayerProfile opens the
			// profile of the town comment's owner. Any other button goes to the base class.
			switch (buttonPressed.ButtonID)
			{
				case EButtonID.Common_Back:		//common
				case EButtonID.Common_Home:
					AudioManager.PlaySystemSound((int)Sound.SeId.SE_01, 1.0f);
					currentState = State.ReqQuestionReturn;
					return true;

				case EButtonID.Home_Profile:		//common
					PushedProfile();
					return true;

				case EButtonID.Machi_PlayerProfile:
					PushedComment();
					return true;

				default:
					break;
			}

			if (base.OnButtonClicked(buttonPressed))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Held buttons are never handled here; false is returned for every one.
		/// </summary>
		public override bool OnButtonHeld(ButtonBase buttonPressed)
		{
			return false;
		}

		private void OnGoTown()
		{
			EngineSingleton<UIManager>.Instance.GetCommonMenuUi().Hide();
			EngineSingleton<UIManager>.Instance.GetHomeMenuUi().Hide();
			EngineSingleton<UIManager>.Instance.GetTeamMenuUi().Hide();

			// The cast throws if Engine.SceneBase is a different scene type. The null check only
			// covers a null SceneBase.
			var scene = (HomeScene)Engine.SceneBase;
			if (scene != null)
			{
				scene.LoadFriendTown();
			}

			Engine.EnvController.SetEnvMode(EnvMode.Town, false);

			var town = EngineSingleton<UIManager>.Instance.GetHomeMenuUi();
			town.TownClockRoot.ShowMenu();
			town.TownClockRoot.SetViewType(TownClockMenu.ViewScene.AnotherTown);

            var globalMenu = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
            if (globalMenu != null)
            {
                globalMenu.PlayerStatus.HideMenu();
            }


			topMenu.InOtherTownMenuRoot.ShowMenu();
            // The title is the formatted InOtherTownTitle text with the player name from the view
            // model inserted.
            var title = ResourceManager.CommonTextTable.GetFormatText("InOtherTownTitle", viewModel.PlayerName);
            topMenu.InOtherTownMenuRoot.SetTitle(title);
			topMenu.InOtherTownMenuRoot.SetPlayerInfo(viewModel.PlayerName, viewModel.AvatarId, viewModel.Level, viewModel.PlayerTitleId);

            var townName = MachikoroClient.ViewModel.GetTownName(MachikoroClient.ViewModel.CurrentTownData);
			topMenu.InOtherTownMenuRoot.SetTownName(townName);

			// The transition started in FadeIn ends only after the town and this menu are fully
			// set up.
			Engine.TransitionManager.EndTransition();

			currentState = State.InTown;
		}

		private void StartConfirmReturnMyTown()
		{
			var messageA	= ResourceManager.CommonTextTable.GetText("InOtherTownBackQuestion");
			StartMessage(messageA, MessageButtonType.YesNo, MessageErrorType.None);
			currentState = State.QuestionReturn;
		}

		private void StartReturnMyTown()
		{
			Engine.TransitionManager.StartTransition();
			currentState = State.EndFadeWait;
		}

		private void ErrorReturnMyTown()
		{
			return;
		}

		private void OnReturnMyTown()
		{
			topMenu.InOtherTownMenuRoot.HideMenu();

			var scene = (HomeScene)Engine.SceneBase;
			if (scene != null)
			{
				scene.LoadMainTown();
			}

			Engine.EnvController.SetEnvMode(EnvMode.Town, false);

			// The manager is cleared first. The HomeMenuMain model's Setup then runs before
			// CreateScene, so the new scene finds its model prepared.
			EngineSingleton<UiSceneManager>.Instance.Clear();

			var viewModelHomeMain = GetViewModel<HomeMenuMainViewModel>((int)UiSceneId.HomeMenuMain);
			viewModelHomeMain.Setup();

			EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.HomeMenuMain);

			Engine.TransitionManager.EndTransition();

            currentState = State.End;
		}

		private void PushedProfile()
		{
			AudioManager.PlaySystemSound((int)Sound.SeId.SE_01, 1.0f);
			OpenProfile(viewModel.Id);
		}

		private void PushedComment()
		{
			AudioManager.PlaySystemSound((int)Sound.SeId.SE_01, 1.0f);

			// An id of 0 means no comment owner was found, in which case no profile opens.
			var id = (UInt64)0;

			HomeMenuUi wk_HomeMenuUi = EngineSingleton<UIManager>.Instance.GetHomeMenuUi();
			if ((wk_HomeMenuUi != null) &&
				(wk_HomeMenuUi.TownComment != null) &&
				(wk_HomeMenuUi.TownComment.ParentPawn != null))
			{
				id = wk_HomeMenuUi.TownComment.ParentPawn.PlayerId;
			}

			if (id != 0)
			{
				OpenProfile(id);
			}
		}
	}
}
