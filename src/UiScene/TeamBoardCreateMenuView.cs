/*
 * Drives the team board creation screen. The Decide button copies the entered name and comment
 * into the view model and asks for confirmation. state goes from None to TeamCreateDialog while
 * the dialog is open, to ApiBoardCreate once the create request is sent, and back to None when the
 * result is handled. On success the board top screen is flagged to reload and the view goes back.
 */
using UI;
using UiScene;
using UnityEngine;
using webapi = WebApi;

namespace UiScene
{
	public class TeamBoardCreateMenuView : HomeMenuWithBgViewBase {

		private const int TeamBoardTopMenuSceneId = 74;
		private const int DecideSoundId = 4;

		private TeamBoardCreateMenuViewModel viewModel;

		private UI.TeamMenuUi TeamMenu;

		/// <summary>
		/// Never set in Init or FadeIn, so it starts as None, the enum's first value.
		/// </summary>
		private State state;
		enum State
		{
			None,
			TeamCreateDialog,
			ApiBoardCreate,
		}

		// ========================================
		// 標準
		// ========================================
		protected override bool Init( bool isFirstFrame ) {
			SetDisableBottombutton(false);
			viewModel = this.GetViewModel<TeamBoardCreateMenuViewModel>();
			TeamMenu = EngineSingleton<UIManager>.Instance.GetTeamMenuUi();
			return true;
		}

		protected override bool FadeIn( bool isFirstFrame ) {
			TeamMenu.TopBoardCreateRoot.ShowMenu();
			TeamMenu.TopBoardCreateRoot.StartAnimation();

			//ヘッダーメニュー(タイトルの下にある横長のメニュー)を非表示にする
			UI.GlobalMenuUi globalMenu = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
			if (globalMenu != null) {
				globalMenu.HeaderMenuRoot.HideMenu();
			}

			return true;
		}

		protected override void OnTopSceneChanged( bool isTopScene ) {
			if (isTopScene) {
			}
		}

		/// <summary>
		/// 表示している間は常に実行（繰り返しの可能性があるのでoverrideを検討）
		/// </summary>
		protected override void Tick( bool isFirstFrame ) {

			// 最前面でないなら以下の処理はスルーする
			// (下層ビューが処理してはいけないイベントを終わらせないようにしている)
			if (!IsTopScene) { return; }

			// None has no case, so Tick is idle until a button press or a sent request changes the
			// state.
			switch (state)
			{
			case State.TeamCreateDialog:
				// OnTeamCreateDialog sets state itself, so its return value is not used here.
				if (this.OnTeamCreateDialog()) {
				}
				break;
			case State.ApiBoardCreate:
				if (this.OnApiTeamBoardCreate()) {
					state = State.None;
				}
				break;
			}
		}

		bool OnTeamCreateDialog()
		{
			if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(PopUpWindowType.Normal)) {
				// ポップアップが開放されるまで
				return false;
			}
			else
			{
				// The answer is read only after the popup closes; any button other than Yes
				// cancels and resets state to None.
				EButtonID popUpButtonID = EngineSingleton<UIManager>.Instance.GetPopUpWindowButtonID(PopUpWindowType.Normal);

				if (popUpButtonID == EButtonID.Common_Window_Yes)
				{
					// When the request starts, ApiTeamBoardCreate has already set ApiBoardCreate,
					// so return before the reset below; if it cannot start, fall through to None.
					if (ApiTeamBoardCreate())
					{
						return false;
					}
				}
			}
			state = State.None;
			return true;
		}
		bool ApiTeamBoardCreate()
		{
			// Name and comment were copied into the view model by GetCreateParam when Decide was
			// pressed.
			var title = viewModel.boardName;
			var message = viewModel.boardComment;
			webapi.TeamBoardCreate sendData = new webapi.TeamBoardCreate(title,message);
			if (ExecWebApi(sendData))
			{
				state = State.ApiBoardCreate;
				return true;
			}
			return false;
		}
		bool OnApiTeamBoardCreate() {
			// Api通信が完了した段階で呼ばれる
			// webApi 通信結果
			var webApi = webapi.WebApiManager.WebApi;

			if (webApi.IsSucceeded) {
				// ビューを戻るときにAPIを再取得するように
				var TeamBoardTopMenuViewModel = UiSceneView.GetViewModel<TeamBoardTopMenuViewModel>(TeamBoardTopMenuSceneId);
				TeamBoardTopMenuViewModel.CallUpdate = true;
				OnBack();
				return true;
			}
			// An already-joined error also goes back. Other errors only reset state and leave the
			// form open so the player can press Decide again.
			if (WebApiErrorCodeExtension.IsTeamErrorAlreadyJoined(webApi.Error))
			{
				OnBack();
			}
			state = State.None;
			return false;
		}

		protected override bool FadeOut( bool isFirstFrame ) {
			// Starts the close animation on the first frame and finishes only once it has stopped
			// playing.
			if (isFirstFrame) {
				// トップメニュー:閉じる
				TeamMenu.TopBoardCreateRoot.CloseAnimation();
				return false;
			}
			else {
				// トップメニュー:閉じるアニメーション再生中
				if (TeamMenu.TopBoardCreateRoot.IsPlayingAnimation()) {
					return false;
				}
			}
			return true;
		}

		public override void Uninit() {
			if (TeamMenu.TopBoardCreateRoot != null) {
				TeamMenu.TopBoardCreateRoot.HideMenu(false);
			}
		}

		// ========================================
		// イベント
		// ========================================
		public override bool OnButtonClicked( ButtonBase buttonPressed ) {

			// Base handling runs first and wins, so shared buttons never reach the switch.
			if (base.OnButtonClicked(buttonPressed)) {
				return true;
			}

			switch (buttonPressed.ButtonID) {
				case EButtonID.Team_BoardCreate_Decide:
					// Decide does nothing while the create menu reports its button disabled, and
					// the click is then left unhandled.
					if (TeamMenu.TopBoardCreateRoot.isButtonEnabled) {
						TeamMenu.TopBoardCreateRoot.GetCreateParam(viewModel);
						AudioManager.PlaySystemSound(DecideSoundId);
						var str = ResourceManager.CommonTextTable.GetFormatText("TeamBoardCreateAccpetDialog",
							viewModel.boardName
						);
						var popUpInfo = new PopUpInfo(EPopUpLayout.Button2, str);
						EngineSingleton<UIManager>.Instance.ShowPopUpWindow(popUpInfo, true, false);

						// Tick picks up the player's answer once the popup has closed.
						state = State.TeamCreateDialog;
						return true;
					}
					break;
			}
			return false;
		}

		public override bool OnButtonHeld( ButtonBase buttonPressed ) {
			return false;
		}
	}
}
