/*
 * Runs the combiner tutorial as a state machine whose entry point Init chooses. On the Home scene,
 * progress Combiner1 starts the home talk and PostCombiner1 jumps to the completion talk; any
 * other scene starts the post-battle talk and waits for Home. The main path alternates talks and
 * highlights through these steps: open the card tab, enter the combiner, set a flower shop as base
 * and a vacant lot or deep-blue condo as material, press combine, then press back. It then posts
 * PostCombiner1Done, resending until it succeeds, and moves to BattleMenu. selectCard carries the
 * marked card between steps, and a missing card jumps to waiting for the combiner to close.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UI;

namespace Machikoro
{
	/// <summary>
	/// チュートリアルで使う処理
	/// </summary>
	public class TutorialFirstCombiner : TutorialBase
	{
		/// <summary>
		/// 状態
		/// </summary>
		private enum State
		{
			BattleResultEnd = 0,

			WaitHomeTown,
			Start,
			WaitOpenTab,
			WaitInCombiner,
			StartCombiner,
			SelectBase_Button,
			SelectMaterial,
			SelectMaterial_Button,
			SelectCombine,
			SelectCombine_Button,
			CombineComplete,
			CombineComplete_Button,
			PostApi,
			WaitApi,
			WaitChangeLevel,
			End,
		}

		private const int	SceneIdCombiner			= 16;			//コンバイン画面のシーンID

		private TalkMessageWindowRoot tutorialMsg = null;				//会話ウィンドウ
		/// <summary>
		/// Holds the base card from ExecStartCombiner, is then cleared and reassigned to the
		/// material card in ExecSelectMaterial, and is compared by UniqueId against the combiner
		/// slots.
		/// </summary>
		private CardViewModel selectCard = null;						//コンバイン用のカード
		/// <summary>
		/// Top UI scene id recorded when the completion API is sent. ExecWaitApi waits until the
		/// top scene matches it again.
		/// </summary>
		private int			currentTopUISceneId		= 0;				//API処理送信時のシーンID
		/// <summary>
		/// Init normally overwrites this. If the Home progress matches neither case, it stays Start
		/// and the flow begins at the card-tab highlight once no talk is playing.
		/// </summary>
		private State		state			= State.Start;				//状態

		/// <summary>
		/// ナビゲーションを解除する。
		/// </summary>
		private void ClearNaviagtion()
		{
			// Used between steps to remove the current highlight before the next one is shown or a
			// wait begins.
			ButtonBase.ShowNavigationForButton( false, EButtonID.None, ButtonBase.ENavigationType.Bottom, true, true );
		}

		/**
		 * @brief
		 * セリフ表示をスキップ可能かを判定する。
		 * @return True: スキップ可能, False: スキップ不可能
		 */
		public bool CanProceed()
		{
			// True once the current talk has finished. Each Exec step that follows a talk checks
			// this before hiding the window and moving on.
			return !tutorialMsg.IsPlaying();
		}

		/**
		 * @brief
		 * セリフを非表示にする。
		 */
		public void HideWindow()
		{
			tutorialMsg.HideMenu();
		}

		protected override bool Init()
		{
			tutorialMsg = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi().TalkMessageWindowRoot;

			string name = SceneManager.GetActiveScene().name;
			// An active Unity scene named Home selects the entry by saved progress, and any other
			// scene is treated as returning from a battle result.
			if( name == "Home" )
			{
				// ホームはコンバイン
				switch( EngineSingleton<TutorialManager>.Instance.CurrentProgress )
				{
				case TutorialProgress.Combiner1:
					StartHome();
					break;
				case TutorialProgress.PostCombiner1:
					StartCompleteCombiner();
					break;
				default:
					break;
				}
			}
			else
			{
				// バトルリザルト終了後に対応
				StartBattleResultEnd();
			}

			return true;
		}

		protected override bool Tick()
		{
			// 状態遷移中である場合
			if( state != State.End && state != State.WaitChangeLevel )
			{
				// バトルリザルト後の会話とホーム遷移待ちの間は有効にしない
				UpdatePreventableButtonBG( state != State.BattleResultEnd && state != State.WaitHomeTown );
			}

			// Before this switch, the blocking background is not updated in End or
			// WaitChangeLevel, and it is updated with false during BattleResultEnd and
			// WaitHomeTown. Each Exec then either returns to wait or sets the next state.
			switch( state )
			{
			case State.BattleResultEnd:
				ExecBattleResultEnd();
				break;

			case State.WaitHomeTown:
				ExecWaitHomeTown();
				break;

			case State.Start:
				ExecStart();
				break;
			case State.WaitOpenTab:
				ExecWaitOpenTab();
				break;
			case State.WaitInCombiner:
				ExecWaitInCombiner();
				break;
			case State.StartCombiner:
				ExecStartCombiner();
				break;
			case State.SelectBase_Button:
				ExecSelectBase_Button();
				break;
			case State.SelectMaterial:
				ExecSelectMaterial();
				break;
			case State.SelectMaterial_Button:
				ExecSelectMaterial_Button();
				break;
			case State.SelectCombine:
				ExecSelectCombine();
				break;
			case State.SelectCombine_Button:
				ExecSelectCombine_Button();
				break;
			case State.CombineComplete:
				ExecCombineComplete();
				break;
			case State.CombineComplete_Button:
				ExecCombineComplete_Button();
				break;
			case State.PostApi:
				ExecPostApi();
				break;
			case State.WaitApi:
				ExecWaitApi();
				break;
			case State.WaitChangeLevel:
				ExecWaitChangeLevel();
				break;

			case State.End:
				return false;
			default:
				break;
			}

			return true;
		}

		protected override bool End()
		{
			// End and Uninit both hide the talk window, and Uninit also removes the blocking
			// background.
			HideWindow();
			return true;
		}

		public override void Uninit()
		{
			base.Uninit();
			HidePreventableButtonBG();
			HideWindow();
		}

		/// <summary>
		/// バトルリザルト終了後時の会話開始
		/// </summary>
		private void StartBattleResultEnd()
		{
			// 会話ウィンドウ
			if( tutorialMsg != null )
			{
				// プレイヤー名
				string name = MachikoroClient.ViewModel.PlayerInfo.Name;
				tutorialMsg.ResetAssigmentText();
				tutorialMsg.ShowMenu();
				tutorialMsg.SetAssigmentText( name );
				// The player name is set after the text reset and before the talk starts playing.
				tutorialMsg.StartPlayTalkData( "CombinerTutorial1-1", false, false, false );
			}

			state = State.BattleResultEnd;
		}

		/// <summary>
		/// ホーム時の会話開始
		/// </summary>
		private void StartHome()
		{
			// 会話ウィンドウ
			if( tutorialMsg != null )
			{
				tutorialMsg.ResetAssigmentText();
				tutorialMsg.ShowMenu();
				tutorialMsg.StartPlayTalkData( "CombinerTutorial1-2", false, false, false );
			}

			state = State.Start;
		}

		/// <summary>
		/// コンバイン完了時の会話開始
		/// </summary>
		private void StartCompleteCombiner()
		{
			// 会話ウィンドウ
			if( tutorialMsg != null )
			{
				tutorialMsg.ResetAssigmentText();
				tutorialMsg.ShowMenu();
				tutorialMsg.StartPlayTalkData( "CombinerTutorial1-6", false, false, false );
			}

			// Jumping straight to CombineComplete skips card selection, leaving only the
			// back-button step and the API post.
			state = State.CombineComplete;
		}

		/// <summary>
		/// バトルリザルト終了後制御
		/// </summary>
		private void ExecBattleResultEnd()
		{
			if( !CanProceed() )
			{
				return;						//セリフを表示中の場合はスキップ。
			}

			HideWindow();

			// The blocking background stays inactive until the Home scene is reached.
			state = State.WaitHomeTown;
		}

		/// <summary>
		/// ホーム遷移待ち
		/// </summary>
		private void ExecWaitHomeTown()
		{
			// ホーム判定
			HomeScene homeScene = Engine.SceneBase as HomeScene;
			// Engine.SceneBase must be a HomeScene; any other scene keeps this state waiting.
			if( homeScene == null )
			{
				return;
			}

			// 遷移中も待ち
			if( Engine.TransitionManager.IsReady == false )
			{
				// Also waits while a transition is still running, so the home talk does not start
				// mid-transition.
				return;
			}

			// ホームへ遷移完了
			StartHome();
		}

		/// <summary>
		/// 開始時制御
		/// </summary>
		private void ExecStart()
		{
			if( !CanProceed() )
			{
				return;						//セリフを表示中の場合はスキップ。
			}

			HideWindow();

			//カードボタンをフォーカスしておく
			ButtonBase.ShowNavigationForButton( true, EButtonID.HomeTab_Card, ButtonBase.ENavigationType.Top, true, true );

			// From here on the blocking background is active, since the state is no longer
			// BattleResultEnd or WaitHomeTown.
			state = State.WaitOpenTab;
		}

		/// <summary>
		/// タブ変更待ち
		/// </summary>
		private void ExecWaitOpenTab()
		{
			HomeMenuUi homeMenuTabUi = EngineSingleton<UIManager>.Instance.GetHomeMenuUi();

			// カードサブメニュー
			if( homeMenuTabUi.FooterMenuRoot.CurrentSubMenuType != HomeMenuRoot.SubMenuType.Card )
			{
				return;					//指定のタブじゃないので待つ
			}

			ClearNaviagtion();

			//デッキボタンをフォーカスしておく
			ButtonBase button = homeMenuTabUi.FooterMenuRoot.GetSubMenu( HomeMenuRoot.SubMenuType.Card ).MenuList.GetButton( 0 ).GetComponentInChildren<ButtonBase>();
			ButtonBase.ShowNavigationForButton( true, button, ButtonBase.ENavigationType.Right, true, true );

			state = State.WaitInCombiner;
		}

		/// <summary>
		/// コンバイン画面で会話を送る。
		/// @note:
		/// コンバイン画面に出入りした際も処理をやり直して再表示させる
		/// </summary>
		private void ExecWaitInCombiner()
		{
			//コンバイン画面待ち
			if( EngineSingleton<UiSceneManager>.Instance.TopSceneId != SceneIdCombiner )
			{
				// Keeps the deck highlight up until the combiner scene is on top.
				return;
			}

			ClearNaviagtion();

			//会話ウィンドウ
			if( tutorialMsg != null )
			{
				// 会話ウィンドウ
				tutorialMsg.ResetAssigmentText();
				tutorialMsg.ShowMenu();
				tutorialMsg.StartPlayTalkData( "CombinerTutorial1-3", false, false, false );
			}

			state = State.StartCombiner;
		}

		/// <summary>
		/// コンバイン開始
		/// </summary>
		private void ExecStartCombiner()
		{
			if( !CanProceed() )
			{
				return;						//セリフを表示中の場合はスキップ。
			}

			HideWindow();

			// ライブラリ画面
			CardListRoot cardListWnd = EngineSingleton<UIManager>.Instance.GetCommonMenuUi().CardListWindow;

			// ベースには花屋を選択させる。
			MachikoroViewModel mvm = MachikoroClient.ViewModel;
			// Linear scan that stops at the first card whose Bid is the flower shop, so among
			// duplicates only the lowest index is marked.
			for( int i = 0; i < mvm.CardCount; ++i )
			{
				CardViewModel cvm = mvm.GetCardByIndex( i );
				if( cvm.Bid == "model_flower_shop" )
				{
					selectCard = cvm;
					break;
				}
			}

			// カードを保持してる場合
			if( selectCard != null )
			{
				// Marks the card in the list. ExecSelectBase_Button clears the mark once that
				// exact card sits in the base slot.
				cardListWnd.BuyList.ShowTutorialSelect( selectCard, true );
				state = State.SelectBase_Button;
			}
			// カードを保持してない場合はコンバインを飛ばす
			else
			{
				// Without a flower shop, the whole selection sequence is skipped and the flow
				// waits for the combiner scene to close.
				state = State.CombineComplete_Button;
			}
		}

		/// <summary>
		/// ベースに花屋がセットされるまで待つ
		/// </summary>
		private void ExecSelectBase_Button()
		{
			// コンバインスロット取得
			BuildingCombinerList buildingCombinerList = EngineSingleton<UIManager>.Instance.GetCombinerUI().CombinerList;
			// Both checks must pass: a base card is set, and its UniqueId equals selectCard's, so
			// placing a different flower shop copy keeps waiting.
			if( buildingCombinerList.CombineRoot.BaseCard == null )
			{
				return;
			}
			if( buildingCombinerList.CombineRoot.BaseCard.UniqueId != selectCard.UniqueId )
			{
				return;
			}

			// チュートリアル用カード強調表示解除
			CardListRoot cardListWnd = EngineSingleton<UIManager>.Instance.GetCommonMenuUi().CardListWindow;
			cardListWnd.BuyList.ShowTutorialSelect( selectCard, false );

			//会話ウィンドウ
			tutorialMsg.ResetAssigmentText();
			tutorialMsg.ShowMenu();
			tutorialMsg.StartPlayTalkData( "CombinerTutorial1-4", false, false, false );

			state = State.SelectMaterial;
		}

		/// <summary>
		/// 素材選択
		/// </summary>
		private void ExecSelectMaterial()
		{
			if( !CanProceed() )
			{
				return;						//セリフを表示中の場合はスキップ。
			}

			HideWindow();

			// ライブラリ画面
			CardListRoot cardListWnd = EngineSingleton<UIManager>.Instance.GetCommonMenuUi().CardListWindow;

			// 素材には空き地かマンションを選択させる。
			MachikoroViewModel mvm = MachikoroClient.ViewModel;
			// The base mark is removed before selectCard is reused for the material search.
			cardListWnd.BuyList.ShowTutorialSelect( selectCard, false );
			selectCard = null;
			// Takes whichever of vacant lot or deep-blue condo comes first by index. For example,
			// a condo at 3 and a vacant lot at 5 selects the condo.
			for( int i = 0; i < mvm.CardCount; ++i )
			{
				CardViewModel cvm = mvm.GetCardByIndex( i );
				if( cvm.Bid == "model_vacant_lot" )
				{
					selectCard = cvm;
					break;
				}
				if( cvm.Bid == "model_condo_deep_blue" )
				{
					selectCard = cvm;
					break;
				}
			}

			// カードを保持してる場合
			if( selectCard != null )
			{
				// カード一覧（セットできるカードのみ表示）
				cardListWnd.SetCardListBase( CardListTabButtonGroup.ETabType.Material, CardListRoot.ECardReferenceType.HaveCardList );
				// The list is switched to the owned-card material tab before the card is marked.
				cardListWnd.BuyList.ShowTutorialSelect( selectCard, true );

				state = State.SelectMaterial_Button;
			}
			else
			{
				// Removes any remaining highlight, then skips to waiting for the combiner scene to
				// close.
				ClearNaviagtion();
				state = State.CombineComplete_Button;
			}
		}

		/// <summary>
		/// 素材にビルが置かれるまで待つ
		/// </summary>
		private void ExecSelectMaterial_Button()
		{
			// コンバインスロット取得
			BuildingCombinerList buildingCombinerList = EngineSingleton<UIManager>.Instance.GetCombinerUI().CombinerList;
			// Checks material slot 0 only, matching by UniqueId against the card marked in
			// ExecSelectMaterial.
			if( buildingCombinerList.CombineRoot.GetMaterialCard( 0 ) == null )
			{
				return;
			}
			if( buildingCombinerList.CombineRoot.GetMaterialCard( 0 ).UniqueId != selectCard.UniqueId )
			{
				return;
			}

			// チュートリアル用カード強調表示解除
			CardListRoot cardListWnd = EngineSingleton<UIManager>.Instance.GetCommonMenuUi().CardListWindow;
			cardListWnd.BuyList.ShowTutorialSelect( selectCard, false );

			//会話ウィンドウ
			tutorialMsg.ResetAssigmentText();
			tutorialMsg.ShowMenu();
			tutorialMsg.StartPlayTalkData( "CombinerTutorial1-5", false, false, false );

			state = State.SelectCombine;
		}

		/// <summary>
		/// 合成ボタン選択
		/// </summary>
		private void ExecSelectCombine()
		{
			if( !CanProceed() )
			{
				return;						//セリフを表示中の場合はスキップ。
			}

			HideWindow();

			//合成ボタンをフォーカスしておく
			ButtonBase.ShowNavigationForButton( true, EButtonID.Combiner_Confirm, ButtonBase.ENavigationType.Left, true, true );

			state = State.SelectCombine_Button;
		}

		/// <summary>
		/// 合成ボタン押下
		/// </summary>
		private void ExecSelectCombine_Button()
		{
			// UI更新待
			BuildingCombinerList combinerList = EngineSingleton<UIManager>.Instance.GetCombinerUI().CombinerList;
			CardDetailPopup detailPopup = EngineSingleton<UIManager>.Instance.GetBuildingWindow();
			// While the combine root is not in its normal state, the combine highlight is removed
			// and the step keeps waiting.
			if( !combinerList.CombineRoot.IsNormalState() )
			{
				ClearNaviagtion();
				return;							//遷移アニメーション中は待つ必要がある
			}
			// Combining counts as done only when material slot 0 is empty again and the building
			// detail popup reports IsMenuComplete.
			if( combinerList.CombineRoot.GetMaterialCard( 0 ) != null || detailPopup.IsMenuComplete == false )
			{
				return;							// 結構中身が複雑なので必要なフラグだけ組み合わせて判定
			}

			ClearNaviagtion();

			//会話ウィンドウ
			tutorialMsg.ResetAssigmentText();
			tutorialMsg.ShowMenu();
			tutorialMsg.StartPlayTalkData( "CombinerTutorial1-6", false, false, false );

			state = State.CombineComplete;
		}

		/// <summary>
		/// ビルコンバインが終了した時の会話開始
		/// </summary>
		private void ExecCombineComplete()
		{
			if( !CanProceed() )
			{
				return;						//セリフを表示中の場合はスキップ。
			}

			HideWindow();

			//戻るボタンをフォーカスしておく
			ButtonBase backButton = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi().HeaderMenuRoot.BackButton;
			ButtonBase.ShowNavigationForButton( true, backButton, ButtonBase.ENavigationType.Right, true, true );

			// 画面遷移対策
			CardListRoot cardListWnd = EngineSingleton<UIManager>.Instance.GetCommonMenuUi().CardListWindow;
			// Card list input stays off from here until ExecWaitApi succeeds and sets AllowInput
			// back to true.
			cardListWnd.AllowInput = false;

			state = State.CombineComplete_Button;
		}

		/// <summary>
		/// 戻るボタン押下
		/// </summary>
		private void ExecCombineComplete_Button()
		{
			//Combinerシーンをとじるまで待ち
			if( EngineSingleton<UiSceneManager>.Instance.TopSceneId == SceneIdCombiner )
			{
				// Continues only once the combiner is no longer the top scene, for example after
				// the back button.
				return;
			}

			ClearNaviagtion();

			state = State.PostApi;
			// Sends in the same frame the combiner closes, instead of on the next Tick.
			ExecPostApi();
		}

		private void ExecPostApi()
		{
			// コンバインチュートリアル完了を送信する
			GameProgress progress = GameProgress.PostCombiner1Done;
			// Recorded before sending so ExecWaitApi can compare the top scene against it.
			currentTopUISceneId = EngineSingleton<UiSceneManager>.Instance.TopSceneId;

			WebApi.TutorialNextStep api = new WebApi.TutorialNextStep( progress );
			// A false return keeps the state at PostApi, and the send is tried again next Tick.
			if( UiScene.AppUiSceneView.ExecWebApi( api, 0 ) )
			{
				state = State.WaitApi;
			}
		}

		private void ExecWaitApi()
		{
			// 送信時のシーンに戻るまで待つ
			if( EngineSingleton<UiSceneManager>.Instance.TopSceneId != currentTopUISceneId )
			{
				return;
			}

			// Apiが成功していれば完了
			WebApi.WebApiBase api = WebApi.WebApiManager.WebApi;
			// The result comes from WebApiManager.WebApi. A null value or an unsuccessful call
			// resends immediately.
			if( api != null && api.IsSucceeded )
			{
				// 画面遷移対策解除
				CardListRoot cardListWnd = EngineSingleton<UIManager>.Instance.GetCommonMenuUi().CardListWindow;
				cardListWnd.AllowInput = true;
				cardListWnd.BuyList.EndTutorial();

				state = State.WaitChangeLevel;

				// バトル選択画面に遷移する
				ShowPreventableButtonBG();
				// Requests the BattleMenu level, and ExecWaitChangeLevel waits for a
				// BattleMenuScene to become current.
				EngineSingleton<UiSceneManager>.Instance.SetNextLevel( "BattleMenu" );
			}
			else
			{
				// 失敗した場合はもう一度送信する
				state = State.PostApi;
				// Resends within this same Tick, and each failure repeats the cycle with no retry
				// limit in this class.
				ExecPostApi();
			}
		}

		/// <summary>
		/// バトルメニューの表示完了待ち
		/// </summary>
		private void ExecWaitChangeLevel()
		{
			BattleMenuScene scene = Engine.SceneBase as BattleMenuScene;
			if( scene == null )
			{
				// Keeps waiting until Engine.SceneBase is a BattleMenuScene.
				return;
			}

			// バトル選択となるシーンへ完全遷移したので必要なくなった監視を解除
			ShowPreventableButtonBG();
			CardListRoot cardListWnd = EngineSingleton<UIManager>.Instance.GetCommonMenuUi().CardListWindow;
			cardListWnd.BuyList.EndTutorial();

			// End makes the next Tick return false.
			state = State.End;
		}
	}
}
