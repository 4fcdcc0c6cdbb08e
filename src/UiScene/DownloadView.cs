/*
 * Downloads the asset bundle manifest and then all asset bundles, showing progress on the download
 * menu. Tick advances the view model's AssetBundleState. Each stage creates a task and moves to
 * its waiting state once ExecWebApiTask accepts it; when the task finishes, an empty
 * AssetBundleManager.WwwError moves it on, and anything else moves it to an error state that shows
 * a popup. When that popup closes, OnError resets the bundles and tasks and starts again from
 * None. After the state step, every tick updates the progress bar and backs out once the full
 * download has finished with no error popup showing.
 */
using UnityEngine;
using UnityEngine.UI;
using Machikoro;

namespace UiScene
{
	/// <summary>ダウンロード画面</summary>
	public class DownloadView : AppUiSceneView
	{
		/// <summary>@Override UiSceneView : ViewModel</summary>
		private DownloadViewModel viewModel;
		
		/// <summary>ダウンロードUI</summary>
		private UI.DownloadMenu downloadMenuTop;

		// 各種初期化
		protected override bool Init(bool isFirstFrame)
		{
			viewModel = GetViewModel<DownloadViewModel>();
			
			// Starting from None makes the first tick create the manifest task.
			viewModel.AssetBundleState = DownloadViewModel.State.None;
			
			downloadMenuTop = EngineSingleton<UIManager>.Instance.GetDownloadMenuUI();
			
			return true;
		}
		
		// シーンのフェードイン中
		protected override bool FadeIn(bool isFirstFrame)
		{
			downloadMenuTop.LoadingDataMenuRoot.ShowMenu();
			
			downloadMenuTop.LoadingDataMenuRoot.SetInfoText(ResourceManager.BuiltInTextTable.GetText("LoadingGameState_Game"));
			
			// Fade-in finishes in one frame once the loading panel and its text are shown.
			return true;
		}
		
		//  このScene Viewが最上位になったか
		protected override void OnTopSceneChanged(bool isTopScene)
		{
		}
		
		// 毎回呼ばれる
		protected override void Tick(bool isFirstFrame)
		{
			switch (viewModel.AssetBundleState)
			{
			case DownloadViewModel.State.None:
				// 最初にマニフェストをダウンロード
				viewModel.AssetBundleDownloadManifestTask();
				
				if (ExecWebApiTask(viewModel.assetBundleDownloadManifestTask))
				{
					viewModel.AssetBundleState = DownloadViewModel.State.DownloadAssetBundleManifest;
				}
				break;
			case DownloadViewModel.State.DownloadAssetBundleManifest:
				if (viewModel.assetBundleDownloadManifestTask.IsFinished)
				{
					// 成功時
					var webApiErrorCode = string.IsNullOrEmpty(AssetBundles.AssetBundleManager.WwwError)
						? WebApiErrorCode.WebApiError
							: WebApiErrorCode.WwwError;

					if (webApiErrorCode == WebApiErrorCode.WebApiError)
					{
						viewModel.AssetBundleState = DownloadViewModel.State.DownloadAssetBundleAllSt;
					}
					else
					{
						// 失敗時
						viewModel.AssetBundleState = DownloadViewModel.State.DownloadAssetBundleManifestError;
						
						ShowPopUpWindowForError(903);
					}
				}
				break;
			case DownloadViewModel.State.DownloadAssetBundleManifestError:
				// Waits until the error popup is dismissed, then restarts the whole sequence.
				if (!EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(UI.PopUpWindowType.Error))
				{
					OnError();
				}
				break;
			case DownloadViewModel.State.DownloadAssetBundleAllSt:
				// The full download does not start until the transition manager reports ready.
				if (!Engine.TransitionManager.IsReady) break;
				
				viewModel.AssetBundleDownloadAllTask();
				
				if (ExecWebApiTask(viewModel.assetBundleDownloadAllTask))
				{
					viewModel.AssetBundleState = DownloadViewModel.State.DownloadAssetBundleAll;
				}
				
				break;
			case DownloadViewModel.State.DownloadAssetBundleAll:
				if (viewModel.assetBundleDownloadAllTask.IsFinished)
				{
					// 成功時
					var webApiErrorCode = string.IsNullOrEmpty(AssetBundles.AssetBundleManager.WwwError)
						? WebApiErrorCode.WebApiError
							: WebApiErrorCode.WwwError;
					
					if (webApiErrorCode == WebApiErrorCode.WebApiError)
					{
						viewModel.AssetBundleState = DownloadViewModel.State.End;
					}
					else
					{
						// 失敗時
						viewModel.AssetBundleState = DownloadViewModel.State.DownloadAssetBundleAllError;

						ShowPopUpWindowForError(904);
					}
				}
				break;
			case DownloadViewModel.State.DownloadAssetBundleAllError:
				if (!EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(UI.PopUpWindowType.Error))
				{
					OnError();
				}
				break;
			case DownloadViewModel.State.End:
				break;
			}

			// 各種表示
			float rate = AssetBundles.AssetBundleManager.GetDownloadingRate();
			
			downloadMenuTop.LoadingDataMenuRoot.SetRateText(rate);
			downloadMenuTop.LoadingDataMenuRoot.SetBar(rate);
			
			// Leaving requires that the all-bundle task has finished if it exists, that no error
			// popup is showing, that the rate has reached 1.0, and that the manager reports the
			// download complete. When the all-bundle task was never created, the last three checks
			// alone decide.
			if (viewModel.assetBundleDownloadAllTask != null)
			{
				if (! viewModel.assetBundleDownloadAllTask.IsFinished) return;
			}
			if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(UI.PopUpWindowType.Error)) return;
			if (rate < 1.0f) return;

			if (! AssetBundles.AssetBundleManager.IsDownloadCompleted()) return;

			
			OnBack();
		}
		
		/// <summary>ダイアログ表示</summary>
		private void ShowPopUpWindowForError(int apiId)
		{
			// ダイアログ表示
			var webApiErrorCode = string.IsNullOrEmpty(AssetBundles.AssetBundleManager.WwwError)
				? WebApiErrorCode.WebApiError
					: WebApiErrorCode.WwwError;
			
			string message = null;
			
			if (message == null)
			{
				// The message used is the text for WwwError when that error is set, otherwise the
				// general error text, otherwise an empty string.
				if (webApiErrorCode != WebApiErrorCode.WebApiError)
				{
					message = ResourceManager.WebApiErrorTextTable.GetText(webApiErrorCode.ToString());
				}
			}
			
			if (message == null)
			{
				message = ResourceManager.WebApiErrorTextTable.GetText(WebApiErrorCode.GeneralError.ToString());
			}
			
			if (message == null)
			{
				message = string.Empty;
			}
			
			// apiId fills {0} and the error code's integer value fills {1} in message texts that
			// contain those placeholders.
			UI.PopUpInfo popupInfo = new UI.PopUpInfo(UI.EPopUpLayout.Button1, string.Format(message, apiId, (int)webApiErrorCode));
			EngineSingleton<UIManager>.Instance.ShowPopUpWindowForError(popupInfo, false, false);
			
		}
		
		private void OnError()
		{
			// Bundle state is cleared before the tasks are dropped and the state returns to None,
			// so the next tick starts the manifest download again.
			AssetBundles.AssetBundleManager.ResetAssetBundles(true);

			viewModel.Reset();

			viewModel.AssetBundleState = DownloadViewModel.State.None;
		}

		// シーンのフェードアウト中
		protected override bool FadeOut(bool isFirstFrame)
		{
			// Nothing to animate on the way out, so fade-out ends at once.
			return true;
		}
		
		// 終了化
		public override void Uninit()
		{
		}
		
		// ボタン押下
		public override bool OnButtonClicked(UI.ButtonBase buttonPressed)
		{
			if (base.OnButtonClicked(buttonPressed)) return true;
			
			return false;
		}
		
		// ボタン長押し中
		public override bool OnButtonHeld(UI.ButtonBase buttonPressed)
		{
			
			return false;
		}
	}
}
