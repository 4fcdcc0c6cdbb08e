/*
 * Runs a team profile window as a state machine that advances once per frame. Button clicks open a
 * Yes/No popup and set a dialog state, and Tick calls the matching handler only while this scene
 * is on top. A Yes answer sends a web request to join, cancel a join request, accept an invite or
 * refuse one. The matching wait state then polls the shared WebApi result; on success it reloads
 * the view model from the client's RefTeam, redraws the list and shows a one-button notice, and
 * FinishDialog returns to None once that notice closes. Tapping a member opens a balloon whose
 * choice fetches that player's profile and switches scenes.
 */
using System.Collections.Generic;
using UnityEngine;
using UI;
using Machikoro;

namespace UiScene
{
	public class TeamProfileWindowView : HomeMenuWithBgViewBase
	{
		/// <summary>
		/// Each value is one step of a confirm, send and notify sequence: dialog states wait for a
		/// popup to close, and Wait states poll the web request result.
		/// </summary>
		enum State
		{
			None,
			SendJoinRequestDialog,
			WaitJoinRequest,
			SendCancelJoinDialog,
			WaitCancelJoin,
			PermitInviteDialog,
			WaitPermitInvite,
			RejectInviteDialog,
			WaitRejectInvite,
			FinishDialog,
			ListBalloon,
			WaitPlayerProfile,
		}

		TeamProfileWindowViewModel viewModel;
		TeamMenuUi TeamMenu;

		/// <summary>
		/// FadeIn resets this to None, and Tick does nothing while it is None.
		/// </summary>
		State state = State.None;

		/// <summary>
		/// Set when a member row is tapped and read by ApiPlayerProfile to build the profile
		/// request, so it must be filled before the ListBalloon state runs.
		/// </summary>
		Machikoro.PlayerListItemViewModel selectedMemberData;

		public TeamProfileWindowView()
		{
		}

		/// <summary>
		/// Caches the view model and team menu UI, which FadeIn, Tick, the button handlers and the
		/// API handlers all dereference.
		/// </summary>
		protected override bool Init (bool isFirstFrame)
		{
			SetDisableBottombutton(false);

			viewModel = GetViewModel<TeamProfileWindowViewModel>();
			TeamMenu = EngineSingleton<UIManager>.Instance.GetTeamMenuUi();

			return true;
		}

		/// <summary>
		/// Clears the previous scene id and any pending step, shows and animates the profile
		/// window, fills it from the view model, and hides the global header and player icon when
		/// the global menu exists.
		/// </summary>
		protected override bool FadeIn (bool isFirstFrame)
		{
			PrevSceneId = (int)UiSceneId.None;
			state = State.None;

			TeamMenu.TopProfileWindowRoot.ShowMenu();
			TeamMenu.TopProfileWindowRoot.StartAnimation();
			TeamMenu.TopProfileWindowRoot.UpdateList(viewModel);

			//헤더 HIDE
			var gmenu = UIManager.Instance.GetGlobalMenuUi();
			if(gmenu != null)
			{
				gmenu.HeaderMenuRoot.HideMenu();
				gmenu.PlayerStatus.SetVisiblePlayerIcon(false);
			}

			return true;
		}

		protected override void OnTopSceneChanged (bool isTopScene)
		{
			if (isTopScene)
			{
			}
		}

		/// <summary>
		/// Runs one step of the state machine per frame and pauses entirely while another scene is
		/// on top, so a pending step resumes when this scene becomes top again.
		/// </summary>
		protected override void Tick (bool isFirstFrame)
		{
			if (IsTopScene == false)
			{
				return;
			}

			switch (state)
			{
				case State.SendJoinRequestDialog:
					OnSendJoinRequestDialog();
					break;

				// Unlike the other wait states, the join request's success notice is shown here,
				// based on the handler's true result; OnApiJoinRequest itself only refreshes the
				// list.
				case State.WaitJoinRequest:
					if(OnApiJoinRequest())
					{
						//申請完了ダイアログ
						var infoText = ResourceManager.CommonTextTable.GetText("TeamSendJoinRequestFinish");
						var popupInfo = new UI.PopUpInfo(UI.EPopUpLayout.Button1, infoText);
						EngineSingleton<UIManager>.Instance.ShowPopUpWindow(popupInfo, false, false);
						state = State.FinishDialog;
					}
					break;

				case State.SendCancelJoinDialog:
					OnSendCancelJoinDialog();
					break;

				case State.WaitCancelJoin:
					OnApiCancenJoinRequest();
					break;

				case State.PermitInviteDialog:
					OnPermitInviteDialog();
					break;

				case State.WaitPermitInvite:
					OnApiPermitInvite();
					break;

				case State.RejectInviteDialog:
					OnRejectInviteDialog();
					break;

				case State.WaitRejectInvite:
					OnApiRejectInvite();
					break;

				case State.FinishDialog:
					OnFinishDialog();
					break;

				case State.ListBalloon:
					OnListBalloon();
					break;

				case State.WaitPlayerProfile:
					OnApiPlayerProfile();
					break;
			}
		}

		/// <summary>
		/// Returns false while the confirmation popup is still open, so Tick tries again next
		/// frame. Once it closes, a Yes press sends the request and moves to WaitJoinRequest, and
		/// any other button returns to None.
		/// </summary>
		bool OnSendJoinRequestDialog()
		{
			//ダイアログ
			if(EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(PopUpWindowType.Normal)){
				return false;
			}
			
			bool isRequestSend = EngineSingleton<UIManager>.Instance.GetPopUpWindowButtonID(PopUpWindowType.Normal) == EButtonID.Common_Window_Yes;
			if (isRequestSend && ApiJoinRequest())
			{
				state = State.WaitJoinRequest;
				return true;
			}

			state = State.None;
			return true;
		}

		/// <summary>
		/// Same flow as OnSendJoinRequestDialog, sending the cancel request and moving to
		/// WaitCancelJoin on Yes.
		/// </summary>
		bool OnSendCancelJoinDialog()
		{
			//ダイアログ
			if(EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(PopUpWindowType.Normal)){
				return false;
			}
			
			bool isRequestSend = EngineSingleton<UIManager>.Instance.GetPopUpWindowButtonID(PopUpWindowType.Normal) == EButtonID.Common_Window_Yes;
			if (isRequestSend && ApiCancenJoinRequest())
			{
				state = State.WaitCancelJoin;
				return true;
			}

			state = State.None;
			return true;
		}

		/// <summary>
		/// Same flow, sending the invite acceptance and moving to WaitPermitInvite on Yes.
		/// </summary>
		bool OnPermitInviteDialog()
		{
			//ダイアログ
			if(EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(PopUpWindowType.Normal)){
				return false;
			}
			
			bool isRequestSend = EngineSingleton<UIManager>.Instance.GetPopUpWindowButtonID(PopUpWindowType.Normal) == EButtonID.Common_Window_Yes;
			if (isRequestSend && ApiPermitInvite())
			{
				state = State.WaitPermitInvite;
				return true;
			}

			state = State.None;
			return true;
		}
		
		/// <summary>
		/// Same flow, sending the invite refusal and moving to WaitRejectInvite on Yes.
		/// </summary>
		bool OnRejectInviteDialog()
		{
			//ダイアログ
			if(EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(PopUpWindowType.Normal)){
				return false;
			}
			
			bool isRequestSend = EngineSingleton<UIManager>.Instance.GetPopUpWindowButtonID(PopUpWindowType.Normal) == EButtonID.Common_Window_Yes;
			if (isRequestSend && ApiRejectInvite())
			{
				state = State.WaitRejectInvite;
				return true;
			}
			
			state = State.None;
			return true;
		}

		/// <summary>
		/// Holds FinishDialog until the one-button notice closes, then returns to None so a new
		/// click can start another sequence.
		/// </summary>
		bool OnFinishDialog()
		{
			//ダイアログ
			if(EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(PopUpWindowType.Normal)){
				return false;
			}
			
			state = State.None;
			return true;
		}

		/// <summary>
		/// Waits until the balloon opened by OpenListBalloon closes. No selected button means it
		/// was dismissed, and the state goes back to None. Otherwise the profile of
		/// selectedMemberData is requested. Any selection leads to that request; the balloon offers
		/// only one button, with Id 1.
		/// </summary>
		void OnListBalloon()
		{
			var gmenu = UIManager.Instance.GetGlobalMenuUi();
			var balloon = gmenu.ListBalloon;
			if(balloon.IsShowing != false)
			{
				return;
			}
			
			var btnInfo = balloon.SelectedButtonInfo;
			if(btnInfo == null)
			{
				state = State.None;
				return;
			}
			
			if(ApiPlayerProfile())
			{
				state = State.WaitPlayerProfile;
			}
			else
			{
				state = State.None;
			}
		}

		/// <summary>
		/// On the first frame, starts the close animation and hides the header. After that it
		/// returns false each frame until the animation ends, and true signals that the fade-out is
		/// complete.
		/// </summary>
		protected override bool FadeOut (bool isFirstFrame)
		{
			if (isFirstFrame)
			{
				TeamMenu.TopProfileWindowRoot.CloseAnimation();
				
				var gmenu = UIManager.Instance.GetGlobalMenuUi();
				if(gmenu != null)
				{
					gmenu.HeaderMenuRoot.HideMenu();
					gmenu.PlayerStatus.SetVisiblePlayerIcon(false);
				}
				return false;
			}

			//アニメーション再生中はfalse
			if (TeamMenu.TopProfileWindowRoot.IsPlayingAnimation())
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Hides the profile window root if it still exists.
		/// </summary>
		public override void Uninit ()
		{
			if(TeamMenu.TopProfileWindowRoot != null)
			{
				TeamMenu.TopProfileWindowRoot.HideMenu();
			}
		}

		/// <summary>
		/// The base class sees the button first, and a true result from it ends handling here. Each
		/// handled case returns true; unknown IDs return false.
		/// </summary>
		public override bool OnButtonClicked (ButtonBase buttonPressed)
		{
			if (base.OnButtonClicked(buttonPressed))
			{
				return true;
			}


			switch (buttonPressed.ButtonID)
			{
				//Memberボタン
				case EButtonID.Team_Profile_Request_Join:
				{
					//申請確認ダイアログ
					var infoText = ResourceManager.CommonTextTable.GetFormatText("TeamSendJoinRequestInfo", viewModel.Team.Name);
					// The two-button layout gives the Yes/No choice that OnSendJoinRequestDialog
					// reads once SendJoinRequestDialog is set below.
					var popupInfo = new UI.PopUpInfo(UI.EPopUpLayout.Button2, infoText);
					EngineSingleton<UIManager>.Instance.ShowPopUpWindow(popupInfo, false, false);
					state = State.SendJoinRequestDialog;

					AudioManager.PlaySystemSound(3, 1f, false);
					return true;
				}

				case EButtonID.Team_Profile_Withdraw_Request:
				{
					//申請取り消し確認ダイアログ
					var infoText = ResourceManager.CommonTextTable.GetText("TeamSendCancelJoinRequestInfo");
					var popupInfo = new UI.PopUpInfo(UI.EPopUpLayout.Button2, infoText);
					EngineSingleton<UIManager>.Instance.ShowPopUpWindow(popupInfo, false, false);
					state = State.SendCancelJoinDialog;

					AudioManager.PlaySystemSound(3, 1f, false);
					return true;
				}

				case EButtonID.Team_Profile_Permit_Invite:
				{
					//招待確認ダイアログ
					var infoText = ResourceManager.CommonTextTable.GetFormatText("TeamInviteDialog", viewModel.Team.Name);
					var popupInfo = new UI.PopUpInfo(UI.EPopUpLayout.Button2, infoText);
					EngineSingleton<UIManager>.Instance.ShowPopUpWindow(popupInfo, false, false);
					state = State.PermitInviteDialog;

					AudioManager.PlaySystemSound(3, 1f, false);
					return true;
				}

				case EButtonID.Team_Profile_Reject_Invite:
				{
					//招待拒否確認ダイアログ
					var infoText = ResourceManager.CommonTextTable.GetFormatText("TeamInviteDialogDenialInfo", viewModel.Team.Name);
					var popupInfo = new UI.PopUpInfo(UI.EPopUpLayout.Button2, infoText);
					EngineSingleton<UIManager>.Instance.ShowPopUpWindow(popupInfo, false, false);
					state = State.RejectInviteDialog;
					
					AudioManager.PlaySystemSound(3, 1f, false);
					return true;
				}

				// Stores the tapped row's display data before opening the balloon, because the
				// profile request reads it only after the balloon closes.
				case EButtonID.Team_MemberList_Item:
				{
					selectedMemberData = buttonPressed.GetComponent<UI.TeamMemberListItem>().GetDispData();

					//バルーン
					OpenListBalloon(buttonPressed.gameObject);
					state = State.ListBalloon;

					AudioManager.PlaySystemSound(3, 1f, false);
					return true;
				}
				
				//建物一覧ボタン
				case EButtonID.Building_Type:
				{
					// Needs a BuildingListButtonRoot parent that has a team card; without one, the
					// click is still consumed but nothing opens.
					var menu = buttonPressed.GetComponentInParent<BuildingListButtonRoot>();
					if(menu != null &&
					   menu.TeamCard != null)
					{
						// This local shadows the viewModel field inside this case.
						var viewModel = UiSceneView.GetViewModel<TeamCardStatusViewModel>((int)UiSceneId.TeamCardStatus);
						viewModel.Setup(menu.TeamCard, UiSceneId.None, false);
						EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.TeamCardStatus, SceneId);

						AudioManager.PlaySystemSound(3, 1f, false);
					}
					
					return true;
				}
								
				//カード詳細ボタン
				case EButtonID.Team_Profile_CardDetail:
				{
					var viewModel = UiSceneView.GetViewModel<TeamBuildingListViewModel>((int)UiSceneId.TeamBuildingList);
					List<TeamCardViewModel> cardlist = null;
					// The player's own team shows MyTeam's card list; any other team uses
					// RefTeam's, the same source the API handlers reload from.
					if(this.viewModel.Team.TeamId == Machikoro.MachikoroClient.ViewModel.MyTeamId)
					{
						cardlist = Machikoro.MachikoroClient.ViewModel.MyTeam.TeamCardList;
					}
					else
					{
						cardlist = Machikoro.MachikoroClient.ViewModel.RefTeam.TeamCardList;
					}
					viewModel.Setup(UiSceneId.None, null, cardlist, false);
					EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.TeamBuildingList, SceneId);

					AudioManager.PlaySystemSound(3, 1f, false);
					return true;
				}
				
				
				default:
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Places the balloon at the tapped object's world position with a single profile entry
		/// whose Id is 1.
		/// </summary>
		void OpenListBalloon(GameObject target)
		{
			var parameter = new UI.ListBalloonInfo();
			parameter.WorldPos = target.transform.position;
			parameter.ButtonInfos = new UI.ListBalloonButtonInfo[]{
				new ListBalloonButtonInfo(){Id = 1, Text = ResourceManager.CommonTextTable.GetText("BalloonProfile")}
			};
			
			var balloon = UIManager.Instance.GetGlobalMenuUi().ListBalloon;
			balloon.ShowMenu(parameter);
		}


		public override bool OnButtonHeld (ButtonBase buttonPressed)
		{
			return false;
		}

		#region API
		
		/// <summary>
		/// Sends the join request with the viewed team's id; the caller moves to WaitJoinRequest
		/// when this returns true.
		/// </summary>
		bool ApiJoinRequest()
		{
			var request = new WebApi.TeamTeamIdRequest(viewModel.Team.TeamId);
			if (ExecWebApi(request))
			{
				return true;
			}

			return true;
		}
		
		/// <summary>
		/// Returns true only once the shared WebApi reports success, after reloading the view model
		/// from RefTeam and redrawing the list. Otherwise IsApiErrorTeamJoinChanged may leave the
		/// scene; with no such error, the state stays WaitJoinRequest and the check repeats next
		/// frame.
		/// </summary>
		bool OnApiJoinRequest()
		{
			if (WebApi.WebApiManager.WebApi.IsSucceeded)
			{
				viewModel.Setup(Machikoro.MachikoroClient.ViewModel.RefTeam);
				TeamMenu.TopProfileWindowRoot.UpdateList(viewModel);
				
				return true;
			}
			
			if (IsApiErrorTeamJoinChanged())
			{
				return false;
			}
			
			return false;
		}
		
		bool ApiCancenJoinRequest()
		{
			var request = new WebApi.TeamTeamIdReject(viewModel.Team.TeamId);
			if (ExecWebApi(request))
			{
				return true;
			}
			
			return true;
		}
		
		/// <summary>
		/// Polls the same way as OnApiJoinRequest, but also shows the cancellation notice and sets
		/// FinishDialog itself.
		/// </summary>
		bool OnApiCancenJoinRequest()
		{
			if (WebApi.WebApiManager.WebApi.IsSucceeded)
			{
				viewModel.Setup(Machikoro.MachikoroClient.ViewModel.RefTeam);
				TeamMenu.TopProfileWindowRoot.UpdateList(viewModel);

				//申請キャンセル完了ダイアログ
				var infoText = ResourceManager.CommonTextTable.GetText("TeamSendCancelJoinRequestFinish");
				var popupInfo = new UI.PopUpInfo(UI.EPopUpLayout.Button1, infoText);
				EngineSingleton<UIManager>.Instance.ShowPopUpWindow(popupInfo, false, false);
				state = State.FinishDialog;
				
				return true;
			}
			
			if (IsApiErrorTeamJoinChanged())
			{
				return false;
			}
			
			return false;
		}
		
		bool ApiPermitInvite()
		{
			var request = new WebApi.TeamTeamIdJoin(viewModel.Team.TeamId);
			if (ExecWebApi(request))
			{
				return true;
			}
			
			return true;
		}
		
		/// <summary>
		/// On success, shows the joined notice with the team name and moves to FinishDialog; until
		/// then, the state stays WaitPermitInvite.
		/// </summary>
		bool OnApiPermitInvite()
		{
			if (WebApi.WebApiManager.WebApi.IsSucceeded)
			{
				viewModel.Setup(Machikoro.MachikoroClient.ViewModel.RefTeam);
				TeamMenu.TopProfileWindowRoot.UpdateList(viewModel);
				
				//加入しました ダイアログ
				var infoText = ResourceManager.CommonTextTable.GetFormatText("TeamInviteDialogFinish", viewModel.Team.Name);
				var popupInfo = new UI.PopUpInfo(UI.EPopUpLayout.Button1, infoText);
				EngineSingleton<UIManager>.Instance.ShowPopUpWindow(popupInfo, false, false);
				state = State.FinishDialog;
				
				return true;
			}
			
			if (IsApiErrorTeamJoinChanged())
			{
				return false;
			}
			
			return false;
		}
		
		bool ApiRejectInvite()
		{
			var request = new WebApi.TeamTeamIdReject(viewModel.Team.TeamId);
			if (ExecWebApi(request))
			{
				return true;
			}
			
			return true;
		}
		
		/// <summary>
		/// On success, shows the refusal notice with the team name and moves to FinishDialog; until
		/// then, the state stays WaitRejectInvite.
		/// </summary>
		bool OnApiRejectInvite()
		{
			if (WebApi.WebApiManager.WebApi.IsSucceeded)
			{
				viewModel.Setup(Machikoro.MachikoroClient.ViewModel.RefTeam);
				TeamMenu.TopProfileWindowRoot.UpdateList(viewModel);
				
				//招待拒否完了ダイアログ
				var infoText = ResourceManager.CommonTextTable.GetFormatText("TeamInviteDialogDenialFinish", viewModel.Team.Name);
				var popupInfo = new UI.PopUpInfo(UI.EPopUpLayout.Button1, infoText);
				EngineSingleton<UIManager>.Instance.ShowPopUpWindow(popupInfo, false, false);
				state = State.FinishDialog;
				
				return true;
			}
			
			if (IsApiErrorTeamJoinChanged())
			{
				return false;
			}
			
			return false;
		}

		/// <summary>
		/// Treats the not-joined and already-joined team errors as a membership change and leaves
		/// the scene through OnBack. It returns true only in those two cases.
		/// </summary>
		bool IsApiErrorTeamJoinChanged()
		{
			var webApi = WebApi.WebApiManager.WebApi;
			
			if (webApi.Error.IsTeamErrorNotJoined())
			{
				OnBack();
				return true;
			}
			
			if (webApi.Error.IsTeamErrorAlreadyJoined())
			{
				OnBack();
				return true;
			}
			
			return false;
		}

		/// <summary>
		/// Requests the profile of the member stored by the list tap; a false result from
		/// ExecWebApi makes OnListBalloon return the state to None.
		/// </summary>
		bool ApiPlayerProfile()
		{
			var request = new WebApi.PlayerPlayerId(selectedMemberData.Id);
			if(ExecWebApi(request))
			{
				return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// On success, sets up the player profile scene with a friend request option only when the
		/// profile is not the player's own, then switches to it. Until success, the state stays
		/// WaitPlayerProfile and polls again.
		/// </summary>
		bool OnApiPlayerProfile()
		{
			if (WebApi.WebApiManager.WebApi.IsSucceeded)
			{
				var viewModel = UiSceneView.GetViewModel<PlayerProfileViewModel>((int)UiSceneId.PlayerProfile);
				var playerProfile = Machikoro.MachikoroClient.ViewModel.PlayerProfile;
				var isFriendRequest = !playerProfile.IsMyProfile;
				var isSnsAccount = true;
				viewModel.Setup(playerProfile, ProfileType.HomeProfile, isFriendRequest, isSnsAccount, null);
				ChangeNextScene((int)UiSceneId.PlayerProfile, false);
				return true;
			}
			
			return false;
		}
		
		#endregion
	}
}
