/*
 * Scripts a second full-battle tutorial as a linear state machine: Tick runs the Exec method for
 * currentState, and each Exec waits until IncrementState is set, clears it, starts a talk message
 * and moves currentState on. The overridden battle hooks set IncrementState and return false to
 * hold the battle at a step until the tutorial catches up, or return true to let it continue. A
 * dice step compares the stopped meter with RequestedDice and records the outcome in SuccessState,
 * which the next Exec reads to pick the success text or a retry. Build steps check the card the
 * player confirmed and cancel the end of turn when it is not the expected one.
 */
using UnityEngine;
using UI;
using Machikoro.Battle;

namespace Machikoro
{
	public class TutorialFullBattle2 : TutorialBattleBase
	{
		#region State

		/// <summary>
		/// Order matters: several hooks compare states with &lt; or &gt;, so inserting a value
		/// shifts which steps they advance. Each Fail state loops onto itself until a roll matches.
		/// </summary>
		public enum State
		{
			Start,
			Introduction,
			InitialPlacement,
			Dice_Roll1,
			Dice_Roll1_Success,
			Dice_Roll1_Fail,
			Dice_Roll1_Result,
			Construct1,
			Select_Location,
			Opponent_Dice_Roll1,
			Dice_Roll2,
			Dice_Roll2_Success,
			Dice_Roll2_Fail,
			Dice_Roll2_Result,
			Construct_Final,
			Result,
			End,
		}

		private State currentState;
		public State CurrentState { get { return currentState; } }

		#endregion


		#region Data

		private TextTable textTable;
		private bool comboDone = false;
		private bool showedLocationDesc = false;
		private CardViewModel firstCard = null;

		#endregion


		#region BattleTutorialBase
		
		/// <summary>
		/// Fixes the starting board after the base setup: each SInitialCards entry pairs cardBiDs
		/// with locations by index, so in the first entry the flowerbed goes to location 2 and the
		/// flower shop to 3. Only the first of the five landmark slots is given values.
		/// </summary>
		public override void SetBattleContext( BattleContext context, BattleSettings setting )
		{
			base.SetBattleContext( context, setting );
			InitialCards = new SInitialCards[] {
				new SInitialCards() {
					cardBiDs = new string[] {"model_flowerbed", "model_flower_shop"},
					locations = new int[] {2, 3},
				},
				new SInitialCards() {
					cardBiDs =new string[] {"model_bakery", "model_cafe"},
					locations = new int[] {3, 3},
				},
			};
			InitialHand = new SInitialHand[] {
				new SInitialHand() {
					cardBiDs = new string[] {"model_flowerbed", "model_bakery", "model_wooded_area", "model_cafe", "model_club"},
				},
			};
			LandMarkDice = new int[] {3, 0, 0, 0, 0}; //←1つ目の城
			LandMarkLocation = new int[] {4, -1, -1, -1, -1};
		}
		/// <summary>
		/// Called when the player backs out of choosing a location; returning to Construct1 lets
		/// the next TurnCardTick_SelectLocation_Check step back into Select_Location through
		/// ExecConstruct1.
		/// </summary>
		public override void TurnCardLocation_GoBack()
		{
			if (CurrentState == State.Select_Location)
			{
				currentState = State.Construct1;
			}
		}
		/// <summary>
		/// Requests an advance only while still in Start, so ExecStart moves to Introduction; from
		/// Introduction on it hides the window and lets the turn-order step run.
		/// </summary>
		public override bool DecicePlayerTurnsTick_Check()
		{
			BattleScene scene = Engine.SceneBase as BattleScene;
			if (!CanProceed()) return false;
			if (CurrentState < State.Introduction)
			{
				IncrementState = true;
				return false;
			}
			HideWindow();
			return true;
		}
		/// <summary>
		/// In Start or Introduction it requests one advance per call and holds the game start; once
		/// InitialPlacement is reached the start proceeds.
		/// </summary>
		public override bool StartGameTick_Check()
		{
			if (!CanProceed()) return false;
			if (CurrentState < State.InitialPlacement)
			{
				IncrementState = true;
				return false;
			}
			HideWindow();
			return true;
		}
		/// <summary>
		/// The first dice selection in InitialPlacement triggers ExecInitialPlacement, and in
		/// Opponent_Dice_Roll1 triggers ExecOpponent_Dice_Roll1; both set a target of 6. Always
		/// returns true, so dice selection itself is not held here.
		/// </summary>
		public override bool RollDiceTick_SelectDice_Check()
		{
			if (CurrentState == State.InitialPlacement || CurrentState == State.Opponent_Dice_Roll1)
			{
				IncrementState = true;
			}
			return true;
		}
		/// <summary>
		/// Entering the roll after the flowerbed's location is chosen closes the build step;
		/// ExecSelect_Location then sets RequestedDice to 2 and DontBuildCard.
		/// </summary>
		public override bool RollDiceEnter_Check()
		{
			if (CurrentState == State.Select_Location)
			{
				IncrementState = true;
			}
			return true;
		}
		/// <summary>
		/// After a missed target the meter-stop hook sets resetGauge; here the gauge is put back to
		/// lastDiceNum and its meter cancelled once, then the flag is cleared so the reset is not
		/// repeated.
		/// </summary>
		public override bool RollDiceTick_WaitSelectDice_Check( int lastDiceNum )
		{
			BattleScene scene = Engine.SceneBase as BattleScene;
			if (!CanProceed()) return false;

			if (resetGauge)
			{
				scene.diceGauge.SetDiceNum(lastDiceNum);
				scene.diceGauge.CancelMeter();
				resetGauge = false;
			}

			HideWindow();
			return true;
		}
		/// <summary>
		/// In the four roll states the result picks the branch: a value different from
		/// RequestedDice (say 4 against 6) sets SuccessState false and resetGauge, so the Exec
		/// method moves to the Fail state and the gauge is reset for a retry; an equal value sets
		/// SuccessState true. Both return false, so the battle waits while the tutorial reacts. In
		/// other states the meter stop passes once CanProceed allows.
		/// </summary>
		public override bool RollDiceTick_WaitSelectDice_MeterStoped_Check( int playerDiceValue )
		{
			if (CurrentState == State.Dice_Roll1
				|| CurrentState == State.Dice_Roll1_Fail
				|| CurrentState == State.Dice_Roll2
				|| CurrentState == State.Dice_Roll2_Fail)
			{
				if(playerDiceValue != this.RequestedDice)
				{
					SuccessState = false;
					IncrementState = true;
					resetGauge = true;
					return false;	// Retry
				}
				else
				{
					SuccessState = true;
					IncrementState = true;
					return false;   // Pass
				}
			}
			else
			{
				if (!CanProceed()) return false;
				HideWindow();
			}
			return true;
		}
		/// <summary>
		/// Holds the dice display while waitTimer, set to 1.0 by a successful roll, counts down by
		/// game delta time. The state test advances Dice_Roll1_Success but not Dice_Roll2_Success,
		/// which lies above Dice_Roll1_Result; the second roll is advanced by
		/// CardEffectTick_PreCamera_Check instead.
		/// </summary>
		public override bool RollDiceTick_ShowDiceValue_Check()
		{
			if (!CanProceed()) return false;

			if (waitTimer > 0.0f)
			{
				waitTimer -= Engine.GameDeltaTime;
				return false;
			}

			if (CurrentState < State.Dice_Roll1_Result)
			{
				IncrementState = true;
				return false;
			}

			HideWindow();
			return true;
		}

		/// <summary>
		/// Set when a tutorial roll misses its target and consumed by
		/// RollDiceTick_WaitSelectDice_Check.
		/// </summary>
		private bool resetGauge = false;
		/// <summary>
		/// Seconds to hold the dice value after a successful tutorial roll; zero means no hold.
		/// </summary>
		private float waitTimer = 0.0f;

		/// <summary>
		/// Waits for both CanProceed and the building popup's menu to complete. For any message
		/// other than turn income while in Dice_Roll2, Dice_Roll2_Success or Dice_Roll2_Fail it
		/// requests an advance and holds the effect, which is how Dice_Roll2_Success moves to
		/// Dice_Roll2_Result.
		/// </summary>
		public override bool CardEffectTick_PreCamera_Check(BattleMessage message)
		{
			CardDetailPopup popup = UIManager.Instance.GetBuildingWindow();
			if (!CanProceed() || !popup.IsMenuComplete)
			{
				return false;
			}
			HideWindow();

			if (message.Type != BattleMessageType.GetTurnIncome && CurrentState > State.Opponent_Dice_Roll1 && CurrentState < State.Dice_Roll2_Result)
			{
				IncrementState = true;
				return false;
			}

			return true;
		}
		/// <summary>
		/// The landmark test runs first and can jump straight to Construct_Final from any earlier
		/// state once player 0's coins reach the price of landmark 0 (e.g. 10 coins against a price
		/// of 10); it sets the state directly and clears IncrementState because the 4-13 message is
		/// started here rather than by an Exec method. Otherwise states before Construct1 advance
		/// one step per call.
		/// </summary>
		public override bool TurnCardTick_SelectWaiting_Check()
		{
			BattleScene scene = Engine.SceneBase as BattleScene;
			if (!CanProceed()) return false;

			ulong lmId = battleContext.LandmarkBattleCardIdList[0];
			CardViewModel lmCard = battleContext.GetBattleCard(lmId);
			if (battleContext.Players[0].Coin >= lmCard.BattlePrice && currentState < State.Construct_Final)
			{
				// チュートリアル用テキスト
				talkMsg.ResetAssigmentText();
				talkMsg.ShowMenu();
				talkMsg.SetAssigmentText(lmCard.Name, 0);
				talkMsg.StartPlayTalkData("BattleTutorial4-13", true, false, false);
				currentState = State.Construct_Final;
				IncrementState = false;
				return false;
			}

			if (this.CurrentState < State.Construct1)
			{
				IncrementState = true;
				return false;
			}
			HideWindow();
			return true;
		}
		/// <summary>
		/// Intercepts ending the turn before the required build: in Construct1 it marks failure so
		/// ExecConstruct1 repeats the 4-7 hint; in Construct_Final it drops back to
		/// Dice_Roll2_Result, whose Exec only consumes the flag, so
		/// TurnCardTick_SelectWaiting_Check re-enters Construct_Final and starts 4-13 again. The
		/// end of turn is cancelled in both cases.
		/// </summary>
		public override bool TurnCardTick_Select_Check()
		{
			BattleScene scene = Engine.SceneBase as BattleScene;

			if (scene.EndTurn)
			{
				// 1度目終わっていない
				if (currentState == State.Construct_Final || currentState == State.Construct1)
				{
					if (currentState == State.Construct1)
					{
						SuccessState = false;
						IncrementState = true;
					}
					else
					{
						// その次へ
						currentState = State.Dice_Roll2_Result;
						IncrementState = true;
					}
					scene.CancelEndTurn();
				}
			 }

			return true;
		}
		/// <summary>
		/// In Construct1 anything but the flowerbed, or no card, is rejected: the hand is shown
		/// again and the turn end cancelled. In Construct_Final anything but a landmark sends the
		/// state back to Dice_Roll2_Result and shows the landmark cards. An accepted card sets
		/// SuccessState, so ExecConstruct1 proceeds to Select_Location.
		/// </summary>
		public override bool TurnCardTick_SelectWaiting_Validate()
		{
			BattleScene scene = Engine.SceneBase as BattleScene;
			CardViewModel lastCard = scene.enemyInfo.GetConfirmedCard();

			if (currentState == State.Construct1)
			{
				if (lastCard == null || lastCard.Bid != "model_flowerbed")
				{
					SuccessState = false;
					scene.enemyInfo.ShowHandCards(true, false);
					scene.CancelEndTurn();
					IncrementState = true;
					return false;
				}
			}
			if (currentState == State.Construct_Final)
			{
				if (lastCard == null || !lastCard.IsLandmarkCard)
				{
					currentState = State.Dice_Roll2_Result;
					scene.enemyInfo.ShowLandMarkCards(true);
					scene.CancelEndTurn();
					IncrementState = true;
					return false;
				}
			}

			SuccessState = true;
			return true;
		}
		/// <summary>
		/// From Construct1 with SuccessState true, this advance is the step into Select_Location.
		/// </summary>
		public override bool TurnCardTick_SelectLocation_Check()
		{
			if( !CanProceed() ) return false;
			if (this.CurrentState < State.Select_Location)
			{
				IncrementState = true;
				return false;
			}
			HideWindow();
			return true;
		}
		/// <summary>
		/// Waits until the result screen's Next button is interactable; before Result it advances,
		/// so ExecConstruct_Final starts the closing 4-14 message and moves to Result.
		/// </summary>
		public override bool RewardTick_Check( UI.BattleResult resultUI )
		{
			if( !resultUI.BottomMenu.ButtonNext.interactable )
				return false;
			if( !CanProceed() ) return false;
			if( this.CurrentState < State.Result )
			{
				IncrementState = true;
				return false;
			}
			HideWindow();
			return true;
		}
		/// <summary>
		/// Resets to Start with no pending advance; talkMsg is fetched here because every Exec
		/// method that shows text uses it.
		/// </summary>
		protected override bool Init()
		{
			talkMsg = UIManager.Instance.GetGlobalMenuUi().TalkMessageWindowRoot;
			IncrementState = false;
			currentState = State.Start;
			return true;
		}
		/// <summary>
		/// Returns false only in End.
		/// </summary>
		protected override bool Tick()
		{
			switch (currentState)
			{
				case State.Start: ExecStart(); break;
				case State.Introduction: ExecIntroduction(); break;
				case State.InitialPlacement: ExecInitialPlacement(); break;
				case State.Dice_Roll1: ExecDice_Roll1(); break;
				case State.Dice_Roll1_Success: ExecDice_Roll1_Success(); break;
				case State.Dice_Roll1_Fail: ExecDice_Roll1_Fail(); break;
				case State.Dice_Roll1_Result: ExecDice_Roll1_Result(); break;
				case State.Construct1: ExecConstruct1(); break;
				case State.Select_Location: ExecSelect_Location(); break;
				case State.Opponent_Dice_Roll1: ExecOpponent_Dice_Roll1(); break;
				case State.Dice_Roll2: ExecDice_Roll2(); break;
				case State.Dice_Roll2_Success: ExecDice_Roll2_Success(); break;
				case State.Dice_Roll2_Fail: ExecDice_Roll2_Fail(); break;
				case State.Dice_Roll2_Result: ExecDice_Roll2_Result(); break;
				case State.Construct_Final: ExecConstruct_Final(); break;
				case State.Result: ExecResult(); break;
				case State.End: return false;
			}
			return true;
		}
		private void ExecStart()
		{
			if (!IncrementState)
			{
				return;
			}

			IncrementState = false;
			talkMsg.ClearText();
			currentState = State.Introduction;
		}
		private void ExecIntroduction()
		{
			if (!IncrementState)
			{
				return;
			}

			IncrementState = false;
			talkMsg.ClearText();
			currentState = State.InitialPlacement;
		}
		/// <summary>
		/// The first target is 6 with GuarenteeMiracle off; the target fills text slot 0 and player
		/// 0's name slot 1.
		/// </summary>
		private void ExecInitialPlacement()
		{
			if (!IncrementState)
			{
				return;
			}

			IncrementState = false;
			RequestedDice = 6;
			GuarenteeMiracle = false;

			// チュートリアル用テキスト
			talkMsg.ResetAssigmentText();
			talkMsg.ShowMenu();
			talkMsg.SetAssigmentText("" + RequestedDice, 0);
			talkMsg.SetAssigmentText(battleContext.Players[0].Name, 1);
			talkMsg.StartPlayTalkData("BattleTutorial4-3", true, false, false);
			currentState = State.Dice_Roll1;
		}
		/// <summary>
		/// Branches on the SuccessState written by the meter-stop hook: success sets the next
		/// target to 5 and a one-second hold; failure moves to Dice_Roll1_Fail, whose Exec repeats
		/// this same branch, so the player retries until the roll matches.
		/// </summary>
		private void ExecDice_Roll1()
		{
			if (!IncrementState)
			{
				return;
			}

			IncrementState = false;
			ClearNaviagtion();	// ルーレット操作中は操作無効
			talkMsg.ResetAssigmentText();
			talkMsg.ShowMenu();
			if (SuccessState == true)
			{
				// チュートリアル用テキスト
				talkMsg.StartPlayTalkData("BattleTutorial4-4", true, false, false);
				RequestedDice = 5;
				// 演出
				waitTimer = 1.0f;
				currentState = State.Dice_Roll1_Success;
			}
			else
			{
				// チュートリアル用テキスト
				talkMsg.SetAssigmentText("" + RequestedDice, 0);
				talkMsg.StartPlayTalkData("BattleTutorial4-5", true, false, false);
				currentState = State.Dice_Roll1_Fail;
			}
		}
		private void ExecDice_Roll1_Success()
		{
			if (!IncrementState)
			{
				return;
			}

			IncrementState = false;
			ClearNaviagtion();	// ルーレット操作中は操作無効
			talkMsg.ResetAssigmentText();
			talkMsg.ShowMenu();
			// チュートリアル用テキスト
			talkMsg.StartPlayTalkData("BattleTutorial4-6", true, false, false);

			RequestedCard = null;
			currentState = State.Dice_Roll1_Result;
		}
		private void ExecDice_Roll1_Fail()
		{
			if (!IncrementState)
			{
				return;
			}

			IncrementState = false;
			ClearNaviagtion();	// ルーレット操作中は操作無効
			talkMsg.ResetAssigmentText();
			talkMsg.ShowMenu();
			if (SuccessState == true)
			{
				// チュートリアル用テキスト
				talkMsg.StartPlayTalkData("BattleTutorial4-4", true, false, false);
				RequestedDice = 5;
				// 演出
				waitTimer = 1.0f;
				currentState = State.Dice_Roll1_Success;
			}
			else
			{
				// チュートリアル用テキスト
				talkMsg.SetAssigmentText("" + RequestedDice, 0);
				talkMsg.StartPlayTalkData("BattleTutorial4-5", true, false, false);
				currentState = State.Dice_Roll1_Fail;
			}
		}
		/// <summary>
		/// RequestedDice 0 ends the forced target; the hint names the flower shop and flowerbed
		/// found with GetStageCard for index 0.
		/// </summary>
		private void ExecDice_Roll1_Result()
		{
			if (!IncrementState)
			{
				return;
			}

			IncrementState = false;
			RequestedDice = 0;

			CardViewModel	card1 = GetStageCard( 0, "model_flower_shop" );
			CardViewModel	card2 = GetStageCard( 0, "model_flowerbed" );
			talkMsg.ResetAssigmentText();
			talkMsg.ShowMenu();
			talkMsg.SetAssigmentText( card1.Name, 0 );
			talkMsg.SetAssigmentText( card2.Name, 1 );
			// チュートリアル用テキスト
			talkMsg.StartPlayTalkData("BattleTutorial4-7", true, false, false);

			currentState = State.Construct1;
		}
		/// <summary>
		/// SuccessState here comes from TurnCardTick_SelectWaiting_Validate or
		/// TurnCardTick_Select_Check: true moves on to choosing a location, false repeats the 4-7
		/// hint and stays in Construct1.
		/// </summary>
		private void ExecConstruct1()
		{
			if (!IncrementState)
			{
				return;
			}

			IncrementState = false;
			if (SuccessState == true)
			{
				currentState = State.Select_Location;
			}
			else
			{
				CardViewModel	card1 = GetStageCard( 0, "model_flower_shop" );
				CardViewModel	card2 = GetStageCard( 0, "model_flowerbed" );
				talkMsg.ResetAssigmentText();
				talkMsg.ShowMenu();
				talkMsg.SetAssigmentText( card1.Name, 0 );
				talkMsg.SetAssigmentText( card2.Name, 1 );
				// チュートリアル用テキスト
				talkMsg.StartPlayTalkData("BattleTutorial4-7", true, false, false);
			}
		}
		/// <summary>
		/// DontBuildCard stays set until ExecDice_Roll2 clears it on the next meter result.
		/// </summary>
		private void ExecSelect_Location()
		{
			if (!IncrementState)
			{
				return;
			}

			IncrementState = false;
			RequestedDice = 2;
			DontBuildCard = true;
			currentState = State.Opponent_Dice_Roll1;
		}
		/// <summary>
		/// The second target is 6 again, this time with GuarenteeMiracle on.
		/// </summary>
		private void ExecOpponent_Dice_Roll1()
		{
			if (!IncrementState)
			{
				return;
			}

			IncrementState = false;
			RequestedDice = 6;
			GuarenteeMiracle = true;

			// チュートリアル用テキスト
			talkMsg.ResetAssigmentText();
			talkMsg.ShowMenu();
			talkMsg.SetAssigmentText("" + RequestedDice, 0);
			talkMsg.StartPlayTalkData("BattleTutorial4-8", true, false, false);
			currentState = State.Dice_Roll2;
		}
		/// <summary>
		/// DontBuildCard is cleared on the first meter result of this roll, so the Fail retry path
		/// finds it already false.
		/// </summary>
		private void ExecDice_Roll2()
		{
			if (!IncrementState)
			{
				return;
			}

			IncrementState = false;
			ClearNaviagtion();	// ルーレット操作中は操作無効
			
			DontBuildCard = false;
			talkMsg.ResetAssigmentText();
			talkMsg.ShowMenu();
			if (SuccessState == true)
			{
				// チュートリアル用テキスト
				talkMsg.StartPlayTalkData("BattleTutorial4-9", true, false, false);
				// 演出
				waitTimer = 1.0f;
				currentState = State.Dice_Roll2_Success;
			}
			else
			{
				// チュートリアル用テキスト
				talkMsg.SetAssigmentText("" + RequestedDice, 0);
				talkMsg.StartPlayTalkData("BattleTutorial4-10", true, false, false);
				currentState = State.Dice_Roll2_Fail;
			}
		}
		private void ExecDice_Roll2_Success()
		{
			if (!IncrementState)
			{
				return;
			}

			IncrementState = false;
			ClearNaviagtion();	// ルーレット操作中は操作無効
			talkMsg.ResetAssigmentText();
			talkMsg.ShowMenu();
			// チュートリアル用テキスト
			talkMsg.StartPlayTalkData("BattleTutorial4-12", true, false, false);

			RequestedCard = null;
			// No later step in this class sets a dice target again.
			RequestedDice = 0;
			currentState = State.Dice_Roll2_Result;
		}
		private void ExecDice_Roll2_Fail()
		{
			if( !IncrementState )
			{
				return;
			}

			IncrementState = false;
			ClearNaviagtion();	// ルーレット操作中は操作無効
			talkMsg.ResetAssigmentText();
			talkMsg.ShowMenu();
			if( SuccessState == true )
			{
				talkMsg.StartPlayTalkData("BattleTutorial4-9", true, false, false);
				waitTimer = 1.0f;
				currentState = State.Dice_Roll2_Success;
			}
			else
			{
				talkMsg.SetAssigmentText( "" + RequestedDice, 0 );
				talkMsg.StartPlayTalkData("BattleTutorial4-10", true, false, false);
				currentState = State.Dice_Roll2_Fail;
			}
		}
		/// <summary>
		/// Only consumes the flag; leaving this state is done by TurnCardTick_SelectWaiting_Check
		/// once player 0's coins cover the landmark.
		/// </summary>
		private void ExecDice_Roll2_Result()
		{
			if (!IncrementState)
			{
				return;
			}
			IncrementState = false;
		}

		/// <summary>
		/// Closes the building popup before the closing 4-14 message naming player 0.
		/// </summary>
		private void ExecConstruct_Final()
		{
			if (!IncrementState)
			{
				return;
			}

			IncrementState = false;
			CardDetailPopup popup = UIManager.Instance.GetBuildingWindow();
			popup.HideMenu();
			talkMsg.ResetAssigmentText();
			talkMsg.ShowMenu();
			talkMsg.SetAssigmentText(battleContext.Players[0].Name, 0);
			talkMsg.StartPlayTalkData("BattleTutorial4-14", true, false, false);
			currentState = State.Result;
		}
		/// <summary>
		/// The next advance moves to End, after which Tick returns false.
		/// </summary>
		private void ExecResult()
		{
			if( !IncrementState )
			{
				return;
			}

			IncrementState = false;
			currentState = State.End;
		}
		/// <summary>
		/// Once isDone is set, cleanup is skipped, including the base Uninit; otherwise navigation
		/// and the window are cleared before the base teardown.
		/// </summary>
		public override void Uninit()
		{
			if( isDone ) return;
			ClearNaviagtion();
			HideWindow();
			base.Uninit();
		}
		#endregion
	}
}
