using UnityEngine;
using UI;
using Machikoro;

namespace UiScene
{
	/// <summary>
	/// Home of the player's team: its name and points, and the buttons to the member list,
	/// settings, board, donation, buildings, emblem and the team chat.
	/// </summary>
	public class TeamHomeView : TeamMenuViewBase
	{
		private TeamHomeViewModel viewModel;
		private TeamHomeRoot homeRoot;

		protected override bool Init(bool isFirstFrame)
		{
			viewModel = GetViewModel<TeamHomeViewModel>();
			homeRoot = EngineSingleton<UIManager>.Instance.GetTeamMenuUi().HomeRoot;
			return true;
		}

		protected override bool FadeIn(bool isFirstFrame)
		{
			if (isFirstFrame)
			{
				// The team's town replaces the home footer while the team menus are open.
				UIManager.Instance.GetHomeMenuUi().FooterMenuRoot.HideMenu();
				// The team's town stands in place of the player's (HideTeamTown brings it back), and its clock is hidden.
				TeamCardStatusView.UpdateTown();
				UIManager.Instance.GetHomeMenuUi().TownClockRoot.HideMenu();

				homeRoot.Setup(MachikoroClient.ViewModel.MyTeam);
				homeRoot.ShowMenu();
				homeRoot.StartAnimation();

				GlobalMenuUi globalMenu = UIManager.Instance.GetGlobalMenuUi();
				globalMenu.HeaderMenuRoot.ShowMenu(false);
				globalMenu.PlayerStatus.SetVisiblePlayerIcon(false);
				return false;
			}
			return !homeRoot.IsPlayingAnimation();
		}

		/// <summary>
		/// Coming back from a team screen, the team may have changed (name, points, emblem).
		/// </summary>
		protected override void OnTopSceneChanged(bool isTopScene)
		{
			if (isTopScene && MachikoroClient.ViewModel.IsJoinedTeam)
			{
				homeRoot.Setup(MachikoroClient.ViewModel.MyTeam);
				UIManager.Instance.GetGlobalMenuUi().HeaderMenuRoot.ShowMenu(false);
			}
		}

		protected override bool FadeOut(bool isFirstFrame)
		{
			if (isFirstFrame)
			{
				homeRoot.CloseAnimation();
				UIManager.Instance.GetGlobalMenuUi().HeaderMenuRoot.HideMenu();
				return false;
			}
			if (homeRoot.IsPlayingAnimation())
			{
				return false;
			}
			homeRoot.HideMenu();
			return true;
		}

		public override bool OnButtonClicked(ButtonBase buttonPressed)
		{
			if (base.OnButtonClicked(buttonPressed))
			{
				return true;
			}

			// The team screens replace the home and go back by opening their own target (PrevSceneId) anew; the
			// emblem select, which has none, stands over it.
			TeamViewModel team = MachikoroClient.ViewModel.MyTeam;
			switch (buttonPressed.ButtonID)
			{
			case EButtonID.Team_Home_Member:
				Decide();
				ChangeNextScene((int)UiSceneId.TeamMemberList, false);
				return true;
			case EButtonID.Team_Home_Setting:
				Decide();
				GetViewModel<TeamSettingMenuViewModel>((int)UiSceneId.TeamMenuTeamSetting).Setup();
				ChangeNextScene((int)UiSceneId.TeamMenuTeamSetting, false);
				return true;
			case EButtonID.Team_Home_Note:
				Decide();
				GetViewModel<TeamBoardTopMenuViewModel>((int)UiSceneId.TeamMenuBoardTop).Setup();
				ChangeNextScene((int)UiSceneId.TeamMenuBoardTop, false);
				return true;
			case EButtonID.Team_Home_Donation:
				Decide();
				GetViewModel<TeamDonationViewModel>((int)UiSceneId.TeamDonation).Setup(UiSceneId.TeamHome);
				ChangeNextScene((int)UiSceneId.TeamDonation, false);
				return true;
			case EButtonID.Team_Home_Building:
				Decide();
				GetViewModel<TeamBuildingListViewModel>((int)UiSceneId.TeamBuildingList).Setup(UiSceneId.TeamHome, null, team.TeamCardList, true);
				ChangeNextScene((int)UiSceneId.TeamBuildingList, false);
				return true;
			case EButtonID.Team_Change_Emblem:
				Decide();
				GetViewModel<TeamEmblemSelectMenuViewModel>((int)UiSceneId.TeamEmblemSelect).Setup(team.Emblem.IconId, team.Emblem.BgId, team.Emblem.FrameId);
				EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.TeamEmblemSelect, SceneId);
				return true;
			case EButtonID.Team_ChatButton:
				Decide();
				UIManager.Instance.GetGlobalMenuUi().Chat.ShowChatWindow(ChatRoot.ChannelGroupKind.Team);
				return true;
			}
			return false;
		}

		private static void Decide()
		{
			AudioManager.PlaySystemSound((int)Sound.SeId.SE_04);
		}
	}
}
