/*
 * Finishes the tutorial. Init plays a closing talk with the player's name inserted, then Tick
 * waits for the talk, posts TutorialCompleted through a web API and waits until the top UI scene
 * matches the one recorded at send time. On success it shows the chat and then takes one of two
 * paths. If the tutorial review point is still pending, it opens the review-request scene and
 * waits for it to leave the stack; otherwise it goes straight to End. Both paths request a home
 * menu refresh. A failed call returns to PostApi so the send repeats.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UI;

namespace Machikoro
{
	/// <summary>
	/// チュートリアル終了の遷移制御クラス
	/// </summary>
	public class TutorialEnd : TutorialBase
	{
		private enum State
		{
			None		= 0,
			EndMessage		,
			PostApi			,
			WaitApi			,
			WaitReview		,	//審査依頼ポイント
			End				,
		}

		private const int	SceneIdHomeMenu				= 11;	//ホームメニューのシーンID
		private const int	SceneIdInductionToReview	= 118;	//審査依頼誘導のシーンID
		/// <summary>
		/// Index into ReviewPointDoneList checked by GetCurrentViewReviewPoint, and the single
		/// point handed to the review scene.
		/// </summary>
		private const int	TutorialReviewPoint			= 2;	//チュートリアル終了の審査依頼ポイント

		private State		state;							//状態
		private TalkMessageWindowRoot tutorialMsg;			//会話ウィンドウ
		/// <summary>
		/// Recorded just before sending, so ExecWaitApi can wait until the top scene matches it
		/// again.
		/// </summary>
		private int			currentTopUISceneId;			//API処理送信時のシーンID

		protected override bool Init()
		{
			tutorialMsg = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi().TalkMessageWindowRoot;

			// 会話ウィンドウ
			if( tutorialMsg != null )
			{
				tutorialMsg.ResetAssigmentText();
				tutorialMsg.SetAssigmentText( MachikoroClient.ViewModel.PlayerInfo.Name );
				tutorialMsg.ShowMenu();
				tutorialMsg.StartPlayTalkData( "EndTutorial1-1", false, false, false );
			}

			state = State.EndMessage;

			return true;
		}

		protected override bool Tick()
		{
			// Called on every Tick, including when the state is End.
			UpdatePreventableButtonBG( true );

			switch( state )
			{
			case State.EndMessage:
				ExecEndMessage();
				break;
			case State.PostApi:
				ExecPostApi();
				break;
			case State.WaitApi:
				ExecWaitApi();
				break;
			case State.WaitReview:
				ExecWaitReview();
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
			if( tutorialMsg != null )
			{
				tutorialMsg.HideMenu();
			}
			return true;
		}

		public override void Uninit()
		{
			base.Uninit();
			HidePreventableButtonBG();

			if( tutorialMsg != null )
			{
				tutorialMsg.HideMenu();
			}
		}

		private void ExecEndMessage()
		{
			// 会話ウィンドウ
			if( tutorialMsg != null )
			{
				if( tutorialMsg.IsPlaying() )
				{
					return;
				}

				tutorialMsg.HideMenu();
			}

			state = State.PostApi;
			// Sends in the same frame the talk ends, instead of waiting for the next Tick.
			ExecPostApi();
		}

		private void ExecPostApi()
		{
			// チュートリアル完了を送信する
			GameProgress progress = GameProgress.TutorialCompleted;
			currentTopUISceneId = EngineSingleton<UiSceneManager>.Instance.TopSceneId;

			WebApi.TutorialNextStep api = new WebApi.TutorialNextStep( progress );
			// If ExecWebApi returns false, the state stays PostApi and the send is tried again on
			// the next Tick.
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
			// Success is read from the shared WebApiManager.WebApi. A null value or an
			// unsuccessful call sends the state back to PostApi.
			if( api != null && api.IsSucceeded )
			{
				// チャットを表示しておく
				ChatRoot chat = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi().Chat;
				chat.ShowChat( 0f );

				// GetCurrentViewReviewPoint only returns 2 or -1, so a non-negative value means
				// the tutorial review point is still pending.
				if( 0 <= GetCurrentViewReviewPoint() )
				{
					// 審査依頼ポイントの演出へ
					StartViewReviewPoint();
					// Skips the home refresh here, because ExecWaitReview performs it after the
					// review scene is gone.
					return;
				}
				state = State.End;

				// ホーム画面を更新
				UiScene.HomeMenuMainViewModel viewModel = EngineSingleton<UiSceneManager>.Instance.GetViewModel<UiScene.HomeMenuMainViewModel>( SceneIdHomeMenu );
				viewModel.ReqRefresh();
			}
			else
			{
				// 失敗したので、もう一回やり直す
				state = State.PostApi;
			}
		}

		/// <summary>
		/// 審査依頼ポイント到達確認待ち
		/// </summary>
		private void ExecWaitReview()
		{
			// シーンが残っているうちは終わらない
			if( EngineSingleton<UiSceneManager>.Instance.IsSceneStacked( SceneIdInductionToReview ) )
			{
				// Waits while the review-request scene is anywhere in the stack, not only while it
				// is on top.
				return;
			}

			state = State.End;

			// ホーム画面を更新
			UiScene.HomeMenuMainViewModel viewModel = EngineSingleton<UiSceneManager>.Instance.GetViewModel<UiScene.HomeMenuMainViewModel>( SceneIdHomeMenu );
			viewModel.ReqRefresh();
		}

		#region 審査依頼ポイント確認

		/// <summary>
		/// 審査依頼ポイントの取得
		/// </summary>
		/// <returns>表示する審査依頼ポイント、ない場合は-1</returns>
		private int GetCurrentViewReviewPoint()
		{
			// 審査依頼未完了がない場合
			if( !MachikoroClient.ViewModel.LocalReviewModel.HasNotReviewed )
			{
				return( -1 );
			}
			// チュートリアル終了の審査依頼ポイントが未完了なら
			if( !MachikoroClient.ViewModel.LocalReviewModel.ReviewPointDoneList[TutorialReviewPoint] )
			{
				// For example, with HasNotReviewed true, entry 2 false returns 2 and entry 2 true
				// returns -1.
				return( TutorialReviewPoint );
			}

			return( -1 );
		}

		/// <summary>
		/// 審査依頼ポイントの演出開始処理
		/// </summary>
		private void StartViewReviewPoint()
		{
			// Set first, so the next Tick waits on the scene created below.
			state = State.WaitReview;

			UiScene.InductionToReviewViewModel viewModel = EngineSingleton<UiSceneManager>.Instance.GetViewModel<UiScene.InductionToReviewViewModel>( SceneIdInductionToReview );
			// Recomputes the point right after ExecWaitApi's check, so it yields the same value,
			// giving the array {2}.
			viewModel.Setup( new int[] { GetCurrentViewReviewPoint() } );
			// Creates the review scene on top of whatever scene is currently on top.
			EngineSingleton<UiSceneManager>.Instance.CreateScene( SceneIdInductionToReview, EngineSingleton<UiSceneManager>.Instance.TopSceneId );
		}


		#endregion
	}
}
