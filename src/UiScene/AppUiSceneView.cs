using UnityEngine;
using WebApi;

namespace UiScene
	{
	/// <summary>
	///  アプリケーションのUiSceneViewのベースクラス.
	/// </summary>
	public abstract class AppUiSceneView : UiSceneView
		{
		protected AppUiSceneView()
			{
			}



		/// <summary>
		/// WebAPI呼び出しを行うシーンを作成します.
		/// </summary>
		/// <param name="webApi">WebAPIに渡すパラメーター.nullの場合待機状態となります.</param>
		/// <param name="fromScene">起動元のシーンID</param>
		public static bool ExecWebApi (WebApiBase webApi, int fromScene = 0, bool showUI = true)
			{
			//+++ 接続中の動作をシーン化 +++
			var sceneId = 1;
			// Scene 1 is the connecting scene. Its view model is set up before the scene is
			// created so the scene reads these values.
			var viewModel = UiSceneView.GetViewModel<SystemConnectingViewModel>(sceneId);
			viewModel.Setup(webApi, showUI);
			//NOTE : create the next scene
			UiSceneManager.Instance.CreateScene(sceneId, fromScene, false);
			// Always returns true.
			return true;
			}

		/// <summary>
		/// WebAPI呼び出しを行うシーンを作成します(暗転なし).
		/// </summary>
		/// <param name="webApiTask">WebAPIに渡すパラメーター.nullの場合待機状態となります.</param>
		/// <param name="fromScene">起動元のシーンID</param>
		public static bool ExecWebApiTask (WebApiTask webApiTask, int fromScene = 0, bool showUI = true)
			{
			//+++ 接続中の動作をシーン化 +++
			var sceneId = 1;
			var viewModel = UiSceneView.GetViewModel<SystemConnectingViewModel>(sceneId);
			viewModel.Setup( webApiTask, showUI);
			//NOTE : create the next scene
			UiSceneManager.Instance.CreateScene(sceneId, fromScene, false);
			return true;
			}

		/// <summary>
		/// WebAPI呼び出しを行うシーンを作成します.
		/// </summary>
		/// <param name="webApi">WebAPIに渡すパラメーター.nullの場合待機状態となります.</param>
		protected bool ExecWebApi (WebApiBase webApi)
			{
			// Passes this scene's id as the origin and always shows the UI.
			return AppUiSceneView.ExecWebApi(webApi, this.SceneId, true);
			}

		/// <summary>
		/// WebAPI呼び出しを行うシーンを作成します.
		/// </summary>
		/// <param name="webApiTask">WebAPIに渡すパラメーター.nullの場合待機状態となります.</param>
		protected bool ExecWebApiTask (WebApiTask webApiTask)
			{
			return AppUiSceneView.ExecWebApiTask(webApiTask, this.SceneId, true);
			}

		/// <summary>
		/// ローカルで引き起こされたエラーを伝えるシーンを表示します.
		/// </summary>
		protected bool CreateLocalErrorScene (LocalErrorCode code, string message)
			{
			var sceneId = 3;
			// Scene 3 is the local error scene. This switches scenes instead of stacking one.
			var viewModel = UiSceneView.GetViewModel<SystemLocalErrorViewModel>(sceneId);
			viewModel.Setup(code, message);
			this.ChangeNextScene(sceneId, false);
			return true;
			}
		}
	}
