/*
 * Shows the error popup for a failed or warned web API call, then decides where the app goes once
 * no popup is open. FadeIn does all the checks on its first frame. It tries client-wide flags
 * first (server maintenance, expired app version, expired asset bundle, day change), then a
 * timeout, then the call's error or warning, and it opens a popup and records the outcome in
 * state. Tick waits until neither the normal nor the error popup is showing, then opens the
 * maintenance scene, forces logout, retries the call or ends the scene. OnTopSceneChanged moves
 * Waiting to End when this scene is topmost again.
 */
using UnityEngine;
using UnityEngine.UI;
using UiScene;
using UI;
using webapi = WebApi;

namespace UiScene
{
	// =============================================================
	// クラス：システムWebApiエラー画面ビュー
	// =============================================================
	public class SystemWebApiErrorView : AppUiSceneView
	{
		/// <summary>
		/// Scene id used both to fetch the maintenance screen's view model and to switch to that
		/// screen from Tick.
		/// </summary>
		private const int UnderMaintenanceSceneId = 119;

		private SystemWebApiErrorViewModel viewModel;
		private State state;

		/// <summary>
		/// The first group records which kind of error FadeIn found; Waiting, End and Done are
		/// progress steps taken after that. Done has no case in Tick, so once it is set the scene
		/// does nothing more there.
		/// </summary>
		private enum State {
			None = 0,
			MaintenanceInTitle,
			FatalError,
			NormalError,
			TimeOut,
			TimeOutInTitle,

			Waiting,
			End,
			Done,
		}

		// ========================================
		// 標準
		// ========================================

		private bool IsInTitleScene() {
			// Both scene checks read the active scene name at call time, so Tick's checks reflect
			// the scene active then, not the value seen in FadeIn.
			return (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Title");
		}

		private bool IsInBattleMenuScene() {
			return (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "BattleMenu");
		}

		protected override bool Init( bool isFirstFrame ) {
			viewModel = this.GetViewModel<SystemWebApiErrorViewModel>();
			return true;
		}

		protected override bool FadeIn( bool isFirstFrame ) {
			// フェードインで判定。より初期化直後に近い。
			if (isFirstFrame) {
				// Reset on every appearance; if no branch below sets another value, Tick ends the
				// scene at once.
				state = State.None;

				var network = viewModel.WebApi;
				// The client-wide checks run in a fixed order: maintenance, app version, asset
				// bundle, day change. The first flag that is set wins, and FadeIn returns before
				// the call's own error is looked at.
				if (true) {
					// 定期メンテが起動してたら即終了。
					if (Machikoro.MachikoroClient.ViewModel.IsServerMaintenance) {
						// タイトル画面で発生したエラーなら「受付時間外」の案内を表示
						if (IsInTitleScene()) {
							// No popup is opened here, so Tick switches to the maintenance screen
							// on its first frame without waiting.
							state = State.MaintenanceInTitle;
						}
						// それ以外の画面なら強制ログアウト
						else {
							state = State.FatalError;
							SetupSystemErrorMessageByKey("DetectServerMaintenance");
						}
						return true;
					}

					// アプリバージョン更新を最初にチェック
					else if (Machikoro.MachikoroClient.ViewModel.IsAppVersionExpired) {
						// タイトル画面で発生したエラーなら「エラーメッセージ＋OK」を表示して終了
						if (IsInTitleScene()) {
							state = State.FatalError;
							// In the title scene the text key is the error code's enum name; other
							// scenes use a key naming the detected condition and are logged out by
							// Tick.
							SetupSystemErrorMessage(WebApiErrorCode.SystemAppVersionExpired);
						}
						// それ以外の画面なら強制ログアウト
						else {
							state = State.FatalError;
							SetupSystemErrorMessageByKey("DetectAppVersionExpired");
						}
						return true;
					}

					// アセットバンドル更新を次にチェック
					else if (Machikoro.MachikoroClient.ViewModel.IsAssetBundleExpired) {
						// タイトル画面で発生したエラーなら「エラーメッセージ＋OK」を表示して終了
						if (IsInTitleScene()) {
							state = State.FatalError;
							SetupSystemErrorMessage(WebApiErrorCode.SystemAssetBundleExpired);
						}
						// それ以外の画面なら強制ログアウト
						else {
							state = State.FatalError;
							SetupSystemErrorMessageByKey("DetectAssetBundleExpired");
						}
						return true;
					}

					// 日付変更検知を最後にチェック
					else if (Machikoro.MachikoroClient.ViewModel.IsDayChanged) {
						// Fatal in every scene; in the title scene Tick only ends this scene
						// instead of logging out.
						state = State.FatalError;
						SetupSystemErrorMessageByKey("DetectLoginDateExpired");
						return true;
					}
				}
				// ここからは致命的以外のエラー

				//  通信エラー「タイムアウト」
				if (network.Error == WebApiErrorCode.TimeOut) {
					var title = this.IsInTitleScene();
					// The timeout popup offers retry, and its other button is Cancel in the title
					// scene or back-to-title elsewhere.
					state = title ? State.TimeOutInTitle : State.TimeOut;
					SetupTimeoutErrorMessage(GetErrorString(network), title);
					return true;
				}

				// エラーがなければ警告を対象にする
				WebApiErrorCode errorCode = network.Error != default(WebApiErrorCode) ? network.Error : network.Warning;
				switch (errorCode) {

				// 警告を表示したので無視
				case WebApiErrorCode.SYSTEM_0007:
					// state stays None, so Tick ends the scene without showing anything.
					break;

				// 入力内容が不適切です
				case WebApiErrorCode.SYSTEM_0011:
					// Waiting keeps Tick idle until OnTopSceneChanged reports this scene topmost
					// again and sets End.
					state = State.Waiting;

					// APIによって文言を変える
					string key = null;
					// Picks a message key by the API that was called; for example a rejected
					// PlayerRename shows NgWordPlayerName. Any API not listed leaves the key null
					// and falls back to the generic error text.
					switch ((webapi.ApiId)network.ApiId) {
					case webapi.ApiId.PlayerRename:
						key = "NgWordPlayerName";
						break;
					case webapi.ApiId.DecksDeckIdPost:
						key = "NgWordDeckName";
						break;
					case webapi.ApiId.TeamCreate:
					case webapi.ApiId.TeamEdit:
						key = "NgWordTeamName";
						break;
					case webapi.ApiId.TeamBoardCreate:
					case webapi.ApiId.TeamBoardBoardIdEdit:
						key = "NgWordTeamBoardName";
						break;
					}
					if (!string.IsNullOrEmpty(key)) {
						this.SetupSystemErrorMessageByKey(key);
					} else {
						this.OnGeneralError();
					}
					break;

				// NGワードが含まれていたので置き換えられました
				case WebApiErrorCode.WARNING_BANNED_WORD_REPLACED:
					state = State.Waiting;

					// APIによって文言を変える
					string warnKey = null;
					// Same approach for replaced-word warnings; TeamCreate and TeamEdit map to a
					// comment message here but to a name message in the case above.
					switch ((webapi.ApiId)network.ApiId) {
					case webapi.ApiId.PlayerComment:
						warnKey = "NgWordWarnPlayerComment";
						break;
					case webapi.ApiId.TeamCreate:
					case webapi.ApiId.TeamEdit:
						warnKey = "NgWordWarnTeamComment";
						break;
					case webapi.ApiId.TeamBoardCreate:
					case webapi.ApiId.TeamBoardBoardIdMessagesPost:
						warnKey = "NgWordWarnTeamBoardMessage";
						break;
					}
					if (!string.IsNullOrEmpty(warnKey)) {
						var text = ResourceManager.WebApiErrorTextTable.GetText(warnKey);
						var popUpInfo = new PopUpInfo(EPopUpLayout.Button1, text);
						EngineSingleton<UIManager>.Instance.ShowPopUpWindowForError(popUpInfo, false, false);
					} else {
						this.OnGeneralError();
					}
					break;

				// その他のエラー（警告を含む）
				default:
					this.OnGeneralError();
					break;
				}

			}
			return true;
		}

		protected override void OnTopSceneChanged( bool isTopScene ) {
			// Only Waiting is advanced; every other state is left for Tick to act on.
			if (isTopScene 
			&& state == State.Waiting) {
				state = State.End;
			}
		}

		protected override void Tick( bool isFirstFrame ) {

			// 画面通知はポップアップが閉じてから開始
			if (!EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(PopUpWindowType.Normal)
			 && !EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(PopUpWindowType.Error)) {

				// The switch runs only on frames when neither popup is open, so the popup opened
				// in FadeIn is closed before the scene acts on state.
				switch (state) {
				case State.MaintenanceInTitle:
					var underMaintenanceViewModel = GetViewModel<UnderMaintenanceViewModel>(UnderMaintenanceSceneId);
					underMaintenanceViewModel.Setup();
					ChangeNextScene( UnderMaintenanceSceneId, false );
					state = State.Done;
					break;

				case State.FatalError:
					// FatalError is resolved per scene here: outside the title scene the player is
					// logged out, while in the title scene this scene just ends.
					if (!this.IsInTitleScene()) {
						// 強制ログアウト
						this.ForceLogout();
					} else {
						End();
					}
					break;

				case State.TimeOut:
				case State.TimeOutInTitle:
					var popup = EngineSingleton<UIManager>.Instance.GetPopUpRoot(PopUpWindowType.Error);
					// The error popup's pressed button tells which timeout choice closed it;
					// anything other than retry is handled like cancel or back to title.
					var button = popup.PressedButton;
					if (button.ButtonID == EButtonID.Error_Window_TimeOutRetry) {
						// リトライ
						var homeUiSceneId = 1;
						var uiManager = EngineSingleton<UiSceneManager>.Instance;
						var view = uiManager.GetView<SystemConnectingView>(homeUiSceneId);
						var viewModel2 = uiManager.GetViewModel<SystemConnectingViewModel>(homeUiSceneId);
						var prevId = view.FromSceneId;
						if (this.viewModel.WebApiTask != null) {
							AppUiSceneView.ExecWebApiTask(this.viewModel.WebApiTask, prevId, true);
						} else if (this.viewModel.WebApi != null) {
							AppUiSceneView.ExecWebApi(this.viewModel.WebApi, prevId, true);
						} else {
						}
						End();
					} else {
						// タイトルに戻る
						if (!this.IsInTitleScene()) {
							// 強制ログアウト
							this.ForceLogout();
						} else {
							End();
						}
					}
					break;

				case State.Waiting:
					// なにもしてない
					break;

				case State.End:
					var network = viewModel.WebApi;
					var error = network.Error;
					// The call's error code picks the exit. Fatal or sync errors log out outside
					// the title scene, and a quest-list-expired error in the battle menu returns
					// to the home level; anything else ends.
					if (WebApiErrorCodeExtension.IsFatalError(error) || WebApiErrorCodeExtension.IsSyncError(error)) {
						if (!this.IsInTitleScene()) {
							// 強制ログアウト
							this.ForceLogout();
						} else {
							End();
						}
					} else if (WebApiErrorCodeExtension.IsQuestListExpiredError(error)) {
						if (IsInBattleMenuScene()) {
							ChangeHomeLevel();
						} else {
							End();
						}
					} else {
						End();
					}
					break;

				case State.None:
					// Reached only when FadeIn set nothing, as with SYSTEM_0007.
					End();
					break;
				}
			}
		}
		
		protected override bool FadeOut( bool isFirstFrame ) {
			// False on the first frame and true afterwards, so fade-out ends on the frame after it
			// starts.
			if (isFirstFrame) {
				return false;
			}
			return true;
		} 
		
		public override void Uninit() {
		}

		// ========================================
		// イベント
		// ========================================
		public override bool OnButtonClicked( ButtonBase buttonPressed ) {
			return false;
		}

		public override bool OnButtonHeld( ButtonBase buttonPressed ) {
			return false;
		}

		// ========================================
		// 非公開
		// ========================================
		void SetupSystemErrorMessage(WebApiErrorCode error) {
			// WebApiErrorCodeの名前がキーになってる
			SetupSystemErrorMessageByKey(Utils.ToString<WebApiErrorCode>(error));
		}

		/// <summary>
		/// Looks the text up by key in the web API error table and shows it in a one-button error
		/// popup.
		/// </summary>
		void SetupSystemErrorMessageByKey(string key) {
			var text = ResourceManager.WebApiErrorTextTable.GetText(key);
			SetupSystemErrorMessage_(text);
		}

		void SetupSystemErrorMessage_(string text) {
			var popUpInfo = new PopUpInfo(EPopUpLayout.Button1, text);
			EngineSingleton<UIManager>.Instance.ShowPopUpWindowForError(popUpInfo, false, false);
		}

		// タイムアウト時の選択を表示
		void SetupTimeoutErrorMessage(string text, bool isInTitle) {
			// Button2 gives two button entries: index 0 becomes Cancel or back-to-title and index
			// 1 is Retry, whose ID Tick compares against.
			var popUpInfo = new PopUpInfo(EPopUpLayout.Button2, text);
			var table = ResourceManager.WebApiErrorTextTable;
			var buttonInfo0 = popUpInfo.btnInfos[0];
			var buttonInfo1 = popUpInfo.btnInfos[1];
			if (isInTitle) {
				buttonInfo0.text = table.GetText("TimeOutCancel");
				buttonInfo0.buttonID = EButtonID.Error_Window_TimeOutCancel;
			} else {
				buttonInfo0.text = table.GetText("TimeOutTitle");
				buttonInfo0.buttonID = EButtonID.Error_Window_TimeOutTitle;
			}
			buttonInfo1.text = table.GetText("TimeOutRetry");
			buttonInfo1.buttonID = EButtonID.Error_Window_TimeOutRetry;
			EngineSingleton<UIManager>.Instance.ShowPopUpWindowForError(popUpInfo, false, false);
		}

		/// メッセージ文字列の取得
		private string GetErrorString( webapi.WebApiBase webApi ) {
			// Formats with the call's API id and error code and no status key.
			var apiId = (int)webApi.ApiId;
			var error = webApi.Error;
			var text = GetErrorString(apiId, error, null);
			return text;
		}

		/// メッセージ文字列の取得
		private string GetErrorString( int apiId, WebApiErrorCode errorCode, string status = null ) {

			// errorCodeで取得
			string text_ = null;
			// Lookup order: the error code's enum name unless it is the generic WebApiError, then
			// the status key, then the GeneralError text, and finally an empty string.
			if (text_ == null && errorCode != WebApiErrorCode.WebApiError) {
				text_ = ResourceManager.WebApiErrorTextTable.GetText(Utils.ToString<WebApiErrorCode>(errorCode));
			}
			if (text_ == null && !string.IsNullOrEmpty(status)) {
				text_ = ResourceManager.WebApiErrorTextTable.GetText(status);
			}
			if (text_ == null) {
				text_ = ResourceManager.WebApiErrorTextTable.GetText(Utils.ToString<WebApiErrorCode>(WebApiErrorCode.GeneralError));
			}
			if (text_ == null) {
				text_ = string.Empty;
			}
			// The text is a format string where {0} is the API id and {1} the numeric error code;
			// API 12 with error 3 would fill in 12 and 3.
			return string.Format(text_, apiId, (int)errorCode);
		}

		// 通常のエラー
		private void OnGeneralError() {

			var network = viewModel.WebApi;
			var text = GetErrorString(network);

			SetupSystemErrorMessage_(text);
			// Set after the popup opens so Tick idles until OnTopSceneChanged moves it to End.
			state = State.Waiting;
		}

	}
}
