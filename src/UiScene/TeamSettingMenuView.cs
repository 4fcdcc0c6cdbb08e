/*
 * Team settings screen where a member can rename the team, edit its comment, toggle recruiting,
 * pick a team style, change the emblem or leave the team. A button click shows a popup and sets
 * state. Tick runs only while this scene is on top: it polls that popup until it closes, reads the
 * pressed button, and then either starts a TeamEdit or member-status web call or goes back to
 * None. A Wait state reads the result from WebApiManager.WebApi on a later Tick. Recruit and style
 * edits stay local until Back or Home, when a three-button dialog decides whether to save, discard
 * or stay.
 */
using UI;
using Machikoro;

namespace UiScene
{
    public class TeamSettingMenuView : TeamMenuViewBase
    {
        /// <summary>
        /// Holds the entered text and the locally edited recruit, style and emblem values that
        /// every web call and list refresh reads.
        /// </summary>
        TeamSettingMenuViewModel viewModel;

        UI.TeamMenuUi TeamMenu;
        /// <summary>
        /// Each value other than None names the popup or request now pending. Tick handles every
        /// value except None and ChangeEmblem; ChangeEmblem is cleared in OnTopSceneChanged when
        /// this scene is on top again.
        /// </summary>
        enum State
        {
            None,
            TeamNameEditDialog,
            TeamNameEditAccept,
            WaitTeamNameEdit,
            NameEditLengthErrorDialog,
            TeamCommentEditDialog,
            WaitTeamCommentEdit,
            CommentEditLengthErrorDialog,
            TeamLeaveDialog,
            WaitTeamLeave,
            FinishDialog,
            TeamStyleDialog,
            SettingChangedDialog,
            WaitTeamSettingChange,
            ChangeEmblem,
        };

        /// <summary>
        /// Starts at None, and most flows end by setting it back to None.
        /// </summary>
        State state;

        //--------------------------------------------

        protected override bool Init(bool isFirstFrame)
        {
			SetDisableBottombutton(false);
			
			viewModel = GetViewModel<TeamSettingMenuViewModel>();

			TeamMenu = EngineSingleton<UIManager>.Instance.GetTeamMenuUi();

			return true;
        }

        protected override bool FadeIn(bool isFirstFrame)
        {
            PrevSceneId = (int)UiSceneId.TeamMenuMain;

			TeamMenu.TopSettingMenuRoot.ShowMenu(viewModel.MyTeamMemberStatus);
			TeamMenu.TopSettingMenuRoot.StartAnimation();

			GlobalMenuUi globalMenuUi = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();

            CommonMenuUi smallmenu = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();

			// The header and player icon are hidden and the title is set only when the common menu
			// UI exists.
			if (smallmenu != null)
			{
                globalMenuUi.HeaderMenuRoot.ShowMenu(false);
	            globalMenuUi.PlayerStatus.SetVisiblePlayerIcon(false);

	            smallmenu.TitleMenuRoot.SetTitle(ResourceManager.CommonTextTable.GetText("TeamSettingTitle"));
                smallmenu.TitleMenuRoot.ShowMenu(false);
			}

            //更新の必要があるもののみ更新
            TeamMenu.TopSettingMenuRoot.UpdateList(viewModel, true);

            // The help popup appears only while the tutorial manager reports that this screen's
            // help flag should be shown.
            if (EngineSingleton<Machikoro.TutorialManager>.Instance.ShowsHelp(HelpFlags.TeamHome_Setting))
            {
                EngineSingleton<Machikoro.TutorialManager>.Instance.ShowHelp("SceneTips_TeamHome_Config", HelpFlags.TeamHome_Setting);
            }
			return true;
		}

        protected override void OnTopSceneChanged(bool isTopScene)
		{
			if (isTopScene)
			{
				GlobalMenuUi globalMenuUi = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
				if (globalMenuUi != null)
				{
					globalMenuUi.HeaderMenuRoot.ShowMenu(false);
				}
				//変更があれば、表示をやり直す
				if (state == State.ChangeEmblem)
				{
					//GlobalMenuUi を呼ぶと、元に戻るので順番注意
					viewModel.UpdateEmblem();
					// The list is redrawn right after the emblem ids are refreshed, so the choice
					// from the emblem scene appears. Moving to None means later returns to the top
					// skip this refresh.
					TeamMenu.TopSettingMenuRoot.UpdateList(viewModel, true);
					state = State.None;
				}
			}
		}

        protected override void Tick(bool isFirstFrame)
        {
			// While another scene sits above this one, no state advances and its popups are left
			// alone.
			if (!IsTopScene)
			{
				return;
			}
			
			switch(state)
			{
			case State.TeamNameEditDialog:
                OnTeamNameEditDialog();
				break;
			case State.TeamNameEditAccept:
                OnTeamNameEditAccept();
				break;
			case State.WaitTeamNameEdit:
				// Runs on a Tick after the rename request started. On success the new name is
				// echoed in a one-button popup, and FinishDialog waits for that popup to close.
				if (OnApiTeamNameEdit())
				{
					string text = ResourceManager.CommonTextTable.GetFormatText("TeamNameEditFinishInfo", viewModel.InputText);
					PopUpInfo popUpInfo = new PopUpInfo(EPopUpLayout.Button1, text);
					EngineSingleton<UIManager>.Instance.ShowPopUpWindow(popUpInfo, false, false);

					state = State.FinishDialog;
				}
				else
				{
					state = State.None;
				}
				break;
			case State.NameEditLengthErrorDialog:
				// Waits for the length error popup to close, then reopens the name input, which
				// sets state back to TeamNameEditDialog so the user can try again.
				if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(UI.PopUpWindowType.Normal))
				{
					break;
				}
				OpenNameEditDialog();
				break;
			case State.TeamCommentEditDialog:
                OnTeamCommentEditDialog();
				break;
			case State.WaitTeamCommentEdit:
				// Both outcomes return to None; the list refresh on success, or the trip home on a
				// not-joined error, already happened inside OnApiTeamCommentEdit.
				if (OnApiTeamCommentEdit())
				{
					state = State.None;
				}
				else
				{
					state = State.None;
				}
				break;
			case State.CommentEditLengthErrorDialog:
				if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(UI.PopUpWindowType.Normal))
				{
					break;
				}
				OpenCommentEditDialog();
				break;
			case State.TeamLeaveDialog:
                OnTeamLeaveDialog();
				break;
			case State.WaitTeamLeave:
				// Success means the player has left the team, so the screen goes home.
				if (OnApiTeamLeaveRequest() == true)
				{
					OnHome();
				}
				else
				{
					state = State.None;
				}
				break;
			case State.TeamStyleDialog:
                OnTeamStyleDialog();
				break;
			case State.FinishDialog:
				if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(UI.PopUpWindowType.Normal))
				{
					break;
				}
				state = State.None;
				break;
			case State.SettingChangedDialog:
				OnSettingChangedDialog();
				break;
			case State.WaitTeamSettingChange:
				// Once the settings are saved, the Back or Home press that opened the save dialog
				// is carried out; on failure the user stays here.
				if (OnApiTeamSettingChange() == true)
				{
					OnDelayEnd();
				}
				state = State.None;
				break;
			}
        }

		//名前変更ダイアログ
		bool OnTeamNameEditDialog()
		{
			// Returns false while the name input window is still open, so Tick calls it again next
			// frame.
			if (EngineSingleton<UIManager>.Instance.IsShowingPopUpInputWindow(true))
			{
				return false;
			}
			
			// Any button other than OK counts as cancelling and returns to None.
			var isSelect = EngineSingleton<UIManager>.Instance.GetPopUpInputWindowButtonID(true) == EButtonID.Common_Window_Ok;
			if (isSelect)
			{
				//入力された文字列を保存
				viewModel.InputText = EngineSingleton<UIManager>.Instance.GetPopupInputWindowText(true);

				//入力された文字列が不正だったらエラー表示
				var textLength = viewModel.InputText.Length;
				var minLength = MachikoroClient.GameConfig.TeamNameLengthMin;
				var maxLength = MachikoroClient.GameConfig.TeamNameLengthMax;
				// Length is string.Length, in UTF-16 code units. Example with a minimum of 2 and a
				// maximum of 10: "A" (1) and an 11-character name both fail, and lengths 2 through
				// 10 go on to confirmation.
				if (textLength < minLength || maxLength < textLength)
				{
					var text = ResourceManager.CommonTextTable.GetFormatText("TeamNameLengthErrorMessage", minLength, maxLength);
					PopUpInfo popUpInfo = new PopUpInfo(EPopUpLayout.Button1, text);
					EngineSingleton<UIManager>.Instance.ShowPopUpWindow(popUpInfo, false, false);
					state = State.NameEditLengthErrorDialog;
				}
				else
				{
					//変更前　変更後名前の確認
					var text = ResourceManager.CommonTextTable.GetFormatText("TeamNameEditAcceptInfo", viewModel.InputText);
					PopUpInfo popUpInfo = new PopUpInfo(EPopUpLayout.Button2, text);
					EngineSingleton<UIManager>.Instance.ShowPopUpWindow(popUpInfo, false, false);
					state = State.TeamNameEditAccept;
				}
			}
			else
			{
				state = State.None;
			}
			
			return true;
		}

		//名前変更の最終確認
		bool OnTeamNameEditAccept()
		{
			// The confirmation popup shows the entered name. Only Yes sends the request, and if
			// ExecWebApi returns false the state drops back to None.
			if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(UI.PopUpWindowType.Normal))
			{
				return false;
			}

			var isSelect = EngineSingleton<UIManager>.Instance.GetPopUpWindowButtonID(UI.PopUpWindowType.Normal) == EButtonID.Common_Window_Yes;
			if (isSelect)
			{
				if (ApiTeamNameEdit())
				{
					state = State.WaitTeamNameEdit;
				}
				else
				{
					state = State.None;
				}
			}
			else
			{
				state = State.None;
			}

			return true;
		}

		//コメント変更
		bool OnTeamCommentEditDialog()
		{
			if (EngineSingleton<UIManager>.Instance.IsShowingPopUpInputWindow(false))
			{
				return false;
			}
			
			var isSelect = EngineSingleton<UIManager>.Instance.GetPopUpInputWindowButtonID(false) == EButtonID.Common_Window_Ok;
			if (isSelect)
			{
				//入力された文字列を保存
				viewModel.InputText = EngineSingleton<UIManager>.Instance.GetPopupInputWindowText(false);

				//入力された文字列が不正だったらエラー表示
				var textLength = viewModel.InputText.Length;
				var maxLength = MachikoroClient.GameConfig.TeamCommentLengthMax;
				// Only the maximum is checked, so an empty comment passes. A valid comment is sent
				// at once, with no confirmation popup.
				if (maxLength < textLength)
				{
					var text = ResourceManager.CommonTextTable.GetFormatText("InputErrorTextLengthTypeB", maxLength);
					PopUpInfo popUpInfo = new PopUpInfo(EPopUpLayout.Button1, text);
					EngineSingleton<UIManager>.Instance.ShowPopUpWindow(popUpInfo, false, false);
					state = State.CommentEditLengthErrorDialog;
				}
				else
				{
					if (ApiTeamCommentEdit())
					{
						state = State.WaitTeamCommentEdit;
					}
					else
					{
						state = State.None;
					}
				}
			}
			else
			{
				state = State.None;
			}
			
			return true;
		}
		
		//脱退ダイアログ
		bool OnTeamLeaveDialog()
		{
			if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(UI.PopUpWindowType.Normal))
			{
				return false;
			}

			// Yes sends a request that sets the player's own member status to Leaved.
			var isSelect = EngineSingleton<UIManager>.Instance.GetPopUpWindowButtonID(UI.PopUpWindowType.Normal) == EButtonID.Common_Window_Yes;
			if (isSelect)
			{
				if (ApiTeamLeaveRequest())
				{
					state = State.WaitTeamLeave;
				}
				else
				{
					state = State.None;
				}
			}
			else
			{
				state = State.None;
			}
			
			return true;
		}

		//チームスタイルダイアログ
		bool OnTeamStyleDialog()
		{
			if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(UI.PopUpWindowType.Normal))
			{
				return false;
			}

			var buttonId = EngineSingleton<UIManager>.Instance.GetPopUpWindowButtonID(UI.PopUpWindowType.Normal);
			// Team1 to Team4 map to easy, normal, hard and super_hard. Any other button keeps the
			// current style, but the list is still redrawn and UpdateSettingChanged still runs.
			switch (buttonId)
			{
			case EButtonID.Common_Window_Team1:
				viewModel.TeamStyle = Machikoro.TeamStyle.easy;
				break;
			
			case EButtonID.Common_Window_Team2:
				viewModel.TeamStyle = Machikoro.TeamStyle.normal;
				break;
			
			case EButtonID.Common_Window_Team3:
				viewModel.TeamStyle = Machikoro.TeamStyle.hard;
				break;
			
			case EButtonID.Common_Window_Team4:
				viewModel.TeamStyle = Machikoro.TeamStyle.super_hard;
				break;
			}
			TeamMenu.TopSettingMenuRoot.UpdateList(viewModel, false);
			viewModel.UpdateSettingChanged();

			state = State.None;
			return true;
		}

		bool OnSettingChangedDialog()
		{
			if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(UI.PopUpWindowType.Normal))
			{
				return false;
			}

			// Answers the three-button dialog opened in OnButtonClicked. Yes saves, then navigates
			// once the save succeeds. Cancel calls ResetSetting and carries out the pending
			// navigation without saving. No or Close stays on this screen.
			var id = EngineSingleton<UIManager>.Instance.GetPopUpWindowButtonID(UI.PopUpWindowType.Normal);
			if (id == EButtonID.Common_Window_Yes)
			{
				if (ApiTeamSettingChange())
				{
					state = State.WaitTeamSettingChange;
				}
				else
				{
					state = State.None;
				}
			}
			else if (id == EButtonID.Common_Window_Cancel)
			{
				viewModel.ResetSetting();
				OnDelayEnd();
				state = State.None;
			}
			else if (id == EButtonID.Common_Window_No || id == EButtonID.Common_Window_Close)
			{
				state = State.None;
			}
			return true;
		}

        protected override bool FadeOut(bool isFirstFrame)
        {
            // The first frame starts the close animation and hides the title. Later frames return
            // false until the animation stops.
            if (isFirstFrame)
            {
				TeamMenu.TopSettingMenuRoot.CloseAnimation();
				EngineSingleton<UIManager>.Instance.GetCommonMenuUi().TitleMenuRoot.HideMenu(false);
                return false;
            }

            if (TeamMenu.TopSettingMenuRoot.IsPlayingAnimation())
			{
				return false;
			}

            return true;
        }

        public override void Uninit()
        { 
            var ui = TeamMenu;
            if (ui.TopSettingMenuRoot != null)
            {
                ui.TopSettingMenuRoot.HideMenu();
            }

			// When leaving by going back, Setup is called again on the team main menu's view
			// model.
			if (GoesBack)
			{
				TeamMenuMainViewModel teamMenuMainViewModel = GetViewModel<TeamMenuMainViewModel>((int)UiSceneId.TeamMenuMain);
				teamMenuMainViewModel.Setup();
			}
		}

		//ーーーーーーーーー　ボタンイベント　ーーーーーーーーー

		public override bool OnButtonClicked(UI.ButtonBase buttonPressed)
        {
			// With unsaved recruit or style edits, Back and Home are held back: the button id goes
			// into DelayEndButton, and OnDelayEnd replays it once the dialog is answered. This
			// check runs before the base handler, so the base handler never receives these
			// presses.
			if (viewModel.IsSettingChanged)
			{
				if (buttonPressed.ButtonID == EButtonID.Common_Back ||
					buttonPressed.ButtonID == EButtonID.Common_Home)
				{
					var info = new PopUpInfo(EPopUpLayout.Button3, ResourceManager.CommonTextTable.GetText("TeamSettingChangeDialog"));
					EngineSingleton<UIManager>.Instance.ShowPopUpWindow(info, false, false);

					viewModel.DelayEndButton = buttonPressed.ButtonID;
					state = State.SettingChangedDialog;
					return true;
				}
			}
			if (base.OnButtonClicked(buttonPressed))
			{
				return true;
			}

			switch (buttonPressed.ButtonID)
            {
				case EButtonID.Team_Setting_Name:
					AudioManager.PlaySystemSound((int)Sound.SeId.SE_01, 1, false);
				    OpenNameEditDialog();
				    return true;
				case EButtonID.Team_Setting_Recruit:
					// Recruiting is only toggled locally here; it reaches the server with the next
					// TeamEdit call.
					viewModel.IsMemberRecruit = !viewModel.IsMemberRecruit;
					TeamMenu.TopSettingMenuRoot.ChangeRecruitBtn(viewModel.IsMemberRecruit);
					AudioManager.PlaySystemSound((int)Sound.SeId.SE_01, 1, false);
					viewModel.UpdateSettingChanged();
					return true;
				case EButtonID.Team_Setting_Comment:
					AudioManager.PlaySystemSound((int)Sound.SeId.SE_01, 1, false);
				    OpenCommentEditDialog();
				    return true;
				case EButtonID.Team_Setting_Leave:
					{
					var text = ResourceManager.CommonTextTable;
					var leaveText = string.Empty;
					// A leader with other members, a leader alone and a non-leader each get
					// different wording. Example: the leader of a two-member team sees
					// TeamLeaveDialogLeader.
					if (viewModel.MyTeamMemberStatus == Machikoro.TeamMemberStatus.Leader)
					{
						if (MachikoroClient.ViewModel.MyTeam.Members.Count > 1)
						{
							leaveText = text.GetText("TeamLeaveDialogLeader");
						}
						else
						{
							leaveText = text.GetText("TeamLeaveDialogLeaderNoMember");
						}
					}
					else
					{
						leaveText = text.GetText("TeamLeaveDialogInfo");
					}
					PopUpInfo popUpInfo = new PopUpInfo(EPopUpLayout.Button2, leaveText);
			        EngineSingleton<UIManager>.Instance.ShowPopUpWindow(popUpInfo, false, false);
					}
					AudioManager.PlaySystemSound((int)Sound.SeId.SE_01, 1, false);
					state = State.TeamLeaveDialog;
					return true;
				case EButtonID.Team_Setting_Style:
				{
					var info = new PopUpInfo(EPopUpLayout.Button4, ResourceManager.CommonTextTable.GetText("TeamStyleDialog"));
        			EngineSingleton<UIManager>.Instance.ShowPopUpWindow(info, false, false);
					}
					AudioManager.PlaySystemSound((int)Sound.SeId.SE_01, 1, false);
        			state = State.TeamStyleDialog;
					return true;
				case EButtonID.Team_Change_Emblem:
					AudioManager.PlaySystemSound((int)Sound.SeId.SE_01, 1, false);
					// The emblem scene is created as a child of this one with the current icon,
					// background and frame ids. ChangeEmblem stays set until OnTopSceneChanged
					// finds this scene on top again.
					TeamEmblemSelectMenuViewModel emblemViewModel = GetViewModel<TeamEmblemSelectMenuViewModel>((int)UiSceneId.TeamEmblemSelect);
					emblemViewModel.Setup(viewModel.EmblemIconId, viewModel.EmblemBgId, viewModel.EmblemFrameId, true);
					EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.TeamEmblemSelect, this.SceneId);
					state = State.ChangeEmblem;
					return true;

                default:
				    return false;
            }
        }
		void OpenNameEditDialog()
		{
			PopUpInputInfo info = new PopUpInputInfo();

			var minLength = MachikoroClient.GameConfig.TeamNameLengthMin;
			var maxLength = MachikoroClient.GameConfig.TeamNameLengthMax;
			info.text = ResourceManager.CommonTextTable.GetFormatText("TeamNameEditDialogInfo", minLength, maxLength);
			info.inputLimit = maxLength;
			EngineSingleton<UIManager>.Instance.ShowPopUpInputWindow(true, info, false);
			state = State.TeamNameEditDialog;
		}

		void OpenCommentEditDialog()
		{
			PopUpInputInfo info = new PopUpInputInfo();

			var maxLength = MachikoroClient.GameConfig.TeamCommentLengthMax;
			info.text = ResourceManager.CommonTextTable.GetFormatText("TeamCommentEditDialogInfo", maxLength);
			info.inputLimit = maxLength;
			EngineSingleton<UIManager>.Instance.ShowPopUpInputWindow(false, info, false);
			state = State.TeamCommentEditDialog;
		}

		void OnDelayEnd()
		{
			// OnButtonClicked stores only Back or Home here, and any other value does nothing.
			switch (viewModel.DelayEndButton)
			{
				case EButtonID.Common_Back:
					OnBack();
					break;
				case EButtonID.Common_Home:
					OnHome();
					break;
			}
		}

        public override bool OnButtonHeld(UI.ButtonBase buttonPressed)
        {
            return false;
        }

		//ーーーーーーーーー　WEBAPI　ーーーーーーーーー
		bool ApiTeamNameEdit()
		{
            var name = viewModel.InputText;
            // The current recruit and style values are sent with the new name, so a rename also
            // saves any unsaved edits to those.
            var webApi = new WebApi.TeamEdit(new WebApi.TeamEdit.Param { Name = name, IsRecruting = viewModel.IsMemberRecruit, Style = viewModel.TeamStyle });
			if (ExecWebApi(webApi))
			{
                return true;
			}
			return false;
		}
		bool OnApiTeamNameEdit()
		{
            WebApi.WebApiBase webApi = WebApi.WebApiManager.WebApi;
            // On failure, a not-joined team error sends the player home. Either way, returning
            // false sends Tick back to None.
            if (webApi.IsSucceeded)
            {
				viewModel.ResetSetting();
				TeamMenu.TopSettingMenuRoot.ShowMenu(viewModel.MyTeamMemberStatus);
				TeamMenu.TopSettingMenuRoot.UpdateList(viewModel, true);
				return true;
            }
			else
			{
				if (webApi.Error.IsTeamErrorNotJoined())
				{
					OnHome();
				}
			}
			return false;
		}
		bool ApiTeamCommentEdit()
		{
            var comment = viewModel.InputText;
            // Like the rename, a comment edit also carries the current recruit and style values.
            var webApi = new WebApi.TeamEdit(new WebApi.TeamEdit.Param { Comment = comment, IsRecruting = viewModel.IsMemberRecruit, Style = viewModel.TeamStyle });
			if (ExecWebApi(webApi))
			{
                return true;
			}
			return false;
		}
		bool OnApiTeamCommentEdit()
		{
			WebApi.WebApiBase webApi = WebApi.WebApiManager.WebApi;
			if (webApi.IsSucceeded)
			{
				viewModel.ResetSetting();
				TeamMenu.TopSettingMenuRoot.ShowMenu(viewModel.MyTeamMemberStatus);
				TeamMenu.TopSettingMenuRoot.UpdateList(viewModel, true);
				return true;
			}
			else
			{
				if (webApi.Error.IsTeamErrorNotJoined())
				{
					OnHome();
				}
			}
			return false;
		}
		bool ApiTeamSettingChange()
		{
            // Sends only recruit and style; name and comment are left unset in the parameters.
            var webApi = new WebApi.TeamEdit(new WebApi.TeamEdit.Param { IsRecruting = viewModel.IsMemberRecruit, Style = viewModel.TeamStyle });
			if (ExecWebApi(webApi))
			{
                return true;
			}
			return false;
		}
		bool OnApiTeamSettingChange()
		{
			WebApi.WebApiBase webApi = WebApi.WebApiManager.WebApi;
			if (webApi.IsSucceeded)
			{
				return true;
			}
			else
			{
				if (webApi.Error.IsTeamErrorNotJoined())
				{
					OnHome();
				}
			}
			return false;
		}
        bool ApiTeamLeaveRequest()
        {
			var id = MachikoroClient.ViewModel.PlayerInfo.PlayerId;
            // The request targets the player's own id and marks that player as Leaved.
            var webApi = new WebApi.TeamMemberMemberIdEdit(id, TeamMemberStatus.Leaved);
			if (ExecWebApi(webApi))
			{
                return true;
			}

			return false;
        }

        bool OnApiTeamLeaveRequest()
        { 
            WebApi.WebApiBase webApi = WebApi.WebApiManager.WebApi;
            // Success also needs the client to report that no team is joined; a succeeded call
            // while IsJoinedTeam is still true counts as failure.
            if (webApi.IsSucceeded && !MachikoroClient.ViewModel.IsJoinedTeam)
            {
				return true;
            }
			else
			{
				if (webApi.Error.IsTeamErrorNotJoined())
				{
					OnHome();
				}
			}
			return false;
        }
		public override bool OnHome()
		{
			// The background close animation starts before the base home handling runs.
			TeamMenu.BGMenuRoot.CloseAnimation();
			return base.OnHome();
		}
	}
}
