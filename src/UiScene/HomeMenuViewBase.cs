/*
 * Base behaviour for home-screen UI scenes. Tick drives two state machines each frame. The first
 * is a global chat cycle that always runs. The second, run only while this scene is top, is a
 * request state: a web API call is started, then its handler reads the result and changes scene.
 * Button presses route footer tabs, the ranking panel, gacha, battle, mission, team and banner
 * taps. Leaving for gacha or mission first asks the HomeScene to collect gold. If collection
 * starts, the state detours through WaitGoldCollect and returns to the same target, which retries
 * until collection no longer starts.
 */
using UnityEngine;

namespace UiScene
{
	public class HomeMenuViewBase : HeaderMenuViewBase
	{
		/// <summary>
		/// Request state. After a web API starts, it names the handler that Tick calls to finish
		/// it; the Wait* values re-run a scene change that was deferred for gold collection.
		/// </summary>
		enum State
		{
			None,

			GetBattleList,			// バトルリスト取得要求
			WaitTeamProfile,		// チームプロフィール取得待ち
			StartPlayerProfile,		// プレイヤープロフィール取得待ち
			
			WaitGotoGacha,
			WaitGotoMission,
			WaitGoldCollect,
		}

		State	state;
		/// <summary>
		/// Target state restored by ExecWaitGoldCollect once the gold-collect wait ends.
		/// </summary>
		State	reqState;

		/// <summary>
		/// Frames still to wait in WaitGoldCollect; StartWaitGoldCollect sets it to 0, so the wait
		/// ends on its first tick.
		/// </summary>
		int		waitFrame;
		
		private GlobalChatState globalChatState = GlobalChatState.None;
		/// <summary>
		/// Time left to show the current chat message while in View, counted down by
		/// Engine.GameDeltaTime.
		/// </summary>
		private float globalChatViewTime;
		
		/*
		 *	チャットメッセージで見てるかどうかのステート。
		 */
		private enum GlobalChatState
		{
			None,
			Opening,
			View,
		}
		
		private float	hideTownTimer;		// マチの街を隠すタイマー

		public HomeMenuViewBase()
		{
		}

		/// <summary>
		/// Starts a 1.0 countdown, and HideTownTick hides the town when it runs out. Outside a
		/// HomeScene the timer is 0, so nothing happens.
		/// </summary>
		public void HideTown()
		{
			HomeScene homeScene = Engine.SceneBase as HomeScene;
			hideTownTimer = null != homeScene ? 1.0f:0.0f;
		}
		public void ShowTown()
		{
			HomeScene homeScene = Engine.SceneBase as HomeScene;
			if ( null != homeScene )
			{
				homeScene.TownEditor.SetTownActive( true );
			}
		}
		/// <summary>
		/// Runs each tick while this scene is top. The town is switched off only on the tick where
		/// the timer first drops below zero; after that the early return keeps it from repeating.
		/// </summary>
		void HideTownTick()
		{
			if ( hideTownTimer <= 0.0f )
			{
				return;
			}
			
			hideTownTimer -= Engine.GameDeltaTime;
			if ( hideTownTimer < 0.0f )
			{
				HomeScene homeScene = Engine.SceneBase as HomeScene;
				if ( null != homeScene )
				{
					homeScene.TownEditor.SetTownActive( false );
				}
			}
		}
		
		// 下部ボタンの無効化。保存処理用
		public bool		IsDisableBottomButton { get; private set; }
		/// <summary>
		/// Sets the flag that OnButtonClicked checks and makes the footer's CanvasGroup
		/// non-interactable. Buttons the base class handles are still processed before the flag is
		/// checked.
		/// </summary>
		public void SetDisableBottombutton( bool disable )
		{
			this.IsDisableBottomButton = disable;
			
			UI.HomeMenuUi	ui = EngineSingleton<UIManager>.Instance.GetHomeMenuUi();
			if ( null != ui )
			{
				CanvasGroup		cg = ui.FooterMenuRoot.GetComponent<CanvasGroup>();
				
				if ( null != cg )
				{
					cg.interactable = !disable;
				}
			}
		}

		// カード所持数オーバー状態かどうか?
		public bool IsCardOverflow()
		{
			// While the character gacha tutorial is playing this always reports no overflow, so
			// the tutorial draw is never blocked.
			Machikoro.TutorialManager tutorialManager = EngineSingleton<Machikoro.TutorialManager>.Instance;
			if (tutorialManager.IsPlaying
				&& tutorialManager.CurrentId == Machikoro.TutorialId.CharaGacha)
			{
				// チュートリアルのガチャはカード所持数オーバーでも引けるようにする
				return false;
			}

			return Machikoro.MachikoroClient.ViewModel.IsCardOverflow;
		}

		/// <summary>
		/// The chat state is advanced before base.Tick and even when another scene is on top;
		/// request states and the town timer advance only while this scene is top.
		/// </summary>
		protected override void Tick( bool isFirstFrame )
		{
			
			UpdateGlobalChatState();
			base.Tick( isFirstFrame );
			
			if ( IsTopScene )
			{
				HideTownTick();
				switch ( state )
				{
				case State.StartPlayerProfile:
					OnApiPlayerProfile();
					break;
					
				case State.GetBattleList:
					OnGetBattleList();
					break;
					
				case State.WaitTeamProfile:
					OnApiTeamProfileMyself();
					break;
					
				case State.WaitGotoGacha:
					GotoGacha();
					break;
				case State.WaitGotoMission:
					GotoMission();
					break;
				case State.WaitGoldCollect:
					ExecWaitGoldCollect();
					break;
				}
			}
		}

		protected override bool ChangeHomeLevel()
		{
			// Scene 11 is the same id that TeamMenuViewBase compares against when going back.
			const int ID_MAP_HOME = 11;

			return ChangeNextScene( ID_MAP_HOME, false );
		}

		/// <summary>
		/// Returns true when the press was handled. Presses with unknown ids, and every press while
		/// the bottom buttons are disabled, return false.
		/// </summary>
		public override bool OnButtonClicked( UI.ButtonBase buttonPressed )
		{
			if( base.OnButtonClicked( buttonPressed ) )
			{
				return true;
			}

			// 下部ボタンが無効化されていたらキャンセル。保存処理中以外に利用される。
			if ( this.IsDisableBottomButton )
			{
				return false;
			}

			// Logged only after the base handler and the disabled check, so neither base-class
			// presses nor rejected presses are recorded.
			AnalysisManager.HomeMenuButton( buttonPressed.ButtonID );
			
			switch( buttonPressed.ButtonID )
			{
			// サブメニュー非表示
			case UI.EButtonID.Home_SubMenuBackButton:
				{
					PushedBackGround();
					return true;
				}
				
			// チームランキング
			case UI.EButtonID.HomeTab_Ranking:
				{
					PushedRankingButton();
					return true;
				}

			// サブメニュー
			case UI.EButtonID.HomeTab_Menu:
				{
					PushedHomeSubMenu( UI.HomeMenuRoot.SubMenuType.Menu );
					return true;
				}

			// サブメニュー
			case UI.EButtonID.HomeTab_Card:
				{
					PushedHomeSubMenu( UI.HomeMenuRoot.SubMenuType.Card );
					return true;
				}

			// サブメニュー
			case UI.EButtonID.HomeTab_Team:
				{
					PushedHomeSubMenu( UI.HomeMenuRoot.SubMenuType.Social );
					return true;
				}
				
			// サブメニュー
			case UI.EButtonID.HomeTab_Shop:
				{
					PushedHomeSubMenu( UI.HomeMenuRoot.SubMenuType.Shop );
					return true;
				}

			// ガチャボタン
			case UI.EButtonID.Machi_Gacha:
			{
				PushedBackGround();
				GotoGacha();
				return true;
			}
				
			// バトルボタン
			case UI.EButtonID.Machi_Battle:
				{
					PushedBackGround();

					// カード上限を超えていてバトルできない場合はカード強化・売却促しメニューに遷移
					if ( IsCardOverflow() )
					{
						// With too many cards, the card-limit menu (scene 13) is opened on top of
						// this scene and no battle list is requested.
						const int ID_OCN = 13;
						const bool IS_UI_CAMERA = false;
						const int OCN_RESOURCE = ID_OCN;
						OverMaxCardNumMenuViewModel viewModel = EngineSingleton<UiSceneManager>.Instance.GetViewModel<OverMaxCardNumMenuViewModel>( OCN_RESOURCE );
						viewModel.Setup();
						EngineSingleton<UiSceneManager>.Instance.CreateScene( OCN_RESOURCE, SceneId, IS_UI_CAMERA );
						return true;
					}

					AudioManager.PlaySystemSound( (int)Sound.SeId.SE_01 );

					// バトルメニューへ
					GetBattleList();
				}
				return true;

			// InputCode
			case UI.EButtonID.Option_InputCode:
				{
					const int ID_INPUT_CODE = 56;
					const bool IS_UI_CAMERA = false;
					InputCodeViewModel viewModel = UiSceneView.GetViewModel<InputCodeViewModel>( ID_INPUT_CODE );
					viewModel.Setup();
					EngineSingleton<UiSceneManager>.Instance.CreateScene( ID_INPUT_CODE, SceneId, IS_UI_CAMERA );
					AudioManager.PlaySystemSound( (int)Sound.SeId.SE_04 );
				}
				return true;
				
			// ミッションボタン
		   	case UI.EButtonID.Home_Mission:
			{
				PushedBackGround();
				GotoMission();
				return true;
			}
				// チームボタン
			case UI.EButtonID.Home_Team:
				{
					// API送信かけてOnTeamProfileでシーンに遷移
					ApiTeamProfileMyself();
					AudioManager.PlaySystemSound( (int)Sound.SeId.SE_01 );
				}
				return true;

			// お知らせバナー
			case UI.EButtonID.Home_EventBanner:
			{
				PushedEventBanner( buttonPressed );
				return true;
			}
			
			}

			return false;
		}

		// ガチャへの遷移
		private void GotoGacha()
		{
			// Called from the gacha button and again from Tick in WaitGotoGacha. Card overflow
			// takes priority over gold collection. Every branch except the gold-collect one clears
			// state, so a deferred retry stops here.
			HomeScene home = Engine.SceneBase as HomeScene;

			// カード最大数チェック
			if ( IsCardOverflow() )
			{
				const int ID_OCN = 13;
				const bool IS_UI_CAMERA = false;
				const int OCN_RESOURCE = ID_OCN;
				OverMaxCardNumMenuViewModel viewModel = EngineSingleton<UiSceneManager>.Instance.GetViewModel<OverMaxCardNumMenuViewModel>( OCN_RESOURCE );
				viewModel.Setup();
				EngineSingleton<UiSceneManager>.Instance.CreateScene( OCN_RESOURCE, SceneId, IS_UI_CAMERA );
				this.state = State.None;
			}
			else if ( null != home
				&& home.ProcessGoldCollect( true ) )
			{
				// Worked path: gold collection starts, so state becomes WaitGoldCollect. The next
				// tick restores WaitGotoGacha, and the tick after that calls this method again,
				// moving on only once ProcessGoldCollect returns false.
				StartWaitGoldCollect( State.WaitGotoGacha );
			}
			else
			{
				const int ID_MENU_GACHA = 30;
				
				// If this scene is already the gacha menu (30), no scene change happens, but state
				// is still cleared below.
				if (SceneId != ID_MENU_GACHA)
				{
					ShopMenuGahcaViewModel	viewModel = UiSceneView.GetViewModel<ShopMenuGahcaViewModel>( ID_MENU_GACHA );
				
					// -1 is passed unless a tutorial is playing and supplies an id of 0 or more.
					int selectedGachaIndex = -1;
					if (EngineSingleton<Machikoro.TutorialManager>.Instance.IsPlaying)
					{
						int id = EngineSingleton<Machikoro.TutorialManager>.Instance.GetGachaId();
						if (0 <= id)
						{
							selectedGachaIndex = id;
						}
					}
				
					viewModel.Setup( selectedGachaIndex , false, SceneId);	

					ChangeNextScene( ID_MENU_GACHA, false );
					
					AudioManager.PlaySystemSound( (int)Sound.SeId.SE_01 );
				}
				this.state = State.None;
			}
		}
		// ミッションへの遷移
		private void GotoMission()
		{
			// Same gold-collect deferral as GotoGacha, without the card-limit check; otherwise it
			// always opens the mission list (scene 54).
			HomeScene home = Engine.SceneBase as HomeScene;

			if ( null != home
				&& home.ProcessGoldCollect( true ) )
			{
				StartWaitGoldCollect( State.WaitGotoMission );
			}
			else
			{
				const int ID_OTHER_MISSION = 54;
				
				{
					MissionListViewModel viewModel = UiSceneView.GetViewModel<MissionListViewModel>( ID_OTHER_MISSION );
					viewModel.Setup();
					
					ChangeNextScene( ID_OTHER_MISSION, false );
					AudioManager.PlaySystemSound( (int)Sound.SeId.SE_01 );
				}
				state = State.None;
			}
		}
		
		// ボタン決定
		public override bool OnButtonHeld( UI.ButtonBase buttonPressed )
		{
			if( base.OnButtonHeld( buttonPressed ) )
			{
				return true;
			}

			return false;
		}

		// お知らせバナー
		protected void PushedEventBanner( UI.ButtonBase buttonPressed )
		{
			// Ignores taps while the banner is sliding and taps on banners whose data is gone;
			// otherwise it hands the banner's shortcut type, parameter and URL to ShortcutManager,
			// tagged "Home".
			UI.HomeMenuRoot homeMenu = EngineSingleton<UIManager>.Instance.GetHomeMenuUi().FooterMenuRoot;

			if ( null == homeMenu )
			{
				return;
			}
			if ( homeMenu.IsSlidingBanner() )
			{
				// バナー移動中は押せないように
				return;
			}

			// クリック音
			AudioManager.PlaySystemSound( (int)Sound.SeId.SE_04 );

			UI.HomeMenuBannerRoot homeMenuBanner = buttonPressed.GetComponent<UI.HomeMenuBannerRoot>();
			if ( null == homeMenuBanner || null == homeMenuBanner.BannerData )
			{
				// お知らせは再取得前に強制終了することがあるので、nullチェックをしておく
				return;
			}

			Machikoro.BannerViewModel data = homeMenuBanner.BannerData;
			EngineSingleton<ShortcutManager>.Instance.StartShortcut( data.ShortcutType, data.ShortcutParam, data.ExternalUrl, "Home" );
		}

		// チームランキング押下
		protected void PushedRankingButton()
		{
			// Any open sub-menu is closed first, then the ranking panel is toggled.
			UI.HomeMenuUi ui = EngineSingleton<UIManager>.Instance.GetHomeMenuUi();

			if ( null == ui || null == ui.FooterMenuRoot )
			{
				return;
			}

			// サブメニュー開いてたら閉じる
			if ( ui.FooterMenuRoot.IsOpenedAnySubMenu() )
			{
				AudioManager.PlaySystemSound( (int)Sound.SeId.SE_03 );
				ui.FooterMenuRoot.CloseAllSubMenu();
			}

			// 開いてたら閉じる
			if ( ui.RankingMenu.IsOpened )
			{
				AudioManager.PlaySystemSound( (int)Sound.SeId.SE_03 );
				ui.RankingMenu.Close();
			}
			// 開く
			else
			{
				AudioManager.PlaySystemSound( (int)Sound.SeId.SE_04 );

				// A TeamId of 0 is treated as not being in a team.
				bool joinedTeam = Machikoro.MachikoroClient.ViewModel.PlayerInfo.TeamId != 0;
				ui.RankingMenu.Open( joinedTeam );
			}
		}
		
		// サブメニュー押下
		protected void PushedHomeSubMenu( UI.HomeMenuRoot.SubMenuType subMenuType )
		{
			// Toggles one footer sub-menu. The help tip is offered only when a sub-menu is opened,
			// not when it is closed.
			UI.HomeMenuUi ui = EngineSingleton<UIManager>.Instance.GetHomeMenuUi();

			if ( null == ui || null == ui.FooterMenuRoot )
			{
				return;
			}

			// 開いていたサブメニューをタップしたので当該サブメニューを閉じる
			if ( ui.FooterMenuRoot.IsOpenedSubMenu( subMenuType ) )
			{
				AudioManager.PlaySystemSound( (int)Sound.SeId.SE_03 );
				ui.FooterMenuRoot.CloseSubMenu( subMenuType );
			}
			// 同タブ内の別のサブメニューが開いていたらつられて閉じる
			else
			{
				AudioManager.PlaySystemSound( (int)Sound.SeId.SE_04 );

				ui.FooterMenuRoot.OpenSubMenu( subMenuType );
				ExecHelpMessage( subMenuType );
			}
		}
		
		// ヘルプメッセージ。チュートリアルが終わっているかは関数内部で処理する
		protected void ExecHelpMessage( UI.HomeMenuRoot.SubMenuType subMenuType )
		{
			// Maps each sub-menu type to a tips key and help flag; a type not listed leaves a null
			// key and HelpFlags.None. Whether the tip is shown is left to
			// TutorialManager.ShowsHelp.
			string tipsKey = null;
			Machikoro.HelpFlags helpFlag = Machikoro.HelpFlags.None;

			switch ( subMenuType )
			{
			case UI.HomeMenuRoot.SubMenuType.Card:
				tipsKey = "SceneTips_Home_Facility";
				helpFlag = Machikoro.HelpFlags.HomeSubMenuCard;
				break;

			case UI.HomeMenuRoot.SubMenuType.Menu:
				tipsKey = "SceneTips_Home_Menu";
				helpFlag = Machikoro.HelpFlags.HomeSubMenuOther;
				break;
				
			case UI.HomeMenuRoot.SubMenuType.Shop:
				tipsKey = "SceneTips_Shop_Top";
				helpFlag = Machikoro.HelpFlags.ShopTop;
				break;

			case UI.HomeMenuRoot.SubMenuType.Social:
				tipsKey = "SceneTips_Team_Top";
				helpFlag = Machikoro.HelpFlags.HomeSubMenuFriend;
				break;
			}

			if ( EngineSingleton<Machikoro.TutorialManager>.Instance.ShowsHelp( helpFlag ) )
			{
				EngineSingleton<Machikoro.TutorialManager>.Instance.ShowHelp( tipsKey, helpFlag );
			}
		}

		// 背景押下
		protected bool PushedBackGround()
		{
			// Closes the ranking panel and any open sub-menu, with a close sound for each one that
			// was open. The result comes from the Close calls; it is false when nothing was open
			// or the UI is missing.
			UI.HomeMenuUi ui = EngineSingleton<UIManager>.Instance.GetHomeMenuUi();

			if ( null == ui || null == ui.FooterMenuRoot )
			{
				return false;
			}

			// 開いていたら閉じておく(チームランキングもここで閉じる)
			bool ret = false;

			if ( ui.RankingMenu.IsOpened )
			{
				AudioManager.PlaySystemSound( (int)Sound.SeId.SE_03 );
				ret = ret || ui.RankingMenu.Close();
			}
			if ( ui.FooterMenuRoot.IsOpenedAnySubMenu() )
			{
				AudioManager.PlaySystemSound( (int)Sound.SeId.SE_03 );
				ret = ret || ui.FooterMenuRoot.CloseAllSubMenu();
			}

			return ret;
		}

		////////////////////////////////////////////
		// ボタンイベント
		////////////////////////////////////////////

		// バトルボタン押下
		public bool GetBattleList()
		{
			// Sends the quest-list request; only if it starts does Tick later call
			// OnGetBattleList.
			WebApi.Quests	api = new WebApi.Quests();
			if( ExecWebApi( api ) )
			{
				this.state = State.GetBattleList;
				return true;
			}

			return false;
		}

		// クエストリスト
		private bool OnGetBattleList()
		{
			// State is cleared first, so the handler runs once whether the call succeeded or
			// failed. Failure leaves the scene unchanged.
			state = State.None;

			if (WebApi.WebApiManager.WebApi.IsSucceeded)
			{
				Machikoro.MachikoroClient.ViewModel.ClearNextQuestId();
				Machikoro.MachikoroClient.ViewModel.ClearNextQuestGroupId();

				// Handle shortcut
				if (EngineSingleton<ShortcutManager>.Instance.IsShortcutModeBattleMenu && EngineSingleton<ShortcutManager>.Instance.Param > 0)
				{
					// A battle-menu shortcut with a positive parameter becomes the next quest id,
					// and the parameter is reset so it is used only once.
					Machikoro.MachikoroClient.ViewModel.SetNextQuestId( EngineSingleton<ShortcutManager>.Instance.Param );
					EngineSingleton<ShortcutManager>.Instance.ResetParam();
				}

				EngineSingleton<UiSceneManager>.Instance.SetNextLevel( "BattleMenu" );
			}

			return true;
		}

		////////////////////////////////////////////
		// プロフィール取得
		////////////////////////////////////////////

		// プロフィール画面開く
		protected void OpenProfile ( ulong playerId )
		{
			ApiPlayerProfile( playerId );
		}
		// プロフィール取得
		private bool ApiPlayerProfile( ulong playerId )
		{
			// Starts the profile request; the StartPlayerProfile state makes Tick call
			// OnApiPlayerProfile.
			WebApi.PlayerPlayerId		api = new WebApi.PlayerPlayerId( playerId );
			if( ExecWebApi( api ) )
			{
				state = State.StartPlayerProfile;
				return true;
			}

			return false;
		}
		// 受け取ったのでプロフィール画面に遷移
		private bool OnApiPlayerProfile()
		{
			state = State.None;

			if ( WebApi.WebApiManager.WebApi.IsSucceeded )
			{
				const int ID_PROFILE = 26;

				PlayerProfileViewModel viewModel = UiSceneView.GetViewModel<PlayerProfileViewModel>( ID_PROFILE );
				Machikoro.PlayerProfileViewModel playerProfileViewModel = Machikoro.MachikoroClient.ViewModel.PlayerProfile;
				// The team-profile button is shown only for other players' profiles. The profile
				// opens as a child scene (26) of this one instead of replacing it.
				bool isTeamProfileButtonEnabled = !playerProfileViewModel.IsMyProfile;
				bool isCharaSetButtonEnabled = true;
				viewModel.Setup( playerProfileViewModel, ProfileType.HomeProfile, isTeamProfileButtonEnabled, isCharaSetButtonEnabled, null);
				EngineSingleton<UiSceneManager>.Instance.CreateScene( ID_PROFILE, this.SceneId, false );
			}
			return true;
		}

		////////////////////////////////////////////
		// グローバルチャット
		////////////////////////////////////////////

		// グローバルチャットのメッセージを表示するかどうか
		protected bool EnableGlobalChatView { get; private set; }

		//グローバルチャットのメッセージを常時表示にかぶせて一時的に非表示にできる。譲渡画面用。
		protected bool PauseGlobalChat { get; private set; }
		protected void SetPauseGlobalChat( bool pause )
		{
			this.PauseGlobalChat = pause;
		}
	
	
		// 更新対象となるグローバルチャットのメッセージ
		protected string GlobalChat { get; private set; }
		
		// グローバルチャットを更新する
		protected void UpdateGlobalChat()
		{
			// Global chat messages are taken before promotion messages. If both queues are empty,
			// GlobalChat keeps its previous text.
			if ( !EngineSingleton<Machikoro.ChatManager>.Instance.IsEmptyGlobalChatMessageQueue() )
			{
				GlobalChat = EngineSingleton<Machikoro.ChatManager>.Instance.DequeueGlobalChatMessage();
			}
			else if ( !EngineSingleton<Machikoro.ChatManager>.Instance.IsEmptyPromotionMessageQueue() )
			{
				GlobalChat = EngineSingleton<Machikoro.ChatManager>.Instance.DequeuePromotionMessage();
			}
		}
		
		// 新着チャットがあるかどうか
		protected bool HasNewChatMessage()
		{
			return !EngineSingleton<Machikoro.ChatManager>.Instance.IsEmptyGlobalChatMessageQueue()
				|| !EngineSingleton<Machikoro.ChatManager>.Instance.IsEmptyPromotionMessageQueue();
		}
		
		// チャットの表示時間
		public float ViewChatTime { get; protected set; }
		
		// グローバルチャットをリセット
		protected virtual void SetupGlobalChat( bool enableChat, float viewChatTime = 3.5f )
		{
			// Clears the text and restarts the cycle at None. The display time is 3.5 by default
			// and is counted down by Engine.GameDeltaTime.
			GlobalChat = string.Empty;
			EnableGlobalChatView = enableChat;
			ViewChatTime = viewChatTime;
			
			globalChatState = GlobalChatState.None;
		}
		
		// 新しいグローバルチャットが見え始める時にメッセージを表示する
		protected virtual void UpdateViewChat( string chat )
		{
		}
		
		// 新しいグローバルチャットを見ているかどうか
		protected virtual bool IsViewingChat()
		{
			// The base view never reports the chat as visible, so the cycle stays in Opening
			// unless a subclass overrides this.
			return false;
		}
		
		// グローバルチャットのステートを更新する
		private void UpdateGlobalChatState()
		{		
			if ( !EnableGlobalChatView )
			{
				// グローバルチャットを表示しないシーンのときは何もしない
				return;
			}
			
			// Cycle: None waits for a message, Opening waits until the view shows it, and View
			// counts down ViewChatTime before returning to None.
			switch ( this.globalChatState )
			{
			case GlobalChatState.None:
				ExecGlobalChatStateNone();
				break;
			
			case GlobalChatState.Opening:
				ExecGlobalChatStateOpening();
				break;
				
			case GlobalChatState.View:
				ExecGlobalChatStateView();
				break;
			}
		}
		
		// 新しいグローバルチャットを表示する
		private void StartNewChatMessage()
		{
			// Dequeues, hands the text to the view, then arms the timer; the countdown only starts
			// after IsViewingChat moves the state to View.
			UpdateGlobalChat();
			
			UpdateViewChat( this.GlobalChat );

			this.globalChatViewTime = this.ViewChatTime;
			this.globalChatState = GlobalChatState.Opening;
		}
		

		// グローバルチャットのステート:None
		private void ExecGlobalChatStateNone()
		{
			if ( !this.PauseGlobalChat && !HasNewChatMessage() )
			{
				return;
			}
		
			// 表示するメッセージが存在する場合は次のステートへ
			StartNewChatMessage();
		}
		
		// グローバルチャットのステート:Opening
		private void ExecGlobalChatStateOpening()
		{
			if ( !IsViewingChat() )
			{
				return;
			}

			// 見始めたら次のステートへ
			this.globalChatState = GlobalChatState.View;
		}
		
		// グローバルチャットのステート:View
		private void ExecGlobalChatStateView()
		{
			// The state moves back only on the first tick where the time is no longer positive, so
			// the display lasts at least ViewChatTime.
			if ( this.globalChatViewTime > 0.0f )
			{
				this.globalChatViewTime -= Engine.GameDeltaTime;
				return;
			}
			
			// 一定時間見たら次のステートへ
			this.globalChatState = GlobalChatState.None;
		}
		
		// ゴールド回収演出待ち状態へ遷移させる
		// 渡したステートにウェイト終了時に状態遷移します
		private void StartWaitGoldCollect( State nextState )
		{
			// Sets the target first, so that when ExecWaitGoldCollect finishes, the deferred
			// action (gacha or mission) runs again on a later tick.
			this.reqState = nextState;
			this.state = State.WaitGoldCollect;
			this.waitFrame = 0;
		}
		private void ExecWaitGoldCollect()
		{
			// With waitFrame at 0, the first call restores reqState at once.
			if ( this.waitFrame > 0 )
			{
				--this.waitFrame;
				return;
			}
			
			this.state = this.reqState;
		}

		// チーム情報の取得
		protected bool ApiTeamProfileMyself()
		{
			// Sends the team request; the WaitTeamProfile state makes Tick call
			// OnApiTeamProfileMyself.
			WebApi.Team api = new WebApi.Team();
			if( ExecWebApi( api ) )
			{
				state = State.WaitTeamProfile;
				return true;
			}

			return false;
		}
		// 受け取ったのでチーム画面に遷移
		protected bool OnApiTeamProfileMyself()
		{
			state = State.None;

			if( WebApi.WebApiManager.WebApi.IsSucceeded )
			{
				// Members go to the team home (scene 84) and others to the team introduction
				// (scene 72); a failed request returns false and stays here.
				if( Machikoro.MachikoroClient.ViewModel.IsJoinedTeam )
				{
					const int id = 84;	// チームメニュー
					TeamHomeViewModel viewModel = UiSceneView.GetViewModel<TeamHomeViewModel>( id );
					viewModel.Setup();
					ChangeNextScene( id, false );
				}
				else
				{
					const int id = 72;	// チーム紹介
					TeamMenuMainViewModel viewModel = UiSceneView.GetViewModel<TeamMenuMainViewModel>( id );
					viewModel.Setup();
					ChangeNextScene( id, false );
				}
				return true;
			}
			return false;
		}
	}
	/// <summary>
	/// Home-menu base that turns the background on.
	/// </summary>
	public class HomeMenuWithBgViewBase : HomeMenuViewBase
	{
		public HomeMenuWithBgViewBase()
		{
			ShowsBg = true;
		}
	}
}
