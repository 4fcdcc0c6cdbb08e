/*
 * Runs the diamond-present tutorial step as a per-frame state machine. Init shows talk
 * PresentDiamondTutorial1-1. Once that talk ends, ExecStart shows a result popup, plays the
 * diamond flight effect and counts the on-screen diamonds up by the amount taken from the
 * DiamondPresent1Done progress data. After the popup closes, ExecPostApi sends TutorialNextStep
 * for that progress, and ExecWaitApi either ends on success or posts again.
 */
using UnityEngine;
using UI;
using UiScene;

namespace Machikoro
{
	public class TutorialPresentDiamond : TutorialBase
	{
		private enum State
		{
			None,
			Start,
			PostApi,
			WaitApi,
			End,
		}

		#region Const variables
		private const int kGiveDiamondCount	= 100;
		#endregion

		#region Class variables
		private State state;
		private TalkMessageWindowRoot tutorialMsg = null;
		private GameProgress	TargetGameProgress = GameProgress.DiamondPresent1Done;
		/// <summary>
		/// Top UI scene id saved just before the web call; ExecWaitApi does nothing until the top
		/// scene is this id again.
		/// </summary>
		private int				currentTopUISceneId = -1;
		#endregion Class variables
		
		#region Tutorial things
		protected override bool Init()
		{
			tutorialMsg	= UIManager.Instance.GetGlobalMenuUi().TalkMessageWindowRoot;
			if ( tutorialMsg != null )
			{
				tutorialMsg.ResetAssigmentText();
				tutorialMsg.ShowMenu();
				tutorialMsg.StartPlayTalkData("PresentDiamondTutorial1-1", false, false, false);
			}
			
			state = State.Start;
			return true;
		}

		protected override bool Tick()
		{
			// The input-blocking background is refreshed every frame except at End, where Tick
			// returns false.
			if (state != State.End)
			{
				UpdatePreventableButtonBG(true);
			}

			switch (state)
			{
				case State.Start:	ExecStart();	break;
				case State.PostApi:	ExecPostApi();	break;
				case State.WaitApi:	ExecWaitApi();	break;
				case State.End:		return false;
			}
			
			return true;
		}
		
		protected override bool End()
		{
			if ( tutorialMsg != null )
			{
				tutorialMsg.HideMenu();
			}

			return true;
		}

		public override void Uninit()
		{
			base.Uninit();

			HidePreventableButtonBG();

			if (tutorialMsg != null)
			{
				tutorialMsg.HideMenu();
			}
		}
		#endregion Tutorial things

		private void ExecStart()
		{
			if ( tutorialMsg != null )
			{
				if ( tutorialMsg.IsPlaying() )
				{
					return;
				}

				tutorialMsg.HideMenu();
			}

			GameProgressData gpd= ResourceManager.GameProgressDatabase.GetData((int)TargetGameProgress);
			int diamondGetValue = 0;
			// With no items, the popup and the effect show 0 diamonds.
			if (gpd.Items != null && gpd.Items.Length > 0 )
			{
				diamondGetValue = gpd.Items[0].Diamond;
			}
			AudioManager.PlaySystemSound( 126 );
			float present_wait_time;
			string popupWindowText= ResourceManager.CommonTextTable.GetFormatText("ShopMilionBuyResult", diamondGetValue);
			PopUpInfo info = new PopUpInfo(EPopUpLayout.Button1, popupWindowText);
			UIManager.Instance.ShowPopUpWindow( info, false, false );

			PlayerInfoViewModel vm= MachikoroClient.ViewModel.PlayerInfo;
			int diamondValue = vm.Diamond;

			PlayerStatusRoot psr= UIManager.Instance.GetGlobalMenuUi().PlayerStatus;

			Vector3 screenPlayDiamondPos		= new Vector3(0, -150, 0);
			Vector3 screenPlayerStatusDiamondPos= psr.Diamond.DiamondIcon.transform.position;
			
			// The start point is the status icon position shifted 150 up on Y; for an icon at
			// (300, 400, 0) it is (300, 550, 0).
			Vector3 startPos	= screenPlayerStatusDiamondPos - screenPlayDiamondPos;

			float limit_flight_time= 0.25f;

			BattleMedalEffect diamondEffect= UIManager.Instance.GetGlobalMenuUi().DiamondGetEffect;
			diamondEffect.gameObject.SetActive(true);
			diamondEffect.Play(diamondGetValue, limit_flight_time, screenPlayDiamondPos, screenPlayerStatusDiamondPos, startPos, true );

			present_wait_time= limit_flight_time * 3.0f;

			// Counts the shown value from the current total up to total plus the gift; the
			// progress itself is posted to the server later, in ExecPostApi.
			psr.SetDiamondValue( diamondValue, diamondValue + diamondGetValue, 0.5f, 0.6f);

			state = State.PostApi;
		}
		
		private void ExecPostApi()
		{
			// Waits until the player closes the result popup before posting.
			if ( UIManager.Instance.IsShowingPopUpWindow( PopUpWindowType.Normal ) )
			{
				return;
			}

			AnalysisManager.Diamond100();
			currentTopUISceneId	= UiSceneManager.Instance.TopSceneId;

			WebApi.TutorialNextStep api = new WebApi.TutorialNextStep(TargetGameProgress);
			bool bCallApi = AppUiSceneView.ExecWebApi(api, 0, true);
			// If ExecWebApi returns false, the state stays PostApi and the call is attempted again
			// next frame.
			if ( bCallApi )
			{
				state = State.WaitApi;
			}
			else
			{
			}
		}

		private void ExecWaitApi()
		{
			if ( UiSceneManager.Instance.TopSceneId != currentTopUISceneId )
			{
				return;
			}
			
			WebApi.WebApiBase api = WebApi.WebApiManager.WebApi;
			if ( api != null && api.IsSucceeded )
			{
				ShowPreventableButtonBG();
				state = State.End;
			}
			else
			{
				// A missing or failed result posts again, with no retry limit.
				state = State.PostApi;
			}
		}
	}
}
