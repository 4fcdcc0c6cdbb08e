/*
 * Shows a local error as a one-button pop-up, then ends or logs out once the pop-up is closed. On
 * its first frame, FadeIn picks the text: a day change shows its own text and sets goesTitle, and
 * any other code shows the general error text with its number. Tick waits while a normal or error
 * pop-up is open. It then calls ForceLogout if goesTitle is set and the active Unity scene is not
 * named Title, and otherwise ends the scene.
 */
using UI;
using UnityEngine;
using UnityEngine.SceneManagement;


namespace UiScene
{
	/// <summary>
	/// システムエラーを出すためのシーン.
	/// </summary>
	public class SystemLocalErrorView : AppUiSceneView
	{
		private SystemLocalErrorViewModel viewModel;
		
		/// <summary>
		/// タイトルに戻るか
		/// </summary>
		private bool goesTitle { get; set; }
		
		// 初期化
		protected override bool Init(bool isFirstFrame)
		{
			
			viewModel = GetViewModel<SystemLocalErrorViewModel>();
			
			// Reset on every Init so that an earlier day-change error does not force a logout.
			goesTitle = false;
			
			return true;
		}
		
		// FadeInは最低1フレームは消してはいけない
		protected override bool FadeIn(bool isFirstFrame)
		{
			if (isFirstFrame)
			{
				UI.PopUpInfo info;
				
				bool isShowsErrorCode = false;
				
				switch ((LocalErrorCode)viewModel.LocalError)
				{
				case LocalErrorCode.DayChanged:
					// The enum name serves as the text table key.
					string keyDayChanged = viewModel.LocalError.ToString();
					string textDayChanged = ResourceManager.LocalErrorTextTable.GetText(keyDayChanged);
					info = new UI.PopUpInfo(UI.EPopUpLayout.Button1, textDayChanged);
					goesTitle = true;
					break;
				default:
					string key = LocalErrorCode.GeneralError.ToString();
					string text = ResourceManager.LocalErrorTextTable.GetText(key);
					int errorCode = 999;
					int errorNumber = (int)viewModel.LocalError;
					// The general text is formatted with the fixed 999 and the numeric local
					// error; for example, an error whose value is 5 gives the arguments 999 and 5.
					string msg = string.Format(text, errorCode, errorNumber);
					info = new UI.PopUpInfo(UI.EPopUpLayout.Button1, msg);
					isShowsErrorCode = true;
					break;
				}
				
				// Only the general case uses the error pop-up and the day change uses a normal
				// one; both are shown with closing disallowed.
				if (isShowsErrorCode)
				{
					EngineSingleton<UIManager>.Instance.ShowPopUpWindowForError(info, /*withBlink*/false, /*allowClose*/false);
				}
				else
				{
					EngineSingleton<UIManager>.Instance.ShowPopUpWindow(info, /*withBlink*/false, /*allowClose*/false);
				}
			}
			
			return true;
		}
		
		protected override void OnTopSceneChanged(bool isTopScene)
		{
		}
		
		protected override void Tick(bool isFirstFrame)
		{
			
			// エラー通知中
			if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(PopUpWindowType.Normal)
				|| EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(PopUpWindowType.Error))
			{
				return;
			}
			
			if (goesTitle && !IsCurrentSceneTitle())
			{
				ForceLogout();
			}
			else
			{
				this.End();
			}
		}

		protected override bool FadeOut (bool isFirstFrame)
		{
			// FadeOut always takes two frames: the first returns false and the next returns true.
			if (isFirstFrame)
			{
				return false;
			}
			return true;
		}
		
		// 終了処理
		public override void Uninit()
		{
		}
		
		// ボタンが押されたとき
		public override bool OnButtonClicked(ButtonBase buttonPressed)
		{
			return false;
		}
		
		public override bool OnButtonHeld(ButtonBase buttonPressed)
		{
			return false;
		}
		
		private bool IsCurrentSceneTitle()
		{
			// Compares the active Unity scene's name with Title.
			return SceneManager.GetActiveScene().name == "Title";
		}
	}
}
