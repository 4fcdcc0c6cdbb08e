using System.Collections.Generic;
using UnityEngine;
using UI;
using Machikoro;

namespace UiScene
{
	/// <summary>
	/// Friend screen: the friend, requesting and requested tabs, the mute list and search results.
	/// Each tab reloads its list from the server when chosen; the friend tabs sort by the choice
	/// kept for the Friend sort group, and a row opens the player's profile.
	/// </summary>
	public class FriendMenuView : HomeMenuWithBgViewBase
	{
		public enum ListState
		{
			Friend,
			Requesting,
			Requested,
			Mute,
			SearchResult,
		}

		private enum State
		{
			None,
			Main,
			ApiList,
			SortSelect,
		}

		private FriendMenuViewModel viewModel;
		private FriendMenuRoot friendMenu;
		private State currentState;
		private ESortSet sortSet;
		private List<PlayerListItemViewModel> dataList;

		protected override bool Init(bool isFirstFrame)
		{
			viewModel = GetViewModel<FriendMenuViewModel>();
			friendMenu = EngineSingleton<UIManager>.Instance.GetHomeMenuUi().FriendMenu;
			UIManager.Instance.GetCommonMenuUi().SortWindow.SetSortSetList(SortWindow.ESortGroups.Friend);
			return true;
		}

		protected override bool FadeIn(bool isFirstFrame)
		{
			if (isFirstFrame)
			{
				friendMenu.ShowMenu();
				friendMenu.StartAnimation();

				CommonMenuUi commonMenu = UIManager.Instance.GetCommonMenuUi();
				commonMenu.TitleMenuRoot.SetTitle(ResourceManager.CommonTextTable.GetText(viewModel.ListState == ListState.Mute ? "FriendMute" : "Friend"));
				commonMenu.TitleMenuRoot.ShowMenu(false, false);

				GlobalMenuUi globalMenu = UIManager.Instance.GetGlobalMenuUi();
				globalMenu.HeaderMenuRoot.ShowMenu(false);
				globalMenu.PlayerStatus.SetVisiblePlayerIcon(false);

				// Search results are already in the view model; the other lists are fetched.
				if (viewModel.ListState == ListState.SearchResult)
				{
					UpdateList(true);
					currentState = State.Main;
				}
				else
				{
					RequestList(viewModel.ListState);
				}
				return false;
			}
			return !friendMenu.IsPlayingAnimation();
		}

		protected override void Tick(bool isFirstFrame)
		{
			base.Tick(isFirstFrame);
			if (!IsTopScene)
			{
				return;
			}
			switch (currentState)
			{
			case State.ApiList:
				currentState = State.Main;
				friendMenu.SetAllButtonInterracterble(true);
				if (WebApi.WebApiManager.WebApi.IsSucceeded)
				{
					UpdateList(true);
				}
				break;
			case State.SortSelect:
				if (UIManager.Instance.GetCommonMenuUi().SortWindow.IsMenuComplete())
				{
					UpdateList(false);
					currentState = State.Main;
				}
				break;
			}
		}

		protected override bool FadeOut(bool isFirstFrame)
		{
			if (isFirstFrame)
			{
				friendMenu.CloseAnimation();
				UIManager.Instance.GetGlobalMenuUi().HeaderMenuRoot.HideMenu();
				UIManager.Instance.GetCommonMenuUi().TitleMenuRoot.HideMenu();
				return false;
			}
			if (friendMenu.IsPlayingAnimation())
			{
				return false;
			}
			friendMenu.HideMenu();
			return true;
		}

		public override void Uninit()
		{
			if (friendMenu != null)
			{
				friendMenu.HideMenu();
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
			case EButtonID.Friend_Friend:
				ChangeList(ListState.Friend);
				return true;
			case EButtonID.Friend_Requesting:
				ChangeList(ListState.Requesting);
				return true;
			case EButtonID.Friend_Requested:
				ChangeList(ListState.Requested);
				return true;
			case EButtonID.Friend_Search:
				{
					AudioManager.PlaySystemSound((int)Sound.SeId.SE_04);
					int sceneId = (int)UiSceneId.FriendSearchMenu;
					GetViewModel<FriendSearchViewModel>(sceneId).Setup();
					ChangeNextScene(sceneId, false);
				}
				return true;
			case EButtonID.Friend_Sort:
				AudioManager.PlaySystemSound((int)Sound.SeId.SE_04);
				UIManager.Instance.GetCommonMenuUi().SortWindow.ShowMenu();
				currentState = State.SortSelect;
				return true;
			case EButtonID.Friend_List_Item:
				{
					PlayerListItemViewModel data = RowData(buttonPressed);
					if (data == null)
					{
						return false;
					}
					AudioManager.PlaySystemSound((int)Sound.SeId.SE_04);
					OpenProfile(data.Id);
				}
				return true;
			case EButtonID.Friend_Assist:
				{
					// The row's cheer button cheers its friend; the list shows the cheer when the answer comes.
					PlayerListItemViewModel data = RowData(buttonPressed);
					if (data == null)
					{
						return false;
					}
					AudioManager.PlaySystemSound((int)Sound.SeId.SE_04);
					ExecListApi(new WebApi.FriendsCheer(data.Id));
				}
				return true;
			case EButtonID.Friend_Mute_All_Release:
				AudioManager.PlaySystemSound((int)Sound.SeId.SE_04);
				ExecListApi(new WebApi.MutesRemoveAll());
				return true;
			}
			return false;
		}

		/// <summary>
		/// The player of the row whose button was pressed.
		/// </summary>
		private static PlayerListItemViewModel RowData(ButtonBase button)
		{
			FriendListItem item = button.GetComponentInParent<FriendListItem>();
			return item == null ? null : item.GetDispData();
		}

		private void ChangeList(ListState listState)
		{
			if (viewModel.ListState == listState)
			{
				return;
			}
			AudioManager.PlaySystemSound((int)Sound.SeId.SE_01);
			RequestList(listState);
		}

		/// <summary>
		/// Asks the server for the players of the list; Tick shows them when the answer comes.
		/// </summary>
		private void RequestList(ListState listState)
		{
			viewModel.Setup(listState);
			WebApi.WebApiBase api = null;
			switch (listState)
			{
			case ListState.Friend:
				api = new WebApi.Friends();
				break;
			case ListState.Requesting:
				api = new WebApi.FriendsRequesting();
				break;
			case ListState.Requested:
				api = new WebApi.FriendsRequested();
				break;
			case ListState.Mute:
				api = new WebApi.Mutes();
				break;
			}
			ExecListApi(api);
		}

		/// <summary>
		/// Sends a request whose answer changes the list shown; Tick shows the list when it comes.
		/// </summary>
		private void ExecListApi(WebApi.WebApiBase api)
		{
			friendMenu.SetAllButtonInterracterble(false);
			if (api != null && ExecWebApi(api))
			{
				currentState = State.ApiList;
			}
			else
			{
				friendMenu.SetAllButtonInterracterble(true);
				currentState = State.Main;
			}
		}

		/// <summary>
		/// Sorts the list by the saved choice of the Friend sort group and shows it; search
		/// results and mutes keep the server's order.
		/// </summary>
		private void UpdateList(bool initialize)
		{
			ListState listState = viewModel.ListState;
			List<PlayerListItemViewModel> source = viewModel.GetList();
			dataList = source == null ? new List<PlayerListItemViewModel>() : new List<PlayerListItemViewModel>(source);

			int accessorIndex = MachikoroClient.GameOption.SortGroupMem[(int)SortWindow.ESortGroups.Friend];
			sortSet = SortWindow.sortGroups[(int)SortWindow.ESortGroups.Friend][accessorIndex];
			if (listState != ListState.Mute && listState != ListState.SearchResult)
			{
				Utils.BubbleSort(ref dataList, PlayerListItemViewModel.GetComparisons(sortSet));
			}

			var vm = MachikoroClient.ViewModel;
			// A list not fetched yet counts as empty.
			int friendCount = vm.FriendList == null ? 0 : vm.FriendCount;
			int requestedCount = vm.FriendRequestedList == null ? 0 : vm.RequestedPlayerCount;
			// Each friend can be cheered once, so the friends are the most cheers there can be.
			friendMenu.UpdateDisp(listState, sortSet, dataList.Count, vm.PlayerInfo.MaxFriends,
				vm.PlayerInfo.CheerCount, friendCount, vm.NewFriendCount, requestedCount, initialize);
			friendMenu.ResetList(dataList);
		}
	}
}
