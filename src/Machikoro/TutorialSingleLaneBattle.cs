/*
 * Runs a scripted single-lane battle tutorial as a state machine over State. The battle calls the
 * *_Check hooks at fixed points in its flow. Each hook returns false to hold the flow or true to
 * let it continue, and while currentState is below that hook's threshold it sets IncrementState.
 * Tick passes control to one Exec method for currentState; that method waits for IncrementState,
 * clears it, shows the next talk text, card popup or navigation arrow, and moves currentState one
 * step forward. RequestedCard and RequestedDice are set along the way to script each roll, and
 * Tick returns false once End is reached.
 */
using Machikoro.Battle;
using UI;


namespace Machikoro
{
    public class TutorialSingleLaneBattle : TutorialBattleBase
    {
		/// <summary>
		/// The hooks compare states with &lt;, &gt; and &gt;=, so the order of these members
		/// decides which hook advances which step. Inserting or reordering a member shifts every
		/// range check below.
		/// </summary>
		public enum State
		{
			Start,
			Introduction,
			Dice_Roll1,
			Dice_Roll1_Button,
			Dice_Roll1_Result,
			Dice_Roll1_Income,
			Dice_Roll1_Show_BLDG,
			Dice_Roll1_Description,
			Construct1,
			Construct1_Select,
			Dice_Roll2,
			Dice_Roll2_Result,
			Dice_Roll2_Income,
			Dice_Roll2_BLDG,
			Dice_Roll2_Description,
			Construct2,
			Dice_Roll3,
			Dice_Roll3_Result,
			Dice_Roll3_Income,
			Dice_Roll3_BLDG,
			Dice_Roll3_Description,
			Construct_Landmark,
			Victory,
			Reward,
			Reward_Button,
			End,
		}
		
		State			currentState;
		TextTable		textTable;
		bool			nomoreBuildings;
		/// <summary>
		/// While positive, the select-waiting and show-dice hooks hold the flow and count this down
		/// by Engine.GameDeltaTime each call.
		/// </summary>
		float			waitTimer;
		/// <summary>
		/// When set, the next WaitSelectDice check forces the dice gauge to the last rolled value,
		/// cancels its meter and clears the flag.
		/// </summary>
		bool			resetGauge;

		public State CurrentState { get { return currentState; } }

        public TutorialSingleLaneBattle() : base() {}

		public override void SetBattleContext(BattleContext context, BattleSettings setting)
		{
			base.SetBattleContext(context, setting);

			// Tutorial setup: no intro, no dice gauge, and the two starting cards both go to
			// location 2.
			MiracleTeaseRateAdd = -1;
			SkipIntro = true;
			NoDiceGauge = true;

			InitialCards = new SInitialCards[]
			{
				new SInitialCards()
				{
					cardBiDs = new string[] { "model_flowerbed", "model_wooded_area" },
					locations = new int[]{2,2}
				}
			};

			// Only the first landmark entry is filled in (dice 4, location 3). The other four hold
			// 0 dice and location -1.
			LandMarkDice = new int[] { 4,0,0,0,0 };
			LandMarkLocation = new int[] {3,-1,-1,-1,-1 };
		}

		public override bool DecicePlayerTurnsTick_Check()
		{
			// From Start, the first call sets IncrementState and holds, so ExecStart plays the
			// opening talk. From Introduction on, the turn is released.
			if (!CanProceed())
				return false;

			if (currentState >= State.Introduction)
			{
				HideWindow();
				return true;
			}
			else
			{
				IncrementState = true;
				return false;
			}
		}

		public override void TurnCardTick_Select_Post()
		{
			BattleScene battleScene = Engine.SceneBase as BattleScene;
			// Hidden on every selection pass so the player cannot end the turn while the tutorial
			// expects a build.
			battleScene.turnButtons.SetEndTurnVisible(false);
		}

		public override bool TurnCardTick_SelectWaiting_Check()
		{
			BattleScene battleScene = Engine.SceneBase as BattleScene;
			if (!CanProceed() || waitTimer > 0)
			{
				waitTimer -= Engine.GameDeltaTime;
				return false;
			}
			else if (currentState < State.Construct1 || (currentState >= State.Dice_Roll2 && currentState < State.Construct2))
			{
				IncrementState = true;
				return false;
			}
			else if (currentState > State.Construct2 && currentState < State.Construct_Landmark && battleScene.enemyInfo.HasPurchasableCard(0))
			{
				IncrementState = true;
				return false;
			}
			else
			{
				HideWindow();
				return true;
			}
		}

		public override bool TurnCardTick_SelectLocation_Check()
		{
			if (!CanProceed()) 
				return false;

			// Unlike the other hooks, this one returns true even when it advances, so location
			// selection still continues that frame.
			if (currentState < State.Construct1_Select)
			{
				IncrementState = true;
				return true;
			}

			HideWindow();
			return true;
		}

		public override bool RollDiceTick_SelectDice_Check()
		{
			// No CanProceed gate here. The three listed states are the points just before a
			// scripted roll, and the flow is always released.
			if (CurrentState == State.Introduction ||	// 最初のロール
				CurrentState == State.Construct1_Select ||	// 麦畑能力のロール
				CurrentState == State.Construct2)			// ロール_3
			{
				IncrementState = true;
			}

			return true;
		}

		public override bool RollDiceTick_WaitSelectDice_Check(int lastDiceNum)
		{
			BattleScene battleScene = Engine.SceneBase as BattleScene;

			if (!CanProceed())
				return false;

			// At Start or Introduction the step advances, but the roll is still released (true).
			if (currentState < State.Dice_Roll1_Button)
				IncrementState = true;

			if (resetGauge)
			{
				battleScene.diceGauge.SetDiceNum(lastDiceNum);
				battleScene.diceGauge.CancelMeter();
				resetGauge = false;
			}

			HideWindow();
			return true;
		}

		public override bool RollDiceTick_ShowDiceValue_Check()
		{
			if (!CanProceed())
				return false;

			if (waitTimer > 0)
			{
				waitTimer -= Engine.GameDeltaTime;
				return false;
			}

			HideWindow();
			return true;
		}

		public override bool CardEffectTick_PreCamera_Check(BattleMessage message)
		{
			CardDetailPopup menu = EngineSingleton<UIManager>.Instance.GetBuildingWindow();
			// Waits both for CanProceed and for the building popup opened by the Income steps to
			// finish its menu animation.
			if (!CanProceed() || !menu.IsMenuComplete)
				return false;
			
			HideWindow();

			// Returning false keeps this same message pending, so the hook is re-run after each
			// step until the state leaves the range. Non-income effects advance at states 0..5,
			// Construct1..Dice_Roll2, and Construct2..Dice_Roll3.
			if (message.Type != BattleMessageType.GetTurnIncome)
			{
				if (currentState < State.Dice_Roll1_Result ||
					(currentState > State.Dice_Roll1_Description && currentState < State.Dice_Roll2_Result) || 
					(currentState > State.Dice_Roll2_Description && currentState < State.Dice_Roll3_Result))
				{
					IncrementState = true;
					return false;
				}
			}
			else
			{
				// Turn income advances through Start..Dice_Roll1_Show_BLDG,
				// Dice_Roll2..Dice_Roll2_BLDG, and Dice_Roll3..Dice_Roll3_BLDG. So one income
				// message walks through the Result, Income and BLDG steps before it is applied.
				if (currentState < State.Dice_Roll1_Description	|| 
					(currentState >= State.Dice_Roll2 && currentState < State.Dice_Roll2_Description)	||
					(currentState >= State.Dice_Roll3	&& currentState < State.Dice_Roll3_Description))
				{
					IncrementState = true;
					return false;
				}
			}

			return true;
		}

		public override bool PlayerWin_Wait_Check()
		{
			if (!CanProceed())
				return false;

			// From Construct_Landmark this advances once, to Victory, and is then released. The
			// Victory and Reward talks are driven by RewardTick_Check.
			if (currentState < State.Victory)
			{
				IncrementState = true;
				return false;
			}
			else
			{
				HideWindow();
				return true;
			}
		}

		public override bool RewardTick_Check(UI.BattleResult resultUI)
		{
			// Waits for the result screen's Next button to become interactable before any tutorial
			// step runs.
			if (!resultUI.BottomMenu.ButtonNext.interactable)
				return false;

			if (!CanProceed()) 
				return false;

			if (currentState < State.Reward_Button)
			{
				IncrementState = true;
				return false;
			}
			else
			{
				HideWindow();
				return true;
			}
		}

		protected override bool Init()
		{
            // Caches the global talk window that every Exec step writes into. This must happen
            // before the first Tick.
            talkMsg = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi().TalkMessageWindowRoot;

			IncrementState = false;
			currentState = State.Start;

			return true;
		}

		protected override bool Tick()
		{
			// Each case runs its Exec method once per Tick. The method itself decides whether
			// IncrementState lets it advance.
			switch (currentState)
			{
			case State.Start:
				ExecStart();
				break;
			case State.Introduction:
				ExecIntroduction();
				break;
			case State.Dice_Roll1:
				ExecDice_Roll1();
				break;
			case State.Dice_Roll1_Button:
				ExecDice_Roll1_Button();
				break;
			case State.Dice_Roll1_Result:
				ExecDice_Roll1_Result();
				break;
			case State.Dice_Roll1_Income:
				ExecDice_Roll1_Income();
				break;
			case State.Dice_Roll1_Show_BLDG:
				ExecDice_Roll1_Show_BLDG();
				break;
			case State.Dice_Roll1_Description:
				ExecDice_Roll1_Description();
				break;
			case State.Construct1:
				ExecConstruct1();
				break;
			case State.Construct1_Select:
				ExecConstruct1_Select();
				break;
			case State.Dice_Roll2:
				ExecDice_Roll2();
				break;
			case State.Dice_Roll2_Result:
				ExecDice_Roll2_Result();
				break;
			case State.Dice_Roll2_Income:
				ExecDice_Roll2_Income();
				break;
			case State.Dice_Roll2_BLDG:
				ExecDice_Roll2_BLDG();
				break;
			case State.Dice_Roll2_Description:
				ExecDice_Roll2_Description();
				break;
			case State.Construct2:
				ExecConstruct2();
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
			case State.Construct_Landmark:
				ExecConstruct_Landmark();
				break;
			case State.Victory:
				ExecVictory();
				break;
			case State.Reward:
				ExecReward();
				break;
			case State.Reward_Button:
				ExecReward_Button();
				break;

			case State.End:
				// Returning false at End stops further ticking of this tutorial.
				return false;
			}

			return true;
		}

		#region 各種ステートの実行命令

		private void ExecStart()
		{
			if (!IncrementState)
				return;

			IncrementState = false;
			
			talkMsg.ResetAssigmentText();
			talkMsg.ShowMenu();
			talkMsg.StartPlayTalkData("BattleTutorial1-1");
			
			currentState = State.Introduction;
		}

		private void ExecIntroduction()
		{
			if (!IncrementState)
				return;
			IncrementState = false;

			talkMsg.ResetAssigmentText();
			talkMsg.ShowMenu();
			talkMsg.StartPlayTalkData("BattleTutorial1-2");

			currentState = State.Dice_Roll1;
		}

		private void ExecDice_Roll1()
		{
			if (!IncrementState)
				return;
			IncrementState = false;
			
			// Scripts the first roll as 5 with the wooded area as the card that pays out, and
			// points the navigation arrow at the dice gauge.
			RequestedDice = 5;
			RequestedCard = GetStageCard(0, "model_wooded_area");

			//	ナビゲーションを現在のダイスゲージにあてる
			ButtonBase.ShowNavigationForButton(true, EButtonID.Battle_Dice_Gauge,
				ButtonBase.ENavigationType.Top, true, true);

			currentState = State.Dice_Roll1_Button;
		}

		private void ExecDice_Roll1_Button()
		{
			if (!IncrementState)
				return;
			IncrementState = false;
			
			ClearNaviagtion();

			talkMsg.ResetAssigmentText();
			talkMsg.ShowMenu();
			// Inserts the scripted dice value into the talk text; for example, RequestedDice 5
			// yields "5".
			talkMsg.SetAssigmentText("" + RequestedDice);
			talkMsg.StartPlayTalkData("BattleTutorial1-3");

			currentState = State.Dice_Roll1_Result;
		}

		private void ExecDice_Roll1_Result()
		{
			if (!IncrementState)
				return;
			IncrementState = false;
			
			ClearNaviagtion();

			CardViewModel card = GetStageCard(0, "model_wooded_area");
			talkMsg.ResetAssigmentText();
			talkMsg.ShowMenu();
			talkMsg.SetAssigmentText(card.Name);
			talkMsg.StartPlayTalkData("BattleTutorial1-4");

			currentState = State.Dice_Roll1_Income;
		}
		
		private void ExecDice_Roll1_Income()
		{
			if (!IncrementState)
				return;
			IncrementState = false;
			
			ClearNaviagtion();

			CardDetailPopup window = EngineSingleton<UIManager>.Instance.GetBuildingWindow();
			// Opens the detail popup for the wooded area; CardEffectTick_PreCamera_Check then
			// waits on its IsMenuComplete.
			window.SetCard(RequestedCard, false);
			window.ShowMenu(CardDetailBase.SoundMode.Normal);
			ForceLocation = Location.InvalidLocation;

			currentState = State.Dice_Roll1_Show_BLDG;
		}

		private void ExecDice_Roll1_Show_BLDG()
		{
			if (!IncrementState)
				return;
			IncrementState = false;
			
			ClearNaviagtion();

			talkMsg.ResetAssigmentText();
			talkMsg.ShowMenu();
			talkMsg.StartPlayTalkData("BattleTutorial1-5");

			// The first scripted roll is finished, so the request is cleared before the build
			// phase.
			RequestedCard = null;
			RequestedDice = 0;

			currentState = State.Dice_Roll1_Description;
		}

		private void ExecDice_Roll1_Description()
		{
			if (!IncrementState)
				return;
			IncrementState = false;
			
			ClearNaviagtion();

			//	建築物を建築できる文章
			talkMsg.ResetAssigmentText();
			talkMsg.ShowMenu();
			talkMsg.StartPlayTalkData("BattleTutorial1-6");

			RequestedDice = 0;

			BattleScene battleScene = Engine.SceneBase as BattleScene;
			battleScene.turnButtons.SetEndTurnVisible(false);
			currentState = State.Construct1;
		}


		private void ExecConstruct1()
		{
			// Runs every Tick before the IncrementState gate, keeping end-turn hidden for the
			// whole time the state sits here.
			BattleScene battleScene = Engine.SceneBase as BattleScene;
			battleScene.turnButtons.SetEndTurnVisible(false);
			
			if (!IncrementState)
				return;
			IncrementState = false;

			talkMsg.ResetAssigmentText();
			talkMsg.ShowMenu();
			talkMsg.StartPlayTalkData("BattleTutorial1-7");

			currentState = State.Construct1_Select;
		}

		private void ExecConstruct1_Select()
		{
			BattleScene battleScene = Engine.SceneBase as BattleScene;
			battleScene.turnButtons.SetEndTurnVisible(false);
			
			if (!IncrementState)
				return;
			IncrementState = false;

			//	「麦畑」の能力
			if (GetStageCard(0, "model_wheat_field") != null)
				RequestedCard = GetStageCard(0, "model_wheat_field");
			else
				RequestedCard = GetStageCard(0, "model_bakery");

			RequestedDice = RequestedCard.Battle.DiceValueMin;

			currentState = State.Dice_Roll2;
		}

		private void ExecDice_Roll2()
		{
			if (!IncrementState)
				return;
			IncrementState = false;
			
			ClearNaviagtion();

			talkMsg.ResetAssigmentText();
			talkMsg.ShowMenu();
			// The talk key carries the dice value; for example, RequestedDice 2 selects
			// "BattleTutorial1-8_2".
			talkMsg.StartPlayTalkData("BattleTutorial1-8_" + RequestedDice);

			currentState = State.Dice_Roll2_Result;
		}

		private void ExecDice_Roll2_Result()
		{
			if (!IncrementState)
				return;
			IncrementState = false;

			ClearNaviagtion();

			talkMsg.ResetAssigmentText();
			talkMsg.ShowMenu();
			talkMsg.SetAssigmentText(RequestedCard.Name);

			// Only a scripted value of 1 uses talk 1-9; any other value uses 1-10.
			if (RequestedDice == 1)
				talkMsg.StartPlayTalkData("BattleTutorial1-9");
			else
				talkMsg.StartPlayTalkData("BattleTutorial1-10");

			currentState = State.Dice_Roll2_Income;


		}

		private void ExecDice_Roll2_Income()
		{
			if (!IncrementState)
				return;
			IncrementState = false;

			ClearNaviagtion();

			CardDetailPopup window = EngineSingleton<UIManager>.Instance.GetBuildingWindow();
			window.SetCard(RequestedCard, false);
			window.ShowMenu(CardDetailBase.SoundMode.Normal);
			
			currentState = State.Dice_Roll2_BLDG;
		}

		private void ExecDice_Roll2_BLDG()
		{
			if (!IncrementState)
				return;
			IncrementState = false;

			ClearNaviagtion();

			currentState = State.Dice_Roll2_Description;
		}

		private void ExecDice_Roll2_Description()
		{
			if (!IncrementState)
				return;
			IncrementState = false;

			ClearNaviagtion();

			//	建築物を建築できる、お小言
			talkMsg.ResetAssigmentText();
			talkMsg.ShowMenu();
			talkMsg.StartPlayTalkData("BattleTutorial1-11");

			BattleScene battleScene = Engine.SceneBase as BattleScene;
			battleScene.turnButtons.SetEndTurnVisible(false);
			currentState = State.Construct2;
		}

		private void ExecConstruct2()
		{
			BattleScene battleScene = Engine.SceneBase as BattleScene;
			battleScene.turnButtons.SetEndTurnVisible(false);
			
			if (!IncrementState)
				return;
			IncrementState = false;
			ClearNaviagtion();

			// Switches to whichever of the two cards was not used for roll 2. Roll 2 on the wheat
			// field gives bakery with 2 here; roll 2 on the bakery gives wheat field with 1.
			if (RequestedCard == GetStageCard(0, "model_wheat_field"))
			{
				RequestedCard = GetStageCard(0, "model_bakery");
				RequestedDice = 2;
			}
			else
			{
				RequestedCard = GetStageCard(0, "model_wheat_field");
				RequestedDice = 1;
			}

			currentState = State.Dice_Roll3;
		}

		private void ExecDice_Roll3()
		{
			if (!IncrementState)
				return;
			IncrementState = false;
			
			ClearNaviagtion();

			talkMsg.ResetAssigmentText();
			talkMsg.ShowMenu();
			// Same key scheme as roll 2; for example, the wheat field as the third card gives
			// "BattleTutorial1-12_1".
			talkMsg.StartPlayTalkData("BattleTutorial1-12_" + RequestedDice);

			currentState = State.Dice_Roll3_Result;
		}

		private void ExecDice_Roll3_Result()
		{
			if (!IncrementState)
				return;
			IncrementState = false;

			ClearNaviagtion();

			talkMsg.ResetAssigmentText();
			talkMsg.ShowMenu();
			talkMsg.SetAssigmentText(RequestedCard.Name);

			if (RequestedDice == 1)
				talkMsg.StartPlayTalkData("BattleTutorial1-13");
			else
				talkMsg.StartPlayTalkData("BattleTutorial1-14");

			currentState = State.Dice_Roll3_Income;
		}

		private void ExecDice_Roll3_Income()
		{
			if (!IncrementState)
				return;
			IncrementState = false;
			
			ClearNaviagtion();

			CardDetailPopup window = EngineSingleton<UIManager>.Instance.GetBuildingWindow();
			window.SetCard(RequestedCard, false);
			window.ShowMenu(CardDetailBase.SoundMode.Normal);

			currentState = State.Dice_Roll3_BLDG;
		}

		private void ExecDice_Roll3_BLDG()
		{
			if (!IncrementState)
				return;
			IncrementState = false;
			
			ClearNaviagtion();

			currentState = State.Dice_Roll3_Description;
		}

		private void ExecDice_Roll3_Description()
		{
			if (!IncrementState)
				return;
			IncrementState = false;
			
			ClearNaviagtion();

			//	ランドマーク建築物について
			CardViewModel card = battleContext.GetLandmarkCard(0);

			talkMsg.ResetAssigmentText();
			talkMsg.ShowMenu();
			talkMsg.SetAssigmentText(card.Name);
			talkMsg.StartPlayTalkData("BattleTutorial1-15");

			BattleScene battleScene = Engine.SceneBase as BattleScene;
			battleScene.turnButtons.SetEndTurnVisible(false);
			currentState = State.Construct_Landmark;
		}

		private void ExecConstruct_Landmark()
		{
			BattleScene battleScene = Engine.SceneBase as BattleScene;
			battleScene.turnButtons.SetEndTurnVisible(false);
			
			if (!IncrementState)
				return;
			IncrementState = false;

			ClearNaviagtion();

			talkMsg.ResetAssigmentText();
			talkMsg.ShowMenu();
			talkMsg.StartPlayTalkData("BattleTutorial1-16");

			currentState = State.Victory;
		}
		private void ExecVictory()
		{
			if (!IncrementState)
				return;
			IncrementState = false;

			ClearNaviagtion();

			CardDetailPopup window = EngineSingleton<UIManager>.Instance.GetBuildingWindow();
			// Closes the building popup left open by the last Income step before the victory talk.
			window.HideMenu();

			string TutorialRewardPlayerName = MachikoroClient.ViewModel.PlayerInfo.Name;

			//	「もぐら塾の」勝利セリフ
			talkMsg.ResetAssigmentText();
			talkMsg.ShowMenu();
			talkMsg.SetAssigmentText(TutorialRewardPlayerName);
			talkMsg.StartPlayTalkData("BattleTutorial1-17");

			currentState = State.Reward;
		}
		private void ExecReward()
		{
			if (!IncrementState)
				return;
			IncrementState = false;
			ClearNaviagtion();

			BattleScene battleScene = Engine.SceneBase as BattleScene;
			BattleResult UI = battleScene.battleResult;

			// Points the navigation arrow at the Next button on the result screen and enables
			// touch on the gacha area.
			ButtonBase.ShowNavigationForButton(true, EButtonID.Common_Next,
				ButtonBase.ENavigationType.Left, true, true);

			UI.EnableGachaTouch(true);

			currentState = State.Reward_Button;
		}

		private void ExecReward_Button()
		{
			// Runs every Tick regardless of IncrementState: navigation is cleared whenever the
			// transition manager is not ready.
			if (!EngineSingleton<TransitionManager>.Instance.IsReady)
				ClearNaviagtion();

			if (!IncrementState)
				return;
			HideWindow();
			IncrementState = false;

			currentState = State.End;
		}

		#endregion

		int GetFreeLocaiton()
		{
			// Returns the 1-based position in this list of the first building on neither stage 0
			// nor stage 1, or 1 if all are present. For example, if the wheat field is present and
			// the bakery is absent, the result is 2.
			string[] bids = { "model_wheat_field", "model_bakery", "model_cafe", "model_flowerbed", "model_wooded_area", "model_club" };
			for (int i = 0; i < bids.Length; ++i)
			{
				if (GetStageCard(0, bids[i]) == null && GetStageCard(1, bids[i]) == null)
				{
					return i + 1;	// ロケーション戻り値に対応させるため
				}
			}
			return 1;
		}

        protected override bool End()
		{
			return true;
		}

		public override void Uninit()
		{
			// Skipped once isDone is set. Otherwise navigation arrows are cleared before the base
			// teardown.
			if (isDone)
				return;

			ClearNaviagtion();
			base.Uninit();
		}
	}
}
