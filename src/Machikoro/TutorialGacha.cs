/*
 * Walks the player through a first gacha pull as a frame-driven state machine. Init starts the
 * opening talk, and each Tick runs the handler for the current State, which returns early until
 * its condition holds and then sets the next state. The flow grants diamonds with a popup and
 * fly-in effect, then waits for the popup to close and a second talk to finish. It then points at
 * the gacha button, waits for the shop scene to finish opening, points at the single-gacha button,
 * and ends once the active Unity scene is named Gacha. The talk window field is shared by Init,
 * the handlers, End and Uninit, and each use is null-checked.
 */
using UnityEngine;

namespace Machikoro
{
	/// <summary>
	/// ガチャチュートリアル
	/// </summary>
	public class TutorialGacha : TutorialBase
	{
		/// <summary>
		/// ステート
		/// </summary>
		private enum State
		{
			Start,					// スタート
			PresentDiamond,			// ダイヤモンド下限
			StartShop,				// お店開始
			ChangedUiScene,			// シーンが切り替わった
			InShop,					// ショップに入る
			GachaDiamondStartWait,	// ガチャに入って待機
			WaitGahcaDiamond,		// ガチャの開始を待つ
			End,					// 終了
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
		/// Diamond amount read from the game config in ExecStart; it sets the popup text, the
		/// number passed to the fly-in effect and the size of the displayed balance change.
		/// </summary>
		private int giveDiamonds;
		private float waitTimer;

		
		/// <summary>
		/// 初期化
		/// </summary>
		protected override bool Init()
		{
			// The talk window comes from the global menu UI; if it is null the tutorial still runs
			// through every state, only without talk.
			tutorialMsg = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi().TalkMessageWindowRoot;
			if (tutorialMsg != null)
			{
				tutorialMsg.ResetAssigmentText();
				tutorialMsg.SetAssigmentText( MachikoroClient.ViewModel.PlayerInfo.Name, 0 );
				tutorialMsg.ShowMenu();
				tutorialMsg.StartPlayTalkData( "ConnectTutorial4-1", false, false, false );
			}
			state = State.Start;
			return true;
		}
		
		/// <summary>
		/// 処理の更新
		/// </summary>
		protected override bool Tick()
		{
			// Called on every frame before the state switch, whatever the state.
			UpdatePreventableButtonBG( true );
			switch( state )
			{
			case State.Start: { ExecStart(); } break;
			case State.PresentDiamond: { ExecPresentDiamond(); } break;
			case State.StartShop: { ExecStartShop(); } break;
			case State.ChangedUiScene: { ExecChangedUiScene(); } break;
			case State.InShop: { ExecInShop(); } break;
			case State.GachaDiamondStartWait: { ExecGachaDiamondStartWait(); } break;
			case State.WaitGahcaDiamond: { ExecWaitGachaDiamond(); } break;
			// Only End makes Tick return false; every other state, including one that is still
			// waiting, returns true.
			case State.End: { return false; }			
			}

			return true;
		}
		
		/// <summary>
		/// 終了処理
		/// </summary>
		protected override bool End()
		{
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

			// End hides the talk window, but Uninit hides it again together with the button
			// background, so both are covered when teardown happens before End.
			HidePreventableButtonBG();
			if ( tutorialMsg != null )
			{
				tutorialMsg.HideMenu();
			}	
		}
		
		/// <summary>
		/// 開始
		/// </summary>
		private void ExecStart()
		{
			if ( tutorialMsg != null )
			{
				// Stays in Start while the opening talk is still playing, so the grant happens
				// only after it has finished.
				if ( tutorialMsg.IsPlaying() )
				{//	表示中です
					return;
				}
				tutorialMsg.HideMenu();
			}			
			AudioManager.PlaySystemSound( (int)Sound.SeId.SE_04, 1f, false );			
			var diamonds = MachikoroClient.ViewModel.PlayerInfo.Diamond;
			giveDiamonds = ResourceManager.GameDatabase.GameConfig.TutorialGachaDiamondPrice;
			// Example: a config price of 50 against a balance of 20 sets the local balance to 50
			// so the pull can go ahead; with a balance of 80 nothing is changed.
			if ( giveDiamonds > diamonds  )	//	ガチャを回す為にダイヤモンドが不足
			{	//	ゲームを継続させる為に、一時的に回させます
				MachikoroClient.ViewModel.PlayerInfo.SetLocalDiamond( giveDiamonds );
			}
			var text = ResourceManager.CommonTextTable.GetFormatText( "ShopMilionBuyResult", giveDiamonds );
			var info = new UI.PopUpInfo( UI.EPopUpLayout.Button1, text );
			EngineSingleton<UIManager>.Instance.ShowPopUpWindow( info, false, false );
			var playerStatus = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi().PlayerStatus;
			// The effect flies from (0, -150, 0) to the diamond icon, and velocity is the plain
			// difference, e.g. an icon at (200, 300, 0) gives (200, 450, 0).
			var startPosition = new Vector3(0.0f, -150, 0.0f);	// エフェクトの開始位置
			var lastPosition = playerStatus.Diamond.DiamondIcon.transform.position;
			var velocity = lastPosition - startPosition;     // 初速度（x軸方向とy軸方向）
			var interval = 0.250f;
			var medalEffect =  EngineSingleton<UIManager>.Instance.GetGlobalMenuUi().DiamondGetEffect;
			medalEffect.gameObject.SetActive(true);
			medalEffect.Play( giveDiamonds, interval, startPosition, lastPosition, velocity, true, 0 );
			// Three effect intervals, 0.75 seconds with the 0.25 interval above.
			waitTimer = interval * 3;
	
			// Animates the shown count from the balance read before any top-up to that balance
			// plus the granted amount.
			playerStatus.SetDiamondValue( diamonds, diamonds + giveDiamonds, 0.5f, 0.6f );
			state = State.PresentDiamond;
		}
		
		/// <summary>
		/// ダイヤプレゼント
		/// </summary>
		private void ExecPresentDiamond()
		{
			// Waits for the player to close the grant popup before the analytics call and the
			// second talk run.
			if ( EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow( UI.PopUpWindowType.Normal ) )
			{	//	獲得ウィンドウが表示中
				return;
			}
			
			// [Analytics]ガチャ用のダイヤをプレゼント
			AnalysisManager.Diamond50();
			
			if ( tutorialMsg != null )
			{
				tutorialMsg.ResetAssigmentText();
				tutorialMsg.ShowMenu();
				tutorialMsg.StartPlayTalkData( "ConnectTutorial4-2", false, false, false );
			}			
			state = State.StartShop;
		}
		
		/// <summary>
		/// お店開始
		/// </summary>
		private void ExecStartShop()
		{
			if ( tutorialMsg != null )
			{
				if ( tutorialMsg.IsPlaying() )
				{//	表示中です
					return;
				}				
				tutorialMsg.HideMenu();
			}
			// Points at the gacha button only after the second talk has ended; ExecChangedUiScene
			// removes this marker.
			UI.ButtonBase.ShowNavigationForButton( true, UI.EButtonID.Machi_Gacha, UI.ButtonBase.ENavigationType.Top, true, true );
			state = State.ChangedUiScene;
		}
		
		/// <summary>
		/// ボタンを押した等でUIシーンが切り替わるまで待つ
		/// </summary>
		private void ExecChangedUiScene()
		{
			// Any top scene other than the global menu counts as a change, so the marker is
			// cleared on the first frame after leaving it.
			if ( EngineSingleton<UiSceneManager>.Instance.TopSceneId == (int)UiSceneId.GlobalMenu )
			{	//	まだグローバルのまま
				return;
			}						
			UI.ButtonBase.ShowNavigationForButton( false, UI.EButtonID.Machi_Gacha, UI.ButtonBase.ENavigationType.Top, true, true );
			state = State.InShop;
		}

		/// <summary>
		/// ショップに入った
		/// </summary>
		private void ExecInShop()
		{
			// If the top scene is anything other than the shop menu, this state keeps waiting with
			// no timeout.
			if ( EngineSingleton<UiSceneManager>.Instance.TopSceneId == (int)UiSceneId.ShopMenu )
			{	//	ショップ
				UiScene.ShopMenuGahcaViewModel viewModel = UiSceneView.GetViewModel<UiScene.ShopMenuGahcaViewModel>( (int)UiSceneId.ShopMenu );
				// The single-gacha marker appears only after the shop view model reports it has
				// finished opening.
				if ( !viewModel.IsOpened )
				{	//	まだ開き終わってない
					return; 
				}				
				UI.ButtonBase.ShowNavigationForButton( false, UI.EButtonID.Machi_Gacha, UI.ButtonBase.ENavigationType.Top, true, true );				
				UI.ButtonBase.ShowNavigationForButton( true, UI.EButtonID.Shop_Single_Gacha, UI.ButtonBase.ENavigationType.Right, true, true );
				state = State.GachaDiamondStartWait;
			}
		}
		
		/// <summary>
		/// ガチャの開始を待つ
		/// </summary>
		private void ExecGachaDiamondStartWait()
		{
			// Advances on the first frame the transition manager is not ready, that is once a
			// transition has begun.
			if ( EngineSingleton<TransitionManager>.Instance.IsReady )
			{	//	まだ何もやってない
				return;
			}
			UI.ButtonBase.ShowNavigationForButton( false, UI.EButtonID.Shop_Single_Gacha, UI.ButtonBase.ENavigationType.Top, true, true );
			state = State.WaitGahcaDiamond;
		}
		
		/// <summary>
		/// ガチャの開始を待つ
		/// </summary>
		private void ExecWaitGachaDiamond()
		{			
			// Checks the active Unity scene name rather than the UI scene stack used by the
			// earlier states.
			var sceneName =  UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
			if ( sceneName != "Gacha" )
			{	//	まだ何もやってない
				return;
			}
			// Reaching End makes the next Tick return false.
			state = State.End;
		}
		
	}
}
