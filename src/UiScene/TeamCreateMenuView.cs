/*
 * Runs the team-creation screen as a per-frame state machine. Button handlers copy the form into
 * the view model, check the name length and open confirmation popups. Tick then waits for each
 * popup to close and reads which button was pressed. A confirmed create sends a TeamCreate web
 * request built from the view model, and on success it prepares the team-home view model and
 * switches to that scene. Emblem choice opens the emblem-select scene on top of this one, and the
 * decided ids are copied back when this scene becomes top again. The state field links the
 * handlers to Tick, and Tick does nothing while another scene is on top.
 */
using UnityEngine;
using UI;
using Machikoro;

namespace UiScene
{
public class TeamCreateMenuView : HomeMenuWithBgViewBase
	{
		private TeamCreateMenuViewModel viewModel;
		private UI.TeamMenuUi TeamMenu;
		/// <summary>
		/// Current step of the screen, set by the button handlers and advanced by Tick or
		/// OnTopSceneChanged; None means idle and waiting for input.
		/// </summary>
		private State state;
		private enum State
		{
			None,
			TeamCreateDialog,
			TeamRequestingConfirm,
			ApiTeamCreate,
			CommonMessage,
			/// <summary>
			/// ChangeEmblem is never handled in Tick; only OnTopSceneChanged consumes it, after the
			/// emblem-select scene closes.
			/// </summary>
			ChangeEmblem,
		}

		public TeamCreateMenuView()
		{
		}

		protected override bool Init(bool isFirstFrame)
		{
			SetDisableBottombutton(false);

			viewModel = GetViewModel<TeamCreateMenuViewModel>();

			TeamMenu = EngineSingleton<UIManager>.Instance.GetTeamMenuUi();

			return true;
		}

		protected override bool FadeIn(bool isFirstFrame)
		{
			// Going back from this screen leads to the team list.
			PrevSceneId = (int)UiSceneId.TeamList;

			TeamMenu.TopCreateMenuRoot.ShowMenu();
			TeamMenu.TopCreateMenuRoot.UpdateEmblem(viewModel.EmblemIconId, viewModel.EmblemBgId, viewModel.EmblemFrameId);
			TeamMenu.TopCreateMenuRoot.StartAnimation();

			GlobalMenuUi globalMenu = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
			CommonMenuUi commonMenu = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();
			// The header and title changes run only when the common menu exists.
			if (commonMenu != null)
			{
				globalMenu.HeaderMenuRoot.ShowMenu(false);
				globalMenu.PlayerStatus.SetVisiblePlayerIcon(false);
				commonMenu.TitleMenuRoot.SetTitle(ResourceManager.CommonTextTable.GetText("TeamTitle"));
				commonMenu.TitleMenuRoot.ShowMenu(false);
			}

			return true;
		}

		protected override void OnTopSceneChanged(bool isTopScene)
		{
			if (isTopScene)
			{
				GlobalMenuUi globalMenu = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
				if (globalMenu != null)
				{
					globalMenu.HeaderMenuRoot.ShowMenu(false);
				}

				// ChangeEmblem was set when the emblem-select scene was opened. Its Decide ids
				// start as the ids passed to its Setup and change only when a pick is committed
				// there, so leaving that scene without committing leaves the emblem unchanged
				// here.
				if (state == State.ChangeEmblem)
				{
					TeamEmblemSelectMenuViewModel emblemViewModel = GetViewModel<TeamEmblemSelectMenuViewModel>((int)UiSceneId.TeamEmblemSelect);
					viewModel.EmblemIconId = emblemViewModel.DecideEmblemIconId;
					viewModel.EmblemBgId = emblemViewModel.DecideEmblemBgId;
					viewModel.EmblemFrameId = emblemViewModel.DecideEmblemFrameId;
					TeamMenu.TopCreateMenuRoot.UpdateEmblem(viewModel.EmblemIconId, viewModel.EmblemBgId, viewModel.EmblemFrameId);
					// Reset so that a later return to the top does not read the emblem scene
					// again.
					state = State.None;
				}
			}
		}

		protected override void Tick(bool isFirstFrame)
		{
			// While a child scene is on top, the current state simply waits and is picked up again
			// once this scene is top.
			if (IsTopScene == false)
			{
				return;
			}

			switch (state)
			{
				case State.TeamCreateDialog:
					OnTeamCreateDialog();
					break;

				case State.TeamRequestingConfirm:
					OnTeamRequestingConfirm();
					break;

				case State.ApiTeamCreate:
					// OnApiTeamCreate returns true only on success, and it sets None itself on
					// failure. Either way, the state leaves ApiTeamCreate after this poll.
					if (OnApiTeamCreate())
					{
						state = State.None;
					}
					break;

				case State.CommonMessage:
					OnCommonMessage();
					break;
			}
		}

		/// <summary>
		/// Handles the answer to the first create confirmation and waits while the popup is still
		/// visible. If the answer is Yes and the player has pending join requests or invitations, a
		/// second warning popup replaces it and the state moves to TeamRequestingConfirm. Otherwise
		/// the request is sent at once. Any other answer, or a request that fails to start, drops
		/// back to None. Tick ignores the return value.
		/// </summary>
		private bool OnTeamCreateDialog()
		{
			UIManager uiManager = EngineSingleton<UIManager>.Instance;

			if (uiManager.IsShowingPopUpWindow(PopUpWindowType.Normal)) return false;

			EButtonID Result = uiManager.GetPopUpWindowButtonID(PopUpWindowType.Normal);

			if (Result == UI.EButtonID.Common_Window_Yes)
			{
				AudioManager.PlaySystemSound((int)Sound.SeId.SE_04, 1f);

				// For example, RequestingTeamCount 2 and InvitedTeamCount 0 shows the warning;
				// only when both are 0 does the request go out directly.
				if (MachikoroClient.ViewModel.RequestingTeamCount > 0 || MachikoroClient.ViewModel.InvitedTeamCount > 0)
				{
					string message = ResourceManager.CommonTextTable.GetFormatText("TeamCreateDialogRemoveInfo", viewModel.TeamName);

					PopUpInfo popup = new PopUpInfo(EPopUpLayout.Button2, message);

					uiManager.ShowPopUpWindow(popup);

					state = State.TeamRequestingConfirm;

					return false;
				}

				// ApiTeamCreate sets the ApiTeamCreate state itself when the request starts, so
				// this early return keeps that state from being reset to None below.
				if (ApiTeamCreate())
				{
					return false;
				}
			}

			state = State.None;

			return true;
		}

		/// <summary>
		/// Answers the pending-request warning: Yes sends the create request, and any other answer
		/// returns to idle.
		/// </summary>
		private bool OnTeamRequestingConfirm()
		{
			UIManager uiManager = EngineSingleton<UIManager>.Instance;

			if (uiManager.IsShowingPopUpWindow(PopUpWindowType.Normal)) return false;

			EButtonID Result = uiManager.GetPopUpWindowButtonID(PopUpWindowType.Normal);

			if (Result == UI.EButtonID.Common_Window_Yes)
			{
				AudioManager.PlaySystemSound((int)Sound.SeId.SE_04, 1f);

				if (ApiTeamCreate())
				{
					return false;
				}
			}

			state = State.None;

			return true;
		}

		/// <summary>
		/// Builds the request from the view model fields that GetDatas filled in the Decide
		/// handler. It moves to ApiTeamCreate and returns true only when ExecWebApi accepts the
		/// request.
		/// </summary>
		private bool ApiTeamCreate()
		{
			WebApi.TeamCreate.Param prm;
			prm = new WebApi.TeamCreate.Param();
			prm.name = viewModel.TeamName;
			prm.comment = viewModel.TeamComment;
			prm.isRecruting = viewModel.IsRecruting;
			prm.style = viewModel.TeamStyle;
			prm.emblemIconId = viewModel.EmblemIconId;
			prm.emblemBgId = viewModel.EmblemBgId;
			prm.emblemFrameId = viewModel.EmblemFrameId;

			WebApi.TeamCreate create = new WebApi.TeamCreate(prm);
			if (ExecWebApi(create))
			{
				state = State.ApiTeamCreate;
				return true;
			}

			return false;
		}

		private bool OnApiTeamCreate()
		{
			// Reads the result of the most recent web request from the shared manager.
			WebApi.WebApiBase result = WebApi.WebApiManager.WebApi;
			if (result.IsSucceeded)
			{
				// This local shadows the field and refers to the team-home view model, which is
				// prepared before the scene change.
				TeamHomeViewModel viewModel = GetViewModel<TeamHomeViewModel>((int)UiSceneId.TeamHome);
				viewModel.Setup();

				ChangeNextScene((int)UiSceneId.TeamHome);

				return true;
			}
			else if (result.Error.IsTeamErrorAlreadyJoined())
			{
				// If the server reports that the player has already joined a team, the screen goes
				// back instead of staying on the form.
				OnBack();
			}

			state = State.None;

			return false;
		}

		/// <summary>
		/// Waits until the message popup opened by StartMessage is closed, then returns to idle.
		/// </summary>
		private void OnCommonMessage()
		{
			UIManager uiManager = EngineSingleton<UIManager>.Instance;

			if (uiManager.IsShowingPopUpWindow(PopUpWindowType.Normal)) return;

			state = State.None;
		}

		/// <summary>
		/// On the first frame it starts the close animation, hides the title and returns false so
		/// that it is called again. Later frames return true once the animation stops.
		/// </summary>
		protected override bool FadeOut(bool isFirstFrame)
		{
			if (isFirstFrame)
			{
				TeamMenu.TopCreateMenuRoot.CloseAnimation();

				CommonMenuUi commonMenu = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();
				if (commonMenu != null)
				{
					commonMenu.TitleMenuRoot.HideMenu(false);
				}

				return false;
			}

			if (TeamMenu.TopCreateMenuRoot.IsPlayingAnimation())
			{
				return false;
			}

			return true;
		}

		public override void Uninit()
		{
			if (TeamMenu.TopCreateMenuRoot != null)
			{
				TeamMenu.TopCreateMenuRoot.HideMenu(false);
			}

			GlobalMenuUi globalMenu = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
			CommonMenuUi commonMenu = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();
			if (commonMenu != null)
			{
				globalMenu.HeaderMenuRoot.HideMenu();
				commonMenu.TitleMenuRoot.HideMenu(true);
			}
		}

		public override bool OnButtonClicked(ButtonBase buttonPressed)
		{
			// The base handler gets the first chance; if it consumes the button, nothing below
			// runs.
			if (base.OnButtonClicked(buttonPressed)) return true;

			bool ret = false;

			switch (buttonPressed.ButtonID)
			{
				// 募集状態変更
				case UI.EButtonID.Team_Create_Member:
					// This toggles only the on-screen control; the value reaches the view model
					// through GetDatas when Decide is pressed.
					TeamMenu.TopCreateMenuRoot.ChangeRecruitingButton();
					AudioManager.PlaySystemSound((int)Sound.SeId.SE_04, 1f);
					ret = true;
					break;

				// 設定
				case EButtonID.Team_Create_Decide:
					// Copies the current form values into the view model before validating them.
					TeamMenu.TopCreateMenuRoot.GetDatas(ref viewModel);

					int nameLength = viewModel.TeamName.Length;
					int min = MachikoroClient.GameConfig.TeamNameLengthMin;
					int max = MachikoroClient.GameConfig.TeamNameLengthMax;
					// The range is inclusive. For example, with min 2 and max 10, a 1-character or
					// 11-character name shows the error and lengths 2 to 10 pass.
					if (nameLength < min || nameLength > max)
					{
						string text = ResourceManager.CommonTextTable.GetFormatText("TeamNameLengthErrorMessage", min, max);
						StartMessage(text);
						// CommonMessage makes Tick wait for the error popup to close before input
						// can start a new step.
						state = State.CommonMessage;
						return true;
					}

					AudioManager.PlaySystemSound((int)Sound.SeId.SE_04, 1f);

					string str = ResourceManager.CommonTextTable.GetFormatText("TeamCreateDialogInfo", viewModel.TeamName);

					UI.PopUpInfo window = new PopUpInfo(EPopUpLayout.Button2, str);

					EngineSingleton<UIManager>.Instance.ShowPopUpWindow(window);

					state = State.TeamCreateDialog;

					ret = true;
					break;

				// The style button only plays a sound here.
				case EButtonID.Team_Create_Style:
					AudioManager.PlaySystemSound((int)Sound.SeId.SE_01, 1f);
					ret = true;
					break;

				case EButtonID.Team_Change_Emblem:
					AudioManager.PlaySystemSound((int)Sound.SeId.SE_01, 1f);

					// Passing false for the API flag means the select scene only records the
					// choice without sending a server request. The chosen emblem is then sent with
					// the create request.
					TeamEmblemSelectMenuViewModel emblemViewModel = GetViewModel<TeamEmblemSelectMenuViewModel>((int)UiSceneId.TeamEmblemSelect);
					emblemViewModel.Setup(viewModel.EmblemIconId, viewModel.EmblemBgId, viewModel.EmblemFrameId, false);

					// The new scene is placed over this one, so IsTopScene goes false and Tick
					// pauses until it closes.
					EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.TeamEmblemSelect, SceneId);

					state = State.ChangeEmblem;

					ret = true;
					break;
			}

			return ret;
		}

		public override bool OnButtonHeld(ButtonBase buttonPressed)
		{
			return false;
		}

		public override bool OnHome()
		{
			TeamMenu.BGMenuRoot.CloseAnimation();

			UI.TeamMenuUi teamMenu = EngineSingleton<UIManager>.Instance.GetTeamMenuUi();
			teamMenu.BGMenuRoot.CloseAnimation();

			return base.OnHome();
		}
	}
}
