/// <summary>
/// ショートカットマネージャ
/// </summary>
using UnityEngine;
using UnityEngine.SceneManagement;
using Machikoro;
using UiScene;
using System.Collections.Generic;

	/// <summary>
	/// Runs shortcut navigation as a per-frame state machine. A StartShortcut call records the
	/// target UI scene in reqSceneId and asks the scenes in reqCloseList to end. Update then moves
	/// currentMode through waiting for those scenes, creating the target, an optional frame delay
	/// and the home footer update, and finally back to Mode.None. Only one shortcut runs at a time,
	/// because StartShortcut ignores new requests until the mode returns to None.
	/// </summary>
	public class ShortcutManager : EngineSingleton<ShortcutManager> {
		/// <summary>
		/// Update dispatches on this value. Mode.None means idle, and it is the only mode in which
		/// StartShortcut accepts a request.
		/// </summary>
		private Mode currentMode;
		/// <summary>
		/// Set by StartShortcut and passed through Update to ChangeUiScene and AfterChangeUiScene.
		/// StartUiScene_ProfileMenu also reads it. The value "Home" turns on the frame delay and
		/// the footer update.
		/// </summary>
		private string fromSceneName = string.Empty;
		/// <summary>
		/// Shared by CloseReqUiScene, which ends the listed scenes, and IsClosedAllReqScene, which
		/// waits for them to finish. Both must see the same contents, so the list must not change
		/// between the close request and Mode.ChangeScene.
		/// </summary>
		private List<UiSceneId> reqCloseList = new List<UiSceneId>();
		/// <summary>
		/// The scene to create once closing has finished. Update reads it in the ChangeScene and
		/// AfterChangeScene cases.
		/// </summary>
		private UiSceneId reqSceneId;
		/// <summary>
		/// Set only by the battle-select shortcut, together with isReqChangeScene. Update hands it
		/// to ChangeScene after HomeMenuMain has been rebuilt.
		/// </summary>
		private string reqChangeSceneName = string.Empty;
		private bool isReqChangeScene = false;
		/// <summary>
		/// Number of Update calls to skip in Mode.AfterChangeScene before AfterChangeUiScene runs.
		/// With 3, Update counts down 3→2→1→0 and calls AfterChangeUiScene on the fourth frame
		/// after the scene was created.
		/// </summary>
		private int waitFrame = 0;

		/// <summary>
		/// Computed by StartReqOpenUiSceneProfile only when the active Unity scene is Home.
		/// StartUiScene_ProfileMenu consumes it and resets it to false.
		/// </summary>
		private bool isTeamHome = false;

		public ShortcutType CurrentType{get; private set; }
		public int Param{ get; private set; }
		/// <summary>
		/// A scene name for another component to act on, as the comment in ChangeScene says. Only
		/// ResetShortcut and ResetShortcutNextLevel clear it here.
		/// </summary>
		public string NextLevel{ get; private set; }
		/// <summary>
		/// Clears only Param and leaves CurrentType and NextLevel as they are.
		/// </summary>
		public void ResetParam()
		{
			Param = 0;
		}
		/// <summary>
		/// Set from the shortcut type by ExecShortcutHomeScene_BattleSelectMenu. It stays set until
		/// ResetReqSelectBattleCategory runs.
		/// </summary>
		public QuestCategory ReqSelectBattleCategory{ get; private set; }
		public void ResetReqSelectBattleCategory()
		{
			ReqSelectBattleCategory = QuestCategory.None;
		}

		/// <summary>
		/// Depends only on CurrentType, so it turns false once ResetShortcut sets the type to None.
		/// </summary>
		public bool IsShortcutModeBattleMenu
		{
			get {
				return ShortcutUtils.IsSceneBattleMenu( CurrentType );
			}
		}

		/// <summary>
		/// 外部サイトの場合はURLを開く
		/// </summary>
		/// <param name="type">Type.</param>
		/// <param name="param">Parameter.</param>
		/// <param name="url">URL.</param>
		/// <param name="fromSceneName">From scene name.</param>
		public void StartShortcut( ShortcutType type,int param,string url, string fromSceneName )
		{
			// This check runs before the mode check in the other overload. An external site
			// therefore opens even while a shortcut is running, and no state is changed.
			if ( type == ShortcutType.ExternalSite )
			{
				MachikoroClient.OpenUrl( url );
				return;
			}

			StartShortcut ( type, param, fromSceneName );
		}

		/// <summary>
		/// Profile and OtherProfile are handled wherever the user is. Every other type acts only
		/// when fromSceneName is "Home"; otherwise the call just stores fromSceneName.
		/// </summary>
		public void StartShortcut( ShortcutType type,int param, string fromSceneName )
		{
			// Requests that arrive while a shortcut is running are dropped, not queued.
			if ( currentMode != Mode.None )
			{
				//	シーン変更中は抜ける
				return;
			}

			// Stored before branching, because the profile path reads it later in
			// StartUiScene_ProfileMenu.
			this.fromSceneName = fromSceneName;

			// Profile first fetches the player's own data through a web API. OtherProfile opens
			// straight away with the data that is already loaded.
			if ( type == ShortcutType.Profile )
			{
				//	プロフィールは現在のトップページから開く
				StartShortcutProfile ();
				return;
			}
			else if ( type == ShortcutType.OtherProfile )
			{
				//	プロフィールが開いていなかったら開く、
				//	開いていたら何もしない
				StartReqOpenUiSceneProfile ();
				return;
			}

			//	プッシュ通知から起動するタイプは一旦ホームシーンに戻してお知らせをページを表示
			if ( fromSceneName == "Home" )
			{
				StartShortcutToHomeScene ( type, param );
				return;
			}
		}

		/// <summary>
		/// Clears the public result of a shortcut but not currentMode, so it does not cancel a
		/// shortcut that is running.
		/// </summary>
		public void ResetShortcut()
		{
			NextLevel = string.Empty;
			CurrentType = ShortcutType.None;
			Param = 0;
		}

		public void ResetShortcutNextLevel()
		{
			NextLevel = string.Empty;
		}

		private void Awake()
		{
			ResetReqSelectBattleCategory ();
			ResetShortcut ();
		}

		/// <summary>
		/// Advances one step per frame. Each case either waits, or sets the next mode and lets the
		/// following frame continue.
		/// </summary>
		private void Update()
		{
			switch( currentMode )
			{
			case Mode.None:
				break;
			// Waits for the profile fetch or the gacha list fetch. ExecWaitApi decides the next
			// mode.
			case Mode.WaitWebApi:
				ExecWaitApi( reqSceneId, CurrentType, fromSceneName );
				break;
			case Mode.CloseAllScene:
				// Stays in this mode while any requested scene that is still stacked reports
				// IsPlaying.
				if ( IsClosedAllReqScene() )
				{
					currentMode = Mode.ChangeScene;
				}
				break;
			case Mode.ChangeScene:
				// A gacha of a type is looked up in the gacha list, which only the gacha screen fetches: fetched first.
				if ( reqSceneId == UiSceneId.ShopMenuGacha && CurrentType != ShortcutType.Gacha && MachikoroClient.ViewModel.GachaProducts == null )
				{
					WebApi.WebApiManager.Start( new WebApi.GachaList() );
					// On success ExecWaitApi returns to Mode.ChangeScene, so this check runs
					// again. On failure it sets Mode.None and the shortcut is abandoned.
					currentMode = Mode.WaitWebApi;
					break;
				}
				// ChangeUiScene sets Mode.AfterChangeScene. When waitFrame ends at 0 it already
				// finishes with Mode.None inside this call.
				ChangeUiScene(  reqSceneId, CurrentType, fromSceneName );
				// True only on the battle-select path, where HomeMenuMain was the scene just
				// rebuilt.
				if ( isReqChangeScene == true )
				{
					//	シーン移行
					ChangeScene( reqChangeSceneName );
					isReqChangeScene = false;
				}
				break;
			case Mode.AfterChangeScene:
				//	2Fがつかないと表示がおかしくなる
				if ( waitFrame > 0 )
				{
					waitFrame -= 1;
				}
				else
				{
					AfterChangeUiScene(  reqSceneId, CurrentType, fromSceneName );
				}
				break;
			}
		}

		/// <summary>
		/// Starts the new user interface scene.
		/// Stackの積み直しを行う際は毎回呼び出すので
		/// 処理はあまり入れない方がいい
		/// </summary>
		/// <param name="sceneId">Scene identifier.</param>
		private void StartNewUiScene( UiSceneId sceneId )
		{
			// The order matters here. The target is recorded first, then the close requests are
			// issued, then the mode is set so that the next Update starts polling
			// IsClosedAllReqScene.
			reqSceneId = sceneId;

			// Fills reqCloseList with every UiSceneId, so every stacked scene except GlobalMenu is
			// ended.
			CloseAllUiScene();

			currentMode = Mode.CloseAllScene;
		}

		/// <summary>
		/// Changes the user interface scene.
		/// </summary>
		/// <param name="sceneId">Scene identifier.</param>
		private void ChangeUiScene(  UiSceneId sceneId, ShortcutType type, string fromSceneName )
		{
			// Scene ids missing from this switch create nothing, but the flow still moves on to
			// Mode.AfterChangeScene.
			switch( sceneId )
			{
			case UiSceneId.HomeMenuMain:
				StartUiScene_HomeMenuMain();
				break;
			case UiSceneId.ShopMenuGacha:
				StartUiScene_GachaMenu( type );
				break;
			case UiSceneId.PictureBook:
				StartUiScene_PictureBookMenu( type );
				break;
			case UiSceneId.MailMenuMain:
				StartUiScene_PresentMenuTop( type );
				break;
			case UiSceneId.DeckEdit:
				StartUiScene_DeckEditMenu( type );
				break;
			case UiSceneId.HomeEdit:
				StartUiScene_HomeEditMenu( type );
				break;
			case UiSceneId.CombinerList:
				StartUiScene_ConbinerMenu( type );
				break;
				
			case UiSceneId.PlayerProfile:
				StartUiScene_ProfileMenu();
				break;
				
			case UiSceneId.ShopMenuMain:
				StartUiScene_ShopMenuMain( type );
				break;
				
			case UiSceneId.TeamHome:
				StartUiScene_TeamHome( type );
				break;
			case UiSceneId.TeamMenuMain:
				StartUiScene_TeamMain ( type );
				break;
				
			case UiSceneId.FriendMenuMain:
				StartUiScene_FriendMenuMain(type);
				break;
				
			case UiSceneId.FriendSearchMenu:
				StartUiScene_FriendMenuSearch(type);
				break;
			}

			currentMode = Mode.AfterChangeScene;

			// Only these six types get the 3-frame delay when coming from Home. Every other case
			// uses 0 and finishes immediately below.
			if ( fromSceneName == "Home" )
			{
				//	2Fがつかないと画面がおかしくなる
				waitFrame = 0;
				switch( type )
				{
				case ShortcutType.HomeMenuOpen:
				case ShortcutType.HomeFriendOpen:
				case ShortcutType.HomeCardOpen:
				case ShortcutType.HomeShopOpen:
				case ShortcutType.KoroTicketShop:
				case ShortcutType.PresentMenuTop:
					waitFrame = 3;
					break;
				}
			}
			else
			{
				waitFrame = 0;
			}
			// With no delay the footer update and the return to Mode.None happen in the same frame
			// as the scene creation.
			if ( waitFrame <= 0 )
			{
				AfterChangeUiScene( sceneId, type, fromSceneName );
			}
		}

		/// <summary>
		/// Changes the scene.
		/// </summary>
		/// <param name="sceneName">Scene name.</param>
		private void ChangeScene( string sceneName )
		{
			// For the battle menu it asks the top view, if that view is a HomeMenuViewBase, to
			// fetch the battle list instead of setting NextLevel. If the top view is another type,
			// nothing happens. Update passes reqChangeSceneName, so the parameter and this field
			// hold the same value.
			if ( reqChangeSceneName == "BattleMenu" )
			{
				HomeMenuViewBase view = EngineSingleton<UiSceneManager>.Instance.TopSceneView as HomeMenuViewBase;
				if ( view == null ){ return; }
				view.GetBattleList();
				return;
			}
			NextLevel = reqChangeSceneName;	// maincontrollerに現在のSceneを知らせる変数

		}

		/// <summary>
		/// Afters the change user interface scene.
		/// </summary>
		/// <param name="sceneId">Scene identifier.</param>
		private void AfterChangeUiScene(  UiSceneId sceneId, ShortcutType type, string fromSceneName )
		{
			// The footer and sub-menu update happens only for shortcuts started from Home.
			if ( fromSceneName == "Home" )
			{
				UpdateCurrentPoint_HomeMenu ( type );
			}


			currentMode = Mode.None;
		}

		/// <summary>
		/// Execs the wait API.
		/// </summary>
		/// <param name="sceneId">Scene identifier.</param>
		private void ExecWaitApi( UiSceneId sceneId, ShortcutType type, string fromSceneName )
		{
			// For Profile it keeps waiting while IsSceneStacked(1) is true. Once that is false, a
			// succeeded API call continues to StartReqOpenUiSceneProfile, which sets
			// Mode.CloseAllScene. If IsSucceeded is false, the request ends with Mode.None below.
			if ( type == ShortcutType.Profile )
			{
				if ( EngineSingleton<UiSceneManager>.Instance.IsSceneStacked( 1 ) == true )
				{
					return;
				}
				
				if ( true == WebApi.WebApiManager.WebApi.IsSucceeded )
				{
					StartReqOpenUiSceneProfile ();
					return;
				}
			}
			// The gacha path waits until the request has finished, whatever the result.
			if ( sceneId == UiSceneId.ShopMenuGacha )
			{
				if ( !WebApi.WebApiManager.WebApi.IsFinished )
				{
					return;
				}
				currentMode = WebApi.WebApiManager.WebApi.IsSucceeded ? Mode.ChangeScene : Mode.None;
				return;
			}
			currentMode = Mode.None;
		}

		/// <summary>
		/// Closes all user interface scene.
		/// </summary>
		/// <returns><c>true</c>, if all user interface scene was closed, <c>false</c> otherwise.</returns>
		private bool CloseAllUiScene()
		{
			// Casting 0..length-1 covers every UiSceneId only if the enum values run contiguously
			// from 0.
			reqCloseList.Clear ();
			int length = Utils.EnumLength<UiSceneId>();
			for ( int i = 0; i < length; i ++ )
			{
				reqCloseList.Add ( (UiSceneId)i );
			}

			CloseReqUiScene();
			// StartNewUiScene ignores this return value, and completion is polled later through
			// IsClosedAllReqScene.
			return false;
		}

		/// <summary>
		/// Closes the request user interface scene.
		/// </summary>
		/// <returns><c>true</c>, if request user interface scene was closed, <c>false</c> otherwise.</returns>
		private bool CloseReqUiScene()
		{
			// For each id that is currently stacked, it reserves SceneChangeType.Ignore on the
			// view before calling OnEnd. The reservation is therefore already in place when the
			// view ends.
			int length = reqCloseList.Count;
			for ( int i = 0; i < length; i ++ )
			{
				int sceneId = (int)reqCloseList[i];

				// The GlobalMenu scene is never closed because it sits under every other UI scene.
				if ( sceneId == (int)UiSceneId.GlobalMenu )
				{
					continue;
				}
				
				// Ids that are not stacked are skipped, so listing scenes that are not open has no
				// effect.
				if ( EngineSingleton<UiSceneManager>.Instance.IsSceneStacked( sceneId ) == false )
				{
					continue;
				}

				UiSceneInfo info = EngineSingleton<UiSceneManager>.Instance.GetSceneInfo( sceneId );
				UiSceneView view = info == null ? null : info.View;
				view.ReserveNextScene( SceneChangeType.Ignore );
				view.OnEnd();
			}
			return false;
		}

		/// <summary>
		/// 終了待ち請求UI シーンを閉じました
		/// </summary>
		/// <returns><c>true</c>, if reserved user interface scene was closed, <c>false</c> otherwise.</returns>
		private bool IsClosedAllReqScene()
		{
			// Returns false as soon as any requested, still-stacked view is playing. Stacked views
			// that have stopped playing count as closed, and an empty list returns true.
			int length = reqCloseList.Count;
			for ( int i = 0; i < length; i ++ )
			{
				int sceneId = (int)reqCloseList[i];
				
				// Must skip the same ids CloseReqUiScene skips, otherwise the GlobalMenu would keep
				// this waiting forever.
				if ( sceneId == (int)UiSceneId.GlobalMenu )
				{
					continue;
				}
				
				if ( EngineSingleton<UiSceneManager>.Instance.IsSceneStacked( sceneId ) == true )
				{
					UiSceneInfo info = EngineSingleton<UiSceneManager>.Instance.GetSceneInfo( sceneId );
					UiSceneView view = info == null ? null : info.View;
					if ( view.IsPlaying )
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Every StartUiScene_ method keeps the same order: get the view model by scene id, call
		/// Setup, then call CreateScene.
		/// </summary>
		private void StartUiScene_HomeMenuMain()
		{
			int sceneId = (int)UiSceneId.HomeMenuMain;
			var viewModel = EngineSingleton<UiSceneManager>.Instance.GetViewModel<HomeMenuMainViewModel>(sceneId);

			// ViewModel設定
			viewModel.Setup();

			// シーン切り替え
			EngineSingleton<UiSceneManager>.Instance.CreateScene( sceneId );
		}
		
		/// <summary>
		/// Starts the user interface scene gacha menu.
		/// </summary>
		/// <param name="type">Type.</param>
		private void StartUiScene_GachaMenu( ShortcutType type )
		{
			int sceneId = (int)UiSceneId.ShopMenuGacha;
			// The gacha screen is set up to go back to HomeMenuMain.
			int backSceneId = (int)UiSceneId.HomeMenuMain;
			var viewModel = EngineSingleton<UiSceneManager>.Instance.GetViewModel<ShopMenuGahcaViewModel>(sceneId);
			// A Gacha shortcut passes its int Param to Setup. The other types map to a GachaType
			// instead.
			if ( type == ShortcutType.Gacha )
			{
				//	通知からきて起動で来るのはBOXのみのはず
				viewModel.Setup( Param, false, backSceneId );
			}
			else
			{
				// Diamond is the default, so any type not matched below opens as Diamond. For
				// example, GachaGold gives Gold, while GachaChara and unlisted types give Diamond.
				GachaType paramType = GachaType.Diamond;
				switch( type )
				{
				case ShortcutType.GachaGold:
					paramType = GachaType.Gold;
					break;
				case ShortcutType.GachaDiamond:
					paramType = GachaType.Diamond;
					break;
				case ShortcutType.GachaChara:
					paramType = GachaType.Diamond;	//	キャラガチャは消えたので処理はもってるだけ
					break;
				}
				viewModel.Setup( paramType, false, backSceneId );
			}
			
			EngineSingleton<UiSceneManager>.Instance.CreateScene( sceneId );
		}
		
		/// <summary>
		/// 図鑑
		/// </summary>
		/// <param name="type">Type.</param>
		private void StartUiScene_PictureBookMenu( ShortcutType type )
		{
			int sceneId = (int)UiSceneId.PictureBook;
			var viewModel = EngineSingleton<UiSceneManager>.Instance.GetViewModel<PictureBookMenuMainViewModel>(sceneId);

			// Building is the default for any type other than PictureBookChara.
			EEtcPictureBookItem changeType = EEtcPictureBookItem.Building;

			switch( type )
			{
				case ShortcutType.PictureBookChara:
					changeType = EEtcPictureBookItem.Chara;
					break;
				case ShortcutType.PictureBookCard:
					changeType = EEtcPictureBookItem.Building;
					break;
			}

			viewModel.Setup(changeType);

			EngineSingleton<UiSceneManager>.Instance.CreateScene( sceneId );
		}
		
		/// <summary>
		/// コンバイナ
		/// </summary>
		/// <param name="type">Type.</param>
		private void StartUiScene_ConbinerMenu( ShortcutType type )
		{
			int sceneId = (int)UiSceneId.CombinerList;
			var viewModel = EngineSingleton<UiSceneManager>.Instance.GetViewModel<UiSceneCombinerListViewModel>(sceneId);
			
			// Combine is the default for any type that matches none of the cases.
			UI.BuildingCombinerList.EMode openState = UI.BuildingCombinerList.EMode.Combine;
			switch( type )
			{
				case ShortcutType.CombinerMenuCobine:
					openState = UI.BuildingCombinerList.EMode.Combine;
					break;

				case ShortcutType.CombinerMenuEvolve:
					openState = UI.BuildingCombinerList.EMode.Evolve;
					break;

				case ShortcutType.CombinerMenuSell:
					openState = UI.BuildingCombinerList.EMode.Sell;
					break;
				
				case ShortcutType.CombinerMenuAwaken:
					openState = UI.BuildingCombinerList.EMode.Awaken;
					break;
			}

			viewModel.Setup ( openState );
			EngineSingleton<UiSceneManager>.Instance.CreateScene( sceneId );
		}
		
		/// <summary>
		/// プレゼントメニュー
		/// </summary>
		/// <param name="type">Type.</param>
		private void StartUiScene_PresentMenuTop( ShortcutType type )
		{
			int sceneId = (int)UiSceneId.MailMenuMain;
			var viewModel = EngineSingleton<UiSceneManager>.Instance.GetViewModel<MailMenuMainViewModel>(sceneId);
			// Opens on the AdminPresent list whatever the shortcut type.
			viewModel.Setup(MailMenuMainView.ListState.AdminPresent);
			
			// シーン切り替え
			EngineSingleton<UiSceneManager>.Instance.CreateScene( sceneId );
		}

		/// <summary>
		/// カード編成
		/// </summary>
		/// <param name="type">Type.</param>
		private void StartUiScene_DeckEditMenu( ShortcutType type )
		{
			int sceneId = (int)UiSceneId.DeckEdit;
			var viewModel = EngineSingleton<UiSceneManager>.Instance.GetViewModel<UiSceneDeckEditViewModel>(sceneId);
			// Opens the deck editor on the client's current deck index.
			viewModel.Setup(MachikoroClient.ViewModel.CurrentDeckIndex, false, false);
			EngineSingleton<UiSceneManager>.Instance.CreateScene( sceneId );
		}
		
		/// <summary>
		/// タウンエディット
		/// </summary>
		/// <param name="type">Type.</param>
		private void StartUiScene_HomeEditMenu( ShortcutType type )
		{
			int sceneId = (int)UiSceneId.HomeEdit;

			// タウン固有の要素として通常UiSceneとは別にタウン情報を保持
			HomeScene homeScene = Engine.SceneBase as HomeScene;

			var viewModel = EngineSingleton<UiSceneManager>.Instance.GetViewModel<UiSceneHomeEditViewModel>(sceneId);
			// homeScene is dereferenced without a check, so this requires Engine.SceneBase to be a
			// HomeScene.
			viewModel.SetupTownEdit(homeScene.TownEditor, homeScene.TownCamera);

			// シーン切り替え
			EngineSingleton<UiSceneManager>.Instance.CreateScene( sceneId );
		}

		private void StartUiScene_ShopMenuMain( ShortcutType type )
		{
			int sceneId = (int)UiSceneId.ShopMenuMain;
			var viewModel = EngineSingleton<UiSceneManager>.Instance.GetViewModel<ShopMenuMainViewModel>(sceneId);

			// ViewModel設定
			viewModel.Setup();

			// シーン切り替え
			EngineSingleton<UiSceneManager>.Instance.CreateScene( sceneId );
		}

		private void StartUiScene_TeamHome( ShortcutType type )
		{
			int sceneId = (int)UiSceneId.TeamHome;
			var viewModel = EngineSingleton<UiSceneManager>.Instance.GetViewModel<TeamHomeViewModel>(sceneId);

			// ViewModel設定
			viewModel.Setup();

			// シーン切り替え
			EngineSingleton<UiSceneManager>.Instance.CreateScene( sceneId );
		}

		private void StartUiScene_TeamMain ( ShortcutType type )
		{
			int sceneId = (int)UiSceneId.TeamMenuMain;
			var viewModel = EngineSingleton<UiSceneManager>.Instance.GetViewModel<TeamMenuMainViewModel>(sceneId);

			// ViewModel設定
			viewModel.Setup();
			
			// シーン切り替え
			EngineSingleton<UiSceneManager>.Instance.CreateScene( sceneId );
		}

		private void StartUiScene_FriendMenuMain( ShortcutType type )
		{
			int sceneId = (int)UiSceneId.FriendMenuMain;
			var viewModel = EngineSingleton<UiSceneManager>.Instance.GetViewModel<FriendMenuViewModel>(sceneId);
			viewModel.Setup(FriendMenuView.ListState.Friend);
			EngineSingleton<UiSceneManager>.Instance.CreateScene(sceneId);
		}

		private void StartUiScene_FriendMenuSearch( ShortcutType type )
		{
			int sceneId = (int)UiSceneId.FriendSearchMenu;
			var viewModel = EngineSingleton<UiSceneManager>.Instance.GetViewModel<FriendSearchViewModel>(sceneId);

			// ViewModel設定
			viewModel.Setup();

			// シーン切り替え
			EngineSingleton<UiSceneManager>.Instance.CreateScene( sceneId );
		}

		private void StartUiScene_ProfileMenu()
		{
			UiScene.PlayerProfileViewModel viewModel = UiSceneView.GetViewModel<UiScene.PlayerProfileViewModel>((int)UiSceneId.PlayerProfile);
			Machikoro.PlayerProfileViewModel _pp = MachikoroClient.ViewModel.PlayerProfile;

			// The profile type comes from the scene the shortcut was started in.
			ProfileType profileType = viewModel.GetProfileTypeToSceneName(fromSceneName);

			// The make-friend button appears only for another player's profile of type
			// HomeProfile. The join request depends only on HomeProfile.
			bool isShowMakeFriend  = !_pp.IsMyProfile && profileType == ProfileType.HomeProfile;
			bool isShowJoinRequest = profileType == ProfileType.HomeProfile;

			if (isShowMakeFriend || isShowJoinRequest)
			{
				// Both buttons are hidden when the top scene is DeckEdit or HomeEdit.
				if (EngineSingleton<UiSceneManager>.Instance.TopSceneId == (int)UiSceneId.DeckEdit ||
				    EngineSingleton<UiSceneManager>.Instance.TopSceneId == (int)UiSceneId.HomeEdit )
				{
					isShowMakeFriend = false;
					isShowJoinRequest = false;
				}
			}

			// Setup runs before the scene stack is rebuilt, so the view model is configured when
			// PlayerProfile is created.
			viewModel.Setup(
				_pp,
				profileType,
				isShowMakeFriend,
				isShowJoinRequest
			);

			// In the Home Unity scene the UI stack is reset and rebuilt as a base scene with
			// PlayerProfile above it. In any other scene PlayerProfile is stacked on the current
			// top.
			var openScene = SceneManager.GetActiveScene();

			if (openScene.name == "Home")
			{
				// isTeamHome was computed in StartReqOpenUiSceneProfile. When it is set, TeamHome
				// becomes the base scene and the title is set to the team chat text.
				if (isTeamHome)
				{
					// Launcher,Home以外まで全部閉じる
					EngineSingleton<UiSceneManager>.Instance.Reset();

					var ui = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();
					if (ui != null)
					{
						ui.TitleMenuRoot.SetTitle(ResourceManager.CommonTextTable.GetText("ChatGroupTeam"));
						ui.TitleMenuRoot.ShowMenu(false, false);
					}
	
					// -1 is passed as the back scene for the base of the rebuilt stack.
					// PlayerProfile then names this base as its back scene.
					EngineSingleton<UiSceneManager>.Instance.CreateScene(
						(int)UiSceneId.TeamHome,
						-1,
						false
					);
	
					EngineSingleton<UiSceneManager>.Instance.CreateScene(
						(int)UiSceneId.PlayerProfile,
						(int)UiSceneId.TeamHome,
						false
					);
				}
				else
				{
					// Launcher,Home以外まで全部閉じる
					EngineSingleton<UiSceneManager>.Instance.Reset();

					EngineSingleton<UiSceneManager>.Instance.CreateScene(
						(int)UiSceneId.HomeMenuMain,
						-1,
						false
					);

					EngineSingleton<UiSceneManager>.Instance.CreateScene(
						(int)UiSceneId.PlayerProfile,
						(int)UiSceneId.HomeMenuMain,
						false
					);
				}
			}
			else
			{
				EngineSingleton<UiSceneManager>.Instance.CreateScene(
					(int)UiSceneId.PlayerProfile,
					EngineSingleton<UiSceneManager>.Instance.TopSceneId,
					false
				);
			}
			
			// Cleared after use so the next profile shortcut recomputes it.
			isTeamHome = false;
		}
		#region Shortcut
		/// <summary>
		/// プロフィール
		/// </summary>
		private void StartShortcutProfile()
		{
			// Requests the player's own data by PlayerId. If ExecWebApi returns false the mode
			// stays None and no profile opens.
			CurrentType = ShortcutType.Profile;
			reqSceneId = UiSceneId.PlayerProfile;

			// プロフィールから予約なし
			WebApi.PlayerPlayerId api = new WebApi.PlayerPlayerId( MachikoroClient.ViewModel.PlayerInfo.PlayerId);
			bool isWebApi = UiScene.AppUiSceneView.ExecWebApi( api, EngineSingleton<UiSceneManager>.Instance.TopSceneId, true );
			if ( true == isWebApi )
			{
				currentMode = Mode.WaitWebApi;
			}
		}

		/// <summary>
		/// プロフィールを開くリクエスト
		/// Homeシーンにいくのではなく
		/// 現在の位置に開く
		/// </summary>
		private void StartReqOpenUiSceneProfile()
		{
			// Unlike StartNewUiScene, it closes only a chosen list of scenes, so scenes not listed
			// stay open under the profile.
			CurrentType = ShortcutType.Profile;
			reqSceneId = UiSceneId.PlayerProfile;

			// ガチャの結果表示やホーム編集(Homeシーン)以外は
			// 開いているシーンをまとめて閉じる
			reqCloseList.Clear ();
			reqCloseList.Add( UiSceneId.EtcMenuChangeName );
			reqCloseList.Add( UiSceneId.EditComment );
			reqCloseList.Add( UiSceneId.TeamProfile );
			reqCloseList.Add( UiSceneId.HelpCardSelect );
			reqCloseList.Add( UiSceneId.PlayerProfile );
			reqCloseList.Add( UiSceneId.DeckEdit );
			reqCloseList.Add( UiSceneId.BattleMenuDeckSelect );
			reqCloseList.Add( UiSceneId.DiceSelectMenuMain );
			reqCloseList.Add( UiSceneId.BattleMenuQeustInfoDetail );
			reqCloseList.Add( UiSceneId.BattleMenuRewardInfo );
			reqCloseList.Add( UiSceneId.BattleMenuQeustInfoDetail );
			reqCloseList.Add( UiSceneId.Infomation );
			reqCloseList.Add( UiSceneId.CombinerList );
			reqCloseList.Add( UiSceneId.PictureBook );

			reqCloseList.Add(UiSceneId.ShopMenuMain);
			reqCloseList.Add(UiSceneId.ShopMenuGacha);
			reqCloseList.Add(UiSceneId.ShopMenuDiamond);
			reqCloseList.Add(UiSceneId.ShopMenuGold);
			reqCloseList.Add(UiSceneId.ShopMenuHeart);
			reqCloseList.Add(UiSceneId.ShopMenuStamina);
			reqCloseList.Add(UiSceneId.ShopMenuPassport);
			reqCloseList.Add(UiSceneId.ShopMenuPassportStatus);
			reqCloseList.Add(UiSceneId.ShopMenuPassportDetail);
			reqCloseList.Add(UiSceneId.ShopMenuTown);
			reqCloseList.Add(UiSceneId.ShopMenuTicket);
			reqCloseList.Add(UiSceneId.ShopAgreement);
			reqCloseList.Add(UiSceneId.ShopMenuGachaDetail);
			reqCloseList.Add(UiSceneId.ShopMenuBoxGachaDetail);
			reqCloseList.Add(UiSceneId.ShopMenuEventContent);
			reqCloseList.Add(UiSceneId.ShopMenuEventContentDetail);

			// TeamHome is closed only when the player has no team.
			if (MachikoroClient.ViewModel.MyTeam == null)
			{
				reqCloseList.Add (UiSceneId.TeamHome);
			}
			reqCloseList.Add( UiSceneId.TeamBuildingList );
			reqCloseList.Add( UiSceneId.TeamCardStatus );
			reqCloseList.Add( UiSceneId.TeamList );
			reqCloseList.Add( UiSceneId.TeamMemberList );
			reqCloseList.Add( UiSceneId.TeamMenuBoardCreate );
			reqCloseList.Add( UiSceneId.TeamMenuBoardDetail );
			reqCloseList.Add( UiSceneId.TeamMenuBoardTop );
			reqCloseList.Add( UiSceneId.TeamMenuCreateTeam );
			reqCloseList.Add( UiSceneId.TeamMenuMain );
			reqCloseList.Add( UiSceneId.TeamMenuTeamSetting );

			reqCloseList.Add(UiSceneId.TermsOfService);

			// These extra closes and the team-home check happen only in the Home Unity scene.
			if ( SceneManager.GetActiveScene().name == "Home" )
			{
				//	Home画面でのみ閉じるもの
				reqCloseList.Add( UiSceneId.HomeEdit );
				reqCloseList.Add( UiSceneId.CardBoxLevelUp );
				reqCloseList.Add( UiSceneId.HelpCardSelect );

				//	チームHomeかどうか
				isTeamHome = ((!(EngineSingleton<UiSceneManager>.Instance.TopSceneId < (int)UiSceneId.TeamMenuMain ||
				                EngineSingleton<UiSceneManager>.Instance.TopSceneId > (int)UiSceneId.TeamHome)) && (MachikoroClient.ViewModel.MyTeam != null));
			}

			// The building detail popup is hidden separately because it is not one of the listed
			// UI scenes.
			UI.CardDetailPopup popup = EngineSingleton<UIManager>.Instance.GetBuildingWindow ();
			popup.HideMenu ();

			// The close requests are sent first, and Update then waits in Mode.CloseAllScene. In
			// Mode.ChangeScene it builds the profile through StartUiScene_ProfileMenu.
			CloseReqUiScene();

			currentMode = Mode.CloseAllScene;
		}

		/// <summary>
		/// ホームシーンに戻ってから起動

		/// 通知からの起動のみ
		/// </summary>
		/// <param name="param">Parameter.</param>
		private void StartShortcutToHomeScene( ShortcutType type, int param )
		{
			// Stores the type and parameter for the later Update steps. The first branch that
			// matches wins, so the order of the checks matters. A type that matches no branch
			// leaves the mode at None.
			CurrentType = type;
			Param = param;

			if ( ShortcutUtils.IsHomeTopMenu( type ) )
			{
				ExecShortcutHomeScene_HomeMenu( type );
			}
			else if ( ShortcutUtils.IsGachaMenu( type ) )
			{
				ExecShortcutHomeScene_GachaMenu( type );
			}
			else if ( ShortcutUtils.IsSceneBattleMenu( type ) )
			{
				ExecShortcutHomeScene_BattleSelectMenu( type, param );
			}
			else if ( ShortcutUtils.IsPictureBookMenu( type ) )
			{
				//	図鑑
				StartChangeSceneOnly (UiSceneId.PictureBook);
			}
			else if ( ShortcutUtils.IsConbinerMenu( type ) )
			{
				//	親子調整
				StartChangeSceneOnly (UiSceneId.CombinerList);
			}
			else if ( type == ShortcutType.PresentMenuTop )
			{
				//	プレゼントメニュー
				StartChangeSceneOnly (UiSceneId.MailMenuMain);
			}
			else if ( type == ShortcutType.DeckEdit )
			{
				//	カード編成
				StartChangeSceneOnly (UiSceneId.DeckEdit);
			}
			else if ( type == ShortcutType.HomeEdit )
			{
				//	タウンエディット
				StartChangeSceneOnly (UiSceneId.HomeEdit);
			}
			else if ( ShortcutUtils.IsShopMenu( type ) )
			{
				//	ショップ
				ExecShortcutHomeScene_ShopMenu( type );
			}
			else if ( type == ShortcutType.TeamMenu )
			{
				//	チームメニュー
				ExecShortcutHomeScene_TeamMenu( type );
			}
			else if ( type == ShortcutType.FriendMenuMain )
			{
				StartChangeSceneOnly(UiSceneId.FriendMenuMain);
			}
			else if ( type == ShortcutType.FriendMenuSearch )
			{
				StartChangeSceneOnly(UiSceneId.FriendSearchMenu);
			}
		}

		/// <summary>
		/// Starts the change scene only.
		/// </summary>
		/// <returns><c>true</c>, if change scene only was started, <c>false</c> otherwise.</returns>
		/// <param name="sceneId">Scene identifier.</param>
		private bool StartChangeSceneOnly( UiSceneId sceneId )
		{
			// Starts a rebuild only when the top view is a different scene. It returns false when
			// the target is already on top, so callers can update it in place.
			UiSceneView topView =  EngineSingleton<UiSceneManager>.Instance.TopSceneView;
			if ( topView.SceneId != (int)sceneId )
			{
				StartNewUiScene ( sceneId );
				return true;
			}
			
			return false;
		}
	
		private void ExecShortcutHomeScene_HomeMenu( ShortcutType type )
		{
			if ( StartChangeSceneOnly( UiSceneId.HomeMenuMain ) == true )
			{
				return ;
			}
			// Already on HomeMenuMain, so the footer is updated now. After a rebuild,
			// AfterChangeUiScene does the same, because this path always has fromSceneName "Home".
			UpdateCurrentPoint_HomeMenu( type );
		}

		private void ExecShortcutHomeScene_GachaMenu( ShortcutType type )
		{
			if ( StartChangeSceneOnly( UiSceneId.ShopMenuGacha ) == true )
			{
				return;
			}
		}

		private void ExecShortcutHomeScene_ShopMenu( ShortcutType type )
		{
			if ( StartChangeSceneOnly( UiSceneId.ShopMenuMain ) == true )
			{
				return;
			}
		}

		private void ExecShortcutHomeScene_TeamMenu( ShortcutType type )
		{
			// Team members go to TeamHome, and players without a team go to TeamMenuMain.
			if ( MachikoroClient.ViewModel.IsJoinedTeam == true )
			{
				//	所属してる
				StartChangeSceneOnly ( UiSceneId.TeamHome );
			}
			else
			{
				//	所属していない
				StartChangeSceneOnly (UiSceneId.TeamMenuMain);
			}
		}

		/// <summary>
		/// First picks ReqSelectBattleCategory from the type. Types not listed in the switch keep
		/// the previous category.
		/// </summary>
		private void ExecShortcutHomeScene_BattleSelectMenu( ShortcutType type, int param )
		{
			UiSceneView topView =  EngineSingleton<UiSceneManager>.Instance.TopSceneView;
			switch( type )
			{
			case ShortcutType.BattleSelectQuestTop:
			case ShortcutType.BattleSelectQuest:
				ReqSelectBattleCategory = QuestCategory.Quest;
				break;
			case ShortcutType.BattleSelectEventTop:
				ReqSelectBattleCategory = ( QuestCategory.Event );
				break;
			case ShortcutType.BattleSelectFriendTop:
				ReqSelectBattleCategory = ( QuestCategory.Friend );
				break;
			case ShortcutType.BattleSelectRankingTop:
				TutorialManager tutorialManager = EngineSingleton<TutorialManager>.Instance;
				// While ranking battles are locked, an error message is shown on the top view and
				// no navigation starts.
				if ( tutorialManager.IsRankingBattleUnlocked)
				{
					ReqSelectBattleCategory = ( QuestCategory.Ranking );
				}
				else
				{
					topView.StartMessage ( ResourceManager.LocalErrorTextTable.GetText( "CanNotRankingBattleError" ) );
					return;
				}
				break;
			}
			
			// When the condition holds, HomeMenuMain is rebuilt and the battle list is requested
			// once Update reaches ChangeScene. Otherwise NextLevel is set at once and the mode
			// stays None.
			if ( topView.SceneId == (int)UiSceneId.HomeMenuMain
			    || topView.SceneId == 55	//	ガチャから来たら多分BOXだから抜ける前に変える
			    )
			{
				//	HOMEメニューの場合はいったんHomeメニューまで帰る メインコントローラがシーン切り変える
				StartNewUiScene( UiSceneId.HomeMenuMain );
				isReqChangeScene = true;
				reqChangeSceneName = "BattleMenu";
			}
			else
			{
				NextLevel = "BattleMenu";
			}
		}
		#endregion

		
		/// <summary>
		/// Does nothing when no HomeMenuUi exists. Each branch returns after it acts, so only the
		/// first matching group runs.
		/// </summary>
		private void UpdateCurrentPoint_HomeMenu( ShortcutType type )
		{
			UI.HomeMenuUi homeMenuUi = EngineSingleton<UIManager>.Instance.GetHomeMenuUi ();
			if ( homeMenuUi == null )
			{
				return;
			}
			if ( type == ShortcutType.HomeRanking
			    || type == ShortcutType.HomeRankingReward )
			{
				if ( homeMenuUi.RankingMenu != null )
				{
					bool teamFlg = false;
					// UInt64.MinValue is 0, so any nonzero TeamId opens the ranking menu in team
					// mode.
					if ( MachikoroClient.ViewModel.PlayerInfo.TeamId != System.UInt64.MinValue )
					{
						teamFlg = true;
					}
					homeMenuUi.RankingMenu.Open ( teamFlg );
				}
				if ( type == ShortcutType.HomeRankingReward )
				{
					int sceneId = (int)UiSceneId.RankingReward;
					var viewModel = EngineSingleton<UiSceneManager>.Instance.GetViewModel<UiSceneRankingRewardViewModel>(sceneId);
					viewModel.Setup();
					
					// The reward scene is stacked above the current top scene rather than
					// replacing the stack.
					EngineSingleton<UiSceneManager>.Instance.CreateScene( sceneId, EngineSingleton<UiSceneManager>.Instance.TopSceneId );
				}
				return;
			}
			if ( type == ShortcutType.HomeMenuOpen
			    || type == ShortcutType.HomeFriendOpen
			    || type == ShortcutType.HomeCardOpen
			    || type == ShortcutType.HomeShopOpen
			    )
			{
				// All footer sub-menus are closed first, so only the requested one stays open.
				homeMenuUi.FooterMenuRoot.CloseAllSubMenu();
				switch( type )
				{
				case ShortcutType.HomeMenuOpen:
					homeMenuUi.FooterMenuRoot.OpenSubMenu( UI.HomeMenuRoot.SubMenuType.Menu );
					break;
					
				case ShortcutType.HomeFriendOpen:
					homeMenuUi.FooterMenuRoot.OpenSubMenu( UI.HomeMenuRoot.SubMenuType.Social );
					break;
				
				case ShortcutType.HomeCardOpen:
					homeMenuUi.FooterMenuRoot.OpenSubMenu( UI.HomeMenuRoot.SubMenuType.Card);
					break;
				
				case ShortcutType.HomeShopOpen:
					homeMenuUi.FooterMenuRoot.OpenSubMenu( UI.HomeMenuRoot.SubMenuType.Shop );
					break;
				}
				return;
			}
			if ( type == ShortcutType.PresentMenuTop )
			{
				homeMenuUi.FooterMenuRoot.CloseAllSubMenu();
				homeMenuUi.FooterMenuRoot.OpenSubMenu( UI.HomeMenuRoot.SubMenuType.Menu );
				return;
			}
			if ( type == ShortcutType.KoroTicketShop )
			{
				homeMenuUi.FooterMenuRoot.CloseAllSubMenu();
				homeMenuUi.FooterMenuRoot.OpenSubMenu( UI.HomeMenuRoot.SubMenuType.Shop );
				
				// The ticket shop is stacked on top after the Shop sub-menu opens, with 0 passed
				// to Setup.
				int sceneId = (int)UiSceneId.ShopMenuTicket;
				var viewModel = EngineSingleton<UiSceneManager>.Instance.GetViewModel<ShopMenuTicketViewModel>(sceneId);
				
				// ViewModel設定
				viewModel.Setup(0);
				
				// シーン切り替え
				EngineSingleton<UiSceneManager>.Instance.CreateScene( sceneId, EngineSingleton<UiSceneManager>.Instance.TopSceneId );
				return;
			}

			if ( type == ShortcutType.TeamMenu
				|| type == ShortcutType.FriendMenuMain
				|| type == ShortcutType.FriendMenuSearch
				)
			{
				homeMenuUi.FooterMenuRoot.CloseAllSubMenu();
				homeMenuUi.FooterMenuRoot.OpenSubMenu( UI.HomeMenuRoot.SubMenuType.Social );
			}
		}

		/// <summary>
		/// The usual order is None → CloseAllScene → ChangeScene → AfterChangeScene → None.
		/// WaitWebApi is entered from the profile fetch or from the gacha list fetch.
		/// </summary>
		enum Mode
		{
			None = 0,
			WaitWebApi,
			CloseAllScene,
			ChangeScene,
			AfterChangeScene,
		}
	}
