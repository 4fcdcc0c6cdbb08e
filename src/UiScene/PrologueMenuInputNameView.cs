/*
 * Runs the prologue's player-name entry. It opens the name panel with length limits and a default
 * name from its view model, validates the typed name and asks for confirmation. It then sends the
 * name with a rename web API call and leaves through OnBack on success. One state field links it
 * all: OnButtonClicked moves it when the user acts, and Tick, while this is the top scene, polls
 * popups and animations to move it on. A back action from most states opens a yes/no exit prompt,
 * and Yes quits the game client.
 */
using UI;
using UnityEngine;

namespace UiScene
{
	public class PrologueMenuInputNameView : AppUiSceneView
	{
		private enum State
		{
			None,
			StartDirections,
			WaitOpen,
			Input,
			Confirm,
			ApiPlayerRename,
			StartUnderqualfied,
			Underqualfied,
			Error,
			ReqExitGameConfirm,
			ExitGameConfirm,
			ExitGame,
			End,
		}
		
		private PrologueMenuInputNameViewModel	viewModel;
		private UI.PrologueMenuUi				prologueMenuUi;
		private UI.TutorialMessageWindowRoot	tutorialMsg;
		/// <summary>
		/// Declaration order matters: OnButtonClicked treats every value before WaitOpen as not
		/// ready, so moving None or StartDirections after WaitOpen would let clicks through during
		/// setup.
		/// </summary>
		private State state;
		
		protected override bool Init(bool isFirstFrame)
		{
			viewModel		= this.GetViewModel<PrologueMenuInputNameViewModel>();
			prologueMenuUi	= EngineSingleton<UIManager>.Instance.GetPrologueMenuUi();
			state			= State.None;
			
			return true;
		}
		
		protected override bool FadeIn(bool isFirstFrame)
		{
			if(isFirstFrame)
			{
				OpenMenu();
				return false;
			}
			
			return true;
		}
		
		protected override void OnTopSceneChanged(bool isTopScene)
		{
		}
		
		protected override void Tick(bool isFirstFrame)
		{
			base.Tick(isFirstFrame);
			if(IsTopScene == false)
			{
				return;
			}
			
			switch(state)
			{
				case State.StartDirections:
					if(EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(UI.PopUpWindowType.Normal))
					{
						break;
					}
					OpenMenu();
					break;
					
				case State.WaitOpen:
					if(prologueMenuUi.InputNameRoot.IsPlayingAnimation())
					{
						break;
					}
					state = State.Input;
					break;
					
				case State.Confirm:
					if(EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(UI.PopUpWindowType.Normal))
					{
						break;
					}
					
					// Reached only once the confirm popup has closed; any answer other than Yes
					// returns to Input for more editing.
					bool isYes = EngineSingleton<UIManager>.Instance.GetPopUpWindowButtonID(UI.PopUpWindowType.Normal) == UI.EButtonID.Common_Window_Yes;
					if(isYes)
					{
						// 通信処理開始
						ApiPlayerRename();
						AnalysisManager.PlayerName3();
					}
					else
					{
						state = State.Input;
					}
					break;
					
				// Entered only after ExecWebApi accepted the request; the next Tick as top scene
				// reads the outcome from the web API manager.
				case State.ApiPlayerRename:
					OnApiPlayerRename();
					break;
					
				case State.StartUnderqualfied:
					state = State.Underqualfied;
					break;
				
				case State.Underqualfied:
					// While the length error popup is up, a back action closes it; once it is
					// gone, editing resumes in Input.
					if(EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(UI.PopUpWindowType.Error))
					{
						if(Terminalback())
						{
							EngineSingleton<UIManager>.Instance.ClosePopUpWindow(UI.PopUpWindowType.Error);
						}
						break;
					}
					state = State.Input;
					break;
					
				case State.Error:
					state = State.Input;
					break;
					
				case State.ReqExitGameConfirm:
					StartExitGameConfirm();
					break;
					
				case State.ExitGameConfirm:
					ExecExitGameConfirm();
					break;
					
				case State.ExitGame:
					ExecExitGame();
					break;
			}
		}
		
		protected override bool FadeOut(bool isFirstFrame)
		{
			if(isFirstFrame)
			{
			}
			
			return true;
		}
		
		public override void Uninit()
		{
			if(prologueMenuUi.InputNameRoot != null)
			{
				prologueMenuUi.InputNameRoot.HideMenu();
			}
		}
		
		public override bool OnButtonClicked(UI.ButtonBase buttonPressed)
		{
			// Clicks are swallowed before the panel starts opening and while a confirm or
			// length-error popup is pending, so a second rename press cannot start another check.
			if(state < State.WaitOpen || state == State.Confirm || state == State.StartUnderqualfied)
			{
				return true;
			}
			
			// A back action requests the exit prompt unless the exit flow is already under way, so
			// repeated presses never restart it.
			if(Terminalback())
			{
				if(state != State.ExitGameConfirm &&
				   state != State.ReqExitGameConfirm &&
				   state != State.ExitGame)
				{
					state = State.ReqExitGameConfirm;
				}
				return true;
			}
			
			if(base.OnButtonClicked(buttonPressed))
			{
				return true;
			}
			
			switch(buttonPressed.ButtonID)
			{
				case EButtonID.InputNameRename:
					AudioManager.PlaySystemSound((int)Sound.SeId.SE_04, 1.0f);
					InputeName();
					AnalysisManager.PlayerName2();
					return true;
			}
			return false;
		}
		
		public override bool OnButtonHeld(UI.ButtonBase buttonPressed)
		{
			return false;
		}
		
		private bool ApiPlayerRename()
		{			
			// 通信処理開始
			string playerName = prologueMenuUi.InputNameRoot.InputName;
			var playerRename = new WebApi.PlayerRename(playerName);
			// If the request cannot be started, Error sends the scene back to Input on the next
			// Tick, and the panel stays shown.
			if(ExecWebApi(playerRename) == false)
			{
				state = State.Error;
				return false;
			}
			
			// プレイヤーネーム入力メニューを非活性
			if(prologueMenuUi.InputNameRoot != null)
			{
				prologueMenuUi.InputNameRoot.HideMenu();
			}
			state = State.ApiPlayerRename;
			return true;
		}
		
		private bool OnApiPlayerRename()
		{
			// State is cleared first so this runs only once per request; on failure OpenMenu shows
			// the panel again with DefaultPlayerName and sets WaitOpen.
			state = State.None;
			
			// 通信処理終了
			if(WebApi.WebApiManager.WebApi.IsSucceeded)
			{
				// プレイヤーネームを反映させる
				OnFinish();
				return true;
			}
			
			// プレイヤーネーム入力メニュー再開
			OpenMenu();
			return false;
		}
		
		private void OnFinish()
		{
			// プレイヤーネーム入力メニューを非活性
			prologueMenuUi.InputNameRoot.HideMenu();

			OnBack();
		}
		
		private void StartExitGameConfirm()
		{
			StartMessage(ResourceManager.BuiltInTextTable.GetText("Title_GameExit"), MessageButtonType.YesNo, MessageErrorType.None);
			state = State.ExitGameConfirm;
		}

		private void ExecExitGameConfirm()
		{	
			if(EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(UI.PopUpWindowType.Normal))
			{
				return;
			}

			// Yes quits the game client and parks in ExitGame, whose handler does nothing; any
			// other answer returns to Input.
			bool isYes = EngineSingleton<UIManager>.Instance.GetPopUpWindowButtonID(UI.PopUpWindowType.Normal) == UI.EButtonID.Common_Window_Yes;
			if(isYes)
			{
				Machikoro.MachikoroClient.Quit();
				state = State.ExitGame;
			}
			else
			{
				state = State.Input;
			}
		}
		
		private void ExecExitGame()
		{
		}
		
		private void OpenMenu()
		{
			// Limits are applied before Show, and every reopen passes DefaultPlayerName again and
			// waits for the open animation in WaitOpen.
			prologueMenuUi.InputNameRoot.SetTextLength(
				viewModel.NameMinLength,
				viewModel.NameMaxLength);
			prologueMenuUi.InputNameRoot.Show(viewModel.DefaultPlayerName, false, true);
			prologueMenuUi.InputNameRoot.StartOpenAnimation();
			state = State.WaitOpen;
		}
		
		private void InputeName()
		{
			string playerName = prologueMenuUi.InputNameRoot.InputName;
			// Bounds are inclusive. With a minimum of 2 and a maximum of 8, a name of 2 to 8
			// characters goes to confirmation. A name of 1 or 9 characters raises the length
			// error, which is built from the same two limits.
			if(playerName.Length < viewModel.NameMinLength ||
			   playerName.Length > viewModel.NameMaxLength)
			{
				string error				= ResourceManager.CommonTextTable.GetFormatText("InputErrorTextLengthTypeA", viewModel.NameMinLength, viewModel.NameMaxLength);
				StartMessage(error, MessageButtonType.OneButton, MessageErrorType.Error);
				
				state = State.StartUnderqualfied;
			}
			else
			{
				string confirm				= ResourceManager.CommonTextTable.GetFormatText("InputNameConfirm", playerName);
				StartMessage(confirm, MessageButtonType.YesNo, MessageErrorType.None);
				
				state = State.Confirm;
			}
		}
	}
}
