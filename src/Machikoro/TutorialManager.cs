/*
 * Works out the player's tutorial stage from the view model's game progress value and its quest
 * clear records, then starts, drives and removes tutorial scene objects and one-off help messages.
 * Each read of CurrentProgress recomputes the stage through UpdateStatus, which walks an ordered
 * chain of checks and stops at the first unfinished step. The home and battle menu entry points
 * map that stage to a TutorialId, and PlayScene replaces any active scene with a new one. Each
 * Unity Update frame handles the quit confirmation dialog first, then a playing help message, then
 * the current scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
namespace Machikoro
{
	public class TutorialManager : EngineSingleton<TutorialManager>
	{
		/// <summary>
		/// Every read runs UpdateStatus first, so the value follows the latest view model progress
		/// and quest clears. Several reads in one method each walk the whole chain again.
		/// </summary>
		public TutorialProgress CurrentProgress 
		{
			get 
			{
				UpdateStatus ();
				return _CurrentProgress;
			}
		}
		/// <summary>
		/// Written only by UpdateStatus and its two Test helpers. If no check in the chain matches,
		/// it keeps the value it already held.
		/// </summary>
		private TutorialProgress _CurrentProgress { get; set; }
		private GameProgress CurrentGameProgress 
		{
			get 
			{
				return MachikoroClient.ViewModel.GameProgress;
			}
		}

		public TutorialBase CurrentScene { get; private set; }
		public TutorialId CurrentId { get; private set; }

		private UI.TalkMessageWindowRoot TutorialWindow;
		private HelpFlags PlayingHelpFlag { get; set; }
		/// <summary>
		/// A help message counts as playing from ShowHelp until Update sees the talk window finish
		/// and sets the flag back to None.
		/// </summary>
		private bool IsPlayingHelpMessage
		{
			get 
			{
				return ( PlayingHelpFlag != HelpFlags.None );
			}
		}

		public bool IsCompleted
		{
			get
			{
				// Depends on enum order: TutorialCompleted and any later stage count as completed.
				return ( CurrentProgress >= TutorialProgress.TutorialCompleted );

			}
		}

		public bool IsPlaying
		{
			get 
			{
				// Covers both a running scene and a help message. IsPlayingTutorialOnly below
				// ignores help messages.
				return ( CurrentScene != null || IsPlayingHelpMessage );
			}
		}

		public bool IsPlayingTutorialOnly
		{
			get 
			{
				return ( CurrentScene != null );
			}
		}

		public bool IsHomeMenuUnlocked
		{
			get { return IsDone( GameProgress.HomeMenu1Unlocked ); }
		}

		public bool IsMissionUnlocked
		{
			// Uses the same threshold as IsHomeMenuUnlocked, so both unlock at the same game
			// progress step.
			get { return IsDone( GameProgress.HomeMenu1Unlocked ); }
		}

		public bool IsGachaTutorialMode
		{
			get 
			{
				// True when the extension method maps the current stage to a gacha progress step
				// instead of None.
				return ( CurrentProgress.GetGachaTutorialGameProgress() != GameProgress.None );
			}
		}

		public bool AddsGachaCardsToDeckAuto
		{
			get 
			{
				// Depends on enum order: every stage up to and including Quest1_3 qualifies.
				return ( CurrentProgress <= TutorialProgress.Quest1_3 );
			}
		}

		public bool AddsBattleRewardCharaCardsToDeckAuto
		{
			get 
			{
				return ( false );
			}
		}

		public bool IsRankingBattleUnlocked
		{
			get 
			{
				return IsCompleted;
			}
		}

		/// <summary>
		/// Each of the seven match steps has a post-town and a post-deck value, and both map to the
		/// same quest label. For example, Match3PostDeck checks Q_Tutorial_003. Any other progress
		/// value returns false. A label whose quest id is not positive also returns false, through
		/// IsQuestCleared.
		/// </summary>
		public bool NeedsToFinishQuestProgress( GameProgress progress )
		{
			string questLabel = null;
			switch ( progress )
			{
			case GameProgress.Match1PostTown:
			case GameProgress.Match1PostDeck:
				questLabel = "Q_Tutorial_001";
				break;
			case GameProgress.Match2PostTown:
			case GameProgress.Match2PostDeck:
				questLabel = "Q_Tutorial_002";
				break;
			case GameProgress.Match3PostTown:
			case GameProgress.Match3PostDeck:
				questLabel = "Q_Tutorial_003";
				break;
			case GameProgress.Match4PostTown:
			case GameProgress.Match4PostDeck:
				questLabel = "Q_Tutorial_004";
				break;
			case GameProgress.Match5PostTown:
			case GameProgress.Match5PostDeck:
				questLabel = "Q_Quest01_01_0_001";
				break;
			case GameProgress.Match6PostTown:
			case GameProgress.Match6PostDeck:
				questLabel = "Q_Quest01_01_0_002";
				break;
			case GameProgress.Match7PostTown:
			case GameProgress.Match7PostDeck:
				questLabel = "Q_Quest01_01_0_003";
				break;
			}

			if ( string.IsNullOrEmpty( questLabel ) )
			{
				return ( false );
			}

			return ( IsQuestCleared( questLabel ) );
		}

		public bool IsTownCreationCleared
		{
			get
			{
				return MachikoroClient.ViewModel.GetHelpFlag( HelpFlags.CreateTown );
			}
		}

		/// <summary>
		/// Strict comparison: a stage counts as done only once the current stage has moved past it.
		/// </summary>
		public bool IsDone( TutorialProgress progress )
		{
			return ( CurrentProgress > progress );
		}

		/// <summary>
		/// Compares the raw game progress rather than the derived stage, so it does not run
		/// UpdateStatus.
		/// </summary>
		public bool IsDone( GameProgress progress )
		{
			return ( CurrentGameProgress >= progress );
		}

		public string GetEntryScene()
		{
			return ( CurrentProgress.EntryScene() );
		}

		public int GetQuestId()
		{
			// The label comes from the current stage. Its id comes straight from QuestDatabase,
			// unchecked.
			string questLabel = CurrentProgress.GetQuestLabel();
			return ( GetQuestId( questLabel ) );
		}

		/// <summary>
		/// Only Gacha1 and CharaGacha1 choose their own entries. Every other stage falls back to
		/// the Gacha1Done row. Returns -1 when the progress database has no row for the chosen
		/// step.
		/// </summary>
		public int GetGachaId()
		{
			GameProgress gameProgress = GameProgress.Gacha1Done;
			switch ( CurrentProgress )
			{
			case TutorialProgress.Gacha1:
				gameProgress = GameProgress.Gacha1Done;
				break;
			case TutorialProgress.CharaGacha1:
				gameProgress = GameProgress.CharaGacha1Done;
				break;
			}

			GameProgressData data = ResourceManager.GameProgressDatabase.GetData( (int)gameProgress );
			if ( data == null )
			{
				return ( -1 );
			}

			return ( data.GachaId );
		}

		/// <summary>
		/// Each step pairs a stage either with a game progress threshold or with a quest label. The
		/// first unfinished step sets the stage, so the order of the checks is the tutorial order.
		/// Example: game progress equals Gacha1Done, tutorial quests 1 to 4 are cleared, and the
		/// next quest is not. The Gacha1 check fails because progress is no longer below
		/// Gacha1Done, so GachaResultAndQuest1_1 is chosen.
		/// </summary>
		private void UpdateStatus()
		{
			// Once progress reaches TutorialCompleted, this returns early and quest clear records
			// are never consulted.
			if ( ( int )CurrentGameProgress >= ( int )GameProgress.TutorialCompleted )
			{
				_CurrentProgress = TutorialProgress.TutorialCompleted;
				return;
			}

			// カード一部抜き取り
			if ( TestGameProgress( TutorialProgress.NewCards, GameProgress.NewCardsDone, GameProgress.None ) )
			{
				return;
			}

			// プレイヤー作製
			if ( TestGameProgress( TutorialProgress.NewPlayer, GameProgress.NewPlayerDone, GameProgress.NewCardsDone ) )
			{
				return;
			}

			// プレイヤー作製
			if ( TestGameProgress( TutorialProgress.PlayerMaking, GameProgress.PlayerMakingDone, GameProgress.NewPlayerDone ) )
			{
				return;
			}

			// チュートリアル1
			if ( TestQuestCleared( TutorialProgress.Tutorial001, GameProgress.PlayerMakingDone ) )
			{
				return;
			}

			// チュートリアル2
			if ( TestQuestCleared( TutorialProgress.Tutorial002, GameProgress.Match1PostDeck ) )
			{
				return;
			}

			// チュートリアル3
			if ( TestQuestCleared( TutorialProgress.Tutorial003, GameProgress.Match2PostDeck ) )
			{
				return;
			}

			// チュートリアル4
			if ( TestQuestCleared( TutorialProgress.Tutorial004, GameProgress.Match3PostDeck ) )
			{
				return;
			}

			// ガチャ（ノーマルガチャ）
			if ( TestGameProgress( TutorialProgress.Gacha1, GameProgress.Gacha1Done, GameProgress.Match4PostDeck ) )
			{
				return;
			}

			// ガチャ・クエスト受注
			if ( TestQuestCleared( TutorialProgress.GachaResultAndQuest1_1, GameProgress.Gacha1Done ) )
			{
				return;
			}

			// クエスト挑戦
			if ( TestQuestCleared( TutorialProgress.Quest1_2, GameProgress.Match5PostDeck ) )
			{
				return;
			}

			// カード合成
			if ( TestGameProgress( TutorialProgress.Combiner1, GameProgress.Combiner1Done, GameProgress.Match6PostDeck ) )
			{
				return;
			}

			// カード合成説明
			if ( TestGameProgress( TutorialProgress.PostCombiner1, GameProgress.PostCombiner1Done, GameProgress.Combiner1Done ) )
			{
				return;
			}

			// キャラカードプレゼント
			if ( TestGameProgress( TutorialProgress.CharaCardPresent1, GameProgress.CharaCardPresent1Done, GameProgress.PostCombiner1Done ) )
			{
				return;
			}

			// キャラカードプレゼント(説明)
			if ( TestGameProgress( TutorialProgress.PostCharaCardPresent1, GameProgress.PostCharaCardPresent1Done, GameProgress.CharaCardPresent1Done ) )
			{
				return;
			}

			// クエスト攻略
			if ( TestQuestCleared( TutorialProgress.Quest1_3, GameProgress.PostCharaCardPresent1Done ) )
			{
				return;
			}

			// ダイヤプレゼント
			if ( TestGameProgress( TutorialProgress.DiamondPresent1, GameProgress.DiamondPresent1Done, GameProgress.Match7PostDeck ) )
			{
				return;
			}

			// カードプレゼント
			if ( TestGameProgress( TutorialProgress.CardPresent1, GameProgress.CardPresent1Done, GameProgress.DiamondPresent1Done ) )
			{
				return;
			}

			// ホームメニュー解放演出
			if ( TestGameProgress( TutorialProgress.HomeMenu1Unlock, GameProgress.HomeMenu1Unlocked, GameProgress.CardPresent1Done ) )
			{
				return;
			}

			// クエスト２－１
			if ( TestQuestCleared( TutorialProgress.Quest2_1, GameProgress.HomeMenu1Unlocked ) )
			{
				return;
			}

			// クエスト２－２
			if ( TestQuestCleared( TutorialProgress.Quest2_2, GameProgress.HomeMenu1Unlocked ) )
			{
				return;
			}

			// クエスト２－３
			if ( TestQuestCleared( TutorialProgress.Quest2_3, GameProgress.HomeMenu1Unlocked ) )
			{
				return;
			}

			// キャラガチャ
			if ( TestGameProgress( TutorialProgress.CharaGacha1, GameProgress.CharaGacha1Done, GameProgress.HomeMenu1Unlocked ) )
			{
				return;
			}

			// チュートリアル完了
			if ( TestGameProgress( TutorialProgress.TutorialLastMessage, GameProgress.TutorialCompleted, GameProgress.CharaGacha1Done ) )
			{
				return;
			}
		}

		/// <summary>
		/// Selects the stage while the raw game progress is still below the value that marks this
		/// step as finished.
		/// </summary>
		private bool TestGameProgress( TutorialProgress tutorialProgress, GameProgress check, GameProgress expected )
		{
			if ( CurrentGameProgress < check )
			{
				_CurrentProgress = tutorialProgress;
				return ( true );
			}

			return ( false );
		}

		/// <summary>
		/// A null label skips the stage and lets the chain move on. A label with no positive quest
		/// id counts as not cleared, so the chain stops at that stage.
		/// </summary>
		private bool TestQuestCleared( TutorialProgress tutorialProgress, GameProgress expected )
		{
			string questLabel = tutorialProgress.GetQuestLabel();
			if ( questLabel != null )
			{
				if ( !IsQuestCleared( questLabel ) )
				{
					_CurrentProgress = tutorialProgress;
					return ( true );
				}
			}

			return ( false );
		}

		private int GetQuestId( string questLabel )
		{
			QuestDatabase database = ResourceManager.QuestDatabase;
			int questId = database.GetQuestId( questLabel );
			return ( questId );
		}

		private bool IsQuestCleared( string questLabel )
		{
			// Ids of zero or below are treated as not cleared, without asking the view model.
			int questId = GetQuestId( questLabel );
			if ( questId > 0 )
			{
				return MachikoroClient.ViewModel.IsQuestCleared( questId );
			}

			return ( false );
		}

		public void PlayTitleSceneTutorial()
		{
		}
		
		public bool PlayHomeSceneTutorial()
		{
			// Returns true only when a scene was started. Combiner1 and PostCombiner1 share one
			// scene, and HomeMenu1Unlock plays the same scene as CardPresent1. Other stages return
			// false and leave any current scene in place.
			switch ( CurrentProgress )
			{
			case TutorialProgress.Gacha1:
				PlayScene( TutorialId.Gacha );
				return ( true );
			case TutorialProgress.GachaResultAndQuest1_1:
				PlayScene( TutorialId.GetTownQuestConnect );
				return ( true );
			case TutorialProgress.Combiner1:
			case TutorialProgress.PostCombiner1:
				PlayScene( TutorialId.FirstCombiner );
				return ( true );
			case TutorialProgress.DiamondPresent1:
				PlayScene( TutorialId.PresentDiamond );
				return ( true );
			case TutorialProgress.CardPresent1:
				PlayScene( TutorialId.PresentCard );
				return ( true );
			case TutorialProgress.HomeMenu1Unlock:
				PlayScene( TutorialId.PresentCard );
				return ( true );
			case TutorialProgress.CharaGacha1:
				PlayScene( TutorialId.CharaGacha );
				return ( true );
			case TutorialProgress.TutorialLastMessage:
				PlayScene( TutorialId.End );
				return ( true );
			default:
				return ( false );
			}
		}

		public bool PlayBattleMenuTutorial()
		{
			// The four opening quest stages share one scene. GachaResultAndQuest1_1 also appears
			// in the home menu mapping with the same TutorialId.
			switch ( CurrentProgress )
			{
			case TutorialProgress.Tutorial001:
			case TutorialProgress.Tutorial002:
			case TutorialProgress.Tutorial003:
			case TutorialProgress.Tutorial004:
				PlayScene( TutorialId.QuestConnet );
				return ( true );
			case TutorialProgress.CharaCardPresent1:
			case TutorialProgress.PostCharaCardPresent1:
				PlayScene( TutorialId.PresentCharaCard );
				return ( true );
			case TutorialProgress.GachaResultAndQuest1_1:
			case TutorialProgress.Quest1_2:
			case TutorialProgress.Quest1_3:
				PlayScene( TutorialId.GetTownQuestConnect );
				return ( true );
			default:
				return ( false );
			}
		}

		public void PlayScene( TutorialId id )
		{
			// The previous scene is always removed first, so at most one scene object is live. For
			// an id with no case below, CurrentScene stays null but CurrentId still holds the
			// requested id.
			DeleteScene();
			CurrentId = id;
			switch ( id )
			{
			case TutorialId.SingleLaneBattle:
				CurrentScene = new TutorialSingleLaneBattle();
				break;
			case TutorialId.SingleLaneBattle2:
				CurrentScene = new TutorialSingleLaneBattle2();
				break;
			case TutorialId.FullBattle:
				CurrentScene = new TutorialFullBattle();
				break;
			case TutorialId.FullBattle2:
				CurrentScene = new TutorialFullBattle2();
				break;
			case TutorialId.ControlWin:
				CurrentScene = new TutorialControlWin();
				break;
			case TutorialId.Quest1Battle3:
				CurrentScene = new TutorialQuest1Battle3();
				break;
			case TutorialId.MultiDiceBattle1:
				CurrentScene = new TutorialMultiDice1();
				break;
			case TutorialId.MultiDiceBattle2:
				CurrentScene = new TutorialMultiDice2();
				break;
			case TutorialId.MultiDiceBattle3:
				CurrentScene = new TutorialMultiDice3();
				break;
			case TutorialId.MagicCardBattle1:
				CurrentScene = new TutorialMagicCard1();
				break;
			case TutorialId.MagicCardBattle2:
				CurrentScene = new TutorialMagicCard2();
				break;
			case TutorialId.MagicCardBattle3:
				CurrentScene = new TutorialMagicCard3();
				break;
			case TutorialId.QuestConnet:
				CurrentScene = new TutorialQuestConnect();
				break;
			case TutorialId.FirstCombiner:
				CurrentScene = new TutorialFirstCombiner();
				break;
			case TutorialId.Town:
				CurrentScene = new TutorialTown();
				break;
			case TutorialId.Gacha:
				CurrentScene = new TutorialGacha();
				break;
			case TutorialId.GetTownQuestConnect:
				CurrentScene = new TutorialGetTownQuestConnect();
				break;
			case TutorialId.PresentDiamond:
				CurrentScene = new TutorialPresentDiamond();
				break;
			case TutorialId.PresentCard:
				CurrentScene = new TutorialPresentCard();
				break;
			case TutorialId.PresentCharaCard:
				CurrentScene = new TutorialPresentCharaCard();
				break;
			case TutorialId.CharaGacha:
				CurrentScene = new TutorialCharaGacha();
				break;
			case TutorialId.End:
				CurrentScene = new TutorialEnd();
				break;
			default:
				break;
			}

			if ( CurrentScene != null )
			{
				CurrentScene.StartScene();
			}
		}

		public bool ShowsHelp( HelpFlags flag )
		{
			// Help is never shown before the home menu unlocks. After that, it is shown only while
			// the view model has not recorded the flag.
			if ( !IsHomeMenuUnlocked )
			{
				return ( false );
			}

			return ( !MachikoroClient.ViewModel.GetHelpFlag( flag ) );
		}

		public void ShowHelp( string tagName, HelpFlags flag )
		{
			// The window is fetched on every call. If it is missing, nothing is shown and
			// PlayingHelpFlag stays unchanged.
			TutorialWindow = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi().TalkMessageWindowRoot;
			if ( TutorialWindow != null )
			{
				TutorialWindow.ResetAssigmentText();
				TutorialWindow.SetAssigmentText( MachikoroClient.ViewModel.PlayerInfo.Name, 0 );
				TutorialWindow.ShowMenu();

				bool shows = true;
				// Only the two chat help flags turn on the window's modal effect.
				bool debugShowsWindowModalEffect = ( flag == HelpFlags.ChatStamp || flag == HelpFlags.ChatTop );
				TutorialWindow.StartPlayTalkData( tagName, shows, debugShowsWindowModalEffect, false );
				// The flag is not saved here. Update saves it once playback ends.
				PlayingHelpFlag = flag;
			}
		}

		private void Awake()
		{

		}

		/// <summary>
		/// While the quit dialog state is not None, neither help messages nor scenes advance. A
		/// playing help message likewise blocks the scene.
		/// </summary>
		private void Update()
		{
			if ( IsOpenQuitConfirmWindow() )
			{
				ExecOpenQuitConfirmWindow();
				return;
			}

			if ( IsPlayingHelpMessage )
			{
				if ( !TutorialWindow.IsPlaying() )
				{
					TutorialWindow.HideMenu();
					// The flag is saved before it is cleared, so ShowsHelp returns false for it
					// from then on.
					EngineSingleton<MachikoroClient>.Instance.SaveHelpFlag( PlayingHelpFlag );
					PlayingHelpFlag = HelpFlags.None;
				}

				return;
			}

			if ( CurrentScene == null )
			{
				return;
			}

			// A scene ends when its Update returns false. Escape is checked only on frames where
			// the scene continues.
			if ( !CurrentScene.Update() )
			{
				DeleteScene();
			}
			else if ( IsBack() )
			{
				StartQuitConfirmWindow();
			}
		}

		private bool IsBack()
		{
			// Escape is ignored while the deck select screen is on the scene stack.
			if ( EngineSingleton<UiSceneManager>.Instance.IsSceneStacked( (int)UiSceneId.BattleMenuDeckSelect ) )
			{
				return ( false );
			}

			return ( InputManager.GetKeyUp( KeyCode.Escape ) );
		}

		/// <summary>
		/// None means idle. Start means the coroutine is still counting frames before the popup.
		/// Wait means the popup is up and its answer is pending.
		/// </summary>
		enum QuitConrimState
		{
			None,
			Start,
			Wait,
		}

		/// <summary>
		/// Frames the coroutine still has to wait before it opens the popup.
		/// </summary>
		private int waitFrame;
		private QuitConrimState quitConfirmState = QuitConrimState.None;

		//バトル終了ダイアログ表示をコルーチン対応。フレームをまたがって起動した後、待つ
		private IEnumerator StartQuitConfirmCoroutine()
		{
			// With waitFrame set to 1, the loop yields once, and the popup opens on the following
			// frame.
			while ( waitFrame > 0 )
			{
				--waitFrame;
				yield return null;
			}

			TextTable commonTextTable = ResourceManager.CommonTextTable;
			string windowTitle = commonTextTable.GetText( "Title_GameExit" );
			UI.PopUpInfo info = new UI.PopUpInfo( UI.EPopUpLayout.Button2, windowTitle );
			EngineSingleton<UIManager>.Instance.ShowPopUpWindowForTutorial( info, false );
			// Moving to Wait lets ExecOpenQuitConfirmWindow start polling for the answer.
			quitConfirmState = QuitConrimState.Wait;
		}

		/*
		* @brief 降参ダイアログの表示を開始する。
		*  ボタン入力直後にOpenWindowを呼んでしまうとWindowがすぐ閉じてしまうため、Open命令のタイミングをずらす。	
		*/
		private void StartQuitConfirmWindow()
		{
			// Stopping any running copy first means a repeated Escape restarts the delay instead
			// of opening two popups. Both calls use the string name, so StopCoroutine can find
			// coroutines started this way.
			StopCoroutine( "StartQuitConfirmCoroutine" );
			quitConfirmState = QuitConrimState.Start;
			waitFrame = 1;//1frame待つ。	
			StartCoroutine( "StartQuitConfirmCoroutine" );
		}

		/*
		* @brief 降参ダイアログが作動中かを返す。
		*/
		private bool IsOpenQuitConfirmWindow()
		{
			return ( quitConfirmState != QuitConrimState.None );
		}

		/*
		* @brief 降参ダイアログの作動管理
		*/
		private void ExecOpenQuitConfirmWindow()
		{
			// In the Start state, nothing is done until the coroutine has shown the popup.
			if ( quitConfirmState != QuitConrimState.Wait )
			{
				return;
			}

			if ( EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow( UI.PopUpWindowType.Tutorial ) )
			{
				return;
			}

			// Any answer other than Yes just closes the dialog. Yes quits the client.
			bool isYes = ( EngineSingleton<UIManager>.Instance.GetPopUpWindowButtonID( UI.PopUpWindowType.Tutorial ) == UI.EButtonID.Common_Window_Yes );
			if ( isYes )
			{
				MachikoroClient.Quit();
			}

			StopCoroutine( "StartQuitConfirmCoroutine" );
			// Resetting to None lets Update resume the scene on the next frame.
			quitConfirmState = QuitConrimState.None;
		}

		public void DeleteScene()
		{
			// Uninit runs before the reference is dropped. CurrentId is reset even when no scene
			// exists.
			if ( CurrentScene != null )
			{
				CurrentScene.Uninit();
				CurrentScene = null;
			}
			CurrentId = TutorialId.None;
		}
	}
}
