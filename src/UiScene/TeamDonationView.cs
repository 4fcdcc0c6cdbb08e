/*
 * Lets the player give one of four fixed gold amounts to their team, through a Select, Confirm,
 * SendDonation and Result cycle polled in Tick. A donation button stores its amount and opens a
 * yes/no popup showing the converted point value. Yes sends a TeamDonate request, and success
 * shows a result popup with the team's available points. Every cancel, failure or closed result
 * popup reopens the donation window and returns to Select. The scene to go back to comes from
 * TeamDonationViewModel, filled through its Setup.
 */
using UnityEngine;
using UI;
using Machikoro;

namespace UiScene
{
public class TeamDonationViewModel : UiSceneViewModel
	{
		/// <summary>
		/// Scene to return to on back; FadeIn copies it into PrevSceneId.
		/// </summary>
		public UiSceneId PrevSceneId;

		public void Setup(UiSceneId prevScene)
		{
			PrevSceneId = prevScene;
		}
	}

	public class TeamDonationView : TeamMenuViewBase
	{
		private enum EState
		{
			Select,
			Confirm,
			SendDonation,
			Result,
		}

		private TeamDonationViewModel viewModel;
		private UI.TeamMenuUi teamMenu;
		private UI.CommonMenuUi commonMenu;
		private EState state;
		/// <summary>
		/// Gold amount of the last pressed donation button. It is used by the confirm text, the
		/// request and the result text.
		/// </summary>
		private int donateValue;

		/// <summary>
		/// Gold amounts offered as donation buttons, passed to the window on every reopen.
		/// </summary>
		private int[] donationValues = new int[] { 1000, 5000, 10000, 50000 };

		protected override bool Init(bool isFirstFrame)
		{
			SetDisableBottombutton(false);

			viewModel = GetViewModel<TeamDonationViewModel>();

			teamMenu = EngineSingleton<UIManager>.Instance.GetTeamMenuUi();

			commonMenu = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();

			ShowsBg = false;

			return true;
		}

		protected override bool FadeIn(bool isFirstFrame)
		{
			PrevSceneId = (int)viewModel.PrevSceneId;

			teamMenu.DonationWindow.ShowMenu();
			teamMenu.DonationWindow.Setup(donationValues, null);

			AudioManager.PlaySystemSound((int)Sound.SeId.SE_100, 1f);

			if (EngineSingleton<TutorialManager>.Instance.ShowsHelp(HelpFlags.TeamHome_Donatyion))
			{
				EngineSingleton<TutorialManager>.Instance.ShowHelp("SceneTips_TeamHome_Donation", HelpFlags.TeamHome_Donatyion);
			}

			state = EState.Select;
			return true;
		}

		protected override void OnTopSceneChanged(bool isTopScene)
		{
		}

		protected override void Tick(bool isFirstFrame)
		{
			if (IsTopScene == false)
			{
				return;
			}

			UIManager uiManager = EngineSingleton<UIManager>.Instance;

			switch (state)
			{
				case EState.Select:
					break;

				// 確認ダイアログ回答
				case EState.Confirm:
					if (!uiManager.IsShowingPopUpWindow(PopUpWindowType.Normal))
					{
						// The && short-circuits, so ApiSendDonation runs only for Yes. A Yes whose
						// request cannot start, such as one whose converted value is 0, also falls
						// into the reopen branch.
						if (uiManager.GetPopUpWindowButtonID(PopUpWindowType.Normal) == UI.EButtonID.Common_Window_Yes && ApiSendDonation())
						{
							// The window stays disabled while the request runs and is set up again
							// when Select resumes.
							teamMenu.DonationWindow.SetEnabled(false);
							AudioManager.PlaySystemSound((int)Sound.SeId.SE_04, 1f);
						}
						else
						{
							AudioManager.PlaySystemSound((int)Sound.SeId.SE_01, 1f);
							teamMenu.DonationWindow.ShowMenu();
							teamMenu.DonationWindow.Setup(donationValues, null);
							state = EState.Select;
						}
					}
					break;

				// 寄付送信
				case EState.SendDonation:
					OnApiSendDonation();
					break;

				// 結果画面
				case EState.Result:
					if (!uiManager.IsShowingPopUpWindow(PopUpWindowType.Normal))
					{
						AudioManager.PlaySystemSound((int)Sound.SeId.SE_01, 1f);
						teamMenu.DonationWindow.ShowMenu();
						teamMenu.DonationWindow.Setup(donationValues, null);
						state = EState.Select;
					}
					break;
			}

			// The base Tick runs every frame that this scene is on top, after the state step.
			base.Tick(isFirstFrame);
		}

		private bool ApiSendDonation()
		{
			// Integer division truncates. If the rate were 1000, then 5000 gold gives 5 points,
			// and an amount below the rate gives 0, in which case nothing is sent and false is
			// returned.
			int inputValue = donateValue / MachikoroClient.GameConfig.team_point_gold_rate;

			if (inputValue <= 0) return false;

			WebApi.TeamDonate api = new WebApi.TeamDonate(inputValue);

			if (ExecWebApi(api))
			{
				state = EState.SendDonation;
				return true;
			}

			return false;
		}

		private void OnApiSendDonation()
		{
			// Polls each frame until the request finishes; the state stays SendDonation meanwhile.
			if (WebApi.WebApiManager.WebApi.IsFinished)
			{
				if (WebApi.WebApiManager.WebApi.IsSucceeded)
				{
					UIManager ui = EngineSingleton<UIManager>.Instance;
					// The result text shows the donated gold and the team's available points as
					// read from the client view model at this moment.
					double point = MachikoroClient.ViewModel.MyTeam.AvailableTeamPoint;
					string str = ResourceManager.CommonTextTable.GetFormatText("TeamDonateResult", donateValue, point);
					PopUpInfo info = new PopUpInfo(EPopUpLayout.Button1, str);
					ui.ShowPopUpWindow(info);

					state = EState.Result;
				}
				else
				{
					teamMenu.DonationWindow.ShowMenu();
					teamMenu.DonationWindow.Setup(donationValues, null);
					state = EState.Select;
				}
			}
		}

		protected override bool FadeOut(bool isFirstFrame)
		{
			if (isFirstFrame)
			{
				teamMenu.DonationWindow.HideMenu();
				return false;
			}

			// Completes only after the donation window reports it is no longer showing.
			if (teamMenu.DonationWindow.IsShowing) return false;

			return true;
		}

		public override void Uninit()
		{
		}

		public override bool OnButtonClicked(ButtonBase buttonPressed)
		{
			if (base.OnButtonClicked(buttonPressed)) return true;

			switch (buttonPressed.ButtonID)
			{
				// 寄付
				case EButtonID.Team_Donation:
					// Presses outside Select are still consumed, so no second confirmation opens
					// while one is pending or a request is running.
					if (state == EState.Select)
					{
						AudioManager.PlaySystemSound((int)Sound.SeId.SE_01, 1f);

						TeamDonationButton button = buttonPressed.GetComponent<UI.TeamDonationButton>();
						donateValue = button.Value;

						// Same truncating conversion as ApiSendDonation, shown in the confirmation
						// text.
						int inputValue = donateValue / MachikoroClient.GameConfig.team_point_gold_rate;

						string str = ResourceManager.CommonTextTable.GetFormatText("TeamDonateConfirm", donateValue, inputValue);

						PopUpInfo info = new PopUpInfo(EPopUpLayout.Button2, str);

						EngineSingleton<UIManager>.Instance.ShowPopUpWindow(info, false);

						state = EState.Confirm;
					}

					return true;

				// 終了
				case EButtonID.Common_Window_Close:

					AudioManager.PlaySystemSound((int)Sound.SeId.SE_03, 1f);
					AudioManager.PlaySystemSound((int)Sound.SeId.SE_03, 1f);

					OnBack();

					return true;
			}

			return false;
		}
	}
}
