/*
 * Runs a scripted tutorial battle as a linear state machine over State. Tick calls the Exec method
 * for currentState, and each Exec step does its main work only once IncrementState is set: it
 * clears the flag, starts the next talk script, building popup or navigation, and moves
 * currentState one step on. The overridden *_Check hooks connect the battle flow to the script.
 * Each returns false to hold the current battle step, and sets IncrementState to ask Tick for the
 * next tutorial step, choosing by where currentState falls in ordinal ranges. RequestedDice and
 * RequestedCard are written by earlier steps and read by later ones, so the steps only work in
 * enum order.
 */
using UnityEngine;
using System;
using Machikoro;
using Machikoro.Battle;
using UI;
namespace Machikoro
{
	  //TutorialSingleLaneBattle2
	  public class TutorialSingleLaneBattle2	:	TutorialBattleBase
	  {
		    /// <summary>
		    /// Tutorial steps in the order Tick walks them. The hooks compare these values with
		    /// &lt; and &gt;, so inserting, removing or reordering an entry shifts which hooks
		    /// advance or hold the battle at each step.
		    /// </summary>
		    public enum State
		    {
			      Start,
			      Introduction,
			      Show_Landmark,
			      Dice_Roll1,
			      Dice_Roll1_Button,
			      Dice_Roll1_Result,
			      Dice_Roll1_Income,
			      Dice_Roll1_Show_BLDG,
			      Dice_Roll1_Description,
			      Construct1,
			      Opponent_Dice_Roll1,
			      Opponent_Dice_Roll1_Result,
			      Opponent_Dice_Roll1_Income,
			      Opponent_Dice_Roll1_Description,
			      Dice_Roll2,
			      Dice_Roll2_Result,
			      Dice_Roll2_Income,
			      Dice_Roll2_BLDG,
			      Dice_Roll2_Description,
			      Construct2,
			      Opponent_Dice_Roll2,
			      Opponent_Dice_Roll2_Result,
			      Opponent_Dice_Roll2_Income,
			      Opponent_Dice_Roll2_BLDG,
			      Opponent_Dice_Roll2_Description,
			      Dice_Roll3,
			      Construct_Landmark,
			      Reward,
			      Reward_Button,
			      End
		    }

		    /// <summary>
		    /// Written only by Init and the Exec methods, each of which moves it exactly one entry
		    /// forward; the hooks only read it.
		    /// </summary>
		    private State currentState;
      
		    /// <summary>
		    /// Gets the state of the current.
		    /// </summary>
		    /// <value>The state of the current.</value>
		    public State CurrentState
		    {
			      get{ return currentState; }
		    }
      
		    private TextTable		textTable;
      
		    private bool			nomoreBuildings = false;
      
		    /// <summary>
		    /// While above zero, TurnCardTick_SelectWaiting_Check holds the card-select step and
		    /// counts this down by Engine.GameDeltaTime on each call.
		    /// </summary>
		    private float			waitTimer;
		    /// <summary>
		    /// One-shot request consumed by the next RollDiceTick_WaitSelectDice_Check, which
		    /// resets the dice gauge and then clears it.
		    /// </summary>
		    private bool			resetGauge = false;
      
		    public TutorialSingleLaneBattle2()
		    {
		    }
      
		    /// <summary>
		    /// Base settings are applied first, then overridden with the tutorial's fixed setup, so
		    /// these values win over whatever the base call assigned.
		    /// </summary>
		    public override void SetBattleContext( BattleContext context, BattleSettings setting )
		    {
			      base.SetBattleContext( context, setting );
			      MiracleTeaseRateAdd = -1;
			      SkipIntro = true;
			      NoDiceGauge = true;
			      // Two entries, each pairing two card ids with a location array of the same
			      // length, both placed at location 2.
			      InitialCards = new SInitialCards[]
			      {
				        new SInitialCards(){ cardBiDs = new[] { "model_bakery", "model_wooded_area" }, locations = new[] { 2, 2 } }
				        ,new SInitialCards(){ cardBiDs = new[] { "model_wheat_field", "model_flowerbed" }, locations = new[] { 2, 2 } }
			      };
			      // The two arrays are read by index together: only index 0 is filled, and the
			      // other four slots hold 0 and -1.
			      LandMarkDice = new[] { 4, 0, 0, 0, 0 };
			      LandMarkLocation = new[] { 3, -1, -1, -1, -1 };
		    }
      
		    /// <summary>
		    /// Gates the start of player turns during the opening steps. Start and Introduction are
		    /// held here while each call requests one more step, so the script walks Start to
		    /// Introduction to Show_Landmark before the battle may continue.
		    /// </summary>
		    public override bool DecicePlayerTurnsTick_Check()
		    {
			      BattleScene scene	= Engine.SceneBase as BattleScene;
			      if( CurrentState == State.Introduction )
			      {
				        // Re-hidden on every call during Introduction, so the info window stays
				        // closed for that whole step.
				        scene.battleInfoWindow.HideMenu();
			      }
			      else if( CurrentState == State.Show_Landmark )
			      {
				        // While the talk is still blocking, the placeable effects and the enemy
				        // landmark highlight are reissued on every call. Once it may proceed, the
				        // same call undoes them before the battle moves on.
				        if( !CanProceed() )
				        {
					          scene.battleStage.PlayPlaceableEffect( 0, new Location( 2, 4 ), 1 );
					          scene.battleStage.PlayPlaceableEffect( 0, new Location( 3, 4 ), 1 );
					          scene.enemyInfo.ShowLandMarkCards( true );
					          scene.enemyInfo.LandMarkCards.MoveSelectStateRoot( true );
				        }
				        else
				        {
					          scene.enemyInfo.LandMarkCards.MoveSelectStateRoot( false );
					          scene.enemyInfo.ShowHandCards( false, false );
					          scene.enemyInfo.NormalHandCardView( 0 );
					          scene.battleStage.StopAllPlaceableEffect( false );
				        }
			      }
			      if( !CanProceed() ) return false;
			      // Only Start and Introduction sit below Show_Landmark, so from Show_Landmark
			      // onward this hook lets the turn begin.
			      if( (int)CurrentState < (int)State.Show_Landmark )
			      {
				        IncrementState = true;
				        return false;
			      }
			      // The window is hidden only on the path that lets the battle continue.
			      HideWindow();
			      return true;
		    }
      
		    /// <summary>
		    /// Runs after a card is selected and hides the end-turn button in every state except
		    /// Dice_Roll2 through Construct2 and Reward onward, where the button is left as it is.
		    /// </summary>
		    public override void TurnCardTick_Select_Post()
		    {
			      BattleScene scene			= Engine.SceneBase as BattleScene;
			      if( currentState < State.Dice_Roll2 || ( currentState > State.Construct2 && currentState < State.Reward ) )
			      {
				        scene.turnButtons.SetEndTurnVisible( false );
			      }
		    }
      
		    /// <summary>
		    /// Holds the card-select wait while the talk blocks or waitTimer runs. It advances the
		    /// script through the early steps and the Dice_Roll2 explanation before letting the
		    /// selection go on.
		    /// </summary>
		    public override bool TurnCardTick_SelectWaiting_Check()
		    {
			      BattleScene scene			= Engine.SceneBase as BattleScene;
			      if( !CanProceed() || waitTimer > 0 )
			      {
				        // The countdown also runs while CanProceed is false, so waitTimer can be
				        // well below zero by the time the talk finishes.
				        waitTimer -= Engine.GameDeltaTime;
				        return false;
			      }
			      // Covers Start through Dice_Roll1_Description and Dice_Roll2_Result through
			      // Dice_Roll2_Description; each call here requests one more step and keeps
			      // holding.
			      if( currentState < State.Construct1 || (currentState > State.Dice_Roll2 && currentState < State.Construct2) )
			      {
				        IncrementState = true;
				        return false;
			      }
			      // From Opponent_Dice_Roll2 to Dice_Roll3 the hold lasts only while enemyInfo
			      // reports a purchasable card for index 0; otherwise selection proceeds.
			      if( currentState > State.Construct2 && currentState < State.Construct_Landmark && scene.enemyInfo.HasPurchasableCard( 0 ) )
			      {
				        IncrementState = true;
				        return false;
			      }
			      HideWindow();
			      return true;
		    }
      
		    /// <summary>
		    /// Never holds once the talk allows it. In the two construct steps it also moves the
		    /// script on, so finishing the card turn ends Construct1 or Construct2.
		    /// </summary>
		    public override bool TurnCardTick_Done_Check()
		    {
			      if( !CanProceed() ) return false;
			      if( currentState == State.Construct1 || currentState == State.Construct2 )
			      {
				        IncrementState = true;
				        HideWindow();
				        return true;
			      }
			      HideWindow();
			      return true;
		    }
      
		    /// <summary>
		    /// Never holds the dice selection. On the landmark step and the two opponent
		    /// description steps it requests the next step as the selection begins.
		    /// </summary>
		    public override bool RollDiceTick_SelectDice_Check()
		    {
			      if( CurrentState == State.Show_Landmark ||
			         CurrentState == State.Opponent_Dice_Roll1_Description ||
			         CurrentState == State.Opponent_Dice_Roll2_Description )
			      {
				        IncrementState = true;
			      }
			      return true;
		    }
      
		    /// <summary>
		    /// Holds until the talk allows it, and advances through Start to Dice_Roll1 (everything
		    /// below Dice_Roll1_Button) while letting the dice wait continue.
		    /// </summary>
		    public override bool RollDiceTick_WaitSelectDice_Check( int lastDiceNum )
		    {
			      BattleScene scene			= Engine.SceneBase as BattleScene;
			      if( !CanProceed() ) return false;
			      if( (int)CurrentState < (int)State.Dice_Roll1_Button )
			      {
				        IncrementState = true;
			      }
			      if( resetGauge )
			      {
				        // Gauge is set to the last rolled number before the meter is cancelled,
				        // then the request is cleared so it applies once.
				        scene.diceGauge.SetDiceNum( lastDiceNum );
				        scene.diceGauge.CancelMeter();
				        resetGauge = false;
			      }
			      HideWindow();
			      return true;
		    }
      
		    /// <summary>
		    /// A roll starting while still in Construct1 or Construct2 also ends that step. If
		    /// TurnCardTick_Done_Check already set the flag, the two requests collapse into one
		    /// step, because each Exec consumes the flag once.
		    /// </summary>
		    public override bool RollDiceEnter_Check()
		    {
			      if( CurrentState == State.Construct1 || CurrentState == State.Construct2 )
			      {
				        IncrementState = true;
			      }
			      return true;
		    }
      
		    /// <summary>
		    /// Holds each card effect until the talk allows it and the building popup has finished
		    /// opening. Income messages and other messages advance the script over different
		    /// ordinal ranges.
		    /// </summary>
		    public override bool CardEffectTick_PreCamera_Check( BattleMessage message )
		    {
			      CardDetailPopup buildingWindow = EngineSingleton<UIManager>.Instance.GetBuildingWindow();
			      if( !CanProceed() || !buildingWindow.IsMenuComplete ) return false;
			      // Called before the range checks, so the window is hidden even on the calls that
			      // go on to hold the effect.
			      HideWindow();
			      // Non-income messages request a step and hold in Start through
			      // Dice_Roll1_Button, Opponent_Dice_Roll1_Income through Dice_Roll2, Construct2
			      // and Opponent_Dice_Roll2, and Opponent_Dice_Roll2_Income through
			      // Opponent_Dice_Roll2_Description.
			      if( message.Type != BattleMessageType.GetTurnIncome )
			      {
				        if( (int)CurrentState < (int)State.Dice_Roll1_Result ||
				           ( ((int)CurrentState > (int)State.Opponent_Dice_Roll1_Result && (int)CurrentState < (int)State.Dice_Roll2_Result)
				            || ((int)CurrentState > (int)State.Dice_Roll2_Description && (int)CurrentState < (int)State.Opponent_Dice_Roll2_Result)
				            || ((int)CurrentState > (int)State.Opponent_Dice_Roll2_Result && (int)CurrentState < (int)State.Dice_Roll3))
				           )
				        {
					          IncrementState = true;
					          return false;
				        }
			      }
			      else if( (int)CurrentState < (int)State.Dice_Roll1_Description ||
			              ( ((int)CurrentState > (int)State.Dice_Roll1_Description && (int)CurrentState < (int)State.Opponent_Dice_Roll1_Description)
			               || ( (int)CurrentState >= (int)State.Dice_Roll2 && (int)CurrentState < (int)State.Dice_Roll2_Description )
			               || ((int)CurrentState > (int)State.Dice_Roll2_Description && (int)CurrentState < (int)State.Opponent_Dice_Roll2_Description))
			              )
			      {
				        IncrementState = true;
				        return false;
			      }
			      return true;
		    }
      
		    /// <summary>
		    /// Lets a processed effect finish once the talk allows it, first zooming the enemy info
		    /// back out and ending the income highlight at location 0 on every such call.
		    /// </summary>
		    public override bool CardEffectTick_Proc_Check( BattleMessage message, BattleMessage processedMessage )
		    {
			      BattleScene scene	= Engine.SceneBase as BattleScene;
			      if( !CanProceed() ) return false;
			      int location		= 0;
			      scene.enemyInfo.ZoomOutInfo(location);
			      scene.enemyInfo.EndIncomeAttention(location);
			      HideWindow();
			      return true;
		    }
      
		    /// <summary>
		    /// Waits for the result screen's Next button to become interactable and the talk to
		    /// allow it. It then requests steps until Reward_Button is reached, and only from then
		    /// on lets the reward screen continue.
		    /// </summary>
		    public override bool RewardTick_Check( UI.BattleResult resultUI )
		    {
			      if( !resultUI.BottomMenu.ButtonNext.interactable ) return false;
			      if( !CanProceed() ) return false;
			      if( (int)CurrentState < (int)State.Reward_Button)
			      {
				        IncrementState = true;
				        return false;
			      }
			      HideWindow();
			      return true;
		    }
      
		    /// <summary>
		    /// State starts at Start with the flag cleared, so ExecStart does nothing until a hook
		    /// (DecicePlayerTurnsTick_Check at first) requests the first step.
		    /// </summary>
		    protected override bool Init()
		    {
			      talkMsg			= EngineSingleton<UIManager>.Instance.GetGlobalMenuUi().TalkMessageWindowRoot;
			      IncrementState	= false;
			      currentState		= State.Start;
			      return true;
		    }
      
		    /// <summary>
		    /// Dispatches one Exec step per call. It returns false only once End has been reached,
		    /// and true for every other state.
		    /// </summary>
		    protected override bool Tick()
		    {
			      switch( currentState )
			      {
			      case State.Start:
				        ExecStart();
				        break;
			      case State.Introduction:
				        ExecIntroduction();
				        break;
			      case State.Show_Landmark:
				        ExecShow_Landmark();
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
			      case State.Opponent_Dice_Roll1:
				        ExecOpponent_Dice_Roll1();
				        break;
			      case State.Opponent_Dice_Roll1_Result:
				        ExecOpponent_Dice_Roll1_Result();
				        break;
			      case State.Opponent_Dice_Roll1_Income:
				        ExecOpponent_Dice_Roll1_Income();
				        break;
			      case State.Opponent_Dice_Roll1_Description:
				        ExecOpponent_Dice_Roll1_Description();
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
			      case State.Opponent_Dice_Roll2:
				        ExecOpponent_Dice_Roll2();
				        break;
			      case State.Opponent_Dice_Roll2_Result:
				        ExecOpponent_Dice_Roll2_Result();
				        break;
			      case State.Opponent_Dice_Roll2_Income:
				        ExecOpponent_Dice_Roll2_Income();
				        break;
			      case State.Opponent_Dice_Roll2_BLDG:
				        ExecOpponent_Dice_Roll2_BLDG();
				        break;
			      case State.Opponent_Dice_Roll2_Description:
				        ExecOpponent_Dice_Roll2_Description();
				        break;
			      case State.Dice_Roll3:
				        ExecDice_Roll3();
				        break;
			      case State.Construct_Landmark:
				        ExecConstruct_Landmark();
				        break;
			      case State.Reward:
				        ExecReward();
				        break;
			      case State.Reward_Button:
				        ExecReward_Button();
				        break;
			      case State.End:
				        return false;
			      }
			      return true;
		    }
      
		    /// <summary>
		    /// チュートリアル開始時のリアクションを返す画面.
		    /// </summary>
		    private void ExecStart()
		    {
			      // Gate shared by the Exec steps: nothing happens until a hook sets
			      // IncrementState, and clearing it here makes each request move exactly one step.
			      if( !IncrementState ) return;
			      IncrementState = false;
			      PlayerViewModel player = battleContext.Players[0];
			      talkMsg.ResetAssigmentText();
			      talkMsg.ShowMenu();
			      talkMsg.SetAssigmentText( player.Name, 0 );
			      talkMsg.StartPlayTalkData( "BattleTutorial2-1", true );
			      currentState = State.Introduction;
		    }
      
		    /// <summary>
		    /// チュートリアル開始時のアナウンスを返す画面.
		    /// </summary>
		    private void ExecIntroduction()
		    {
			      if( !IncrementState ) return;
			      IncrementState = false;
			      // Uses the first entry of the battle's landmark list; its name fills text slot 0
			      // and its battle price slot 1.
			      ulong landmarkUniqueId = battleContext.LandmarkBattleCardIdList[0];
			      CardViewModel landmark = battleContext.GetBattleCard( landmarkUniqueId );
			      talkMsg.ResetAssigmentText();
			      talkMsg.ShowMenu();
			      talkMsg.SetAssigmentText( landmark.Name, 0 );
			      talkMsg.SetAssigmentText( landmark.BattlePrice.ToString(), 1 );
			      talkMsg.StartPlayTalkData( "BattleTutorial2-2", true );
			      currentState = State.Show_Landmark;
		    }
      
		    /// <summary>
		    /// 記念建築物の説明画面.
		    /// </summary>
		    private void ExecShow_Landmark()
		    {
			      if( !IncrementState ) return;
			      IncrementState = false;
			      talkMsg.ResetAssigmentText();
			      talkMsg.ShowMenu();
			      talkMsg.SetAssigmentText( battleContext.Players[0].Name, 0 );
			      talkMsg.StartPlayTalkData( "BattleTutorial2-3", true );
			      // Set here so it is already in place when ExecDice_Roll1_Button writes it into
			      // slot 0 of the BattleTutorial2-4 text.
			      RequestedDice = 2;
			      currentState = State.Dice_Roll1;
		    }
      
		    private void ExecDice_Roll1()
		    {
			      if( !IncrementState ) return;
			      IncrementState = false;
			      // This step only clears the talk text and opens no new script.
			      talkMsg.ClearText();
			      currentState = State.Dice_Roll1_Button;
		    }
      
		    /// <summary>
		    /// 自分のターンの説明＆タブ
		    /// </summary>
		    private void ExecDice_Roll1_Button()
		    {
			      if( !IncrementState ) return;
			      IncrementState = false;
			      // Player 0's bakery card is kept from here through Dice_Roll1_Income, where it
			      // is shown in the building popup, to Dice_Roll1_Show_BLDG, where its name is
			      // used.
			      RequestedCard = GetStageCard( 0, "model_bakery" );
			      talkMsg.ResetAssigmentText();
			      talkMsg.ShowMenu();
			      talkMsg.SetAssigmentText( RequestedDice.ToString(), 0 );
			      talkMsg.SetAssigmentText( battleContext.Players[0].Name, 1 );
			      talkMsg.StartPlayTalkData( "BattleTutorial2-4", true );
			      currentState = State.Dice_Roll1_Result;
		    }
      
		    private void ExecDice_Roll1_Result()
		    {
			      if( !IncrementState ) return;
			      IncrementState = false;
			      ClearNaviagtion();
			      talkMsg.ResetAssigmentText();
			      talkMsg.ShowMenu();
			      talkMsg.StartPlayTalkData( "BattleTutorial2-5", true );
			      currentState = State.Dice_Roll1_Income;
		    }
      
		    private void ExecDice_Roll1_Income()
		    {
			      if( !IncrementState ) return;
			      IncrementState = false;
			      talkMsg.ClearText();
			      ClearNaviagtion();
			      CardDetailPopup buildingWindow = EngineSingleton<UIManager>.Instance.GetBuildingWindow();
			      buildingWindow.SetCard( RequestedCard, false );
			      buildingWindow.ShowMenu();
			      // Reset to the invalid location once the first roll's income step is reached.
			      ForceLocation = Machikoro.Battle.Location.InvalidLocation;
			      currentState = State.Dice_Roll1_Show_BLDG;
		    }
      
		    private void ExecDice_Roll1_Show_BLDG()
		    {
			      if( !IncrementState ) return;
			      IncrementState = false;
			      ClearNaviagtion();
			      PlayerViewModel player = battleContext.Players[0];
			      talkMsg.ResetAssigmentText();
			      talkMsg.ShowMenu();
			      talkMsg.SetAssigmentText( player.Name, 0 );
			      talkMsg.SetAssigmentText( RequestedCard.Name, 1 );
			      talkMsg.StartPlayTalkData( "BattleTutorial2-6", true );
			      // Both are cleared only after the card's name has been copied into slot 1 above;
			      // clearing them first would leave nothing to read.
			      RequestedCard = null;
			      RequestedDice = 0;
			      currentState = State.Dice_Roll1_Description;
		    }
      
		    private void ExecDice_Roll1_Description()
		    {
			      if( !IncrementState ) return;
			      IncrementState = false;
			      ClearNaviagtion();
			      talkMsg.ResetAssigmentText();
			      talkMsg.ShowMenu();
			      talkMsg.StartPlayTalkData( "BattleTutorial2-7", true );
			      RequestedDice = 0;
			      BattleScene scene			= Engine.SceneBase as BattleScene;
			      // Hidden again on entry to Construct1, before ExecConstruct1 starts hiding it on
			      // every tick.
			      scene.turnButtons.SetEndTurnVisible( false );
			      currentState = State.Construct1;
		    }

		    private void ExecConstruct1()
		    {
			      // Runs ahead of the gate, so the end-turn button is re-hidden on every tick for
			      // as long as Construct1 lasts.
			      BattleScene scene			= Engine.SceneBase as BattleScene;
			      scene.turnButtons.SetEndTurnVisible( false );

			      if( !IncrementState ) return;
			      IncrementState = false;
			      // Value shown in slot 0 of the BattleTutorial2-8 text of the next step.
			      RequestedDice = 2;
			      currentState = State.Opponent_Dice_Roll1;
		    }
      
		    private void ExecOpponent_Dice_Roll1()
		    {
			      if( !IncrementState ) return;
			      IncrementState = false;
			      ClearNaviagtion();
			      PlayerViewModel player = battleContext.Players[0];
			      talkMsg.ResetAssigmentText();
			      talkMsg.ShowMenu();
			      talkMsg.SetAssigmentText( RequestedDice.ToString(), 0 );
			      talkMsg.SetAssigmentText( player.Name, 1 );
			      talkMsg.StartPlayTalkData( "BattleTutorial2-8", true );
			      currentState = State.Opponent_Dice_Roll1_Result;
		    }
      
		    private void ExecOpponent_Dice_Roll1_Result()
		    {
			      // This step and the next only clear navigation and move on; they exist so the
			      // hooks have states to advance through during the opponent's first roll.
			      if( !IncrementState ) return;
			      IncrementState = false;
			      ClearNaviagtion();
			      currentState = State.Opponent_Dice_Roll1_Income;
		    }
      
		    private void ExecOpponent_Dice_Roll1_Income()
		    {
			      if( !IncrementState ) return;
			      IncrementState = false;
			      ClearNaviagtion();
			      currentState = State.Opponent_Dice_Roll1_Description;
		    }
      
		    private void ExecOpponent_Dice_Roll1_Description()
		    {
			      if( !IncrementState ) return;
			      IncrementState = false;
			      ClearNaviagtion();
			      // Prepared for the second player roll: the number fills BattleTutorial2-9, and
			      // player 1's flowerbed card is named in Dice_Roll2_Result and shown in the popup
			      // in Dice_Roll2_Income.
			      RequestedDice = 4;
			      RequestedCard = GetStageCard( 1, "model_flowerbed" );
			      currentState = State.Dice_Roll2;
		    }
      
		    private void ExecDice_Roll2()
		    {
			      if( !IncrementState ) return;
			      IncrementState = false;
			      ClearNaviagtion();
			      talkMsg.ResetAssigmentText();
			      talkMsg.ShowMenu();
			      talkMsg.SetAssigmentText( RequestedDice.ToString(), 0 );
			      talkMsg.StartPlayTalkData( "BattleTutorial2-9", true );
			      currentState = State.Dice_Roll2_Result;
		    }
      
		    private void ExecDice_Roll2_Result()
		    {
			      if( !IncrementState ) return;
			      IncrementState = false;
			      ClearNaviagtion();
			      talkMsg.ResetAssigmentText();
			      talkMsg.ShowMenu();
			      talkMsg.SetAssigmentText( RequestedCard.Name, 0 );
			      talkMsg.SetAssigmentText( battleContext.Players[0].Name, 1 );
			      talkMsg.StartPlayTalkData( "BattleTutorial2-10", true );
			      currentState = State.Dice_Roll2_Income;
		    }
      
		    private void ExecDice_Roll2_Income()
		    {
			      if( !IncrementState ) return;
			      IncrementState = false;
			      ClearNaviagtion();
			      CardDetailPopup buildingWindow = EngineSingleton<UIManager>.Instance.GetBuildingWindow();
			      buildingWindow.SetCard( RequestedCard, false );
			      buildingWindow.ShowMenu();
			      currentState = State.Dice_Roll2_BLDG;
		    }

		    private void ExecDice_Roll2_BLDG()
		    {
			      if( !IncrementState ) return;
			      IncrementState = false;
			      ClearNaviagtion();
			      // Released once the flowerbed popup step has passed.
			      RequestedCard = null;
			      currentState = State.Dice_Roll2_Description;
		    }

		    private void ExecDice_Roll2_Description()
		    {
			      if( !IncrementState ) return;
			      IncrementState = false;
			      ClearNaviagtion();
			      // Landmark index 0 is named in BattleTutorial2-11 ahead of the second construct
			      // step.
			      CardViewModel landMark = battleContext.GetLandmarkCard(0);
			      talkMsg.ResetAssigmentText();
			      talkMsg.ShowMenu();
			      talkMsg.SetAssigmentText( landMark.Name, 0 );
			      talkMsg.StartPlayTalkData( "BattleTutorial2-11", true );
			      currentState = State.Construct2;
		    }
      
		    private void ExecConstruct2()
		    {
			      if( !IncrementState ) return;
			      IncrementState = false;
			      // Number shown in slot 0 of the BattleTutorial2-12 text of the opponent's second
			      // roll.
			      RequestedDice = 3;
			      currentState = State.Opponent_Dice_Roll2;
		    }
      
		    private void ExecOpponent_Dice_Roll2()
		    {
			      if( !IncrementState ) return;
			      IncrementState = false;
			      ClearNaviagtion();
			      talkMsg.ResetAssigmentText();
			      talkMsg.ShowMenu();
			      talkMsg.SetAssigmentText( RequestedDice.ToString(), 0 );
			      talkMsg.SetAssigmentText( battleContext.Players[0].Name, 1 );
			      talkMsg.StartPlayTalkData( "BattleTutorial2-12", true );
			      currentState = State.Opponent_Dice_Roll2_Result;
		    }
      
		    private void ExecOpponent_Dice_Roll2_Result()
		    {
			      if( !IncrementState ) return;
			      IncrementState = false;
			      ClearNaviagtion();
			      // Player 0's cafe card is looked up here for its name and again in the next step
			      // for the building popup.
			      CardViewModel cafe = GetStageCard( 0, "model_cafe" );
			      talkMsg.ResetAssigmentText();
			      talkMsg.ShowMenu();
			      talkMsg.SetAssigmentText( cafe.Name, 0 );
			      talkMsg.SetAssigmentText( battleContext.Players[0].Name, 1 );
			      talkMsg.StartPlayTalkData( "BattleTutorial2-13", true );
			      currentState = State.Opponent_Dice_Roll2_Income;
		    }
      
		    private void ExecOpponent_Dice_Roll2_Income()
		    {
			      if( !IncrementState ) return;
			      IncrementState = false;
			      ClearNaviagtion();
			      CardViewModel cafe = GetStageCard( 0, "model_cafe" );
			      CardDetailPopup buildingWindow = EngineSingleton<UIManager>.Instance.GetBuildingWindow();
			      buildingWindow.SetCard( cafe, false );
			      buildingWindow.ShowMenu();
			      currentState = State.Opponent_Dice_Roll2_BLDG;
		    }
      
		    private void ExecOpponent_Dice_Roll2_BLDG()
		    {
			      if( !IncrementState ) return;
			      IncrementState = false;
			      ClearNaviagtion();
			      currentState = State.Opponent_Dice_Roll2_Description;
		    }
      
		    private void ExecOpponent_Dice_Roll2_Description()
		    {
			      if( !IncrementState ) return;
			      IncrementState = false;
			      ClearNaviagtion();
			      // Set before Dice_Roll3, the player's third roll.
			      RequestedDice = 2;
			      PlayerViewModel player = battleContext.Players[0];
			      talkMsg.ResetAssigmentText();
			      talkMsg.ShowMenu();
			      talkMsg.SetAssigmentText( player.Name, 0 );
			      talkMsg.StartPlayTalkData( "BattleTutorial2-14", true );
			      currentState = State.Dice_Roll3;
		    }
      
		    private void ExecDice_Roll3()
		    {
			      if( !IncrementState ) return;
			      IncrementState = false;
			      ClearNaviagtion();
			      CardViewModel landMark = battleContext.GetLandmarkCard(0);
			      talkMsg.ResetAssigmentText();
			      talkMsg.ShowMenu();
			      talkMsg.SetAssigmentText( landMark.Name, 0 );
			      talkMsg.SetAssigmentText( battleContext.Players[0].Name, 1 );
			      talkMsg.StartPlayTalkData( "BattleTutorial2-15", true );
			      BattleScene scene			= Engine.SceneBase as BattleScene;
			      // Hidden on entry to Construct_Landmark, which then keeps it hidden every tick.
			      scene.turnButtons.SetEndTurnVisible( false );
			      currentState = State.Construct_Landmark;
		    }
      
		    private void ExecConstruct_Landmark()
		    {
			      // Runs ahead of the gate, so the end-turn button stays hidden for the whole
			      // landmark construction step.
			      BattleScene scene			= Engine.SceneBase as BattleScene;
			      scene.turnButtons.SetEndTurnVisible( false );
			      if( !IncrementState ) return;
			      IncrementState = false;
			      ClearNaviagtion();
			      CardDetailPopup buildingWindow = EngineSingleton<UIManager>.Instance.GetBuildingWindow();
			      // Closes the building popup that was opened for the cafe in
			      // Opponent_Dice_Roll2_Income.
			      buildingWindow.HideMenu();
			      PlayerViewModel player = battleContext.Players[0];
			      talkMsg.ResetAssigmentText();
			      talkMsg.ShowMenu();
			      talkMsg.SetAssigmentText( player.Name, 0 );
			      talkMsg.StartPlayTalkData( "BattleTutorial2-16", true );
			      currentState = State.Reward;
		    }
      
		    private void ExecReward()
		    {
			      if( !IncrementState ) return;
			      IncrementState = false;
			      ClearNaviagtion();
			      BattleScene scene		= Engine.SceneBase as BattleScene;
			      BattleResult result		= scene.battleResult;
			      // Points the navigation at the common Next button and enables touch on the
			      // result screen's gacha, which RewardTick_Check then waits on.
			      ButtonBase.ShowNavigationForButton( true, EButtonID.Common_Next, ButtonBase.ENavigationType.Left, true, true );
			      result.EnableGachaTouch( true );
			      currentState = State.Reward_Button;
		    }
      
		    private void ExecReward_Button()
		    {
			      // Runs before the gate, so navigation is cleared on every tick while the
			      // transition manager is not ready.
			      if( !EngineSingleton<TransitionManager>.Instance.IsReady ) ClearNaviagtion();
			      if( !IncrementState ) return;
			      // Window is hidden before the script reaches End, after which Tick returns
			      // false.
			      HideWindow();
			      IncrementState = false;
			      currentState = State.End;
		    }
      
		    /// <summary>
		    /// Returns the 1-based position in the fixed id list of the first card that neither
		    /// stage 0 nor stage 1 holds, or 1 when all are present. For example, if only the wheat
		    /// field and bakery are found, the cafe is the first gap and the result is 3.
		    /// </summary>
		    private int GetFreeLocaiton()
		    {
			      string[]	bis				= { "model_wheat_field", "model_bakery", "model_cafe", "model_flowerbed", "model_wooded_area", "model_club" };
			      for( int i = 0; i < bis.Length; i++ )
			      {
				        if( GetStageCard( 0, bis[i] ) == null && GetStageCard( 1, bis[i] ) == null )
				        {
					          return i + 1;
				        }
			      }
			      return 1;
		    }
      
		    /// <summary>
		    /// Has no closing work of its own and reports completion at once.
		    /// </summary>
		    protected override bool End()
		    {
			      return true;
		    }
      
		    public override void Uninit()
		    {
			      // Once isDone is set this returns early, so navigation is cleared and the base
			      // teardown runs only while the tutorial is not yet done.
			      if( isDone ) return;
			      ClearNaviagtion();
			      base.Uninit();
		    }
	  }
}
