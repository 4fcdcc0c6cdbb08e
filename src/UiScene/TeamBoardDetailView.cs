/*
 * Shows one team board's messages and lets the player post or delete them. FadeIn clears the
 * selection, titles the header with the board name and fills the list from the view model. Send
 * and delete start web API calls and set a waiting state. Tick handles the result on the next
 * frame this view is topmost, rebuilding the list on success and going home when the player is no
 * longer in the team. Deleting goes through a balloon, shown only for messages the player may
 * delete, and then a Yes/No dialog.
 */
using Machikoro;
using UI;
using UiScene;
using UnityEngine;
using webapi = WebApi;

namespace UiScene
{
	public class TeamBoardDetailView : TeamMenuViewBase {
		private const int TeamBoardTopMenuSceneId = 74;
		private const int BackSoundId = 3;

		private TeamBoardDetailViewModel viewModel;
		private UI.TeamMenuUi TeamMenu;

		enum State
		{
			None,
			ChatDeleteDialog,
			WaitApiDeleteChat,
			WaitTeamSendChatMessage,
		}
		private State state;

		// ========================================
		// 標準
		// ========================================
		protected override bool Init(bool isFirstFrame) {
			SetDisableBottombutton(false);
			viewModel = this.GetViewModel<TeamBoardDetailViewModel>();
			TeamMenu = EngineSingleton<UIManager>.Instance.GetTeamMenuUi();
			return true;
		}

		protected override bool FadeIn( bool isFirstFrame ) {

			// Back always leads to the board top screen, whichever screen opened this view.
			PrevSceneId = TeamBoardTopMenuSceneId;

			state = State.None;
			// -1 means no message is selected; GetChatData returns null for it.
			viewModel.selectChatItemIndex = -1;

			TeamMenu.TopBoardDetailRoot.ShowMenu();
			TeamMenu.TopBoardDetailRoot.StartAnimation();

			//ヘッダーメニュー(タイトルの下にある横長のメニュー)を表示する
			UI.GlobalMenuUi globalMenu = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
			UI.CommonMenuUi commonMenu = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();
			// Header and title setup is skipped when there is no common menu.
			if (commonMenu != null) {
				globalMenu.HeaderMenuRoot.ShowMenu(false);
				globalMenu.PlayerStatus.SetVisiblePlayerIcon(false);
				var title = ResourceManager.CommonTextTable.GetFormatText(
					"TeamBoardDetailTitle",
					viewModel.boardTitle);
				commonMenu.TitleMenuRoot.SetTitle(title);
				commonMenu.TitleMenuRoot.ShowMenu(false, false);
			}
			TeamMenu.TopBoardDetailRoot.UpdateList(viewModel);

			return true;
		}

		protected override void OnTopSceneChanged(bool isTopScene) {
			if (isTopScene) {
			}
		}

		// 表示している間は常に実行（繰り返しの可能性があるので overrideを検討）
		protected override void Tick(bool isFirstFrame) {

			// 最前面でないなら以下の処理はスルーする
			// (下層ビューが処理してはいけないイベントを終わらせないようにしている)
			if (!IsTopScene) {
				return;
			}

			// ChatDeleteDialog stays until the popup closes. Both waiting states are handled once
			// and reset to None whatever the result.
			switch(state)
			{
			case State.ChatDeleteDialog:
				if (OnChatDeleteDialog())
				{
				}
				break;
			case State.WaitApiDeleteChat:
				OnApiTeamBbsDelete();
				state = State.None;
				break;
			case State.WaitTeamSendChatMessage:
				OnApiTeamBbsSendMessage();
				state = State.None;
				break;
			}
		}

		bool OnChatDeleteDialog()
		{
			if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(PopUpWindowType.Normal))
			{
				// ポップアップが開放されるまで
				return false;
			}
			else
			{
				// Only Yes counts as confirmation; any other button returns to None.
				bool isClickOk =
					(EngineSingleton<UIManager>.Instance.GetPopUpWindowButtonID(PopUpWindowType.Normal) == EButtonID.Common_Window_Yes) ? true : false;

				if (isClickOk)
				{
					ApiTeamBbsDelete();
					state = State.WaitApiDeleteChat;
				}
				else
				{
					state = State.None;
				}
			}
			return true;
		}

		protected override bool FadeOut( bool isFirstFrame ) {
			// On the first frame the close animation starts and the title is hidden; later frames
			// wait until the animation has ended.
			if (isFirstFrame) {
				// トップメニュー:閉じる
				TeamMenu.TopBoardDetailRoot.CloseAnimation();

				UI.CommonMenuUi commonMenu = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();
				if (commonMenu!=null)
				{
					// ビュー切り替え直前のタイミングでタイトルを非表示にしている。
					commonMenu.TitleMenuRoot.HideMenu(false);
				}

				return false;
			}
			else {
				// トップメニュー:閉じるアニメーション再生中
				if (TeamMenu.TopBoardDetailRoot.IsPlayingAnimation()) {
					return false;
				}
			}
			return true;
		}

		public override void Uninit() {
			if (TeamMenu.TopBoardDetailRoot != null) {
				TeamMenu.TopBoardDetailRoot.HideMenu();
			}

			UI.GlobalMenuUi globalMenu = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
			UI.CommonMenuUi commonMenu = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();
			if (commonMenu != null) {
				globalMenu.HeaderMenuRoot.HideMenu();
				commonMenu.TitleMenuRoot.HideMenu(true);
			}

			// The board top screen is flagged only when this view is left by going back.
			if (GoesBack)
			{
				// ビューを戻るときにAPIを再取得するように
				var TeamBoardTopMenuViewModel = UiSceneView.GetViewModel<TeamBoardTopMenuViewModel>(TeamBoardTopMenuSceneId);
				TeamBoardTopMenuViewModel.CallUpdate = true;
			}
		}

		// ========================================
		// イベント
		// ========================================
		public override bool OnButtonClicked( ButtonBase buttonPressed ) {
			// Any click except Ranking_Type hides the delete balloon before other handling, so
			// tapping elsewhere closes it.
			if (buttonPressed.ButtonID != EButtonID.Ranking_Type) {
				TeamMenu.TopBoardDetailRoot.SetVisibleBalloon(false);
			}
			if (base.OnButtonClicked(buttonPressed)) {
				return true;
			}

			switch (buttonPressed.ButtonID) {
			case EButtonID.Team_BoardDetail_Send:
				ApiTeamBbsSendMessage();
				return true;
			case EButtonID.BalloonChoices:
				// The balloon's choice opens a Yes/No confirmation, and Tick waits in
				// ChatDeleteDialog for the answer.
				var str = ResourceManager.CommonTextTable.GetText("TeamBoardDetailDeleteDialog");
				var popUpInfo = new PopUpInfo(EPopUpLayout.Button2, str);
				EngineSingleton<UIManager>.Instance.ShowPopUpWindow(popUpInfo, false, false);
				AudioManager.PlaySystemSound(BackSoundId);
				state = State.ChatDeleteDialog;
				return true;
			case EButtonID.Team_ChatButton:
				var element = buttonPressed.GetComponent<TeamChatListButton>();
				// The selection is stored before the check, so CanDeleteChatItem and a later
				// delete use the tapped message; it stays set even when no balloon is shown.
				viewModel.selectChatItemIndex = element.GetInformationIndex();
				if (CanDeleteChatItem())
				{
					TeamMenu.TopBoardDetailRoot.SetVisibleBalloon(true);
					TeamMenu.TopBoardDetailRoot.UpdateBalloonPosition(element);
				}
				return true;
			case EButtonID.CloseBalloonChoices:
				TeamMenu.TopBoardDetailRoot.SetVisibleBalloon(false);
				return true;
			}
			return false;
		}
		bool CanDeleteChatItem()
		{
			// Managers may delete any message; others only their own, matched by player id. An
			// out-of-range selection gives null, so non-managers get false.
			var myStatus = Machikoro.MachikoroClient.ViewModel.MyTeam.MyMemberStatus;
			if (myStatus.ManageChat())
			{
				// リーダーまたはサブリーダーなら削除できる
				return true;
			}
			// 自分の投稿なら削除できる
			var chatItem = viewModel.GetChatData(viewModel.selectChatItemIndex);
			if (chatItem != null && chatItem.playerId == Machikoro.MachikoroClient.ViewModel.PlayerInfo.PlayerId) {
				return true;
			}
			return false;
		}


		public override bool OnButtonHeld( ButtonBase buttonPressed ) {
			return false;
		}

		bool ApiTeamBbsSendMessage() {
			var playerInfo = Machikoro.MachikoroClient.ViewModel.PlayerInfo;
			// The board id is looked up from the board index kept in the view model, and the text
			// is whatever the chat input currently holds.
			webapi.TeamBoardBoardIdMessagesPost sendData = new webapi.TeamBoardBoardIdMessagesPost(new webapi.TeamBoardBoardIdMessagesPost.SendParam()
			{
				BbsId = viewModel.GetBoardId(),
				message = TeamMenu.TopBoardDetailRoot.GetChatMessageString()
			});
			if (ExecWebApi(sendData))
			{
				state = State.WaitTeamSendChatMessage;
				return true;
			}
			return false;
		}
		bool OnApiTeamBbsSendMessage() {
			// Api通信が完了した段階で呼ばれる
			// webApi 通信結果
			var webApi = webapi.WebApiManager.WebApi;

			// On success the chat list is rebuilt from the client's TeamBbs data and redrawn; a
			// not-joined error sends the player home. The return value is always true.
			if (webApi.IsSucceeded) {
				viewModel.ResetChatList();
				TeamMenu.TopBoardDetailRoot.UpdateList(viewModel);
			}
			if (WebApiErrorCodeExtension.IsTeamErrorNotJoined(webApi.Error)) {
				OnHome();
			}
			return true;
		}
		bool ApiTeamBbsDelete()
		{
			// Uses the message chosen by the last Team_ChatButton tap; the delete request carries
			// both the board id and the message id.
			ulong bbsId = viewModel.GetBoardId();
			TeamChatData chatData = viewModel.GetChatData(viewModel.selectChatItemIndex);
			ulong messageId = chatData.id;

			webapi.TeamBoardBoardIdMessagesBoardMessageIdDelete sendData = new webapi.TeamBoardBoardIdMessagesBoardMessageIdDelete(
				bbsId, messageId
			);
			if (ExecWebApi(sendData))
			{
				return true;
			}
			return false;
		}
		bool OnApiTeamBbsDelete() {
			// Api通信が完了した段階で呼ばれる
			// webApi 通信結果
			var webApi = webapi.WebApiManager.WebApi;

			if (webApi.IsSucceeded) {
				viewModel.ResetChatList();
				TeamMenu.TopBoardDetailRoot.UpdateList(viewModel);
			}
			if (WebApiErrorCodeExtension.IsTeamErrorNotJoined(webApi.Error)) {
				OnHome();
			}
			return true;
		}

		public override bool OnHome() {
			// Closes the background menu animation before the base home navigation.
			TeamMenu.BGMenuRoot.CloseAnimation();
			return base.OnHome();
		}
	}
}
