/*
 * Drives a scripted two-player tutorial battle as a linear state machine over the State enum. The
 * battle calls the overridden *_Check and *_Validate hooks. Each hook either returns true to let
 * the battle continue, or sets IncrementState and returns false to hold the battle there. Tick
 * then runs the Exec method for the current state. Each Exec method does nothing until
 * IncrementState is set; it then clears the flag, plays a talk script, sets RequestedDice,
 * RequestedCard or other values, and moves currentState on. Several hooks compare states with <
 * and >, so the enum order is part of the logic.
 */
using System;
using Machikoro.Battle;
using UnityEngine;
using UI;

namespace Machikoro {
	/// <summary>
	/// チュートリアルフルバトル UIレベル
	/// </summary>
	public class TutorialFullBattle : TutorialBattleBase {
		/// <summary>
		/// Order matters: hooks test ranges such as currentState &gt; Opponent_Dice_Roll1
		/// &amp;&amp; currentState &lt; Opponent_Construct1_Description, so inserting or reordering
		/// members changes which steps those hooks advance.
		/// </summary>
		public enum State {
			Start = 0,
			Introduction,
			InitialPlacement,

			Dice_Roll1,
			Dice_Roll1_Income,
			Construct1,

			Select_Location,

			Opponent_Dice_Roll1,
			Opponent_Dice_Roll1_Icome,
			Opponent_Dice_Roll1_Show_BLDG,
			Opponent_Dice_Roll1_Description,
			Opponent_Construct1,
			Opponent_Construct1_BLDG,
			Opponent_Construct1_Description,



			Dice_Roll2,
			Construct2,

			Opponent_Dice_Roll2,
			Opponent_Dice_Roll2_End,

			Dice_Roll3,
			Dice_Roll3_Result,
			Dice_Roll3_Income,
			Dice_Roll3_BLDG,
			Dice_Roll3_Description,

			Construct_Final,

			Result,
			End,
		}

		private State currentState;
		private TextTable textTable;
		private bool comboDone;
		private bool showedLocationDesc;
		private CardViewModel firstCard;

		public TutorialFullBattle()
		{
		}

		public State CurrentState {
			get {
				return this.currentState;
			}
		}

		/// <summary>
		/// Fixes the opening layout. Player 0 gets flowerbed at location 2 and club at 3. Player 1
		/// gets two flowerbeds at 3 and 4. Only the first landmark slot gets a dice value (3) and a
		/// location (4); the other four are -1.
		/// </summary>
		public override void SetBattleContext( BattleContext context, Machikoro.Battle.BattleSettings setting )
		{
			base.SetBattleContext( context, setting );
			NoDiceGauge = true;

			InitialCards = new TutorialBattleBase.SInitialCards[]{
				new TutorialBattleBase.SInitialCards{ cardBiDs = new string[]{"model_flowerbed", "model_club"}, locations = new int[]{2,3}},
				new TutorialBattleBase.SInitialCards{ cardBiDs = new string[]{"model_flowerbed", "model_flowerbed"}, locations = new int[]{3,4}},
			};

			LandMarkDice = new int[]{3,0,0,0,0};
			LandMarkLocation = new int[]{4,-1,-1,-1,-1};
		}


		/// <summary>
		/// Backing out of location selection returns to Construct1, so the next advance runs
		/// ExecConstruct1 again instead of ExecSelect_Location.
		/// </summary>
		public override void TurnCardLocation_GoBack()
		{
			if (CurrentState == State.Select_Location) {
				this.currentState = State.Construct1;
			}
		}


		/// <summary>
		/// In Start this only flags an advance and holds the battle, so ExecStart plays the first
		/// script and moves to Introduction. From then on the hook hides the window and lets turn
		/// order proceed once CanProceed allows it.
		/// </summary>
		public override bool DecicePlayerTurnsTick_Check()
		{
			BattleScene scene = Engine.SceneBase as BattleScene;
			if (!this.CanProceed())  return false;

			if (currentState < State.Introduction) {
				IncrementState = true;
				return false;
			}

			HideWindow();
			return true;
		}


		/// <summary>
		/// Holds the game start while in Introduction. ExecIntroduction then plays its script and
		/// reaches InitialPlacement, after which this passes.
		/// </summary>
		public override bool StartGameTick_Check()
		{
			if (!this.CanProceed()) return false;

			if (currentState < State.InitialPlacement) {
				IncrementState = true;
				return false;
			}

			HideWindow();
			return true;
		}

		/// <summary>
		/// Never blocks dice selection, but in these three states it queues the next step.
		/// InitialPlacement goes to Dice_Roll1 with RequestedDice 4.
		/// Opponent_Construct1_Description picks the second roll. Opponent_Dice_Roll2_End sets
		/// RequestedDice 6 for the third roll.
		/// </summary>
		public override bool RollDiceTick_SelectDice_Check()
		{
			if (CurrentState == State.InitialPlacement ||
			    CurrentState == State.Opponent_Construct1_Description ||
			    CurrentState == State.Opponent_Dice_Roll2_End) {
				IncrementState = true;
			}

			return true;
		}

		/// <summary>
		/// Queues ExecSelect_Location or ExecConstruct2 as a roll begins; both set RequestedDice
		/// for that roll.
		/// </summary>
		public override bool RollDiceEnter_Check()
		{
			if (CurrentState == State.Select_Location || CurrentState == State.Construct2) {
				IncrementState = true;
			}

			return true;
		}


		public override bool RollDiceTick_AnimRolled_Check(int lastDiceNum)
		{
			if (!this.CanProceed()) return false;

			HideWindow();
			return true;
		}


		public override bool RollDiceTick_WaitSelectDice_Check( int lastDiceNum )
		{
			if (!this.CanProceed()) return false;

			HideWindow();
			return true;
		}


		/// <summary>
		/// Waits for both the talk window and the building popup. From Dice_Roll3 through
		/// Dice_Roll3_BLDG, each call advances one state and holds the reroll. Four blocked calls
		/// therefore pass through Result, Income (which opens the club popup) and BLDG to reach
		/// Dice_Roll3_Description, after which the reroll proceeds.
		/// </summary>
		public override bool RollDiceTick_Reroll_Check()
		{
			CardDetailPopup window = UIManager.Instance.GetBuildingWindow();
			if (!this.CanProceed() || !window.IsMenuComplete) return false;

			HideWindow();
			if (CurrentState >= State.Dice_Roll3 && CurrentState < State.Dice_Roll3_Description) {
				IncrementState = true;
				return false;
			}

			return true;
		}

		/// <summary>
		/// Only turn-income messages can advance the script. Dice_Roll1_Income itself is excluded,
		/// so that income passes while the state waits for the build prompt.
		/// </summary>
		public override bool CardEffectTick_PreCamera_Check( BattleMessage message )
		{
			CardDetailPopup window = UIManager.Instance.GetBuildingWindow();
			if (!this.CanProceed() || !window.IsMenuComplete) return false;

			HideWindow();
			if (message.Type == BattleMessageType.GetTurnIncome) {
				if (currentState == State.Opponent_Dice_Roll2) {
					IncrementState = true;
					return false;
				}
				else if (currentState < State.Dice_Roll1_Income || (currentState > State.Dice_Roll1_Income && currentState < State.Opponent_Dice_Roll1_Description)) {
					IncrementState = true;
					return false;
				}
			}

			return true;
		}


		/// <summary>
		/// The first landmark card is the goal. Once player 0's coins reach its BattlePrice before
		/// Construct_Final, the script jumps straight to Construct_Final and prompts a build with
		/// the card's name. IncrementState is cleared, so ExecConstruct_Final waits for a later
		/// trigger.
		/// </summary>
		public override bool TurnCardTick_SelectWaiting_Check()
		{
			BattleScene scene = Engine.SceneBase as BattleScene;
			if (!this.CanProceed()) return false;

			ulong cardInstanceId = battleContext.LandmarkBattleCardIdList[0];
			CardViewModel card = battleContext.GetBattleCard(cardInstanceId);
			if (battleContext.Players[0].Coin >= card.BattlePrice && currentState < State.Construct_Final) {
				talkMsg.ResetAssigmentText();
				talkMsg.SetAssigmentText( card.Name, 0 );
				talkMsg.ShowMenu();
				talkMsg.StartPlayTalkData("BattleTutorial3-12", true, false, false);
				currentState = State.Construct_Final;
				IncrementState = false;
				return false;
			}
			else if (currentState < State.Construct1 || (currentState >= State.Dice_Roll2 && currentState < State.Construct2))
			{
				IncrementState = true;
				return false;
			}

			HideWindow();
			return true;
		}


		/// <summary>
		/// Ending the turn is refused at the two steps where the player must build; the end turn is
		/// cancelled in both cases.
		/// </summary>
		public override bool TurnCardTick_Select_Check()
		{
			BattleScene scene = Engine.SceneBase as BattleScene;
			if (scene.EndTurn) {
				if (currentState == State.Construct_Final || currentState == State.Construct1) {
					// With SuccessState false, ExecConstruct1 replays the build prompt instead of
					// moving to Select_Location.
					if (currentState == State.Construct1) {
						SuccessState = false;
						IncrementState = true;
					} else {
						currentState = State.Dice_Roll3_Description;
						IncrementState = true;
					}


					scene.CancelEndTurn();
				}
			}

			return true;
		}


		/// <summary>
		/// Runs when the player confirms a build. The confirmed card comes from scene.enemyInfo.
		/// </summary>
		public override bool TurnCardTick_SelectWaiting_Validate()
		{
			BattleScene scene = Engine.SceneBase as BattleScene;
			CardViewModel card = scene.enemyInfo.GetConfirmedCard();
			// Nothing confirmed at the first build: mark failure, reopen the hand cards and cancel
			// the end turn, so ExecConstruct1 replays the prompt.
			if (currentState == State.Construct1 && card == null) {
				SuccessState = false;
				scene.enemyInfo.ShowHandCards(true, false);
				scene.CancelEndTurn();
				IncrementState = true;
				return false;
			}
			else if (currentState == State.Construct_Final) {
				// At the final step, only a landmark card is accepted. Anything else shows the
				// landmark cards and drops back to Dice_Roll3_Description, which re-triggers the
				// landmark prompt as described above.
				if (card == null || card.IsLandmarkCard == false) {
					currentState = State.Dice_Roll3_Description;
					scene.enemyInfo.ShowLandMarkCards(true);
					scene.CancelEndTurn();
					IncrementState = true;
					return false;
				}
			}

			// Recorded for ExecConstruct1, which moves to Select_Location only when this is true.
			SuccessState = true;
			return true;
		}

		/// <summary>
		/// Reached after a valid first build while in Construct1. It advances to Select_Location
		/// and holds, and passes once the state has been reached.
		/// </summary>
		public override bool TurnCardTick_SelectLocation_Check()
		{
			if (!this.CanProceed()) return false;

			if (currentState < State.Select_Location) {
				IncrementState = true;
				return false;
			}

			HideWindow();
			return true;
		}


		/// <summary>
		/// After the opponent's build finishes, each call from Opponent_Dice_Roll1_Icome through
		/// Opponent_Construct1_BLDG steps one state and holds. Waiting on IsMenuComplete keeps the
		/// popup opened by ExecOpponent_Construct1 on screen until it has finished.
		/// </summary>
		public override bool TurnCardTick_Done_Check()
		{
			CardDetailPopup window = UIManager.Instance.GetBuildingWindow();
			if (!this.CanProceed() || !window.IsMenuComplete) return false;
			HideWindow();


			if (currentState > State.Opponent_Dice_Roll1 && currentState < State.Opponent_Construct1_Description) {
				IncrementState = true;
				return false;
			}

			return true;
		}


		/// <summary>
		/// Waits for the result screen's Next button as well as the talk window. Any state before
		/// Result is advanced first, such as Construct_Final, which plays the closing script.
		/// </summary>
		public override bool RewardTick_Check( UI.BattleResult resultUI )
		{
			if (!resultUI.BottomMenu.ButtonNext.interactable) return false;
			if (!this.CanProceed()) return false;

			if (currentState < State.Result) {
				IncrementState = true;
				return false;
			}

			HideWindow();
			return true;
		}

		/// <summary>
		/// Takes the shared talk window and resets to Start with no pending advance.
		/// </summary>
		protected override bool Init()
		{
			talkMsg = UIManager.Instance.GetGlobalMenuUi().TalkMessageWindowRoot;

			IncrementState = false;
			currentState = State.Start;
			return true;
		}

		/// <summary>
		/// Called repeatedly. It returns false only once End is reached; every other state keeps
		/// the tutorial running.
		/// </summary>
		protected override bool Tick()
		{
			switch (currentState) {
				case State.Start:
					ExecStart();
					break;

				case State.Introduction:
					ExecIntroduction();
					break;

				case State.InitialPlacement:
					ExecInitialPlacement();
					break;
					
				case State.Dice_Roll1:
					ExecDice_Roll1();
					break;

				case State.Dice_Roll1_Income:
					ExecDice_Roll1_Income();
					break;
					
				case State.Construct1:
					ExecConstruct1();
					break;

				case State.Select_Location:
					ExecSelect_Location();
					break;

				case State.Opponent_Dice_Roll1:
					ExecOpponent_Dice_Roll1();
					break;

				case State.Opponent_Dice_Roll1_Icome:
					ExecOpponent_Dice_Roll1_Icome();
					break;

				case State.Opponent_Dice_Roll1_Show_BLDG:
					ExecOpponent_Dice_Roll1_Show_BLDG();
					break;

				case State.Opponent_Dice_Roll1_Description:
					ExecOpponent_Dice_Roll1_Description();
					break;

				case State.Opponent_Construct1:
					ExecOpponent_Construct1();
					break;

				case State.Opponent_Construct1_BLDG:
					ExecOpponent_Construct1_BLDG();
					break;

				case State.Opponent_Construct1_Description:
					ExecOpponent_Construct1_Description();
					break;


				case State.Dice_Roll2:
					ExecDice_Roll2();
					break;
					
				case State.Construct2:
					ExecConstruct2();
					break;

				case State.Opponent_Dice_Roll2:
					ExecOpponent_Dice_Roll2();
					break;

				case State.Opponent_Dice_Roll2_End:
					ExecOpponent_Dice_Roll2_End();
					break;


				case State.Dice_Roll3:
					ExecDice_Roll3();
					break;

				case State.Dice_Roll3_Result:
					ExecDice_Roll3_Result();
					break;

				case State.Dice_Roll3_Income:
					ExecDice_Roll3_Income();
					break;

				case State.Dice_Roll3_BLDG:
					ExecDice_Roll3_BLDG();
					break;

				case State.Dice_Roll3_Description:
					ExecDice_Roll3_Description();
					break;

				case State.Construct_Final:
					ExecConstruct_Final();
					break;

				case State.Result:
					ExecResult();
					break;

				case State.End:
					return false;

				default:
					break;
			}
			

			return true;
		}

		private void ExecStart()
		{
			if (!IncrementState) return;

			IncrementState = false;

			talkMsg.ResetAssigmentText();
			talkMsg.ShowMenu();
			talkMsg.StartPlayTalkData("BattleTutorial3-1", true, false);

			currentState = State.Introduction;
		}

		private void ExecIntroduction()
		{
			if (!IncrementState) return;

			IncrementState = false;

			talkMsg.ResetAssigmentText();
			talkMsg.ShowMenu();
			talkMsg.StartPlayTalkData("BattleTutorial3-2", true, false);

			currentState = State.InitialPlacement;
		}

		/// <summary>
		/// No script here; this only sets the dice for the player's first roll.
		/// </summary>
		private void ExecInitialPlacement()
		{
			if (!IncrementState) return;

			IncrementState = false;

			RequestedDice = 4;

			currentState = State.Dice_Roll1;
		}

		private void ExecDice_Roll1()
		{
			if (!IncrementState) return;

			IncrementState = false;

			// Player 0's flowerbed name fills slot 0 of the script and the player's name fills
			// slot 1.
			CardViewModel card = GetStageCard(0, "model_flowerbed");

			talkMsg.ResetAssigmentText();
			talkMsg.ShowMenu();
			talkMsg.SetAssigmentText( card.Name, 0 );
			talkMsg.SetAssigmentText (battleContext.Players [0].Name, 1);
			talkMsg.StartPlayTalkData("BattleTutorial3-3", true, false);

			// Cleared so the first build is not forced to a specific card.
			RequestedCard = null;
			currentState = State.Dice_Roll1_Income;
		}

		private void ExecDice_Roll1_Income()
		{
			if (!IncrementState) return;

			IncrementState = false;

			RequestedDice = 0;

			talkMsg.ResetAssigmentText();
			talkMsg.ShowMenu();
			talkMsg.StartPlayTalkData("BattleTutorial3-4", true, false);

			currentState = State.Construct1;
		}

		/// <summary>
		/// Also re-entered through TurnCardLocation_GoBack and through failed validations. With
		/// SuccessState false, it stays in Construct1 and repeats the "BattleTutorial3-4" prompt.
		/// </summary>
		private void ExecConstruct1()
		{
			if (!IncrementState) return;

			IncrementState = false;

			if (SuccessState) {
				currentState = State.Select_Location;
			} else {
				talkMsg.ResetAssigmentText();
				talkMsg.ShowMenu();
				talkMsg.StartPlayTalkData("BattleTutorial3-4", true, false);
			}
		}

		private void ExecSelect_Location()
		{
			if (!IncrementState) return;

			IncrementState = false;

			// Picks the roll from the first card player 0 lacks, in order: wheat field 1, bakery
			// 2, wooded area 5. If all three are present, RequestedDice keeps its previous value,
			// which is 0 from ExecDice_Roll1_Income.
			if (GetStageCard(0, "model_wheat_field") == null) {
				RequestedDice = 1;
			} else if ( GetStageCard(0, "model_bakery") == null) {
				RequestedDice = 2;
			} else if (GetStageCard (0, "model_wooded_area") == null) {
				RequestedDice = 5;
			}

			currentState = State.Opponent_Dice_Roll1;
		}

		private void ExecOpponent_Dice_Roll1()
		{
			if (!IncrementState) return;

			IncrementState = false;

			currentState = State.Opponent_Dice_Roll1_Icome;
		}

		private void ExecOpponent_Dice_Roll1_Icome()
		{
			if (!IncrementState) return;

			IncrementState = false;

			RequestedDice = 0;

			currentState = State.Opponent_Dice_Roll1_Show_BLDG;
		}


		private void ExecOpponent_Dice_Roll1_Show_BLDG()
		{
			if (!IncrementState) return;

			IncrementState = false;

			ClearNaviagtion();

			// RequestedCard must be set here, because the next two steps read its Name and show it
			// in the building popup.
			RequestedCard = this.GetPlayerCard(1, "model_flower_shop");

			ForceLocation = Location.InvalidLocation;
			currentState = State.Opponent_Dice_Roll1_Description;
		}

		private void ExecOpponent_Dice_Roll1_Description()
		{
			if (!IncrementState) return;

			IncrementState = false;

			ClearNaviagtion();

			talkMsg.ResetAssigmentText();
			talkMsg.ShowMenu();
			talkMsg.SetAssigmentText( RequestedCard.Name, 0 );
			talkMsg.StartPlayTalkData("BattleTutorial3-5", true, false);

			currentState = State.Opponent_Construct1;
		}


		private void ExecOpponent_Construct1()
		{
			if (!IncrementState) return;

			IncrementState = false;

			// Text is cleared instead of replayed, so the building popup stands alone while
			// TurnCardTick_Done_Check waits for it.
			talkMsg.ClearText();

			ClearNaviagtion();

			CardDetailPopup window = UIManager.Instance.GetBuildingWindow();
			window.SetCard(RequestedCard, false);
			window.ShowMenu( CardDetailBase.SoundMode.Normal);

			currentState = State.Opponent_Construct1_BLDG;
		}

		private void ExecOpponent_Construct1_BLDG()
		{
			if (!IncrementState) return;

			IncrementState = false;

			ClearNaviagtion();

			// Both lookups are on player 1. The flower shop and flowerbed names fill slots 0 and 1
			// of the script.
			CardViewModel targetCard = GetStageCard(1, "model_flower_shop");
			CardViewModel dayoffCard = GetStageCard(1, "model_flowerbed");

			talkMsg.ResetAssigmentText();
			talkMsg.ShowMenu();
			talkMsg.SetAssigmentText( targetCard.Name, 0 );
			talkMsg.SetAssigmentText( dayoffCard.Name, 1 );
			talkMsg.StartPlayTalkData("BattleTutorial3-6", true, false);

			currentState = State.Opponent_Construct1_Description;
		}

		private void ExecOpponent_Construct1_Description()
		{
			if (!IncrementState) return;

			IncrementState = false;

			ClearNaviagtion();

			// Defaults to 3, which is used only when player 0 owns all three of the cards checked
			// below.
			RequestedDice = 3;

			if (GetStageCard(0, "model_wheat_field") == null) {
				RequestedDice = 1;
			} else if ( GetStageCard(0, "model_bakery") == null) {
				RequestedDice = 2;
			} else if (GetStageCard (0, "model_wooded_area") == null) {
				RequestedDice = 5;
			}

			ForceLocation = Location.InvalidLocation;

			talkMsg.ResetAssigmentText();
			talkMsg.ShowMenu();
			talkMsg.StartPlayTalkData("BattleTutorial3-7", true, false);

			currentState = State.Dice_Roll2;
		}


		private void ExecDice_Roll2()
		{
			if (!IncrementState) return;

			IncrementState = false;

			ClearNaviagtion();

			talkMsg.ResetAssigmentText();
			talkMsg.ShowMenu();
			talkMsg.StartPlayTalkData("BattleTutorial3-8", true, false);

			
			currentState = State.Construct2;
		}

		private void ExecConstruct2()
		{
			if (!IncrementState) return;

			IncrementState = false;

			ClearNaviagtion();

			RequestedCard = null;
			// Turns off building for the next stretch together with RequestedDice 4;
			// ExecOpponent_Dice_Roll2_End sets it back to false.
			DontBuildCard = true;

			RequestedDice = 4;

			talkMsg.ResetAssigmentText();
			talkMsg.ShowMenu();
			talkMsg.StartPlayTalkData("BattleTutorial3-9", true, false);

			currentState = State.Opponent_Dice_Roll2;
		}

		private void ExecOpponent_Dice_Roll2()
		{
			if (!IncrementState) return;

			IncrementState = false;

			ClearNaviagtion();


			talkMsg.ResetAssigmentText();
			talkMsg.ShowMenu();
			talkMsg.StartPlayTalkData("BattleTutorial3-9_End", true, false);

			currentState = State.Opponent_Dice_Roll2_End;
		}

		private void ExecOpponent_Dice_Roll2_End()
		{
			if (!IncrementState) return;

			IncrementState = false;
			DontBuildCard = false;
			RequestedDice = 6;

			BattleScene scene = Engine.SceneBase as BattleScene;

			talkMsg.ResetAssigmentText();
			talkMsg.ShowMenu();
			// Picks the script variant by asking the scene whether player 0 can reach a target
			// dice value with 1 die, then with 2.
			if (scene.IsMyPlayerTargetDiceValueReach(1)) {
				talkMsg.StartPlayTalkData("BattleTutorial3-10_Reach_1", true, false);
			}
			else if (scene.IsMyPlayerTargetDiceValueReach(2))
			{
				talkMsg.StartPlayTalkData("BattleTutorial3-10_Reach", true, false);
			}
			else {
				talkMsg.StartPlayTalkData("BattleTutorial3-10", true, false);
			}

			currentState = State.Dice_Roll3;
		}

		private void ExecDice_Roll3()
		{
			if (!IncrementState) return;

			IncrementState = false;

			// Assumes player 0 still owns the club placed by SetBattleContext; its name fills slot
			// 0.
			CardViewModel card = GetStageCard(0, "model_club");

			talkMsg.ResetAssigmentText();
			talkMsg.ShowMenu();
			talkMsg.SetAssigmentText(card.Name, 0);
			talkMsg.StartPlayTalkData("BattleTutorial3-11", true, false);

			currentState = State.Dice_Roll3_Result;
		}

		private void ExecDice_Roll3_Result()
		{
			if (!IncrementState) return;

			IncrementState = false;

			currentState = State.Dice_Roll3_Income;
		}

		private void ExecDice_Roll3_Income()
		{
			if (!IncrementState) return;

			IncrementState = false;

			CardDetailPopup window = UIManager.Instance.GetBuildingWindow();
			CardViewModel card = GetStageCard(0, "model_club");
			window.SetCard(card, false);
			window.ShowMenu( CardDetailBase.SoundMode.Normal);

			currentState = State.Dice_Roll3_BLDG;
		}

		private void ExecDice_Roll3_BLDG()
		{
			if (!IncrementState) return;

			IncrementState = false;

			currentState = State.Dice_Roll3_Description;
		}

		/// <summary>
		/// Leaves the state unchanged, so the script rests here until
		/// TurnCardTick_SelectWaiting_Check moves it to Construct_Final.
		/// </summary>
		private void ExecDice_Roll3_Description()
		{
			if (!IncrementState) return;

			IncrementState = false;



		}

		private void ExecConstruct_Final()
		{
			if (!IncrementState) return;
				
			IncrementState = false;

			CardDetailPopup window = UIManager.Instance.GetBuildingWindow();
			// Closes the popup left open in the Dice_Roll3 steps before the closing script.
			window.HideMenu();

			talkMsg.ResetAssigmentText();
			talkMsg.ShowMenu();
			talkMsg.SetAssigmentText(battleContext.Players[0].Name, 0);
			talkMsg.StartPlayTalkData("BattleTutorial3-13", true, false);

			currentState = State.Result;
		}

		private void ExecResult()
		{
			if (!IncrementState) return;

			IncrementState = false;
			currentState = State.End;
		}

		/// <summary>
		/// Skipped once isDone is set. Otherwise it clears navigation and hides the window before
		/// the base teardown.
		/// </summary>
		public override void Uninit()
		{
			if (isDone) {
				return;
			}

			this.ClearNaviagtion();
			this.HideWindow();

			base.Uninit();
		}


	}
}
