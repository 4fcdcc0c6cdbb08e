/*
 * Runs the team list screen through a small state machine. Init caches the view model and list UI
 * and points the shared sort window at the team style group. FadeIn moves to Main only after the
 * list animation, and only Main accepts clicks. The filter button opens the sort window and enters
 * FilterSelect, where Tick waits for the window before redrawing. A row sends the team request and
 * enters ApiTeamProfile; the next top-scene Tick reads the result and opens the team profile over
 * this screen. UpdateList reads the saved filter each time, so the filter window's choice and any
 * request sent from a profile show on the next redraw.
 */
using System.Collections.Generic;
using UnityEngine;
using UI;
using Machikoro;

namespace UiScene
{
	/// <summary>
	/// Team list for a player without a team: the suggested teams, the teams that invited the
	/// player and those the player asked to join. The list can be narrowed to one team style; a
	/// row loads the team and opens its profile.
	/// </summary>
	public class TeamListView : TeamMenuViewBase
	{
		/// <summary>
		/// The view model's value picks the title ("TeamInvited" for Invited, "TeamSearch"
		/// otherwise) and is also passed to the list UI's UpdateDisp.
		/// </summary>
		public enum ListState
		{
			List,
			Recommend,
			Invited,
		}

		/// <summary>
		/// None holds until fade-in ends, so clicks before that return false.
		/// </summary>
		private enum State
		{
			None,
			Main,
			FilterSelect,
			ApiTeamProfile,
		}

		private TeamListViewModel viewModel;
		private TeamListRoot listRoot;
		private State currentState;
		/// <summary>
		/// Read again on every UpdateList from the saved sort choice.
		/// </summary>
		private ESortSet filter;

		protected override bool Init(bool isFirstFrame)
		{
			viewModel = GetViewModel<TeamListViewModel>();
			listRoot = EngineSingleton<UIManager>.Instance.GetTeamMenuUi().TeamListRoot;
			// Set in Init, so the filter window opened from this screen offers team styles.
			UIManager.Instance.GetCommonMenuUi().SortWindow.SetSortSetList(SortWindow.ESortGroups.TeamStyle);
			return true;
		}

		protected override bool FadeIn(bool isFirstFrame)
		{
			if (isFirstFrame)
			{
				listRoot.ShowMenu();
				listRoot.StartAnimation();
				UpdateList();

				CommonMenuUi commonMenu = UIManager.Instance.GetCommonMenuUi();
				commonMenu.TitleMenuRoot.SetTitle(ResourceManager.CommonTextTable.GetText(viewModel.ListState == ListState.Invited ? "TeamInvited" : "TeamSearch"));
				commonMenu.TitleMenuRoot.ShowMenu(false, false);

				GlobalMenuUi globalMenu = UIManager.Instance.GetGlobalMenuUi();
				globalMenu.HeaderMenuRoot.ShowMenu(false);
				globalMenu.PlayerStatus.SetVisiblePlayerIcon(false);
				return false;
			}
			if (listRoot.IsPlayingAnimation())
			{
				return false;
			}
			// Clicks are accepted only from here on.
			currentState = State.Main;
			return true;
		}

		protected override void OnTopSceneChanged(bool isTopScene)
		{
			// The list cannot scroll while another screen covers it.
			listRoot.SetListScrollable(isTopScene);
			if (isTopScene)
			{
				// A request sent from the team profile changes the lists.
				UpdateList();
				UIManager.Instance.GetGlobalMenuUi().HeaderMenuRoot.ShowMenu(false);
			}
		}

		protected override void Tick(bool isFirstFrame)
		{
			base.Tick(isFirstFrame);
			// State steps wait while another screen is on top.
			if (!IsTopScene)
			{
				return;
			}
			switch (currentState)
			{
			case State.FilterSelect:
				// Once the sort window completes, the list is redrawn with the newly saved filter
				// and clicks are accepted again.
				if (UIManager.Instance.GetCommonMenuUi().SortWindow.IsMenuComplete())
				{
					UpdateList();
					currentState = State.Main;
				}
				break;
			case State.ApiTeamProfile:
				// Whatever the result, the state returns to Main and the buttons are enabled
				// again. The profile opens only when the call succeeded and RefTeam is set.
				currentState = State.Main;
				listRoot.SetAllButtonInterracterble(true);
				if (WebApi.WebApiManager.WebApi.IsSucceeded && MachikoroClient.ViewModel.RefTeam != null)
				{
					int sceneId = (int)UiSceneId.TeamProfile;
					GetViewModel<TeamProfileWindowViewModel>(sceneId).Setup(MachikoroClient.ViewModel.RefTeam);
					EngineSingleton<UiSceneManager>.Instance.CreateScene(sceneId, SceneId);
				}
				break;
			}
		}

		protected override bool FadeOut(bool isFirstFrame)
		{
			if (isFirstFrame)
			{
				listRoot.CloseAnimation();
				UIManager.Instance.GetGlobalMenuUi().HeaderMenuRoot.HideMenu();
				UIManager.Instance.GetCommonMenuUi().TitleMenuRoot.HideMenu();
				return false;
			}
			if (listRoot.IsPlayingAnimation())
			{
				return false;
			}
			listRoot.HideMenu();
			return true;
		}

		public override void Uninit()
		{
			if (listRoot != null)
			{
				listRoot.HideMenu();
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
			case EButtonID.Team_List_Filter:
				AudioManager.PlaySystemSound((int)Sound.SeId.SE_04);
				UIManager.Instance.GetCommonMenuUi().SortWindow.ShowMenu();
				currentState = State.FilterSelect;
				return true;
			case EButtonID.Team_List_Item:
				{
					TeamListItem item = buttonPressed.GetComponentInParent<TeamListItem>();
					TeamListItemViewModel data = item == null ? null : item.GetDispData();
					if (data == null)
					{
						return false;
					}
					AudioManager.PlaySystemSound((int)Sound.SeId.SE_04);
					// Rows are disabled while the request is out. If ExecWebApi returns false,
					// they are enabled again at once and the state stays Main.
					listRoot.SetAllButtonInterracterble(false);
					if (ExecWebApi(new WebApi.TeamTeamId(data.TeamId)))
					{
						currentState = State.ApiTeamProfile;
					}
					else
					{
						listRoot.SetAllButtonInterracterble(true);
					}
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Shows the teams of the list that pass the style filter saved for the TeamStyle group.
		/// </summary>
		private void UpdateList()
		{
			// The saved index picks the entry of the TeamStyle group. Example: a saved value of 2
			// selects the third ESortSet of sortGroups[TeamStyle].
			int accessorIndex = MachikoroClient.GameOption.SortGroupMem[(int)SortWindow.ESortGroups.TeamStyle];
			filter = SortWindow.sortGroups[(int)SortWindow.ESortGroups.TeamStyle][accessorIndex];

			// True only when the requesting list exists and holds at least one team.
			bool requesting = MachikoroClient.ViewModel.RequestingTeams != null && MachikoroClient.ViewModel.RequestingTeamCount > 0;
			listRoot.UpdateDisp(viewModel.ListState, filter, requesting);
			listRoot.ResetList(viewModel.GetFilteredList(filter));
		}
	}
}
