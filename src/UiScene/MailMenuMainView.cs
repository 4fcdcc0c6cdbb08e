/*
 * Runs the mail menu screen as a per-frame state machine. It fetches the present or mail list from
 * the server, shows it in the shared mail menu UI, and handles claiming presents, opening mail and
 * deleting read mail. Button handlers and Kick methods start a web request or a yes/no popup and
 * set currentState. Tick then polls that state until the result or choice is available and returns
 * to Main. Input is accepted only in Main, and buttons are disabled while a request runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UiScene
{
	public class MailMenuMainView : HomeMenuWithBgViewBase
	{
		/// <summary>
		/// Tabs of the list: the friend and admin tabs both load the present list, and the mail tab
		/// loads mail.
		/// </summary>
		public enum ListState
		{
			Invalid = -1,
			FriendPresent,
			AdminPresent,
			Mail,
		}

		/// <summary>
		/// Steps that Tick polls each frame. Confirm states wait for a yes/no popup, Api states
		/// wait for a web request, and OpenedMessage and CollectPresentError wait for a one-button
		/// message to close.
		/// </summary>
		enum State
		{
			None,
			ApiListUpdate,
			Main,
			OpenedMessage,
			CollectPresentError,
			ConfirmDeleteAllMail,
			ApiOpenMail,
			ApiDeleteAllMail,
			ConfirmGetPresent,
			ConfirmGetAllPresent,
			ConfirmGetWithoutCard,
			ApiGetAllPresent,
		}

		private MailMenuMainViewModel viewModel = null;
		private UI.MailMenuRoot mailMenu = null;
		/// <summary>
		/// Stays None if FadeIn could not start the first list request, and then every click is
		/// rejected.
		/// </summary>
		private State currentState = State.None;
		/// <summary>
		/// Starts on the admin present tab and is changed only through ChangeListState, so
		/// switching tabs always refetches.
		/// </summary>
		private ListState currentListState = ListState.AdminPresent;
		/// <summary>
		/// Copy of the list taken just before a claim-all refresh, which CreateItemPresentList
		/// compares with the refreshed list to find what was claimed.
		/// </summary>
		private List<UI.MailListButtonRoot.DispData> oldMailList = new List<UI.MailListButtonRoot.DispData>();
		/// <summary>
		/// Number of cards skipped by the local capacity check in KickGetPresentAllApi, added to
		/// the server's own filtered count in the result message.
		/// </summary>
		private int filterCount = 0;

		/// <summary>
		/// Entry last tapped in the list, read by the open-mail request and the mail content scene.
		/// </summary>
		UI.MailListButtonRoot.DispData selectedDispData = null;

		protected override bool Init(bool isFirstFrame)
		{
			SetDisableBottombutton(false);

			viewModel = this.GetViewModel<MailMenuMainViewModel>();
			mailMenu = UIManager.Instance.GetHomeMenuUi().MailMenuRoot;

			return true;
		}

		protected override bool FadeIn(bool isFirstFrame)
		{
			PrevSceneId = 11;

			var gu = UIManager.Instance.GetGlobalMenuUi ();
			if (gu != null) {
				gu.PlayerStatus.SetVisiblePlayerIcon (false);
			}

			// If the request could not be started, the state stays None and the menu is never
			// shown.
			if (KickListUpdateApi()) {
				currentState = State.ApiListUpdate;
			}
			

      HideTown ();
			return true;
		}
		
		protected override void OnTopSceneChanged(bool isTopScene)
		{
			if (isTopScene) {
				var gu = UIManager.Instance.GetGlobalMenuUi ();
				if (gu != null) {
					gu.HeaderMenuRoot.ShowMenu (false);
				}
			}

		}

		/// <summary>
		/// Nothing here, including base.Tick, runs while another scene is on top, so each state
		/// pauses until this scene is top again.
		/// </summary>
		protected override void Tick(bool isFirstFrame)
		{
			if (!IsTopScene) {
				return;
			}

			switch (currentState) {
			case State.None:
                break;
			case State.ApiListUpdate:
				OnStateApiListUpdate ();
                break;
			case State.Main:
                break;
			case State.OpenedMessage:
			case State.CollectPresentError:
				OnStateOpenMessage ();
				break;
			case State.ApiOpenMail:
				OnStateApiMailOpen ();
				break;
			case State.ApiDeleteAllMail:
				OnStateApiDeleteAllMail ();
				break;
			case State.ConfirmDeleteAllMail:
				OnStateConfirmDeleteAllMail ();
				break;
			case State.ConfirmGetPresent:
				OnStateConfirmGetPresent ();
				break;
			case State.ConfirmGetAllPresent:
				OnStateConfirmGetAllPresent ();
				break;
			case State.ConfirmGetWithoutCard:
				OnStateConfirmGetWithoutCardPresent ();
				break;
			case State.ApiGetAllPresent:
				OnStateApiGetAllPresent ();
				break;
			default:
				break;
            }

            base.Tick(isFirstFrame);
        }

		/// <summary>
		/// Both outcomes rebuild the display from the view model, re-enable the buttons that
		/// KickListUpdateApi disabled, and return to Main.
		/// </summary>
		private void OnStateApiListUpdate()
		{
			var api = WebApi.WebApiManager.WebApi;
			if (api != null && api.IsSucceeded) {
				OnEndListUpdateApi ();
				mailMenu.SetAllButtonInterracterble (true);
				currentState = State.Main;
			} else {
				OnEndListUpdateApi ();
				mailMenu.SetAllButtonInterracterble (true);
				currentState = State.Main;
			}
		}

		/// <summary>
		/// Shared by OpenedMessage and CollectPresentError: it waits until the normal popup has
		/// closed, then restores input and buttons.
		/// </summary>
		private void OnStateOpenMessage()
		{
			if (UIManager.Instance.IsShowingPopUpWindow(UI.PopUpWindowType.Normal)) {
				return;
			}
			mailMenu.SetEnableInput (true);
			mailMenu.SetAllButtonInterracterble (true);
			currentState = State.Main;
		}
		private void OnStateConfirmDeleteAllMail()
		{
			if (UIManager.Instance.IsShowingPopUpWindow(UI.PopUpWindowType.Normal)) {
				return;
			}

			// Yes starts the delete request for read mail and waits in ApiDeleteAllMail; any other
			// choice restores input and returns to Main.
			var yesButton = UI.EButtonID.Common_Window_Yes == UIManager.Instance.GetPopUpWindowButtonID(UI.PopUpWindowType.Normal);
			if (yesButton) {
				KickDeleteAllOldMailApi ();
				currentState = State.ApiDeleteAllMail;
			} else {
				mailMenu.SetEnableInput (true);
				mailMenu.SetAllButtonInterracterble (true);
				currentState = State.Main;
			}
		}
		/// <summary>
		/// On success the list is reloaded and the mail body opened; on failure only the buttons
		/// are re-enabled.
		/// </summary>
		private void OnStateApiMailOpen()
		{
			var api = WebApi.WebApiManager.WebApi;
			if (api != null && api.IsSucceeded) {
				OnEndOpenMailApi (api);
				currentState = State.Main;
			} else {
				mailMenu.SetAllButtonInterracterble (true);
				currentState = State.Main;
			}
		}
		/// <summary>
		/// Either outcome moves to OpenedMessage, which waits for the result popup to close before
		/// input returns.
		/// </summary>
		private void OnStateApiDeleteAllMail()
		{
			var api = WebApi.WebApiManager.WebApi;
			if (api != null && api.IsSucceeded) {
				OnEndDeleteAllOldMailApi (api);
				currentState = State.OpenedMessage;
			} else {
				currentState = State.OpenedMessage;
			}
		}
		/// <summary>
		/// Entered when the present confirmation scene is created. Because Tick runs only while
		/// this scene is top, this runs once that scene has ended; OnEndListUpdateApi then rebuilds
		/// the list and sets the state back to Main.
		/// </summary>
		private void OnStateConfirmGetPresent()
		{
			OnEndListUpdateApi ();
		}
		private void OnStateConfirmGetAllPresent()
		{
			if (UIManager.Instance.IsShowingPopUpWindow(UI.PopUpWindowType.Normal)) {
				return;
			}

			// On yes, KickGetPresentAllApi picks the next state itself: ApiGetAllPresent, or
			// CollectPresentError when nothing can be claimed.
			var yesButton = UI.EButtonID.Common_Window_Yes == UIManager.Instance.GetPopUpWindowButtonID(UI.PopUpWindowType.Normal);
			if (yesButton) {
				KickGetPresentAllApi ();
			} else {
				mailMenu.SetEnableInput (true);
				currentState = State.Main;
			}
		}
		private void OnStateConfirmGetWithoutCardPresent()
		{
			if (UIManager.Instance.IsShowingPopUpWindow(UI.PopUpWindowType.Normal)) {
				return;
			}

			var yesButton = UI.EButtonID.Common_Window_Yes == UIManager.Instance.GetPopUpWindowButtonID(UI.PopUpWindowType.Normal);
			if (yesButton) {
				KickGetPresentWithoutCardApi ();
			} else {
				mailMenu.SetEnableInput (true);
				currentState = State.Main;
			}
		}
		/// <summary>
		/// Both the result window and a failure lead to OpenedMessage, which holds input until
		/// popups close.
		/// </summary>
		private void OnStateApiGetAllPresent()
		{
			var api = WebApi.WebApiManager.WebApi;
			if (api != null && api.IsSucceeded) {
				OnEndGetPresentAllApi (api);
				currentState = State.OpenedMessage;
			} else {
				currentState = State.OpenedMessage;
			}
		}
		/// <summary>
		/// The first frame shows the town again and returns false; later frames return true.
		/// </summary>
		protected override bool FadeOut(bool isFirstFrame)
		{
			if (isFirstFrame) {
				ShowTown ();
				return false;
			}
			return true;
		}

		public override void Uninit()
		{
			if (mailMenu != null) {
				mailMenu.HideMenu ();
			}
			var gu = UIManager.Instance.GetGlobalMenuUi ();
			if (gu != null) {
				gu.HeaderMenuRoot.HideMenu ();
			}
			var cu = UIManager.Instance.GetCommonMenuUi ();
			if (cu != null) {
				cu.TitleMenuRoot.HideMenu (true);
			}
		}
		
		/// <summary>
		/// Clicks are ignored outside Main, so a running request or an open confirmation cannot be
		/// interrupted. The base handler, and then an open building window's back button, take
		/// priority over the menu's own buttons.
		/// </summary>
		public override bool OnButtonClicked(UI.ButtonBase buttonPressed)
		{
			if (currentState != State.Main) {
				return false;
			}
			if (base.OnButtonClicked(buttonPressed)) {
				return true;
			}

			var cp = UIManager.Instance.GetBuildingWindow ();
			if (cp != null && !cp.IsMenuComplete && buttonPressed.ButtonID == UI.EButtonID.Common_Back) {
				cp.HideMenu ();
				return true;
			}
				
			switch(buttonPressed.ButtonID) {
			case UI.EButtonID.Mail_Tab_Present:
				AudioManager.PlaySystemSound ((int)Sound.SeId.SE_01);
				ChangeListState (ListState.AdminPresent);
				return true;
			case UI.EButtonID.Mail_Tab_Reception:
				AudioManager.PlaySystemSound ((int)Sound.SeId.SE_01);
				ChangeListState (ListState.Mail);
				return true;
			case UI.EButtonID.Mail_Tab_Frend:
				AudioManager.PlaySystemSound ((int)Sound.SeId.SE_01);
				ChangeListState (ListState.FriendPresent);
				return true;
			case UI.EButtonID.Mail_ListButtonId:
				AudioManager.PlaySystemSound ((int)Sound.SeId.SE_01);
				var buttonned = buttonPressed.GetComponent<UI.MailListButton> ();
				if (buttonned != null) {
					var dataId = buttonned.GetDataId ();
					selectedDispData = viewModel.GetDispData(dataId);
					// Present tabs open the confirmation scene for one present. On the mail tab,
					// unread mail is first marked opened on the server, while read mail is shown
					// directly.
					switch (currentListState) {
					case ListState.FriendPresent:
				case ListState.AdminPresent:
						{
							var vm = UiSceneView.GetViewModel<MailMenuPresentViewModel> ((int)UiSceneId.MailMenuPresent);
							vm.Setup(selectedDispData);
							UiSceneManager.Instance.CreateScene((int)UiSceneId.MailMenuPresent, SceneId);
							currentState = State.ConfirmGetPresent;
						}
						break;
					case ListState.Mail:
						if (selectedDispData.New == true) {
							KickOpenMailApi ();
						} else {
							OpenMailContentView ();
						}
						break;
					}
				}
				return true;
			case UI.EButtonID.Mail_Bundle:
				AudioManager.PlaySystemSound ((int)Sound.SeId.SE_01);
				// On the mail tab this asks to delete read mail. On present tabs it asks to claim
				// all, with the view model's MailGetMaxCount in the question. Input stays off
				// until the chosen path returns to Main.
				if (viewModel.ListState == ListState.Mail) {
					StartMessage (ResourceManager.CommonTextTable.GetText ("MailDeleteAll"), UiSceneView.MessageButtonType.YesNo);
					currentState = State.ConfirmDeleteAllMail;
				}
				else {
					StartMessage (ResourceManager.CommonTextTable.GetFormatText ("MailGetPresentAllQuestion", viewModel.MailGetMaxCount), UiSceneView.MessageButtonType.YesNo);
					currentState = State.ConfirmGetAllPresent;
				}
				mailMenu.SetEnableInput (false);
				return true;
			case UI.EButtonID.Mail_WithoutCard:
				AudioManager.PlaySystemSound ((int)Sound.SeId.SE_01);
				StartMessage (ResourceManager.CommonTextTable.GetText ("MailGetPresentWithoutCardQuestion"), UiSceneView.MessageButtonType.YesNo);
				currentState = State.ConfirmGetWithoutCard;
				mailMenu.SetEnableInput (false);
				return true;

			case UI.EButtonID.Building_Type:
				AudioManager.PlaySystemSound ((int)Sound.SeId.SE_01);
				if (cp != null) {
					cp.ShowMenu (UI.CardDetailBase.SoundMode.Anytime);
					var icon = buttonPressed.GetComponentInParent<UI.MailPresentCardIcon> ();
					var cli = icon.GetCardListItem ();
					cp.SetCard (cli.Card, false);
				}
				return true;
			// Flag items open the title detail window and plain items the item detail window;
			// other item types only consume the click.
			case UI.EButtonID.Mission_ItemIcon:
				var itemicon = buttonPressed.GetComponent<UI.MailPresentBaseIcon> ();
				if (itemicon != null) {
					if (itemicon.ItemType == Machikoro.ItemType.Flag) {
						AudioManager.PlaySystemSound ((int)Sound.SeId.SE_01);
						int flagId = itemicon.ItemDataId;
						var viewmodel = UiSceneView.GetViewModel<PlayerTitleDetailWindowViewModel> ((int)UiSceneId.PlayerTitleDetailWindow);
						viewmodel.Setup (flagId);
						UiSceneManager.Instance.CreateScene ((int)UiSceneId.PlayerTitleDetailWindow, SceneId);
					}

					if (itemicon.ItemType == Machikoro.ItemType.Item) {
						AudioManager.PlaySystemSound ((int)Sound.SeId.SE_01);
						var viewModel = UiSceneView.GetViewModel<UiSceneItemDetaileWindowViewModel> ((int)UiSceneId.ItemDetaileWindow);
						viewModel.Setup (itemicon.ItemDataId, itemicon.ItemNum);
						UiSceneManager.Instance.CreateScene ((int)UiSceneId.ItemDetaileWindow, SceneId);
					}
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Tapping the active tab does nothing, so the same list is not fetched twice.
		/// </summary>
		private void ChangeListState(ListState listState)
		{
			if (currentListState == listState) {
				return;
			}
			currentListState = listState;
			if (KickListUpdateApi ()) {
				currentState = State.ApiListUpdate;
			}
		}

		public override bool OnButtonHeld(UI.ButtonBase buttonPressed)
		{
			return false;
		}

		/// <summary>
		/// Both present tabs use the present list request and also count one menu opening for
		/// missions. Returns true only when a request was created and ExecWebApi started it;
		/// buttons are disabled either way.
		/// </summary>
		private bool KickListUpdateApi()
		{
            WebApi.AppWebApi api = null;
            switch (currentListState)
            {
            case ListState.FriendPresent:
            case ListState.AdminPresent:
                api = new WebApi.PresentList();
                Machikoro.MachikoroClient.ViewModel.UpdateMissionViewModel(Machikoro.MissionType.OpenPresentMenuCount, -1, 1);
                break;
            case ListState.Mail:
                api = new WebApi.MailList();
                break;
            }
			mailMenu.SetAllButtonInterracterble (false);
			return api != null && ExecWebApi(api);
		}
		
		/// <summary>
		/// Rebuilds the view model for the current tab and shows and animates the menu only on
		/// first display. It refreshes the counts and the list and sets Main, which lets
		/// ConfirmGetPresent return to a usable screen. The title is set only while the title bar
		/// is closed.
		/// </summary>
		private void OnEndListUpdateApi()
		{
			viewModel.Setup (currentListState);

			if (!mailMenu.IsDisp ()) {
				mailMenu.ShowMenu ();
				mailMenu.StartAnimation ();
			}

			UpdateMenuDisp ();
			mailMenu.UpdateList(viewModel.DispDataList);
			currentState = State.Main;
			var gu = UIManager.Instance.GetGlobalMenuUi ();
			if (gu != null) {
				gu.HeaderMenuRoot.ShowMenu (false);
			}
			var cu = UIManager.Instance.GetCommonMenuUi ();
			if (cu != null && cu.TitleMenuRoot.IsClosed()) {
				cu.TitleMenuRoot.SetTitle (ResourceManager.CommonTextTable.GetText("MailList"));
				cu.TitleMenuRoot.ShowMenu (false, false);
			}
		}

		private void UpdateMenuDisp()
		{
			// isListEnd is true when fewer card entries are listed than DataCount; for example, 3
			// card entries with DataCount 5 gives true.
			bool isListEnd = viewModel.DispDataList.Where (x => x.PresentType == Machikoro.ItemType.Card).ToList ().Count < viewModel.DataCount;
			mailMenu.UpdateDisp (currentListState, viewModel.DataCount, isListEnd, viewModel.MailGetMaxCount, viewModel.AdminPresentCounterCount, viewModel.FriendPresentCounterCount, viewModel.MailCounterCount);
		}

		/// <summary>
		/// The state becomes ApiOpenMail whether or not ExecWebApi started the request; buttons are
		/// disabled only when it did.
		/// </summary>
		private void KickOpenMailApi()
		{
			var webApi = new WebApi.MailOpen (selectedDispData.Id);

			if (ExecWebApi (webApi)) {
				mailMenu.SetAllButtonInterracterble (false);
			}
			currentState = State.ApiOpenMail;
		}
		
		private void OnEndOpenMailApi(WebApi.WebApiBase api)
		{
			viewModel.Setup (currentListState);
			UpdateMenuDisp ();
			mailMenu.UpdateList (viewModel.DispDataList);

			OpenMailContentView ();
			mailMenu.SetAllButtonInterracterble (true);
		}

		public void OpenMailContentView()
		{
			var vm = UiSceneView.GetViewModel<MailMenuContentViewModel> ((int)UiSceneId.MailMenuContent);
			vm.Setup (Machikoro.MachikoroClient.ViewModel.GetMailBody(selectedDispData.Id));
			UiSceneManager.Instance.CreateScene ((int)UiSceneId.MailMenuContent, SceneId);
		}

		/// <summary>
		/// Walks the list from its last entry back, keeping a running card total that starts at the
		/// owned card count. A card entry is skipped once the total exceeds MaxCardCount, and
		/// non-card entries are always kept. A skipped card's count stays in the total, so later
		/// cards are skipped too. Example: owned 95, max 100, cards of 3, 4 and 1 met in that order
		/// give 98 kept, 102 skipped, 103 skipped, filterCount 2.
		/// </summary>
		private void KickGetPresentAllApi()
		{
			List<ulong> allid = new List<ulong> ();
			filterCount = 0;
			int sumCount = Machikoro.MachikoroClient.ViewModel.CardCount;
			for (int i = viewModel.DispDataList.Count - 1; i >= 0; i--) {
				if (viewModel.DispDataList [i].PresentType == Machikoro.ItemType.Card) {
					sumCount += viewModel.DispDataList [i].PresentCount;
					if (sumCount > Machikoro.MachikoroClient.ViewModel.MaxCardCount) {
						filterCount++;
						continue;
					}
				}
				allid.Add (viewModel.DispDataList [i].Id);
			}

			// When nothing is left to claim, an error message is shown and CollectPresentError
			// waits for it to close.
			if (allid.Count <= 0) {
				StartMessage (ResourceManager.CommonTextTable.GetText ("MailGetError"), UiSceneView.MessageButtonType.OneButton);
				currentState = State.CollectPresentError;

				return;
			}
			var webApi = new WebApi.PresentOpen (allid);

			if (ExecWebApi (webApi)) {
				mailMenu.SetAllButtonInterracterble (false);
			}
			currentState = State.ApiGetAllPresent;
		}

		/// <summary>
		/// Claims every non-card entry with no capacity check. filterCount is reset so that only
		/// the server's count reaches the result message. An empty id list is still sent.
		/// </summary>
		private void KickGetPresentWithoutCardApi()
		{
			var allid = viewModel.DispDataList.Where (a => a.PresentType != Machikoro.ItemType.Card).Select (a => a.Id).ToList ();
			filterCount = 0;
			var webApi = new WebApi.PresentOpen (allid);

			if (ExecWebApi (webApi)) {
				mailMenu.SetAllButtonInterracterble (false);
			}
			currentState = State.ApiGetAllPresent;
		}
		
		/// <summary>
		/// The snapshot must be taken before viewModel.Setup replaces DispDataList, because the
		/// difference between the two lists is what the result window shows. For example, 2 cards
		/// skipped here and 1 by the server gives realcount 3 in the second message; 0 uses the
		/// plain completion message.
		/// </summary>
		private void OnEndGetPresentAllApi(WebApi.WebApiBase api)
		{
			oldMailList.Clear ();
			for (int i = 0; i < viewModel.DispDataList.Count; i++) {
				oldMailList.Add (viewModel.DispDataList [i]);
			}
			
			viewModel.Setup (currentListState);
			UpdateMenuDisp ();
			mailMenu.UpdateList (viewModel.DispDataList);

			var result = api as WebApi.PresentOpen;

			string message;
			int realcount = filterCount + result.FilterCount;
			if (realcount == 0) {
				message = ResourceManager.CommonTextTable.GetFormatText ("MailGetPresentComplete");
			} else {
				message = ResourceManager.CommonTextTable.GetFormatText ("MailGetPresentComplete2", realcount);
			}

			var window = UiSceneManager.Instance.GetViewModel<UiScenePresentListViewModel> ((int)UiSceneId.PresentList);
			window.Setup (PresentListType.MailPresent, message, CreateItemPresentList);
			UiSceneManager.Instance.CreateScene ((int)UiSceneId.PresentList, SceneId);

			AudioManager.PlaySystemSound ((int)Sound.SeId.SE_04_02);
			Machikoro.MachikoroClient.Instance.RefreshPlayerStatus ();
		}

		/// <summary>
		/// Fills the result window's list with snapshot entries that no longer appear in the
		/// refreshed list, treating them as claimed. A null list is left untouched.
		/// </summary>
		private void CreateItemPresentList(ref List<Machikoro.ItemViewModel> list)
		{
			if (list == null) {
				return;
			}
			list.Clear ();
			for (int i = 0; i < oldMailList.Count; i++) {
				bool isAdd = true;
				if (viewModel.DispDataList != null) {
					for (int j = 0; j < viewModel.DispDataList.Count; j++) {
						if (viewModel.DispDataList [j].Id == oldMailList[i].Id) {
							isAdd = false;
							break;
						}
					}
				}
				// This merge check runs only for claimed entries; when an earlier claimed entry
				// shares their type and id, their count is added to it.
				for (int j = 0; isAdd && j < list.Count; j++) {
					if (list [j].ItemType == oldMailList [i].PresentType && list [j].ItemId == oldMailList [i].PresentId) {
						isAdd = false;
						int sumCount = list [j].ItemNum + oldMailList [i].PresentCount;
						list [j].Setup (list [j].ItemType, list [j].ItemId, sumCount);
						break;
					}
				}
				if (isAdd) {
					var viewModel = new Machikoro.ItemViewModel ();
					viewModel.Setup (oldMailList [i].PresentType, oldMailList [i].PresentId, oldMailList [i].PresentCount);
					list.Add (viewModel);
				}
			}
		}

		/// <summary>
		/// Sends the ids of every entry not flagged New; the caller sets ApiDeleteAllMail.
		/// </summary>
		private void KickDeleteAllOldMailApi()
		{
			var allid = viewModel.DispDataList.Where(a => !a.New).Select(a => a.Id).ToList();
			var webApi = new WebApi.MailRemove(allid);

			if (ExecWebApi(webApi)) {
				mailMenu.SetAllButtonInterracterble (false);
			}
		}

		/// <summary>
		/// Reloads the list and reports the server's SuccessCount in a one-button message that
		/// OpenedMessage waits on.
		/// </summary>
		private void OnEndDeleteAllOldMailApi(WebApi.WebApiBase api)
		{
			viewModel.Setup (currentListState);
			UpdateMenuDisp ();
			mailMenu.UpdateList (viewModel.DispDataList);
			var result = api as WebApi.MailRemove;
			var message = ResourceManager.CommonTextTable.GetFormatText ("MailDeleteDetail", result.SuccessCount);
			StartMessage (message, UiSceneView.MessageButtonType.OneButton);
		}
	}
}
