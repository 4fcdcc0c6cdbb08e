using System.Collections.Generic;
using Machikoro;

namespace UiScene
{
	/// <summary>
	/// Which list the friend screen opens on: a friend tab, the mute list, or the result of a
	/// player search.
	/// </summary>
	public class FriendMenuViewModel : UiSceneViewModel
	{
		public FriendMenuView.ListState ListState { get; set; }

		public void Setup(FriendMenuView.ListState listState)
		{
			ListState = listState;
		}

		/// <summary>
		/// The players of the list, as the web API left them in MachikoroClient's view model.
		/// </summary>
		public List<PlayerListItemViewModel> GetList()
		{
			var vm = MachikoroClient.ViewModel;
			switch (ListState)
			{
			case FriendMenuView.ListState.Friend:
				return vm.FriendList;
			case FriendMenuView.ListState.Requesting:
				return vm.FriendRequestingList;
			case FriendMenuView.ListState.Requested:
				return vm.FriendRequestedList;
			case FriendMenuView.ListState.Mute:
				return vm.MuteList;
			case FriendMenuView.ListState.SearchResult:
				return vm.SearchList;
			}
			return null;
		}
	}
}
