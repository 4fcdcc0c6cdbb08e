/*
 * Runs a single web API call or a web API task, optionally showing the connecting overlay, and
 * then ends or moves on to the web API error scene. FadeIn fades the overlay in when ShowUI is
 * set. Tick starts the request on its first frame and polls it on every frame. FadeOut waits for
 * the overlay's fade-out and then deactivates the overlay. The view model's Setup overloads leave
 * at most one of WebApi and WebApiTask set.
 */
using UI;
using WebApi;
using UnityEngine;

namespace UiScene
{
	public class SystemConnectingView : AppUiSceneView
	{
		private SystemConnectingViewModel viewModel;
		private UI.SystemUi systemUi;
		
		protected override bool Init(bool isFirstFrame)
		{
			viewModel = GetViewModel<SystemConnectingViewModel>();
			
			// UIを取得
			systemUi = EngineSingleton<UIManager>.Instance.GetSystemUi();
			
			return true;
		}
		
		protected override bool FadeIn (bool isFirstFrame)
		{
			// 0フレーム目に画面を暗くする
			if (isFirstFrame && viewModel.ShowUI)
			{
				systemUi.ConnectingUi.FadeIn();
			}
			
			return true;
		}
		
		protected override void OnTopSceneChanged(bool isTopScene)
		{
		}
		
		protected override void Tick (bool isFirstFrame)
		{
			// 1フレーム目にWebAPI通信を開始
			if (isFirstFrame)
			{
				if (viewModel.WebApi != null)
				{
					WebApiManager.Start(viewModel.WebApi);
				}
				else if (viewModel.WebApiTask != null)
				{
					WebApiManager.StartTask(viewModel.WebApiTask);
				}
			}
			
			var webApiTask = (WebApiTask)null;
			var webApi = (WebApiBase)null;
			var isFinished = false;
			// These defaults stand for a request that is still in progress until one of the
			// branches below reads the real state.
			var error = WebApiErrorCode.Busy;
			var isWarning = false;
			if (viewModel.WebApiTask != null)
			{
				webApiTask = viewModel.WebApiTask;
				webApi = webApiTask.CurrentWebApi;
				isFinished = webApiTask.IsFinished;
				error = webApiTask.Error;
				// A task may have no current web API, and in that case no warning is reported.
				isWarning = webApi != null && webApi.IsWarning;
			}
			else if (viewModel.WebApi != null)
			{
				webApi = viewModel.WebApi;
				isFinished = webApi.IsFinished;
				error = webApi.Error;
				isWarning = webApi.IsWarning;
			}
			
			if (isFinished)
			{
				switch (error)
				{
				case WebApiErrorCode.Busy:
					// 処理中のため何もしない
					break;
				case WebApiErrorCode.OK:
					// A successful call that carries a warning still goes to the error scene, with
					// the request passed to it.
					if (isWarning)
					{
						// Scene 2 is the scene whose view model is SystemWebApiErrorViewModel; it
						// receives either the task or the single call before the scene change.
						var sceneId = 2;
						var errorViewModel = GetViewModel<SystemWebApiErrorViewModel>(sceneId);
						errorViewModel.Setup(webApiTask, webApi);
						ChangeNextScene(sceneId);
					}
					else
					{
						this.End();
					}
					break;
				default:
					// A failure whose code does not call for showing an error ends the scene the
					// same way a plain success does.
					if (error.ShowsError())
					{
						var sceneId = 2;
						var errorViewModel = GetViewModel<SystemWebApiErrorViewModel>(sceneId);
						errorViewModel.Setup(webApiTask, webApi);
						ChangeNextScene(sceneId);
					}
					else
					{
						this.End();
					}
					break;
				}
			}
		}
		
		protected override bool FadeOut (bool isFirstFrame)
		{
			var connecting = systemUi.ConnectingUi;
			// 暗幕を消す
			// 暗幕を使っていた場合はFadeOut待ち
			if (viewModel.ShowUI)
			{
				if (isFirstFrame)
				{
					connecting.FadeOut();
					return false;// 終了を遅延する
				}
				
				// After the first frame, the scene stays until the overlay is inactive or has
				// stopped playing.
				if (connecting.isActiveAndEnabled && connecting.IsPlaying)
				{
					return false;// 終了を遅延する
				}

				// コネクティングUiを非表示に戻す
				connecting.Deactivate();
			}
			
			return true;// 終了処理に入る
		}
		
		public override void Uninit()
		{
			// The overlay is deactivated here as well, so it is off once the scene is torn down.
			if (viewModel.ShowUI)
			{
				systemUi.ConnectingUi.Deactivate();
			}
		}

		/// <summary>
		/// Button clicks and holds are not handled while connecting.
		/// </summary>
		public override bool OnButtonClicked(ButtonBase buttonPressed)
		{
			return false;
		}

		public override bool OnButtonHeld(ButtonBase buttonPressed)
		{
			return false;
		}
	}
}
