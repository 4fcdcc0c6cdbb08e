/*
 * Holds the state value and the two task objects that the download view steps through. The view
 * reads and writes AssetBundleState directly, calls the two task-creating methods to replace the
 * task fields, and calls Reset after an error to drop both tasks.
 */
using UnityEngine;
using UnityEngine.UI;
using Machikoro;

namespace UiScene
{
	/// <summary>
	/// ダウンロードView のModel
	/// </summary>
	public class DownloadViewModel : UiSceneViewModel
	{
		/// <summary>
		/// アセットバンドルのダウンロード処理状態
		/// </summary>
		public enum State
		{
			None,						// 通常
			DownloadAssetBundleManifest,// アセットバンドル：マニフェストダウンロード中
			DownloadAssetBundleManifestError,// アセットバンドル：マニフェストダウンロードエラー
			DownloadAssetBundleAllSt,   // アセットバンドル：全アセットバンドルダウンロード開始
			DownloadAssetBundleAll,     // アセットバンドル：全アセットバンドルダウンロード中
			DownloadAssetBundleAllError,// アセットバンドル：全アセットバンドルダウンロードエラー
			End,						// アセットバンドル：ダウンロード完了
		}

		/// <summary>アセットバンドルダウンロード処理待ちタスク</summary>
		public WebApi.AssetBundleDownloadManifestTask assetBundleDownloadManifestTask;
		/// <summary>アセットバンドルダウンロード処理待ちタスク</summary>
		public WebApi.AssetBundleDownloadAllTask assetBundleDownloadAllTask;
		
		/// <summary>
		/// Starts at None, and the view also sets it back to None in Init.
		/// </summary>
		private State assetBundleState = State.None;
		public State AssetBundleState { get { return assetBundleState; } set { assetBundleState = value; } }
		
		
		public DownloadViewModel() {}
		
		// 表示データ初期化
		public void Setup()
		{
			
		}
		
		/// <summary>アセットバンドルダウンロード処理</summary>
		public void AssetBundleDownloadManifestTask()
		{
			// Each call replaces any earlier task, and the view then polls the new object's
			// IsFinished.
			this.assetBundleDownloadManifestTask = new WebApi.AssetBundleDownloadManifestTask();
		}

		/// <summary>アセットバンドルダウンロード処理</summary>
		public void AssetBundleDownloadAllTask()
		{
			this.assetBundleDownloadAllTask = new WebApi.AssetBundleDownloadAllTask();
		}

		/// <summary>
		/// After Reset the all-bundle field is null, which the view's exit check treats as no full
		/// download in progress.
		/// </summary>
		public void Reset()
		{
			if (assetBundleDownloadManifestTask != null)
			{
				assetBundleDownloadManifestTask = null;
			}
			if (assetBundleDownloadAllTask != null)
			{
				assetBundleDownloadAllTask = null;
			}
		}
		
	}
}
