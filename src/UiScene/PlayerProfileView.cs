using UnityEngine;
using UI;
using Machikoro;

namespace UiScene
{
	/// <summary>
	/// Player profile: the profile, battle score and replay tabs, and the sub menu of actions on
	/// the player (friend request, cheer, mute, chat, report, a visit to their town). Each action
	/// that changes the friendship goes to the server and the sub menu is rebuilt from the answer;
	/// the visit fetches the player's shown deck and opens their town. The replay tab lists the player's saved
	/// replays, a row's buttons protect one (or not) and play it in the battle scene.
	/// </summary>
	public class PlayerProfileView : HomeMenuViewBase
	{
		private enum State
		{
			None,
			Main,
			ApiAction,
		}

		private PlayerProfileViewModel viewModel;
		private PlayerProfileMenuRoot profileMenu;
		private State currentState;

		protected override bool Init(bool isFirstFrame)
		{
			viewModel = GetViewModel<PlayerProfileViewModel>();
			profileMenu = UIManager.Instance.GetGlobalMenuUi().PlayerProfileRoot;
			return true;
		}

		protected override bool FadeIn(bool isFirstFrame)
		{
			if (isFirstFrame)
			{
				viewModel.UpdateButtonList();
				bool hasSubMenu = viewModel.SubMenuButtonList != null && viewModel.SubMenuButtonList.Count > 0;
				profileMenu.ShowMenu(viewModel.IsMyProfile, viewModel.IsEditable, viewModel.CanGoTown, viewModel.CanPlayReplay,
					viewModel.IsFriend, viewModel.CanViewPlayerIndex, hasSubMenu, viewModel.ProfileType, false);
				profileMenu.SetSubMenu(viewModel.SubMenuButtonList);
				profileMenu.StartOpenAnimation();
				// The header's back (and home) button leaves the profile.
				GlobalMenuUi globalMenu = UIManager.Instance.GetGlobalMenuUi();
				if (globalMenu != null)
				{
					globalMenu.HeaderMenuRoot.ShowMenu(false);
				}
				return false;
			}
			if (profileMenu.IsPlayingOpeningAnimation())
			{
				return false;
			}
			currentState = State.Main;
			return true;
		}

		protected override void OnTopSceneChanged(bool isTopScene)
		{
			profileMenu.SetEnableInput(isTopScene);
		}

		protected override void Tick(bool isFirstFrame)
		{
			base.Tick(isFirstFrame);
			if (!IsTopScene || currentState != State.ApiAction)
			{
				return;
			}
			currentState = State.Main;
			profileMenu.SetEnableInput(true);
			if (WebApi.WebApiManager.WebApi.IsSucceeded && WebApi.WebApiManager.WebApi is WebApi.DecksOthersPlayerIdDisplay)
			{
				// The player's shown deck is in: their town is visited, the profile's player in its header.
				GetViewModel<InOtherTownMenuViewModel>((int)UiSceneId.InOtherTownMenu).Setup(viewModel.PlayerName, viewModel.AvatarId, viewModel.PlayerLv, viewModel.PlayerTitleId);
				ChangeNextScene((int)UiSceneId.InOtherTownMenu, false);
			}
			else if (WebApi.WebApiManager.WebApi.IsSucceeded && WebApi.WebApiManager.WebApi is WebApi.BattleReplayPlayerIdBattleId replayApi)
			{
				PlayReplay(replayApi.BattleId);
			}
			else if (WebApi.WebApiManager.WebApi.IsSucceeded && WebApi.WebApiManager.WebApi.ApiId >= WebApi.ApiId.BattleReplayList && WebApi.WebApiManager.WebApi.ApiId <= WebApi.ApiId.BattleReplayPlayerIdList)
			{
				// The replay list (listed, saved, protected) is in: the replay tab shows it.
				viewModel.RefreshReplayList();
				profileMenu.UpdateReplayList(viewModel);
			}
			else if (WebApi.WebApiManager.WebApi.IsSucceeded)
			{
				viewModel.RefreshPlayerProfile();
				viewModel.UpdateButtonList();
				profileMenu.SetSubMenu(viewModel.SubMenuButtonList);
			}
		}

		protected override bool FadeOut(bool isFirstFrame)
		{
			if (isFirstFrame)
			{
				profileMenu.StartCloseAnimation();
				return false;
			}
			if (profileMenu.IsPlayingAnimation())
			{
				return false;
			}
			profileMenu.HideMenu();
			return true;
		}

		public override void Uninit()
		{
			if (profileMenu != null)
			{
				profileMenu.HideMenu();
			}
		}

		public override bool OnButtonClicked(ButtonBase buttonPressed)
		{
			if (base.OnButtonClicked(buttonPressed))
			{
				return true;
			}
			if (currentState != State.Main)
			{
				return false;
			}
			switch (buttonPressed.ButtonID)
			{
			case EButtonID.ProfileTabProfile:
				ChangeTab(PlayerProfileMenuRoot.TabType.Profile);
				return true;
			case EButtonID.ProfileTabBattleScore:
				ChangeTab(PlayerProfileMenuRoot.TabType.BattleScore);
				return true;
			case EButtonID.ProfileTabReplay:
				ChangeTab(PlayerProfileMenuRoot.TabType.Replay);
				return ExecApi(viewModel.IsMyProfile ? (WebApi.WebApiBase)new WebApi.BattleReplayList() : new WebApi.BattleReplayPlayerIdList(viewModel.PlayerId));
			case EButtonID.ReplayFavorite:
			case EButtonID.ReplayPlayStart:
				{
					// A row's protect toggles its protection; its play fetches the replay to play.
					ReplayListButton row = buttonPressed.GetComponentInParent<ReplayListButton>();
					Replay replay = (row != null) ? viewModel.GetReplayData(row.GetDataIndex()) : null;
					if (replay == null)
					{
						return false;
					}
					AudioManager.PlaySystemSound((int)Sound.SeId.SE_01);
					if (buttonPressed.ButtonID == EButtonID.ReplayPlayStart)
					{
						return ExecApi(new WebApi.BattleReplayPlayerIdBattleId(viewModel.PlayerId, replay.battleId));
					}
					return ExecApi(replay.isFavorite ? (WebApi.WebApiBase)new WebApi.BattleReplayReplayIdProtectOff(replay.uniqueId) : new WebApi.BattleReplayReplayIdProtectOn(replay.uniqueId));
				}
			case EButtonID.InputNameRename:
				GetViewModel<EtcMenuChangeNameViewModel>((int)UiSceneId.EtcMenuChangeName).Setup();
				return OpenEdit(UiSceneId.EtcMenuChangeName);
			case EButtonID.ChangeComment:
				GetViewModel<EditCommentMenuViewModel>((int)UiSceneId.EditComment).Setup();
				return OpenEdit(UiSceneId.EditComment);
			case EButtonID.ChangePlayerTitle:
				GetViewModel<PlayerTitleSelectMenuViewModel>((int)UiSceneId.PlayerTitleSelectMenu).Setup(ESortSet.PlayerTitle_Default);
				return OpenEdit(UiSceneId.PlayerTitleSelectMenu);
			case EButtonID.ProfileSubButton:
				{
					PlayerProfileSubMenuButton button = buttonPressed.GetComponentInParent<PlayerProfileSubMenuButton>();
					if (button == null)
					{
						return false;
					}
					AudioManager.PlaySystemSound((int)Sound.SeId.SE_04);
					return ExecSubMenu(button.ButtonType);
				}
			}
			return false;
		}

		/// <summary>
		/// The battle this profile was opened from has ended: the profile, if open, closes as by the back button.
		/// </summary>
		public void BattleEnd()
		{
			// Only a profile open on the screen stack is closed (the battle scene asks at every end).
			if (UiSceneManager.Instance.IsSceneStacked((int)UiSceneId.PlayerProfile)) OnBack();
		}

		/// <summary>
		/// The replay fetched is played: the battle scene replays its settings and commands.
		/// </summary>
		private void PlayReplay(ulong battleId)
		{
			var replay = LitJson.JsonMapper.ToObject<Machikoro.Battle.BattleReplay>(MachikoroClient.ViewModel.RefReplay.Replay);
			BattleParams battleParams = MachikoroClient.BattleParams;
			battleParams.BattleId = battleId;
			battleParams.BattleSettings = replay.Settings;
			battleParams.BattleResume = null;
			battleParams.BattleReplay = replay;
			ChangeLevel("Battle");
		}

		/// <summary>
		/// Opens an edit of the player's own profile (name, comment, title) over the profile.
		/// </summary>
		private bool OpenEdit(UiSceneId sceneId)
		{
			AudioManager.PlaySystemSound((int)Sound.SeId.SE_04);
			EngineSingleton<UiSceneManager>.Instance.CreateScene((int)sceneId, SceneId);
			return true;
		}

		private void ChangeTab(PlayerProfileMenuRoot.TabType tabType)
		{
			AudioManager.PlaySystemSound((int)Sound.SeId.SE_01);
			profileMenu.ChangeTab(tabType);
		}

		/// <summary>
		/// Runs a sub menu action on the shown player.
		/// </summary>
		private bool ExecSubMenu(ProfileButtonType buttonType)
		{
			ulong playerId = viewModel.PlayerId;
			WebApi.WebApiBase api = null;
			switch (buttonType)
			{
			case ProfileButtonType.SendChat:
				ChatManager.Instance.BeginOneToOneChat(playerId, viewModel.PlayerName, viewModel.AvatarId);
				return true;
			case ProfileButtonType.NoticeBreach:
				GetViewModel<ViolationReportWindowViewModel>((int)UiSceneId.ViolationReport).Setup(MachikoroClient.ViewModel.PlayerInfo.PlayerId, playerId, viewModel.PlayerName);
				EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.ViolationReport, SceneId);
				return true;
			case ProfileButtonType.GotoTown:
				api = new WebApi.DecksOthersPlayerIdDisplay(playerId);
				break;
			case ProfileButtonType.ApplyFriend:
				api = new WebApi.FriendsRequest(playerId);
				break;
			case ProfileButtonType.ApplyFriendWithdraw:
				api = new WebApi.FriendsReject(playerId);
				break;
			case ProfileButtonType.Assist:
				api = new WebApi.FriendsCheer(playerId);
				break;
			case ProfileButtonType.Mute:
				api = new WebApi.MutesPlayerIdAdd(playerId);
				break;
			case ProfileButtonType.ReleaseMute:
				api = new WebApi.MutesPlayerIdRemove(playerId);
				break;
			case ProfileButtonType.InviteTeam:
				api = new WebApi.TeamTeamIdInvite(MachikoroClient.ViewModel.MyTeamId, playerId);
				break;
			case ProfileButtonType.PermissionTeam:
				api = new WebApi.TeamTeamIdAccept(MachikoroClient.ViewModel.MyTeamId, playerId);
				break;
			case ProfileButtonType.RejectTeam:
			case ProfileButtonType.CancelInviteTeam:
				api = new WebApi.TeamTeamIdRequestPlayerIdReject(MachikoroClient.ViewModel.MyTeamId, playerId);
				break;
			}
			return ExecApi(api);
		}

		/// <summary>
		/// Sends a request about the shown player; its answer is taken in Tick.
		/// </summary>
		private bool ExecApi(WebApi.WebApiBase api)
		{
			if (api == null)
			{
				return false;
			}
			profileMenu.SetEnableInput(false);
			if (ExecWebApi(api))
			{
				currentState = State.ApiAction;
			}
			else
			{
				profileMenu.SetEnableInput(true);
			}
			return true;
		}
	}
}
