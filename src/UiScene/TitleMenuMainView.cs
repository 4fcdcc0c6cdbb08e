/*
 * Runs the title screen as a per-frame state machine. FadeIn and Tick reveal the background, logo,
 * menu and start button once the transition manager is ready. Button presses and back input set
 * the state field, and Tick dispatches on it while this scene is on top. Start sends a login
 * request, then a ranking-list request, then leaves the scene, asks about resuming a saved battle,
 * or gives that battle up. Each request is started by one method and its result is read by an
 * On... method on a later Tick.
 */
using Machikoro;
using UnityEngine;
using UI;
using UiScene;
using WebApi;

namespace UiScene
{
	/// <summary>
	/// タイトルメニュー[MainView]
	/// </summary>
	public class TitleMenuMainView : AppUiSceneView
	{
		private TitleMenuMainViewModel	viewModel;
		private UI.TitleMenuUi			titleMenuUi;

		private enum State
		{
			FadeWait,
			Start,
			None,
			Login,
			AppVersionExpired,
			AssetBundleExpired,
			TermsOfServiceExpired,
			RankingList,
			BattleResumeConfirm,
			GiveUpComApi,
			GiveUpApi,
			RestoreLinkAuthToken,
			CacheClearConfirm,
			CacheClearWait,
			CacheClearError,
			CacheClearEnd,
			ExitGameConfirm,
			ExitGame,
		}

		/// <summary>
		/// Current step of the title flow. Tick runs its handler only while IsTopScene is true, so
		/// a state set while another scene covers this one waits until this scene is top again.
		/// </summary>
		private State	state;
		/// <summary>
		/// Frames to skip in State.Start before the logo animation is checked. With the value 1
		/// from FadeIn, the first Start Tick lowers it to 0 and the second Tick checks the logo.
		/// </summary>
		private int		waitFrame;
		/// <summary>
		/// Set by back input so that the first ExitGameConfirm Tick opens the popup once. Later
		/// Ticks only poll for the answer.
		/// </summary>
		private bool	isExitOpen;

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public TitleMenuMainView() : base()
		{
		}

		/// <summary>
		/// 初期化処理
		/// </summary>
		protected override bool Init( bool isFirstFrame )
		{
			this.viewModel = GetViewModel<TitleMenuMainViewModel>();
			this.titleMenuUi = EngineSingleton<UIManager>.Instance.GetTitleMenuUi();
			// FadeIn replaces this with FadeWait or Start.
			this.state = State.None;

			return true;
		}

		/// <summary>
		/// フェードイン
		/// </summary>
		protected override bool FadeIn( bool isFirstFrame )
		{
			// Stays in FadeWait unless the transition manager is already ready. If it is, the logo
			// is shown now and the flow skips straight to Start.
			state = State.FadeWait;
			titleMenuUi.TitleMenuRoot.HideMenu();

			titleMenuUi.TitleBgRoot.SetActive(true);
			if (Engine.TransitionManager.IsReady) {
				titleMenuUi.TitleLogoRoot.ShowMenu();
				state = State.Start;
			}
			else {
				titleMenuUi.TitleLogoRoot.HideMenu();
			}
			// The start button is re-enabled only if its animation has already completed.
			if (titleMenuUi.StartButtonRoot.IsAnimationComplete)
			{
				titleMenuUi.StartButtonRoot.EnableButton();
			}
			waitFrame = 1;
			return true;
		}

		protected override void OnTopSceneChanged(bool isTopScene)
		{
		}

		protected override void Tick(bool isFirstFrame)
		{
			base.Tick(isFirstFrame);

			// This runs before the IsTopScene check, so the restore-account button follows
			// registration status on every frame, even while this scene is covered.
			bool isUnregistered = MachikoroClient.ViewModel.IsUnregistered;
			this.titleMenuUi.TitleMenuRoot.SetShowsRestoreAccountButton(isUnregistered);

			if (IsTopScene) {
				switch (state) {
				case State.FadeWait:
					// Same check as in FadeIn, retried each frame until the transition manager
					// reports ready.
					if (Engine.TransitionManager.IsReady) {
						titleMenuUi.TitleLogoRoot.ShowMenu();
						state = State.Start;
					}
					break;
				case State.Start:
					// The menu appears only after the wait frame has passed and the logo animation
					// reports complete. The state then returns to None, where title buttons act.
					if (waitFrame > 0) {
						waitFrame--;
					}
					else if (titleMenuUi.TitleLogoRoot.IsCompletePlayAnimation()) {
						var unregistered = MachikoroClient.ViewModel.IsUnregistered;
						titleMenuUi.TitleMenuRoot.ShowMenu(unregistered);
						titleMenuUi.StartButtonRoot.ShowMenu();
						state = State.None;
					}
					break;
				case State.None:
					break;
				case State.Login:
					OnLogin();
					break;
				case State.AppVersionExpired:
					OnAppVersionExpired();
					break;
				case State.AssetBundleExpired:
					OnAssetBundleExpired();
					break;
				case State.TermsOfServiceExpired:
					OnTermsOfServiceExpired();
					break;
				case State.RankingList:
					OnRankingList();
					break;
				case State.BattleResumeConfirm:
					OnBattleResumeConfirm();
					break;
				case State.GiveUpComApi:
					OnGiveUpComResume();
					break;
				case State.GiveUpApi:
					OnGiveUpResume();
					break;
				case State.RestoreLinkAuthToken:
					OnRestoreLinkAuthToken();
					break;
				case State.CacheClearConfirm:
					ExecCacheClearConfirm();
					break;
				case State.CacheClearWait:
					ExecCacheClearWait();
					break;
				case State.CacheClearError:
					ExecCacheClearError();
					break;
				case State.CacheClearEnd:
					ExecCacheClearEnd();
					break;
				// Back input sets isExitOpen, so the first Tick here opens the popup and clears
				// the flag. Following Ticks call ExitGameConfirm to read the answer.
				case State.ExitGameConfirm:
					if (isExitOpen)
					{
						StartExitGameConfirm();
						isExitOpen = false;
					}
					else
					{
						ExitGameConfirm();
					}
					break;
				}
			}
		}

		/// <summary>
		/// フェードアウト
		/// </summary>
		protected override bool FadeOut( bool isFirstFrame )
		{
			// Hides the start button on the first fade-out frame only. Returning true ends the
			// fade at once.
			if (isFirstFrame) {
				titleMenuUi.StartButtonRoot.HideMenu();
			}
			return true;
		}

		/// <summary>
		/// 終了処理
		/// </summary>
		public override void Uninit()
		{
			if (titleMenuUi.StartButtonRoot != null) {
				titleMenuUi.StartButtonRoot.HideMenu();
			}
		}

		/// <summary>
		/// ボタン押下イベント
		/// </summary>
		public override bool OnButtonClicked( ButtonBase buttonPressed )
		{
			// Input is consumed and ignored while the logo and menu intro in State.Start is
			// running.
			if (state == State.Start)
			{
				return true;
			}

			// Back input opens the exit dialog only from None. While isOnTerminalButton is set it
			// returns false, and in ExitGameConfirm or ExitGame it is consumed. In other states it
			// falls through to normal handling.
			if (Terminalback())
			{
				if (isOnTerminalButton)
				{
					return false;
				}

				if (state == State.None)
				{
					isExitOpen = true;
					state = State.ExitGameConfirm;
					isOnTerminalButton = true;
					return true;
				}

				if (state == State.ExitGameConfirm)
				{
					isOnTerminalButton = true;
					return true;
				}

				if (state == State.ExitGame)
				{
					isOnTerminalButton = true;
					return true;
				}
			}

			// The base class handles the button first. Only buttons it does not consume reach the
			// title cases.
			if (base.OnButtonClicked(buttonPressed)) {
				return true;
			}
			switch (buttonPressed.ButtonID) {
			case EButtonID.Title_Start:
				// Unregistered players go through NewGame and analytics start. Registered players
				// log in directly. The sound plays even if the request fails to start.
				if (MachikoroClient.ViewModel.IsUnregistered) {
					this.NewGame();
					AnalysisManager.Start();
				} else {
					this.Login();
				}
				AudioManager.PlaySystemSound((int)Sound.SeId.SE_04_02);
				return true;


			case EButtonID.Title_InputCode:	// ID引継ぎ
				AudioManager.PlaySystemSound((int)Sound.SeId.SE_03);
				// Sets up the Android link-auth plugin, then starts the restore request.
				RestoreLinkAuthToken();
				return true;

			case EButtonID.Title_ClearCash:
				AudioManager.PlaySystemSound((int)Sound.SeId.SE_03);
				StartCacheClearConfirm();
				return true;
			}
			return false;
		}

		public override bool OnButtonHeld(ButtonBase buttonPressed)
		{
			return false;
		}

		private bool NewGame()
		{
			// Starts the login request without terms agreement. If it started, the start button is
			// hidden and OnLogin reads the result on a later Tick.
			viewModel.SetupLoginWebApiTask(false);
			bool succeeded = ExecWebApiTask(viewModel.LoginWebApiTask);
			if (succeeded) {
				if (titleMenuUi.StartButtonRoot != null)
					titleMenuUi.StartButtonRoot.HideMenu();
				state = State.Login;
			}
			return succeeded;
		}

		/// <summary>
		/// ログイン
		/// </summary>
		private bool Login(bool agreesTos = false)
		{
			// OnTermsOfServiceExpired passes true here after the player agrees in the terms scene.
			viewModel.SetupLoginWebApiTask(agreesTos);
			var result = ExecWebApiTask(viewModel.LoginWebApiTask);
			if (result) {
				if (titleMenuUi.StartButtonRoot != null)
					titleMenuUi.StartButtonRoot.HideMenu();
				state = State.Login;
			}
			return result;
		}

		private bool OnLogin()
		{
			// State is cleared first so that the branches below can set the next step.
			state = State.None;
			LoginApiTask task = viewModel.LoginWebApiTask;
			if (task.IsSucceeded) {
				MachikoroClient.ViewModel.OnLogin();
				RankingList();
			} else {
				if (titleMenuUi.StartButtonRoot != null)
					titleMenuUi.StartButtonRoot.ShowMenu();
				// After a failure, the error code picks the path. App-version and asset-bundle
				// expiry become states handled on later Ticks, SYSTEM_0007 opens the terms scene,
				// and any other code returns to idle.
				switch (task.Error) {
				case WebApiErrorCode.SystemAppVersionExpired:
					AppVersionExpired();
					break;
				case WebApiErrorCode.SystemAssetBundleExpired:
					AssetBundleExpired();
					break;
				case WebApiErrorCode.SYSTEM_0007:
					TermsOfServiceExpired();
					break;
				default:
					OnLoginFailed();
					break;
				}
			}
			return true;
		}

		private void OnLoginFailed()
		{
			if (titleMenuUi.StartButtonRoot != null)
				titleMenuUi.StartButtonRoot.ShowMenu();
			state = State.None;
		}

		private void AppVersionExpired()
		{
			state = State.AppVersionExpired;
		}

		private bool OnAppVersionExpired()
		{
			// Waits while an error popup is open. When none is showing, it opens the store URL and
			// shows the expiry error again. The state stays AppVersionExpired, so this repeats
			// each time the popup closes.
			if (UIManager.Instance.IsShowingPopUpWindow(PopUpWindowType.Error))
			{
				return true;
			}

			MachikoroClient.OpenStoreUrl();

			var tt = ResourceManager.WebApiErrorTextTable;
			var text = tt.GetFormatText(WebApiErrorCode.SystemAppVersionExpired.ToString());
			var popupWindowInfo = new PopUpInfo(EPopUpLayout.Button1, text);
			UIManager.Instance.ShowPopUpWindowForError(popupWindowInfo, false);
			return true;
		}

		private void AssetBundleExpired()
		{
			state = State.AssetBundleExpired;
		}

		private bool OnAssetBundleExpired()
		{
			// Leaves the scene through OnBack once no error popup is showing.
			if (UIManager.Instance.IsShowingPopUpWindow(PopUpWindowType.Error))
			{
				return true;
			}
			OnBack();
			return true;
		}

		private void TermsOfServiceExpired()
		{
			state = State.TermsOfServiceExpired;
			// The terms view model is prepared before the terms scene is created on top of this
			// one. OnTermsOfServiceExpired runs only when this scene is top again.
			var viewModel = GetViewModel<TermsOfServiceViewModel>((int)UiSceneId.TermsOfService);
			viewModel.Setup();

			EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.TermsOfService, SceneId);
		}

		private bool OnTermsOfServiceExpired()
		{
			var viewModel = GetViewModel<TermsOfServiceViewModel>((int)UiSceneId.TermsOfService);
			// If the player did not agree, Login is not called and the title returns to idle. If
			// the login with agreement fails to start, the title also returns to idle.
			if (!viewModel.IsAgreed || !Login(agreesTos: true))
				OnLoginFailed();
			return true;
		}

		/// <summary>
		/// ランキングリスト取得
		/// </summary>
		private bool RankingList()
		{
			// Called after a successful login. On success, OnRankingList reads the result next. On
			// failure, the start button returns.
			viewModel.SetupRankingListApiTask();
			var result = ExecWebApiTask(viewModel.RankingListApiTask);
			if (result) {
				state = State.RankingList;
			} else {
				if (titleMenuUi.StartButtonRoot != null)
					titleMenuUi.StartButtonRoot.ShowMenu();
			}
			return result;
		}

		private bool OnRankingList()
		{
			state = State.None;
			if (viewModel.RankingListApiTask.IsSucceeded) {
				StargGame();
			} else {
				if (titleMenuUi.StartButtonRoot != null)
					titleMenuUi.StartButtonRoot.ShowMenu();
			}
			return true;
		}

		/// <summary>
		/// Decides where to go after the ranking list. A player not yet made leaves through
		/// FirstPlay. A saved offline battle is offered for resume only once the home menu is
		/// unlocked, and is otherwise given up. A saved online battle is always offered. Otherwise
		/// the scene is left through OnBack.
		/// </summary>
		private bool StargGame()
		{
			state = State.None;
			if (viewModel.RankingListApiTask.IsSucceeded) {
				if (!viewModel.HasMadePlayer) {
					FirstPlay();
				}
				else if (MachikoroClient.ViewModel.RecallComBattle != null) {
					bool unlocked = EngineSingleton<TutorialManager>.Instance.IsHomeMenuUnlocked;
					if (unlocked) {
						string text = ResourceManager.CommonTextTable.GetFormatText("OfflineBattleResumeConfirm");
						var popupWindowInfo = new PopUpInfo(EPopUpLayout.Button2, text);
						UIManager.Instance.ShowPopUpWindow(popupWindowInfo, false);
						state = State.BattleResumeConfirm;
					}
					else {
						// The battle is set up before GiveUpComResume, which reads its battle id
						// from MachikoroClient.BattleParams.
						var recall = MachikoroClient.ViewModel.RecallComBattle;
						EngineSingleton<MachikoroClient>.Instance.SetupBattleForResume(recall);
						GiveUpComResume();
					}
				}
				else if (MachikoroClient.ViewModel.RecallMultiBattle != null) {
					string text = ResourceManager.CommonTextTable.GetFormatText("OnlineBattleResumeConfirm");
					var popupWindowInfo = new PopUpInfo(EPopUpLayout.Button2, text);
					UIManager.Instance.ShowPopUpWindow(popupWindowInfo, true);
					state = State.BattleResumeConfirm;
				}
				else {
					state = State.None;
					OnBack();
				}
			} else {
				if (titleMenuUi.StartButtonRoot != null)
					titleMenuUi.StartButtonRoot.ShowMenu();
			}
			return true;
		}

		private void FirstPlay()
		{
			OnFirstPlay();
		}

		private void OnFirstPlay()
		{
			OnBack();
		}
		/// <summary>
		/// IDを復元
		/// </summary>
		/// <returns></returns>
		private bool RestoreLinkAuthToken()
		{
			// The link-auth plugin is initialized with the current activity, and an activity
			// listener is registered before the restore request starts. This path uses Android
			// Java classes.
			object context = AndroidJavaUtil.CurrentActivity();
			object[] args = { context };

			AndroidJavaClass linkAuth = AndroidJavaUtil.LinkAuth();
			linkAuth.CallStatic("initialize", args);

			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject>("currentActivity");
			activity.Call("setListener", new AndroidActivityListener());

			viewModel.SetupRestoreLinkAuthApiTask();
			bool succeeded = ExecWebApiTask(viewModel.LinkAuthRestoreApiTask);
			if(succeeded)
			{
				state = State.RestoreLinkAuthToken;
			}
			return succeeded;
		}

		/// <summary>
		/// IDを復元Web表示準備
		/// </summary>
		/// <returns></returns>
		private bool OnRestoreLinkAuthToken()
		{
			state = State.None;
			LinkAuthRestoreApiTask task = viewModel.LinkAuthRestoreApiTask;
			if (task.IsSucceeded)
			{
			}

			return true;
		}

	    private bool OnBattleResumeConfirm()
	    {
	        if (UIManager.Instance.IsShowingPopUpWindow(PopUpWindowType.Normal))
	        {
                // Returns while the popup is open, so the next Tick polls it again.
                return false;
	        }

	        // Any button other than Yes counts as No. No gives up the offline battle if one is
	        // saved, otherwise the online one. Yes, or No with neither battle saved, leaves
	        // through OnBack.
	        bool isNo = (UIManager.Instance.GetPopUpWindowButtonID(PopUpWindowType.Normal) != EButtonID.Common_Window_Yes);

	        if (isNo)
	        {
	            if (MachikoroClient.ViewModel.RecallComBattle != null)
	            {
	                var recall = MachikoroClient.ViewModel.RecallComBattle;
	                EngineSingleton<MachikoroClient>.Instance.SetupBattleForResume(recall);
                    GiveUpComResume();
	                return true;
	            }
	            else if (MachikoroClient.ViewModel.RecallMultiBattle != null)
	            {
	                var recall = MachikoroClient.ViewModel.RecallMultiBattle;
	                EngineSingleton<MachikoroClient>.Instance.SetupMultiplayerBattleForResume(recall, true);
                    GiveUpResume();
                    return true;
                }
	        }

	        OnBack();
	        return true;
        }

	    private bool GiveUpComResume()
	    {
	        // Sends the offline give-up for the current battle id. If the request starts,
	        // OnGiveUpComResume reads the result. If not, the start button is shown again.
	        var battleId = MachikoroClient.BattleParams.BattleId;
	        var param = new BattleComFailResult(battleId);
	        bool exec = ExecWebApi(param);
	        if (exec)
	        {
	            state = State.GiveUpComApi;
	            return true;
	        }

	        if (titleMenuUi.StartButtonRoot != null)
	        {
	            titleMenuUi.StartButtonRoot.ShowMenu();
            }

	        return false;
	    }

	    private bool OnGiveUpComResume()
	    {
	        state = State.None;
	        var webApi = WebApiManager.WebApi;
	        // On success, all saved resume data is cleared and the scene is left. Otherwise the
	        // give-up request is sent again.
	        if (webApi != null && webApi.IsSucceeded) {
	            EngineSingleton<BattleResumeDataManager>.Instance.ClearAllSaveData();
                OnBack();
	            return true;
	        }

	        GiveUpComResume();
	        return false;
	    }

	    private bool GiveUpResume()
	    {
	        var battleId = MachikoroClient.BattleParams.BattleId;
	        var param = new BattleMultiFailResult(battleId);
	        bool exec = ExecWebApi(param);
	        if (exec)
	        {
	            state = State.GiveUpApi;
	            return true;
	        }

	        if (titleMenuUi.StartButtonRoot != null)
	        {
	            titleMenuUi.StartButtonRoot.ShowMenu();
	        }

	        return false;
	    }

	    private bool OnGiveUpResume()
	    {
	        state = State.None;
	        var webApi = WebApiManager.WebApi;
	        // On success the scene is left with no resume data cleared here. Otherwise the request
	        // is sent again.
	        if (webApi != null && webApi.IsSucceeded)
	        {
	            OnBack();
	            return true;
	        }

	        GiveUpResume();
	        return false;
        }

        private void StartCacheClearConfirm()
        {
            string text = ResourceManager.BuiltInTextTable.GetText("CacheClearConfirm");
            // ExecCacheClearConfirm polls this Yes/No popup.
            StartMessage(text, MessageButtonType.YesNo);
            state = State.CacheClearConfirm;
        }

        private void ExecCacheClearConfirm(){
            if( UIManager.Instance.IsShowingPopUpWindow(PopUpWindowType.Normal) )
            {
                return;
            }

            // Only Yes starts clearing. Any other button returns to idle.
            bool isYes = (UIManager.Instance.GetPopUpWindowButtonID(PopUpWindowType.Normal) == EButtonID.Common_Window_Yes);
            if(isYes){
                StartCacheClear();
            }
            else{
                state = State.None;
            }
        }

        /// <summary>
        /// キャッシュ削除の開始
        /// </summary>
        private void StartCacheClear()
        {
            // The state is set before CleanCache. The next Tick shows the completion message
            // without checking any result.
            state = State.CacheClearWait;
            AssetBundles.AssetBundleManager.CleanCache();
        }

        private void ExecCacheClearWait(){
            string text = ResourceManager.BuiltInTextTable.GetText("CacheClearEnd");
            StartMessage(text, MessageButtonType.OneButton);
            state = State.CacheClearEnd;
        }

        private void ExecCacheClearEnd(){
            // Returns to idle once the completion popup has closed.
            if( UIManager.Instance.IsShowingPopUpWindow(PopUpWindowType.Normal) )
            {
                return;
            }

            state = State.None;
        }

        private void ExecCacheClearError(){
            state = State.None;
        }

        private void StartExitGameConfirm()
        {
            StartMessage(ResourceManager.BuiltInTextTable.GetText("Title_GameExit"), MessageButtonType.YesNo);
        }

        private void ExitGameConfirm()
        {
            if (UIManager.Instance.IsShowingPopUpWindow(PopUpWindowType.Normal))
            {
                return;
            }

            // Yes quits through MachikoroClient.Quit. Either answer resets the state to None.
            bool isYes = (UIManager.Instance.GetPopUpWindowButtonID(PopUpWindowType.Normal) == EButtonID.Common_Window_Yes);
            if (isYes)
            {
                QuitGame();
                state = State.None;
            }
            else
            {
                state = State.None;
            }
        }

        private void QuitGame()
        {
            // ゲーム終了
            MachikoroClient.Quit();
        }
    }
}
