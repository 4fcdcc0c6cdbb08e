/*
 * Plays the prologue opening as a chain of screen fades, driven by a state field that Tick
 * advances once per frame while this is the top scene. FadeIn hides the title logo and start
 * button and starts a fade. Tick then waits for that fade to complete, ends it, waits for the
 * transition to be ready, and starts a second fade. Once the second fade completes, Tick calls
 * OnBack and parks in End. Each wait polls the shared transition manager's IsCompleted or IsReady
 * flag rather than a timer.
 */
using UI;
using UnityEngine;

namespace UiScene
{
	public class PrologueMenuOpeningViewModel : UiSceneViewModel
	{
		public void Setup()
		{
		}
	}
	
	public class PrologueMenuOpeningView : AppUiSceneView
	{
		private enum State
		{
			None,
			FadeWait,
			FadeEndWait,
			Opening,
			EndFadeEndWait,
			SetupFirstBattle,
			End,
		}
		private PrologueMenuOpeningViewModel	viewModel;
		private UI.TitleMenuUi					titleMenuUi;
		private State							currentState;
		private float							inputInhibitionTime;

		protected override bool Init(bool isFirstFrame)
		{
			viewModel								= this.GetViewModel<PrologueMenuOpeningViewModel>();
			titleMenuUi								= EngineSingleton<UIManager>.Instance.GetTitleMenuUi();
			return true;
		}
		
		protected override bool FadeIn(bool isFirstFrame)
		{
			// The first call starts the fade and returns false, so FadeIn is entered again; the
			// second call hands Tick the FadeWait state and reports completion.
			if(isFirstFrame)
			{
				// 前シーンないよとする
				PrevSceneId				= (int)UiSceneId.None;

				// Half a second of input inhibition, counted down by GameDeltaTime while in the
				// Opening state.
				inputInhibitionTime		= 0.5f;

				// メニュー非活性
				titleMenuUi.TitleLogoRoot.HideMenu();
				titleMenuUi.StartButtonRoot.HideMenu();

				// フェード開始
				Engine.TransitionManager.SetCurrentType(TransitionManager.Type.Fade);
				Engine.TransitionManager.StartTransition();
				
				currentState = State.None;
				return false;
			}
			
			currentState = State.FadeWait;
			return true;
		}
		
		protected override void OnTopSceneChanged(bool isTopScene)
		{
		}
		
		protected override void Tick(bool isFirstFrame)
		{
			base.Tick(isFirstFrame);
			
			if(IsTopScene == false)
			{
				return;
			}
			switch(currentState)
			{
				case State.FadeWait:
					// フェード完了待ち
					if(Engine.TransitionManager.IsCompleted == false)
					{
						break;
					}
					
					// EndTransition is called only after IsCompleted is true, and the next state
					// then waits for IsReady before the opening goes on.
					Engine.TransitionManager.EndTransition();
					
					currentState = State.FadeEndWait;
					break;
					
				case State.FadeEndWait:
					// フェード中待ち
					if(Engine.TransitionManager.IsReady == false)
					{
						break;
					}
					
					currentState = State.Opening;
					break;
					
				case State.Opening:
					
					// 入力抑制時間を補填
					if(inputInhibitionTime>0.0f)
					{
						inputInhibitionTime -= Engine.GameDeltaTime;
					}
					
					// フェードアウト開始
					Engine.TransitionManager.SetCurrentType(TransitionManager.Type.Fade);
					// The closing fade starts in the same tick as Opening, and OnBack is held back
					// until EndFadeEndWait sees this fade complete.
					Engine.TransitionManager.StartTransition();
					
					currentState = State.EndFadeEndWait;
					break;
					
				case State.EndFadeEndWait:
					// フェード完了待ち
					if(Engine.TransitionManager.IsCompleted == false)
					{
						break;
					}
					OnBack();
					currentState = State.End;
					break;	
			}
		}
		
		protected override bool FadeOut(bool isFirstFrame)
		{
			// FadeOut takes one extra frame: it returns false on the first call and true on the
			// next.
			if(isFirstFrame)
			{
				return false;
			}
			
			return true;
		}
		
		public override void Uninit()
		{
		}
		
		public override bool OnButtonClicked(UI.ButtonBase buttonPressed)
		{
			if(base.OnButtonClicked(buttonPressed))
			{
				return true;
			}
			
			return false;
		}
		
		public override bool OnButtonHeld(UI.ButtonBase buttonPressed)
		{
			return false;
		}
		
		private bool ReqSkip()
		{
			// 入力抑制中なら処理しない
			if(inputInhibitionTime>0.0f)
			{
				return false;
			}
			
			// スキップ操作で、演出を飛ばす
			return InputManager.IsInputNone(0, true) == false;
		}
	}
}
