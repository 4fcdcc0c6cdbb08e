/*
 * Acts as the prologue's entry scene and draws nothing itself. Init fetches its view model and the
 * prologue menu UI. On its first Tick as the top scene it sets up the name-input and avatar-select
 * view models and changes to the avatar-select scene. The avatar-select view model receives false
 * and the name-input scene id as its setup arguments.
 */
using UI;
using UnityEngine;

namespace UiScene
{
	public class PrologueMenuMainViewModel : UiSceneViewModel
	{
		public void Setup()
		{
		}
	}
	
	public class PrologueMenuMainView : AppUiSceneView
	{
		private enum State
		{
			None,
			Main,
		}
		
		private PrologueMenuMainViewModel	viewModel;
		private UI.PrologueMenuUi			prologueMenuUI;
		private State						state;
		
		protected override bool Init(bool isFirstFrame)
		{
			viewModel		= this.GetViewModel<PrologueMenuMainViewModel>();
			prologueMenuUI	= EngineSingleton<UIManager>.Instance.GetPrologueMenuUi();
			state			= State.Main;
			return true;
		}
		
		protected override bool FadeIn(bool isFirstFrame)
		{
			return true;
		}
		
		protected override void OnTopSceneChanged(bool isTopScene)
		{
		}
		
		protected override void Tick(bool isFirstFrame)
		{
			base.Tick(isFirstFrame);
			// Nothing advances while another scene is on top, so the hand-off waits until this
			// scene is the top one.
			if(IsTopScene == false)
			{
				return;
			}
			
			switch(state)
			{
				case State.Main:
					OnMain();
					break;
			}
		}
		
		protected override bool FadeOut(bool isFirstFrame)
		{
			if(isFirstFrame)
			{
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
		
		private bool OnMain()
		{
			// Both view models are set up before ChangeNextScene, so they already hold their
			// settings when the avatar-select scene starts.
			PrologueMenuInputNameViewModel viewModelInputName = GetViewModel<PrologueMenuInputNameViewModel>((int)UiSceneId.PrologueMenuInputName);
			viewModelInputName.Setup();
			
			AvatarSelectMenuMainViewModel viewModelAvatarSelect = GetViewModel<AvatarSelectMenuMainViewModel>((int)UiSceneId.AvatarSelectMenuMain);
			viewModelAvatarSelect.Setup(false, (int)UiSceneId.PrologueMenuInputName);
			
			ChangeNextScene((int)UiSceneId.AvatarSelectMenuMain, false);
			return true;
		}
	}
}
