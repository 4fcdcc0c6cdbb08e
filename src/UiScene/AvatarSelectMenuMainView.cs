/*
 * Lets the player choose a starting avatar. FadeIn shows the list built by the view model, avatar
 * buttons record the chosen index and card id, and OK sends the choice with the PlayerAvatar web
 * API. Tick runs the state handlers only while this scene is the top scene. A successful reply
 * refreshes the client's avatar and leaves through OnBack. A failed reply waits until no normal
 * pop-up is showing and then returns to idle. The back key instead starts a yes/no exit
 * confirmation that quits the application on yes.
 */
using System.Collections;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using Machikoro;

namespace UiScene
	{
	/// <summary>
	/// アバターリストのメインビュー.
	/// </summary>
	public class AvatarSelectMenuMainView : AppUiSceneView
		{
		enum State
			{
			None,				// なにもしない
			StartDirections,	// 順番待ち
			Dissaprove,			// アバター一覧不許可
			Selected,			// アバター選択済み
			ApiPlayerAvatar,  // AVATAR_1 API
			Closed,				// 終了
			ReqExitGameConfirm,	// ゲーム終了確認リクエスト
			ExitGameConfirm,	// ゲーム終了確認
			ExitGame,			// ゲーム終了
			}

		public AvatarSelectMenuMainView()
			{
			}



		private AvatarSelectMenuMainViewModel viewModel;	// ViewModel
		// AvatarSelectMenuRoot.
		private UI.PrologueMenuUi prologueUI;
		private State state = State.None;	// ステータス状態
		/// <summary>
		/// Stays -1 until an avatar button is pressed.
		/// </summary>
		private int selectIndex = -1;						// ユーザーが選択したIndex
		/// <summary>
		/// Also -1 until an avatar is picked, and OK treats any id at or below zero as no
		/// selection.
		/// </summary>
		private int selectedAvatarId = -1;							// 同期アバターID

		protected override bool Init (bool isFirstFrame)
			{
			this.viewModel = this.GetViewModel<AvatarSelectMenuMainViewModel>();
			prologueUI = EngineSingleton<UIManager>.Instance.GetPrologueMenuUi();
			this.state = State.None;
			return true;
			}

		protected override bool FadeIn (bool isFirstFrame)
			{
			if (isFirstFrame)
				{
				this.PrevSceneId = this.viewModel.PrevSceneId;
				this.ViewAvatarSelectUI();
				this.state = State.None;
				// Returns false on the first frame and true from the second, so the fade-in lasts
				// one extra frame after the menu opens.
				return false;
				}
			return true;
			}

		/// このシーンがトップシーンに変更されたor外れた.
		protected override void OnTopSceneChanged (bool isTopScene)
			{

			}

		/// 毎フレームの処理
		protected override void Tick (bool isFirstFrame)
			{
			base.Tick(isFirstFrame);

			// While another scene, such as the connecting scene started by ExecWebApi, is on top,
			// the state waits unchanged.
			if (this.IsTopScene)
				{
				switch (this.state)
					{
					case State.None:
						break;

					case State.StartDirections:
						this.ExecStartDirections();
						break;

					case State.Dissaprove:
						this.ExecDissaprove();
						break;

					case State.ApiPlayerAvatar:
						this.OnApiPlayerAvatar();
						break;

					case State.Selected:
						this.ExecSelected();
						break;

					case State.ReqExitGameConfirm:
						this.StartExitGameConfirm();
						break;

					case State.ExitGameConfirm:
						this.ExecExitGameConfirm();
						break;

					case State.ExitGame:
						this.ExecExitGame();
						break;
					}
				}
			}

		protected override bool FadeOut (bool isFirstFrame)
			{
			if (isFirstFrame)
				{
				//NOTE : startout.
				this.prologueUI.AvatarSelectMenuRoot.StartCloseAnimation();
				return false;
				}
			else
				{
				// Keeps returning false until the close animation stops, then hides the menu and
				// reports the fade-out as complete.
				if (this.prologueUI.AvatarSelectMenuRoot.IsPlayingAnimation())
					{
					return false;
					}
				//NOTE : ending.
				this.prologueUI.AvatarSelectMenuRoot.HideMenu();
				}
			return true;
			}

		public override void Uninit ()
			{
			// すべてのメニューを閉じる.
			if (this.prologueUI.AvatarSelectMenuRoot != null)
				{
				// すべてのメニューを閉じる.
				this.prologueUI.AvatarSelectMenuRoot.HideMenu();
				}

			// Also hides the global header menu when the scene ends.
			EngineSingleton<UIManager>.Instance.GetGlobalMenuUi().HeaderMenuRoot.HideMenu();
			}

		/// <summary>
		/// ボタンが押されたときに呼ばれます
		/// </summary>
		/// <param name="buttonPressed">押下されたボタン</param>
		public override bool OnButtonClicked (UI.ButtonBase buttonPressed)
			{
			// バックボタン.
			if (this.Terminalback())
				{
				// Repeated back presses during the exit flow are absorbed without restarting the
				// confirmation.
				if(state != State.ExitGameConfirm && state != State.ReqExitGameConfirm && state != State.ExitGame)
					{
					//ゲーム終了確認
					this.state = State.ReqExitGameConfirm;
					}
				return true;
				}

			// The base handler is tried first, so avatar and OK buttons are only checked if it
			// does not consume the press.
			if (base.OnButtonClicked(buttonPressed))
				{
				return true;
				}

			if (buttonPressed.ButtonID == UI.EButtonID.AvatarListButtonId)
				{
				var avatarButtonRoot = buttonPressed.GetComponent<UI.AvatarButtonRoot>();
				if (avatarButtonRoot != null)
					{
					AudioManager.PlaySystemSound((int)Sound.SeId.SE_01, 1.0f, false);

					// The index comes from the pressed button and is turned into a card id through
					// the view model's list.
					selectIndex = avatarButtonRoot.ButtonIndex;
					LocalAvatarData data = this.viewModel.GetAvatarData(selectIndex);
					this.selectedAvatarId = data.avatarCardId;
					prologueUI.AvatarSelectMenuRoot.SetSelectAvatar(selectIndex);
					}
				return true;
				}
			else if (buttonPressed.ButtonID == UI.EButtonID.Common_Window_Ok)
				{
				// アバターが選ばれていない、なにもしない
				if (this.selectedAvatarId <= 0)
					{
					AudioManager.PlaySystemSound((int)Sound.SeId.SE_03, 1.0f, false);
					return true;
					}

				AudioManager.PlaySystemSound((int)Sound.SeId.SE_04, 1.0f, false);

				// AVATAR_1 送信
				this.ApiPlayerAvatar();

				AnalysisManager.Avatar2();

				return true;
				}
			return false;
			}

		/// ボタンが長押しされたときに呼ばれます.
		public override bool OnButtonHeld (UI.ButtonBase buttonPressed)
			{
			return false;
			}



		//------------------------------------
		// アバター1
		//------------------------------------
		private bool ApiPlayerAvatar ()
			{
			var webApi = new WebApi.PlayerAvatar(this.selectedAvatarId);
			// The static ExecWebApi creates the connecting scene and returns true, so the state
			// becomes ApiPlayerAvatar.
			if (this.ExecWebApi(webApi))
				{
				this.state = State.ApiPlayerAvatar;
				return true;
				}
			return true;
			}

		//------------------------------------
		// アバター応答
		//------------------------------------
		private bool OnApiPlayerAvatar ()
			{
			// Clearing the state first means the reply is handled once, and the state is then set
			// to Dissaprove on failure.
			this.state = State.None;
			// Reads the outcome of the most recent request from the shared WebApiManager.
			if (WebApi.WebApiManager.WebApi.IsSucceeded)
				{
				this.OnFinish();
				return true;
				}

			this.state = State.Dissaprove;
			return false;
			}

		//------------------------------------
		// 終了
		//------------------------------------
		private void OnFinish ()
			{
			//NOTE : アバターを再取得.
			Machikoro.MachikoroClient.ViewModel.OnPlayerAvatarChagned();
			// The client view model is told about the avatar change before the scene is left.
			OnBack();
			}


		//=======================
		// アバター選択UI表示
		//=======================
		private void ViewAvatarSelectUI ()
			{
			prologueUI.AvatarSelectMenuRoot.SetAvatarInfo(viewModel.AvatarList);
			prologueUI.AvatarSelectMenuRoot.ResetSelectAvatar();
			prologueUI.AvatarSelectMenuRoot.ShowMenu();
			prologueUI.AvatarSelectMenuRoot.StartOpenAnimation();
			}


		//-----------------------------------
		// 順番待ち
		//-----------------------------------
		private void ExecStartDirections ()
			{
			if (UIManager.Instance.IsShowingPopUpWindow(UI.PopUpWindowType.Normal))
				{
				return;
				}
			ViewAvatarSelectUI();
			this.state = State.None;
			}

		//-----------------------------------
		// アバタID設定が不許可
		//-----------------------------------
		private void ExecDissaprove ()
			{
			// Stays in Dissaprove while a normal pop-up is showing, then returns to idle so the
			// player can choose again.
			if (UIManager.Instance.IsShowingPopUpWindow(UI.PopUpWindowType.Normal))
				{
				return;
				}
			this.state = State.None;
			}

		//-----------------------------------
		// アバター選択済み
		//-----------------------------------
		private void ExecSelected ()
			{
			this.OnFinish();
			this.state = State.Closed;
			}

		//-----------------------------------
		// ゲーム終了確認
		//-----------------------------------
		private void StartExitGameConfirm ()
			{
			// Opens the yes/no message once and moves on, and ExecExitGameConfirm then polls for
			// the answer.
			this.StartMessage(ResourceManager.BuiltInTextTable.GetText("Title_GameExit"), MessageButtonType.YesNo, MessageErrorType.None);
			this.state = State.ExitGameConfirm;
			}

		//-----------------------------------
		// ゲーム終了確認
		//-----------------------------------
		private void ExecExitGameConfirm ()
			{
			if (UIManager.Instance.IsShowingPopUpWindow(UI.PopUpWindowType.Normal))
				{
				return;
				}

			// The answer is read only after the pop-up has closed, and any button other than Yes
			// counts as cancel.
			bool isYes = (UIManager.Instance.GetPopUpWindowButtonID(UI.PopUpWindowType.Normal) == UI.EButtonID.Common_Window_Yes);

			//ゲーム終了
			if (isYes)
				{
				Machikoro.MachikoroClient.Quit();
				// ExitGame does nothing, so the scene stays inert while the application quits.
				this.state = State.ExitGame;
				}
			else
				{
				// キャンセル
				this.state = State.None;
				}
			}

		//-----------------------------------
		// ゲーム終了
		//-----------------------------------
		private void ExecExitGame ()
			{
			// なにもしない。
			}
		}
	}
