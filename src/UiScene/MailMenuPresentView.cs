/*
 * Shows the confirmation for claiming a single present and sends the claim. The main mail view
 * fills MailMenuPresentViewModel with the chosen entry before creating this scene, and FadeIn then
 * displays it and sets Main. Yes checks card capacity and starts the claim request, which Tick
 * polls until it ends. Success refreshes the player status and ends the scene; No ends it at once.
 */
using UnityEngine;

namespace UiScene
{
	public class MailMenuPresentViewModel : UiSceneViewModel
	{
		public UI.MailListButtonRoot.DispData MailData { get; private set; }

		public void Setup(UI.MailListButtonRoot.DispData data)
		{
			MailData = data;
		}
	}

	public class MailMenuPresentView : HomeMenuWithBgViewBase
	{
		enum State
		{
			None,
			Main,
			ApiGetPresent,
			CollectPresentError,
		}

		private MailMenuPresentViewModel viewModel = null;
		private UI.MailPresent presentMenu = null;
		/// <summary>
		/// Stays None until FadeIn, so clicks before the menu is shown are rejected.
		/// </summary>
		private State currentState = State.None;

		protected override bool Init(bool isFirstFrame)
		{
			viewModel = this.GetViewModel<MailMenuPresentViewModel>();
			presentMenu = UIManager.Instance.GetHomeMenuUi().MailPresentRoot;
			currentState = State.None;
			PrevSceneId = (int)UiSceneId.PresentList;
			return true;
		}

		protected override bool FadeIn(bool isFirstFrame)
		{
			presentMenu.ShowMenu ();
			presentMenu.SetData (viewModel.MailData);

			var gu = UIManager.Instance.GetGlobalMenuUi ();
			if (gu != null) {
				gu.HeaderMenuRoot.HideMenu ();
				gu.PlayerStatus.SetVisiblePlayerIcon (false);
			}

			currentState = State.Main;
			return true;
		}

		protected override void OnTopSceneChanged(bool isTopScene)
		{

		}
		/// <summary>
		/// Polled only while this scene is top; base.Tick is not called here.
		/// </summary>
		protected override void Tick(bool isFirstFrame)
		{
			if (!IsTopScene) {
				return;
			}
			switch (currentState) {
			case State.None:
                break;
			case State.Main:
                break;
			case State.ApiGetPresent:
				OnStateApiGetPresent ();
				break;
			case State.CollectPresentError:
				ExecWaitMessage ();
				break;
            }
        }

		/// <summary>
		/// Any result other than a succeeded PresentOpen request re-enables the buttons and returns
		/// to Main, so the player can retry or leave.
		/// </summary>
		private void OnStateApiGetPresent()
		{
			var api = WebApi.WebApiManager.WebApi as WebApi.PresentOpen;
			if (api != null && api.IsSucceeded) {
				OnEndGetPresentApi (api);
				currentState = State.Main;
			} else {
				presentMenu.SetAllButtonInterracterble (true);
				currentState = State.Main;
			}
		}

		private void ExecWaitMessage()
		{
			if (UIManager.Instance.IsShowingPopUpWindow (UI.PopUpWindowType.Normal)) {
				return;
			}
			currentState = State.Main;
		}

		protected override bool FadeOut(bool isFirstFrame)
		{
			if (isFirstFrame) {
				presentMenu.HideMenu ();
				return false;
			}
			return true;
		}

		public override void Uninit()
		{
			if (presentMenu != null) {
				presentMenu.HideMenu ();
			}
			var gu = UIManager.Instance.GetGlobalMenuUi ();
			if (gu != null) {
				gu.HeaderMenuRoot.HideMenu ();
			}
		}
		
		/// <summary>
		/// The base handler sees every click first, in any state; only this scene's own buttons
		/// wait for Main.
		/// </summary>
		public override bool OnButtonClicked(UI.ButtonBase buttonPressed)
		{
			if (base.OnButtonClicked(buttonPressed)) {
				return true;
			}
			if (currentState != State.Main) {
				return false;
			}
				
			switch(buttonPressed.ButtonID) {
			case UI.EButtonID.Common_Window_Yes:
				AudioManager.PlaySystemSound ((int)Sound.SeId.SE_04);
				KickGetPresentApi ();
				return true;
			case UI.EButtonID.Common_Window_No:
				AudioManager.PlaySystemSound ((int)Sound.SeId.SE_03);
				End ();
				return true;
			}
			return false;
		}

		public override bool OnButtonHeld(UI.ButtonBase buttonPressed)
		{
			return false;
		}

		/// <summary>
		/// A card present is refused locally when it would take the owned count past MaxCardCount.
		/// For example, owning 98 and claiming 3 gives 101, which is over a maximum of 100, so the
		/// error is shown and nothing is sent. Non-card presents always go to the server.
		/// </summary>
		private void KickGetPresentApi()
		{
			if (viewModel.MailData.PresentType == Machikoro.ItemType.Card) {
				int sumCount = Machikoro.MachikoroClient.ViewModel.CardCount + viewModel.MailData.PresentCount;
				if (sumCount > Machikoro.MachikoroClient.ViewModel.MaxCardCount) {
					StartMessage (ResourceManager.CommonTextTable.GetText ("MailGetError"), UiSceneView.MessageButtonType.OneButton);
					currentState = State.CollectPresentError;

					return;
				}
			}
			var webApi = new WebApi.PresentOpen (viewModel.MailData.Id);

			if (ExecWebApi (webApi)) {
				presentMenu.SetAllButtonInterracterble (false);
			}
			currentState = State.ApiGetPresent;
		}

		/// <summary>
		/// Ending the scene makes the mail view top again, and its ConfirmGetPresent state then
		/// reloads the list.
		/// </summary>
		private void OnEndGetPresentApi(WebApi.WebApiBase api)
		{
			presentMenu.SetAllButtonInterracterble (true);
			AudioManager.PlaySystemSound ((int)Sound.SeId.SE_04_02);
			Machikoro.MachikoroClient.Instance.RefreshPlayerStatus ();
			End ();
		}
	}
}
