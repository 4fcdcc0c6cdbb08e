/*
 * Guides the player into one of three tutorial quests, choosing the starting point in Init from
 * TutorialManager's current progress and then advancing a State machine one step per Tick. Quest 1
 * either starts directly when already in the battle menu, or first plays an intro talk, optionally
 * opens the review prompt, points at the battle button and waits for the battle menu. Quest 2
 * plays its own talk, and quest 3 goes straight to the OK marker. Every path then points at the OK
 * button until the quest info panel is visible, points at the battle start button, and ends once
 * the current scene is no longer a BattleMenuScene. The talk window and the navigation markers are
 * shared across all handlers.
 */
using UnityEngine;

namespace Machikoro
{
	/// <summary>
	/// 町クエストへ誘導するチュートリアル
	/// </summary>
	public class TutorialGetTownQuestConnect : TutorialBase
	{
		/// <summary>
		/// ステート
		/// </summary>
		private enum State
		{
			None,
			StartQuestInfo,						// クエストインフォスタートクエスト開始
			WaitReview,							// レビュー
			WaitChangeScene,					// シーンチェンジ待ち
			WaitStartQuest,						// クエスト開始待ち
			StartInfo_1,						// クエスト1の説明開始
			WaitStart_1,						// クエスト1開始
			WaitQuestStart_1,					// クエスト1クエスト開始
			StartInfo_2,						// クエスト2の説明開始
			WaitStart_2,						// クエスト2開始
			WaitQuestStart_2,					// クエスト2クエスト開始
			StartInfo_3,						// クエスト3の説明開始
			WaitStart_3,						// クエスト3開始
			WaitQuestStart_3,					// クエスト3クエスト開始
			End,								// 終了
		}
		
		/// <summary>
		/// 処理の進捗
		/// </summary>
		private State state;
		
		/// <summary>
		/// チュートリアルメッセージウィンドウ
		/// </summary>
		private UI.TalkMessageWindowRoot tutorialMsg;
		
		
		/// <summary>
		/// ナビゲーションをクリアする
		/// </summary>
		private void ClearNaviagtion()
		{
			// Hides navigation using EButtonID.None; callers use it on loading frames and before
			// showing the battle start marker.
			UI.ButtonBase.ShowNavigationForButton( false, UI.EButtonID.None, UI.ButtonBase.ENavigationType.Bottom, true, true );
		}
		
		/// <summary>
		/// 初期化
		/// </summary>
		protected override bool Init()
		{
			tutorialMsg = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi().TalkMessageWindowRoot;
			if ( tutorialMsg != null )
			{
				// Puts the window in talk mode with the configured avatar and name before any talk
				// is played.
				tutorialMsg.SetInfoToTalkMode( MachikoroClient.GameConfig.MachikoAvatarId, MachikoroClient.MachikoName );
				tutorialMsg.ClearText();
			}
			// Progress values other than the three cases below leave state at None, which Tick has
			// no case for, so Tick keeps returning true without advancing.
			state = State.None;
			switch ( EngineSingleton<TutorialManager>.Instance.CurrentProgress )
			{
			case TutorialProgress.GachaResultAndQuest1_1:
				{
					StartTutorialQuest1();
				}
				break;
			case TutorialProgress.Quest1_2:
				{
					StartTutorialQuest2();
				}
				break;
			case TutorialProgress.Quest1_3:
				{
					StartTutorialQuest3();
				}
				break;
			}
			return true;
		}
		
		/// <summary>
		/// 処理の更新
		/// </summary>
		protected override bool Tick()
		{
			UpdatePreventableButtonBG( true );
			switch( state )
			{
			case State.WaitReview: { ExecWaitReview(); } break;
			case State.StartQuestInfo: { ExecStartQuestInfo(); } break;
			case State.WaitChangeScene: { ExecWaitChangeScene(); } break;
			case State.WaitStartQuest: { ExecWaitStartQuest(); } break;

			case State.StartInfo_1: { ExecStartInfo1(); } break;
			case State.WaitStart_1: { ExecWaitStart1(); } break;
			case State.WaitQuestStart_1: { ExecWaitQuestStart1(); } break;
				
			case State.StartInfo_2: { ExecStartInfo2(); } break;
			case State.WaitStart_2: { ExecWaitStart2(); } break;
			case State.WaitQuestStart_2: { ExecWaitQuestStart2(); } break;

			case State.StartInfo_3: { ExecStartInfo3(); } break;
			case State.WaitStart_3: { ExecWaitStart3(); } break;
			case State.WaitQuestStart_3: { ExecWaitQuestStart3(); } break;

			case State.End: { return false; }			
			}

			return true;
		}
		
		/// <summary>
		/// 終了処理
		/// </summary>
		protected override bool End()
		{
			// End hides the talk window; Uninit repeats that and also hides the button background,
			// so both are covered if teardown comes before End.
			if ( tutorialMsg != null )
			{
				tutorialMsg.HideMenu();
			}			

			return true;
		}
		
		/// <summary>
		/// 解放処理
		/// </summary>
		public override void Uninit()
		{
			base.Uninit();

			HidePreventableButtonBG();
			if ( tutorialMsg != null )
			{
				tutorialMsg.HideMenu();
			}
		}
		
	

		/// <summary>
		/// クエスト１用のチュートリアル開始
		/// </summary>
		private void StartTutorialQuest1()
		{
			// When the current scene is already a BattleMenuScene, the intro talk, review prompt
			// and battle-button steps are skipped and the quest 1 talk starts at once.
			BattleMenuScene spawnEntrySelectHandler = Engine.SceneBase as BattleMenuScene;
			//	バトルメニュだと処理しちゃう
			if ( spawnEntrySelectHandler != null )
			{				
				if ( tutorialMsg != null )
				{
					tutorialMsg.ResetAssigmentText();
					tutorialMsg.SetAssigmentText( MachikoroClient.ViewModel.PlayerInfo.Name, 0 );
					tutorialMsg.ShowMenu();
					tutorialMsg.StartPlayTalkData( "ConnectTutorialGetTown1_1", false, false, false );
				}
				state = State.StartInfo_1;
			}
			else
			{
				StartStartQuestInfo();								
			}

		}
		
		// レビューのポイントのindexを取得
		private int GetCurrentViewReviewPoint()
		{
			// Returns 0 when the player has not reviewed and review point 0 is not yet done,
			// otherwise -1; ExecStartQuestInfo treats 0 or more as a reason to show the review
			// prompt.
			var reviewModel = MachikoroClient.ViewModel.LocalReviewModel;
			// レビュー条件を満たしていて、レビュー前のフラグが立っている場合はレビュー
			if( reviewModel.HasNotReviewed && reviewModel.ReviewPointDoneList[0] == false )
			{
				return 0;
			}
			return -1;
		}

		/// <summary>
		/// レビュー開始
		/// </summary>
		private void StartViewReviewPoint()
		{
			// State is set before the scene is created, so the next Tick waits in ExecWaitReview
			// for the prompt to close.
			state = State.WaitReview;

			var viewModel = EngineSingleton<UiSceneManager>.Instance.GetViewModel<UiScene.InductionToReviewViewModel>( (int)UiSceneId.InductionToReview );
			// Passes a one-element array holding the point index, which is 0 here because the
			// caller has just checked it is not negative.
			viewModel.Setup( new[]{GetCurrentViewReviewPoint()} );
			EngineSingleton<UiSceneManager>.Instance.CreateScene( (int)UiSceneId.InductionToReview, EngineSingleton<UiSceneManager>.Instance.TopSceneId, false );
		}
		
		/// <summary>
		/// クエストインフォスタート
		/// </summary>
		private void StartStartQuestInfo()
		{
			if ( tutorialMsg != null )
			{
				tutorialMsg.ResetAssigmentText();
				tutorialMsg.ShowMenu();
				tutorialMsg.StartPlayTalkData( "ConnectTutorialGetTownStart", false, false, false );
			}	
			state = State.StartQuestInfo;
		}
		
		/// <summary>
		/// クエストインフォスタート
		/// </summary>
		private void ExecStartQuestInfo()
		{
			if ( tutorialMsg != null )
			{
				if ( tutorialMsg.IsPlaying() )
				{//	表示中です
					return;
				}				
				tutorialMsg.HideMenu();
			}
			
			// The review prompt is inserted only after the intro talk has ended; without it the
			// flow goes straight to pointing at the battle button.
			if( GetCurrentViewReviewPoint() >= 0 )
			{
				StartViewReviewPoint();
				return;
			}
			
			UI.ButtonBase.ShowNavigationForButton( true, UI.EButtonID.Machi_Battle, UI.ButtonBase.ENavigationType.Top, true, true );
			state = State.WaitChangeScene;
		}


		/// <summary>
		/// レビュー待ち
		/// </summary>
		private void ExecWaitReview()
		{
			// Waits while the review scene is still on the scene stack, then shows the same
			// battle-button marker as the path without review.
			if ( EngineSingleton<UiSceneManager>.Instance.IsSceneStacked( (int)UiSceneId.InductionToReview ) )
			{//	まだ開いている
				return;
			}

			UI.ButtonBase.ShowNavigationForButton( true, UI.EButtonID.Machi_Battle, UI.ButtonBase.ENavigationType.Top, true, true );
			state = State.WaitChangeScene;
		}		
		
		/// <summary>
		/// シーンチェンジ待ち
		/// </summary>
		private void ExecWaitChangeScene()
		{			
			// Navigation is cleared on every loading frame, but this check does not block
			// advancing; only SceneBase becoming a BattleMenuScene does.
			if ( !EngineSingleton<TransitionManager>.Instance.IsReady )
			{//	読み込み中
				ClearNaviagtion();
			}
			BattleMenuScene spawnEntrySelectHandler = Engine.SceneBase as BattleMenuScene;
			if ( spawnEntrySelectHandler == null )
			{//	まだバトルメニューではない
				return;
			}
			state = State.WaitStartQuest;
		}
		
		/// <summary>
		/// クエスト開始待ち
		/// </summary>
		private void ExecWaitStartQuest()
		{
			UI.BattleMenuUi battleMenuUI = EngineSingleton<UIManager>.Instance.GetBattleMenuUi();
			// Returns until the battle menu UI and its single quest select both exist, so this
			// state may idle for several frames after the scene change.
			if ( battleMenuUI == null || battleMenuUI.SingleQuestSelect == null )
			{
				return;
			}
			// Scrolling is disabled on each frame in which the UI exists, even before the list
			// becomes visible.
			battleMenuUI.SingleQuestSelect.SetEnableScroll( false );

			if ( !battleMenuUI.SingleQuestSelect.IsVisible() )
			{//	まだ
				return; 
			}
			
			if ( tutorialMsg != null )
			{
				tutorialMsg.ResetAssigmentText();
				tutorialMsg.SetAssigmentText( MachikoroClient.ViewModel.PlayerInfo.Name, 0 );
				tutorialMsg.ShowMenu();
				tutorialMsg.StartPlayTalkData( "ConnectTutorialGetTown1_1", false, false, false );
			}						
			// Same talk and next state as the direct start in StartTutorialQuest1.
			state = State.StartInfo_1;
		}
		
		/// <summary>
		/// クエスト開始１説明開始
		/// </summary>
		private void ExecStartInfo1()
		{
			// After the talk, shows the OK marker and disables scrolling on QuestSelect, whereas
			// the quest 2 and 3 steps use SingleQuestSelect.
			if ( tutorialMsg != null )
			{
				if ( tutorialMsg.IsPlaying() )
				{//	表示中です
					return;
				}				
				tutorialMsg.HideMenu();
			}
			
			UI.BattleMenuUi battleMenuUI = EngineSingleton<UIManager>.Instance.GetBattleMenuUi();
			UI.ButtonBase.ShowNavigationForButton( true, UI.EButtonID.Common_Window_Ok, UI.ButtonBase.ENavigationType.Top, true, true );
			battleMenuUI.QuestSelect.SetScrollEnabled( false );
			state = State.WaitStart_1;
		}
		
		/// <summary>
		/// クエスト開始１待ち
		/// </summary>
		private void ExecWaitStart1()
		{
			UI.BattleMenuUi battleMenuUI = EngineSingleton<UIManager>.Instance.GetBattleMenuUi();
			// Waits until the quest info panel is showing, then swaps the OK marker for one on the
			// battle start button.
			if ( !battleMenuUI.QuestInfo.IsVisible() )
			{//	まだ
				return; 
			}
			
			ClearNaviagtion();			
			UI.ButtonBase.ShowNavigationForButton( true, UI.EButtonID.BattleMenuBattleStart, UI.ButtonBase.ENavigationType.Left, true, true );						
			state = State.WaitQuestStart_1;
		}
		
		/// <summary>
		/// クエスト開始１クエスト開始待ち
		/// </summary>
		private void ExecWaitQuestStart1()
		{
			// Unlike ExecWaitChangeScene, this waits for the scene to stop being a
			// BattleMenuScene, and leaving the battle menu ends the tutorial.
			if ( !EngineSingleton<TransitionManager>.Instance.IsReady )
			{//	読み込み中
				ClearNaviagtion();
			}
			BattleMenuScene battleMenuScene = Engine.SceneBase as BattleMenuScene;
			if ( battleMenuScene != null )
			{//	まだバトルメニュー
				return;
			}
			state = State.End;
		}
		

		/// <summary>
		/// クエスト２用のチュートリアル開始
		/// </summary>
		private void StartTutorialQuest2()
		{
			if ( tutorialMsg != null )
			{
				tutorialMsg.ResetAssigmentText();
				tutorialMsg.ShowMenu();
				// Quest 2 plays its own talk, then follows the same OK, quest info and battle
				// start steps as quest 1.
				tutorialMsg.StartPlayTalkData( "ConnectTutorialGetTown2_1", false, false, false );
			}	
			state = State.StartInfo_2;
		}
		
		/// <summary>
		/// クエスト開始２説明開始
		/// </summary>
		private void ExecStartInfo2()
		{
			if ( tutorialMsg != null )
			{
				if ( tutorialMsg.IsPlaying() )
				{//	表示中です
					return;
				}				
				tutorialMsg.HideMenu();
			}
			
			UI.BattleMenuUi battleMenuUI = EngineSingleton<UIManager>.Instance.GetBattleMenuUi();
			UI.ButtonBase.ShowNavigationForButton( true, UI.EButtonID.Common_Window_Ok, UI.ButtonBase.ENavigationType.Top, true, true );
			battleMenuUI.SingleQuestSelect.SetEnableScroll( false );
			state = State.WaitStart_2;
		}
		
		/// <summary>
		/// クエスト開始２待ち
		/// </summary>
		private void ExecWaitStart2()
		{
			UI.BattleMenuUi battleMenuUI = EngineSingleton<UIManager>.Instance.GetBattleMenuUi();
			if ( !battleMenuUI.QuestInfo.IsVisible() )
			{//	まだ
				return; 
			}
			
			ClearNaviagtion();			
			UI.ButtonBase.ShowNavigationForButton( true, UI.EButtonID.BattleMenuBattleStart, UI.ButtonBase.ENavigationType.Left, true, true );						
			state = State.WaitQuestStart_2;
		}
		
		/// <summary>
		/// クエスト開始２クエスト開始待ち
		/// </summary>
		private void ExecWaitQuestStart2()
		{
			if ( !EngineSingleton<TransitionManager>.Instance.IsReady )
			{//	読み込み中
				ClearNaviagtion();
			}
			BattleMenuScene battleMenuScene = Engine.SceneBase as BattleMenuScene;
			if ( battleMenuScene != null )
			{//	まだバトルメニュー
				return;
			}
			state = State.End;
		}

		/// <summary>
		/// クエスト３用のチュートリアル開始
		/// </summary>
		private void StartTutorialQuest3()
		{
			// Quest 3 has no talk and enters WaitStart_3 straight from Init; the battle menu UI is
			// used without a null check, so it must exist when Init runs.
			UI.BattleMenuUi battleMenuUI = EngineSingleton<UIManager>.Instance.GetBattleMenuUi();
			UI.ButtonBase.ShowNavigationForButton( true, UI.EButtonID.Common_Window_Ok, UI.ButtonBase.ENavigationType.Top, true, true );
			battleMenuUI.SingleQuestSelect.SetEnableScroll( false );
			state = State.WaitStart_3;
		}
		
		/// <summary>
		/// クエスト開始３説明開始
		/// </summary>
		private void ExecStartInfo3()
		{
			if ( tutorialMsg != null )
			{
				if ( tutorialMsg.IsPlaying() )
				{//	表示中です
					return;
				}				
				tutorialMsg.HideMenu();
			}
			UI.BattleMenuUi battleMenuUI = EngineSingleton<UIManager>.Instance.GetBattleMenuUi();
			UI.ButtonBase.ShowNavigationForButton( true, UI.EButtonID.Common_Window_Ok, UI.ButtonBase.ENavigationType.Top, true, true );
			battleMenuUI.SingleQuestSelect.SetEnableScroll( false );
			state = State.WaitStart_3;
		}
		
		/// <summary>
		/// クエスト開始３待ち
		/// </summary>
		private void ExecWaitStart3()
		{
			// Same visibility wait and marker swap as the quest 1 and quest 2 steps.
			UI.BattleMenuUi battleMenuUI = EngineSingleton<UIManager>.Instance.GetBattleMenuUi();
			if ( !battleMenuUI.QuestInfo.IsVisible() )
			{//	まだ
				return; 
			}
			
			ClearNaviagtion();			
			UI.ButtonBase.ShowNavigationForButton( true, UI.EButtonID.BattleMenuBattleStart, UI.ButtonBase.ENavigationType.Left, true, true );						
			state = State.WaitQuestStart_3;
		}
		
		/// <summary>
		/// クエスト開始３クエスト開始待ち
		/// </summary>
		private void ExecWaitQuestStart3()
		{
			if ( !EngineSingleton<TransitionManager>.Instance.IsReady )
			{//	読み込み中
				ClearNaviagtion();
			}
			BattleMenuScene battleMenuScene = Engine.SceneBase as BattleMenuScene;
			if ( battleMenuScene != null )
			{//	まだバトルメニュー
				return;
			}
			state = State.End;
		}
	}
}
