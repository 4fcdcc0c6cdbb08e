/*
 * Shows a one-button message built from the view model's text key and count, then closes itself.
 * FadeIn plays a sound and starts the message. Tick calls OnBack on the first frame in which no
 * normal pop-up window is showing.
 */
using UI;
using UnityEngine;

namespace UiScene
{

	public class StatusNotificationAfterLoginView : UiSceneView
	{
		public StatusNotificationAfterLoginViewModel viewModel;


		protected override bool Init(bool isFirstFrame)
		{
			this.viewModel = GetViewModel<StatusNotificationAfterLoginViewModel>();
			return true;
		}

		protected override bool FadeIn(bool isFirstFrame)
		{
			AudioManager.PlaySystemSound(
				(int)Sound.SeId.SE_100 ,
				1f );
			string messageText = ResourceManager.CommonTextTable.GetFormatText(
				viewModel.MessageKey, (object)viewModel.Count);
			StartMessage(
				messageText,
				UiSceneView.MessageButtonType.OneButton,
				UiSceneView.MessageErrorType.None);
			return true;
		}

		protected override void OnTopSceneChanged(bool isTopScene)
		{

		}

		protected override void Tick (bool isFirstFrame)
		{
			// Tick waits while the message pop-up is open, and once it has closed, OnBack leaves
			// this scene.
			if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(PopUpWindowType.Normal))
			{
				return;
			}
			this.OnBack();
		}



		protected override bool FadeOut (bool isFirstFrame)
		{
			return true;
		}

		public override void Uninit()
		{
		}
	}
}
