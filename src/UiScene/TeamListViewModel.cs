using System.Collections.Generic;
using Machikoro;

namespace UiScene
{
	/// <summary>
	/// Which teams the team list shows: those the server suggests, those that invited the player,
	/// or those the player asked to join.
	/// </summary>
	public class TeamListViewModel : UiSceneViewModel
	{
		public TeamListView.ListState ListState { get; private set; }

		public void Setup(TeamListView.ListState listState)
		{
			ListState = listState;
		}

		/// <summary>
		/// The teams of the list, as the team API left them in MachikoroClient's view model.
		/// </summary>
		public List<TeamListItemViewModel> GetList()
		{
			var vm = MachikoroClient.ViewModel;
			switch (ListState)
			{
			case TeamListView.ListState.Recommend:
				return vm.SuggestedTeams;
			case TeamListView.ListState.Invited:
				return vm.InvitedTeams;
			case TeamListView.ListState.List:
				return vm.RequestingTeams;
			}
			return null;
		}

		/// <summary>
		/// The teams of the list whose style the filter of the TeamStyle sort group keeps.
		/// </summary>
		public List<TeamListItemViewModel> GetFilteredList(ESortSet filter)
		{
			List<TeamListItemViewModel> list = GetList();
			var result = new List<TeamListItemViewModel>();
			if (list == null)
			{
				return result;
			}
			TeamStyle style = GetFilterStyle(filter);
			for (int i = 0; i < list.Count; ++i)
			{
				if (style == TeamStyle.none || list[i].TeamStyle == style)
				{
					result.Add(list[i]);
				}
			}
			return result;
		}

		/// <summary>
		/// The style a filter keeps, none for all teams.
		/// </summary>
		public static TeamStyle GetFilterStyle(ESortSet filter)
		{
			switch (filter)
			{
			case ESortSet.TeamStyle_NotSerious:
				return TeamStyle.easy;
			case ESortSet.TeamStyle_LittleSerious:
				return TeamStyle.normal;
			case ESortSet.TeamStyle_Serious:
				return TeamStyle.hard;
			case ESortSet.TeamStyle_UltraSerious:
				return TeamStyle.super_hard;
			}
			return TeamStyle.none;
		}
	}
}
