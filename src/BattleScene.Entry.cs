/*
 * Runs the opening of a battle as per-frame Tick handlers of a step-based StateMachine, plus the
 * idle state that routes battle messages to handler states. A fresh start shows the quest title,
 * an optional intro talk, waits for online players, then reveals prebuilt and objective landmarks;
 * a resume rebuilds the stage from saved placements instead. Each Tick switches on
 * sm.CurrentState.Step and moves on either with ++Step, which relies on the declared order of the
 * step enum, or by assigning a named step. waitTimer, LandmarkIndex and lastMessage are fields
 * shared across steps and states. GameIdle only peeks the next message, and the handler states
 * consume it with Battle.GetMessage in their Enter or Exit.
 */
using System;
using Machikoro;
using Machikoro.Battle;
using Machikoro.Battle.Message;
using UI;

public partial class BattleScene : SceneBase
{
	/// <summary>
	/// Called every frame while the entry state is active. Most cases wait on waitTimer, counted
	/// down by Engine.GameDeltaTime, or on a UI condition, then change Step. A case that neither
	/// waits nor branches passes through in one frame.
	/// </summary>
	public void Entry_Tick( StateMachine sm )
	{
		switch( ( EEntryState )sm.CurrentState.Step )
		{
			case EEntryState.Prep:
			{
				// Stays on Prep until the scene transition is ready. During a replay no ready
				// command is sent, but the 0.5 s delay before the title still applies.
				if( Engine.TransitionManager.IsReady )
				{
					if ( Battle.IsReplaying == false )
					{
						Battle.CommandClientReady();
					}
					waitTimer = 0.5f;
				
					++sm.CurrentState.Step;
				}
				break;
			}
			case EEntryState.ShowRule:
			{
				if ( waitTimer > 0f )
				{
					waitTimer -= Engine.GameDeltaTime;
				}
				else
				{
			
					// Stays -1 when the quest lists no NPCs; otherwise the first NPC's Id is
					// passed to the title.
					int Img = -1;
					if (QuestData.NpcList.Length > 0)
					{
						Img = QuestData.NpcList[0].Id;
					}
				
					startTitle.SetInfo ( QuestData.QuestGroup, QuestData.Title, Img );
				
					startTitle.ShowMenu();
					
					// Keeps the title on screen for 1.5 s before HideRule hides it.
					waitTimer = 1.5f;
					
					sm.CurrentState.Step++;
				}
				break;
			}
			case EEntryState.HideRule:
			{
				if ( waitTimer > 0f )
				{
					waitTimer -= Engine.GameDeltaTime;
				}
				else
				{
			
					startTitle.HideMenu();
					
					// The intro talk plays only offline and only when the quest has a start label;
					// the local player's name goes into text slot 0 first, after clearing earlier
					// slots.
					if (! Battle.IsOnlineMode && ! string.IsNullOrEmpty( QuestData.StartTalkLabel ) )
					{
						var Name = Battle.Players[Battle.GetMyPlayerIndex()].Name;
						
						var Talk = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi( ).TalkMessageWindowRoot;
						Talk.ResetAssigmentText();
						Talk.SetAssigmentText(Name, 0);
						Talk.ShowMenu();
						Talk.StartPlayTalkData(QuestData.StartTalkLabel, true, false, false );
						
						sm.CurrentState.Step = (int)EEntryState.ShowFirstMeessage;
						
					}
					else
					{
						sm.CurrentState.Step = (int)EEntryState.ShowWaitAllPlayers;
					}
				}
				break;
			}
			case EEntryState.ShowFirstMeessage:
			{
				// Polls each frame and stays on this step until the talk finishes playing.
				var Talk = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi( ).TalkMessageWindowRoot;
				if (Talk.IsPlaying())
				{
					break;
				}
				
				Talk.HideMenu();
				
				sm.CurrentState.Step = (int)EEntryState.ShowWaitAllPlayers;
				break;
			}

			case EEntryState.ShowWaitAllPlayers:
			{
				// The waiting log is printed only online while players are not all ready, but the
				// step always advances; HideWaitAllPlayers then blocks until Battle.IsReady and
				// calls CloseLog in every mode.
				if( !Battle.IsReady && Battle.IsOnlineMode )
				{
					PrintWatingLogFormat( ClientPrimaryPlayerIndex, BattleTextId.WaitingOtherPlayerReady );
				}
				
				++sm.CurrentState.Step;
				break;
			}
			case EEntryState.HideWaitAllPlayers:
			{
				if( Battle.IsReady )
				{
					CloseLog();
				
					++sm.CurrentState.Step;
				}
				break;
			}
			case EEntryState.StartGame:
			{
				battleCameraController.SetDefaultCamera(1f);
				
				// LandmarkIndex is shared by the prebuild loop and the objective loop, so it must
				// start at 0 here.
				LandmarkIndex = 0;
				
				// Order of choice: a tutorial that skips the intro goes straight to End; otherwise
				// prebuilt landmarks come first; with none, the goal comes next, shown as landmark
				// cards first only when ChangesShowingGoalTiming is set and objectives exist.
				if (tutorialController != null && tutorialController.SkipIntro)
				{
					sm.CurrentState.Step = (int)EEntryState.End;	
				}
				else
				{
					
				if (preBuildLandMarks.Count > 0)
				{
					sm.CurrentState.Step = (int)EEntryState.ShowPrebuild;
				}
				else
				{
					waitTimer = 0.3f;
				
					if (ChangesShowingGoalTiming && objectiveLandMarks.Count > 0)
					{
						sm.CurrentState.Step = (int)EEntryState.ShowGoalLandmark;
					}
					else
					{
						sm.CurrentState.Step = (int)EEntryState.ShowGoal;
					}
				}
				}
				break;
			}
			case EEntryState.ShowPrebuild:
			{
				// Draws the current prebuilt landmark's card; HidePrebuild and SpawnPrebuildCamera
				// that follow only advance the step, one frame each.
				var LandMark = preBuildLandMarks[LandmarkIndex];
				enemyInfo.DrawLandmarkCard( Battle.GetLandmarkCard( LandMark ) );

				waitTimer = 0.2f;
			
				sm.CurrentState.Step += 1;
				break;
			}
			case EEntryState.HidePrebuild:
			{
				sm.CurrentState.Step += 1;
				break;
			}
			case EEntryState.SpawnPrebuildCamera:
			{
				sm.CurrentState.Step += 1;
				
				break;
			}
			case EEntryState.SpawnPrebuild:
			{
					// Decrements before checking, unlike the other waits, so the 0.2 s set in
					// ShowPrebuild counts from this step.
					waitTimer -= Engine.GameDeltaTime;
				
					if ( waitTimer > 0f )
					{
						break;
					}
				
				var LandMark = preBuildLandMarks[LandmarkIndex];
				// The landmark enum value, cast to int, indexes LandmarkBattleCardIdList; that
				// card id gives the stage location and its placement. A missing placement is
				// asserted and then skipped, so nothing is placed.
				var BattleCardId = Battle.LandmarkBattleCardIdList[(int)LandMark];
				var location = Battle.Stage.GetLocation( BattleCardId );
				var placement = Battle.Stage.GetPlacementInfo( location );
				Battle.checkAssert( placement != null );
				
				if ( placement != null )
				{
					battleStage.PlaceLandmark( location, BattleCardId, false );
					if	( placement.IsActivated )
					{
						battleStage.ActivateLandmark( 127, BattleCardId, true );
					}
				}
				
				// The last landmark gets a 1.0 s pause and the others 0.4 s. With three prebuilt
				// landmarks, indices 0 and 1 wait 0.4 s and index 2 waits 1.0 s.
				waitTimer = ( LandmarkIndex == preBuildLandMarks.Count - 1 ) ? ( 1.0f ): ( 0.4f );
				sm.CurrentState.Step += 1;
				break;
			}
			case EEntryState.ContinuePrebuild:
			{
				if ( waitTimer > 0f )
				{
					waitTimer -= Engine.GameDeltaTime;
				}
				else
				{
					// Loops back to ShowPrebuild until every prebuilt landmark has been revealed,
					// then moves the cards into the landmark hand.
					++LandmarkIndex;
				
					if (LandmarkIndex < preBuildLandMarks.Count)
					{
						sm.CurrentState.Step = (int)EEntryState.ShowPrebuild;
					}
					else
					{
						enemyInfo.DistributeCards();
						// Each prebuilt landmark is added in the Rest state, and purchase states
						// are refreshed after each add.
						for ( int i = 0, count = preBuildLandMarks.Count; i < count; ++i )
						{
							var landmark = preBuildLandMarks[i];

							enemyInfo.LandMarkCards.AddCard( Battle.GetLandmarkCard( landmark ), CardHandManager.EHandState.Rest );
							
							enemyInfo.LandMarkCards.UpdatePurchaseStates( false, false );
						}
						
						// Resets the index so the objective loop starts at its first landmark.
						LandmarkIndex = 0;
						
						// With objectives, waits 1.2 s and then shows them before or after the
						// goal text, depending on ChangesShowingGoalTiming. With none, waits 0.2 s
						// and shows the goal text only when the flag is set; otherwise it goes
						// straight to End.
						if ( LandmarkIndex < objectiveLandMarks.Count )
						{
							waitTimer = 1.2f;	
							
							if (ChangesShowingGoalTiming)
							{
								sm.CurrentState.Step = (int)EEntryState.ShowGoalLandmark;
							}
							else
							{
								sm.CurrentState.Step = (int)EEntryState.ShowGoal;
							
							}
						}
						else
						{	
							waitTimer = 0.2f;	
							
							if (ChangesShowingGoalTiming)
							{
								sm.CurrentState.Step = (int)EEntryState.ShowGoal;
							}
							else
							{
								sm.CurrentState.Step = (int)EEntryState.End;
							}
						}
					}
				}
				
				break;
			}
			case EEntryState.ShowGoal:
			{
				if ( waitTimer > 0f )
				{
					waitTimer -= Engine.GameDeltaTime;
				}
				else
				{
					// Shows the quest content text in the same title menu and keeps it up for 1.5
					// s.
					startTitle.SetInfo( QuestData.Content );
				
					startTitle.ShowMenu();
					
					waitTimer = 1.5f;
					
					// Goes to End when the landmarks were already shown (flag set) or there are
					// none; End hides the text after the 1.5 s. Otherwise ++Step leads into the
					// objective reveal, which hides the text after the same wait.
					if (ChangesShowingGoalTiming || objectiveLandMarks.Count == 0)
					{
						sm.CurrentState.Step = (int)EEntryState.End;
					}
					else
					{
						sm.CurrentState.Step++;
					}
				}
				break;
			}
			case EEntryState.ShowGoalLandmark:
			{
				if ( waitTimer > 0f )
				{
					waitTimer -= Engine.GameDeltaTime;
				}
				else
				{
					
					// Hides the goal text before each objective card is drawn; after the first
					// pass the menu is already hidden.
					startTitle.HideMenu();
				
				
					var LandMark = objectiveLandMarks[LandmarkIndex];
					enemyInfo.DrawLandmarkCard( Battle.GetLandmarkCard( LandMark ) );
						
					waitTimer = 0.2f;
				
					sm.CurrentState.Step += 1;
				
				
				}
				break;
			}
			case EEntryState.HideGoalLandmark:
			{
				sm.CurrentState.Step += 1;
				break;
			}
			
			case EEntryState.SpawnGoalLandmarkCamera:
			{
				sm.CurrentState.Step += 1;
				break;
			}
			case EEntryState.SpawnGoalLandmark:
			{
				if ( waitTimer > 0f )
				{
					waitTimer -= Engine.GameDeltaTime;
				}
				else
				{
				
					// Uses the same id, location and placement lookup as the prebuild spawn, but
					// passes true to PlaceLandmark and does not activate the landmark.
					var LandMark = objectiveLandMarks[LandmarkIndex];
					var BattleCardId = Battle.LandmarkBattleCardIdList[(int)LandMark];
					var location = Battle.Stage.GetLocation( BattleCardId );
					var placement = Battle.Stage.GetPlacementInfo( location );
					Battle.checkAssert( placement != null );
					
					if ( placement != null )
					{
						battleStage.PlaceLandmark( location, BattleCardId, true );
					}
				
					// Uses the same pause rule as the prebuild loop: 1.0 s after the last
					// objective and 0.4 s between the others.
					waitTimer = ( LandmarkIndex == objectiveLandMarks.Count - 1 ) ? ( 1.0f ): ( 0.4f );
				
					sm.CurrentState.Step ++;
				}
				break;
			}
			case EEntryState.ContinueGoal:
			{
				if ( waitTimer > 0f )
				{
					waitTimer -= Engine.GameDeltaTime;
				}
				else
				{
					// 補助カメラが出ているかもしれないので、
					battleCameraController.SetDefaultCamera(1f);
				
					// Moves to the next objective and loops back to ShowGoalLandmark until all
					// objectives are placed, then moves the cards into the landmark hand.
					++LandmarkIndex;
				
					if (LandmarkIndex < objectiveLandMarks.Count)
					{
						sm.CurrentState.Step = (int)EEntryState.ShowGoalLandmark;
					}
					else
					{
						enemyInfo.DistributeCards();
						for ( int i = 0, count = objectiveLandMarks.Count; i < count; ++i )
						{
							var landmark = objectiveLandMarks[i];

							enemyInfo.LandMarkCards.AddCard( Battle.GetLandmarkCard( landmark ), CardHandManager.EHandState.Rest );
							
							enemyInfo.LandMarkCards.UpdatePurchaseStates( false, false );
						}
						
						// When ChangesShowingGoalTiming is set, the goal text follows the
						// landmarks, and ShowGoal then goes to End because the flag is set.
						waitTimer = 0.2f;
						if (ChangesShowingGoalTiming)
						{
						sm.CurrentState.Step = (int)EEntryState.ShowGoal;
						}
						else
						{
							sm.CurrentState.Step = (int)EEntryState.End;						
						}
					}
				}
				
				break;
			}

		
			case EEntryState.End:
			{
				// Waits out whatever waitTimer remains from the previous step, hides the title,
				// and hands control to GameIdle.
				if ( waitTimer > 0f )
				{
					waitTimer -= Engine.GameDeltaTime;
				}
				else
				{
					startTitle.HideMenu();
				
					sm.ReserveState( ( int )State.GameIdle );
				}
			}
				break;
		}
	}
	
	/// <summary>
	/// Sets up the view for resuming a battle that is already in progress. Every NPC adds to
	/// PreparedPlayerCount; the count is added to, not reset. The game is marked as started before
	/// any step runs.
	/// </summary>
	public void ResumeEntry_Enter( StateMachine sm )
	{
		Engine.TransitionManager.EndTransition();
		
		Engine.SetEnbaleMainCamera( true );
		
		battleCameraController.SetDefaultCamera(1f);
			
		for( int i = 0; i < (int)Battle.PlayerCount; ++i )
		{
			if( Battle.IsNpc( i ) )
			{
				++PreparedPlayerCount;
			}
		}
	
		lastDiceNum = 1;
	
		IsGameStarted = true;
	}
	
	/// <summary>
	/// Online, this reports the primary player as ready; offline, it consumes one message from the
	/// battle queue instead.
	/// </summary>
	public void ResumeEntry_Exit ( StateMachine sm)
	{
		if (Battle.IsOnlineMode )
		{
			Battle.CommandPlayerStateReady( true, ClientPrimaryPlayerIndex );
		}
		else
		{
			Battle.GetMessage();
		}
	}
	
	public void ResumeEntry_Tick( StateMachine sm )
	{
		switch( ( EResumeEntryState )sm.CurrentState.Step )
		{
			case EResumeEntryState.Prep:
			{
				// Resyncs the random generator to the stored draw count before any resumed logic
				// runs.
				Battle.AdjustRandomToRandCount();
			
				// Unlike the fresh entry, the ready command here is sent only offline and outside
				// replay.
				if( Battle.IsReplaying == false &&  Battle.IsOnlineMode == false )
				{
					Battle.CommandClientReady();
				}
				
				sm.CurrentState.Step = (int)EResumeEntryState.PlaceCard;
				// Zeroing the timer lets PlaceCard run on the next tick.
				waitTimer = 0f;
				break;
			}
			case EResumeEntryState.PlaceCard:
			{
				if ( waitTimer > 0f )
				{
					waitTimer -= Engine.GameDeltaTime;
				}
				else
				{
					sm.CurrentState.Step = (int)EResumeEntryState.WaitPlaceCard;
				
					// Rebuilds every stage model from the saved placements. After that, offline
					// and outside replay only, it asks for the start player decision.
					PlaceAllCardInStageModel();
					
					if( Battle.IsReplaying == false && Battle.IsOnlineMode == false )
			    	{
						Battle.CommandClientDecideStartPlayer();
			    	}
					
					sm.CurrentState.Step = (int)EResumeEntryState.UpdateUI;;
				}
				break;
			}
			case EResumeEntryState.WaitPlaceCard:
			{
				break;
			}
			case EResumeEntryState.UpdateUI:
			{
				// Waits for the transition, then refreshes the player panels, every player's cards
				// and the dice simulation before the reach display is updated.
				if (Engine.TransitionManager.IsReady)
				{
					enemyInfo.ShowMenu();
					enemyInfo.UpdateInfo();
				
					enemyInfo.SetPlayerTurn( (int)Battle.CurrentPlayerIndex, true );
				
					for( int i = 0; i < Battle.PlayerCount; ++i )
					{
						enemyInfo.UpdateCards( (int)i, false );
					}
					enemyInfo.NormalHandCardView( 0 );

					Battle.RefreshDiceSimulation( false, -1, 0, null );
				
					Battle.SaveDiceSimulations();

					UpdateReachDisp();
				
					++sm.CurrentState.Step;
				}
				break;
			}
			case EResumeEntryState.End:
			{
				// Checks the saved command data once before handing control to GameIdle.
				Battle.CheckCommandSaveData();
			
				sm.ReserveState( ( int )State.GameIdle );
				break;
			}
		}
	}

	/// <summary>
	/// Scans the whole stage in column order: MapWidth dice-value columns, each with 5 rows. Empty
	/// cells and non-primary cells are skipped, so a card that fills several cells is placed once.
	/// Landmarks are placed and activated for their owners; every other card is placed with its
	/// owner's avatar image.
	/// </summary>
	private void PlaceAllCardInStageModel( )
	{
		int width = BattleSettings.MapWidth;
		int height = 5;
		int landmarkIndex = 0;
		Location location = new Location( 0, 0 );
		for( int valIndex = 0; valIndex < width; ++valIndex )
		{
			for( int rowIndex = 0; rowIndex < height; ++rowIndex )
			{
				location.DiceValueIndex = valIndex;
				location.RowIndex = rowIndex;
				PlacementInfo info = Battle.Stage.GetPlacementInfo( location );
				if( info == null || info.IsPrimary == false )
				{
					continue;
				}
			
				if( Battle.IsLandmarkCard( info.BattleCardId ) )
				{
					battleStage.PlaceLandmark( location, info.BattleCardId, false );
					if( info.IsActivated )
					{
						battleStage.ActivateLandmark( info.PlayerIndex, info.BattleCardId, false );
					}
				
					// The hand card comes from a counter of landmarks found in scan order, not
					// from the cell's card id: the first landmark found gets GetLandmarkCard(0),
					// the second GetLandmarkCard(1), and so on.
					var card =  Battle.GetLandmarkCard( landmarkIndex );
					enemyInfo.LandMarkCards.AddCard( card, CardHandManager.EHandState.Num );
				
					++landmarkIndex;
				}
				else
				{
					int imageId = Battle.Players[ (int)info.PlayerIndex ] .AvatarImageId;
					battleStage.PlacePlayerCard( info.PlayerIndex, info.BattleCardId, location, imageId, false );
				}
			}
		}
		
		// Purchase states, combos and stage effects are refreshed once, after all cards are
		// placed.
		enemyInfo.LandMarkCards.UpdatePurchaseStates( false, false );
		
		Battle.RefreshCombo();
		battleStage.UpdateStageEffects();
	}
	
	public void GameIdle_Enter( StateMachine sm )
	{
	}

	public void GameIdle_Exit( StateMachine sm )
	{
	}

	/// <summary>
	/// Peeks without consuming, so the message stays queued for the handler state, which reads
	/// lastMessage and calls GetMessage itself. A type with no case leaves state as GameIdle, so no
	/// state is reserved and the same message is peeked again next frame.
	/// </summary>
	public void GameIdle_Tick( StateMachine sm )
	{
		// client updates
		var message = Battle.PeekMessage();
		if( message.Type != BattleMessageType.None )
		{
			var state = State.GameIdle;
			lastMessage = message;
			switch( message.Type )
			{
				case BattleMessageType.DecideStartPlayer:	state = State.OnDecidePlayerTurns;	break;
				case BattleMessageType.PlaceInitialCard:	state = State.OnPlaceInitialCard;	break;
				case BattleMessageType.StartGame:
				{
					state = State.OnStartGame;
					break;
				}
				case BattleMessageType.StartTurn:
				{
					// BGM is updated on StartTurn and StartPlayerTurn before their states are
					// reserved.
					UpdateBattleBGM( );

					state = State.OnStartRound;
					break;
				}
				case BattleMessageType.StartPlayerResumeWaiting:
				{
					state = State.OnPlayerResumeWaiting;
					break;
				}
				case BattleMessageType.StartPlayerTurn:
				{
					UpdateBattleBGM( );
					state = State.OnStartPlayerTurn;
				
				break;
				}
				case BattleMessageType.RestPlayerTurn:
				{
					state = State.OnRestPlayerTurn;	break;
				}
				case BattleMessageType.RollDice:
				{
					state = State.OnRollDice;	break;
				}
				case BattleMessageType.DiceResultDone:		state = State.OnRollResultDone;break;
				case BattleMessageType.DrawCard:
				{
					state = State.OnDrawCard;	break;
				}
				case BattleMessageType.DrawHelperCard:		state = State.OnDrawHelperCard;	break;
				case BattleMessageType.DrawAdditionalCard:	state = State.OnDrawAdditionalCard;	break;
				case BattleMessageType.TurnCard:
				{
					state = State.OnTurnCard;	break;
				}
				case BattleMessageType.TurnLandmarkBlocked:	state = State.OnTurnLandmarkBlocked;break;
				case BattleMessageType.TurnCardBlocked:		state = State.OnTurnCardBlocked;	break;
				case BattleMessageType.ActivateTurnCard:
				{
					state = State.OnActivateTurnCard;	break;
				}
				case BattleMessageType.PlayerBankrupted:
				{
					state = State.OnPlayerBankrupted; 	break;
				}
				case BattleMessageType.DiscardCard:			state = State.OnDiscardCard;		break;
				case BattleMessageType.PlayerWin:
				{
					state = State.OnPlayerWin;
					
					break;
				}
				case BattleMessageType.CardEffectTarget:	state = State.OnCardEffectTarget;	break;
				// Every card-effect variant, and turn income, go to the single OnCardEffect state.
				case BattleMessageType.CardEffectNotImplmented:
				case BattleMessageType.CardEffect:
				case BattleMessageType.CardEffectSuspendCard:
				case BattleMessageType.CardEffectResumeCard:
				case BattleMessageType.CardEffectDeactivateCard:
				case BattleMessageType.CardEffectDeactivateLandmark:
				case BattleMessageType.CardEffectSwapCard:
				case BattleMessageType.CardEffectGiveCard:
				case BattleMessageType.CardEffectDeactivateIncome:
					case BattleMessageType.CardEffectTakeCoin:
				case BattleMessageType.CardEffectGetCoin:
				case BattleMessageType.GetTurnIncome:
				{
					state = State.OnCardEffect;	break;
				}
			}

			if( state != State.GameIdle )
			{
				sm.ReserveState( (int)state );
			}
		}
	}

	/// <summary>
	/// Outside replay, sends the start-player decision command, then consumes the DecideStartPlayer
	/// message. -1 means no color card has been requested; orderSelected tracks whether the local
	/// pick has been made.
	/// </summary>
	public void OnDecidePlayerTurns_Enter( StateMachine sm )
	{
		if( Battle.IsReplaying == false )
	    {
			Battle.CommandClientDecideStartPlayer();
	    }
		
		Battle.GetMessage();
		
		int startPlayerIndex = Battle.StartPlayerIndex;
		
        enemyInfo.ShowMenu();
        enemyInfo.UpdateInfo();
		enemyInfo.LockHandCardView( 0 );
		orderReqCardIndex = -1;
		orderSelected = false;
	}

	public void OnDecidePlayerTurns_Exit( StateMachine sm )
	{
        // Shows the chat button according to IsChatEnabled and unlocks the hand card view that
        // Enter locked.
        orderWindow.HideMenu();
		if ( !IsChatEnabled )
		{
			enemyInfo.ShowChatButton( false, false );
		}
		else
		{
			enemyInfo.ShowChatButton( true, false );
		}

		enemyInfo.NormalHandCardView( 0 );
	}

	public void OnDecidePlayerTurns_Tick( StateMachine sm )
	{
		switch( ( DecideTurnState )sm.CurrentState.Step )
		{
			case DecideTurnState.Prep:
			{
				// A tutorial may hold this step until its own check passes.
				if ( tutorialController != null && tutorialController.DecicePlayerTurnsTick_Check () == false)
				{
					break;
				}
				
				// Online battles that are not raids go through the order window; a tutorial that
				// skips the intro consumes the next message and ends; every other case goes
				// straight to announcing the first player.
				if(Battle.IsOnlineMode && !Battle.Settings.BattleMode.IsRaidBattle())
				{
					PrintFormatLog( PosIndexToPlayerIndex(0), BattleTextId.DecideTurn );
				    ++sm.CurrentState.Step;
				}
				else if (tutorialController !=null && tutorialController.SkipIntro == true)
				{
					Battle.GetMessage();
					sm.CurrentState.Step = (int)DecideTurnState.End;
				}
				else
				{
				    sm.CurrentState.Step = (int)DecideTurnState.PrintFirstPlayer;
				}
			}
			break;
			
			case DecideTurnState.StartPrint:
			{
				// Waits until the log starts printing, then ShowOrderSelect waits until it
				// finishes before opening the order window.
				if ( IsPrintingLog )
				{
					++sm.CurrentState.Step;
				}
				break;
			}
			case DecideTurnState.ShowOrderSelect:
			{
		        if (!IsPrintingLog)
				{
					orderWindow.ShowMenu();
					++sm.CurrentState.Step;
				}
				break;
			}
			case DecideTurnState.UpdateOrderSelect:
			{
				if ( waitTimer > 0f )
				{
					waitTimer -= Engine.GameDeltaTime;
				}
				else
				{
					
					int pickedPlayerCount = 0;
					// Local path, used with no network client or in replay mode. The first local
					// human player gets card 0 on time-up or in replay mode. After that, each pass
					// gives one other player a random card and waits a random 0.125 to 0.375 s. A
					// pass in which no player gets a card leaves waitTimer at or below 0, which
					// marks everyone as picked.
					if ( NetworkClient == null || Battle.IsReplayMode )
					{
						pickedPlayerCount = 0;
						if ( orderSelected )
							orderReqCardIndex = -1; // 選んだ後は、選ばない。
						else if ( orderWindow.IsTimeUp || Battle.IsReplayMode )
							orderReqCardIndex = 0;
						
						if ( orderReqCardIndex != -1 )
						{
							for ( int i = 0; i < Battle.PlayerCount; ++i )
							{
								if ( Battle.Players[i].IsLocalPlayer && Battle.Players[i].IsNpc == false )
								{
									orderWindow.SelectCard( Battle.Players[i], orderReqCardIndex );
									orderSelected = true;
									
									waitTimer = UnityEngine.Random.Range( 0.125f, 0.375f );
									break;
								}
							}
						}
						else if ( orderSelected ) 
						{
							for ( int i = 0; i < Battle.PlayerCount; ++i )
							{
								if ( orderWindow.SelectRandomCard( Battle.Players[i] ) )
								{
									waitTimer = UnityEngine.Random.Range( 0.125f, 0.375f );
									break;
								}
							}
							
							if ( waitTimer <= 0 )
							{
							pickedPlayerCount = Battle.PlayerCount;
							}
						}
					}
					else
					{
						// Network path: card indices run from 0 to PlayerCount-1. Each owned card
						// is shown for its owner and counted. On time-up the first free card
						// becomes the local request. NPCs are counted as picked here and given
						// their cards below.
						for ( int i = 0; i < Battle.PlayerCount; ++i )
						{
							if ( NetworkClient.IsFreeColorCard(i) == false )
							{
								++pickedPlayerCount;
								int id = NetworkClient.GetColorCardOwnedPlayerIndex( i );
								PlayerViewModel p = Battle.Players[ id ];
								orderWindow.SelectCard( p, i );
							}
							else if ( orderWindow.IsTimeUp && orderReqCardIndex == -1 )
							{
								orderReqCardIndex = i;
							}
						}
					
						pickedPlayerCount += Battle.NpcCount;

						if ( !orderSelected && orderReqCardIndex != -1 )
						{
							// The request is sent only once per selection. If it is refused, the
							// index is cleared so a free card can be chosen on a later pass.
							orderSelected = NetworkClient.RequestColorCard( Battle.LocalPlayerIndex, orderReqCardIndex );
						
							// 選べなかった場合
							if ( !orderSelected )
							{
								orderReqCardIndex = -1;
							}
						}

						// If the requested card ended up owned by another player, the local
						// selection is reset so a free card is requested again.
						if ( orderSelected && orderReqCardIndex != -1 && NetworkClient.IsFreeColorCard(orderReqCardIndex) == false)
					{
							int requestedId = NetworkClient.GetColorCardOwnedPlayerIndex(orderReqCardIndex);
							if ( requestedId != Battle.LocalPlayerIndex)
							{
								orderSelected = false;
								orderReqCardIndex = -1;
							}
						}
					}
					
					if ( pickedPlayerCount >= Battle.PlayerCount )
					{
				
				// When NPCs exist, recounts: humans, and NPCs that already have a card, count as
				// picked. The first NPC without a card gets a random one and ends the pass with a
				// short delay. Example: 4 players with 2 NPCs need two further passes, one card
				// each, before the count reaches 4.
				if (0 < Battle.NpcCount)
				{
					pickedPlayerCount = 0;
					
					for ( int i = 0; i < Battle.PlayerCount; ++i )
					{
						if ( Battle.Players[i].IsNpc == false )
						{
							++pickedPlayerCount;
						}
						else if ( orderWindow.IsPlayerSelected(Battle.Players[i])  )
						{
							++pickedPlayerCount;
						}
						else if ( orderWindow.SelectRandomCard( Battle.Players[i] ) )
						{
							waitTimer = UnityEngine.Random.Range( 0.125f, 0.375f );
							break;
						}
					}
					
					if (pickedPlayerCount < Battle.PlayerCount)
					{
						break;
					}
				}
					
						// Waits 0.5 s, then ShowWinner.
						waitTimer = 0.5f;
						++sm.CurrentState.Step;
					}
					
				}
				
				
				break;
			}
			case DecideTurnState.ShowWinner:
			{
				if ( waitTimer > 0f )
				{
					waitTimer -= Engine.GameDeltaTime;
				}
				else
				{
		  			// Shows the start player on the order window for 2.5 s before the first-turn
		  			// announcement.
		  			orderWindow.ShowWinner( Battle.StartPlayerIndex );
		    		waitTimer = 2.5f;
		    		++sm.CurrentState.Step;
				}
				break;
			}
			case DecideTurnState.PrintFirstPlayer:
			{
				if ( waitTimer > 0 )
				{
					waitTimer -= Engine.GameDeltaTime;	
				}
				else
				{
					// Stays here until the next message is DecideStartPlayerEnd, then consumes it.
					// The log wording depends on whether initial cards are placed.
					if ( Battle.PeekMessage().Type != BattleMessageType.DecideStartPlayerEnd )
					{
						break;
					}
					else
					{
						Battle.GetMessage();
						int startPlayerIndex = Battle.StartPlayerIndex;
		
						if( Battle.IsPlacingInitialCard() )
		    			{
							PrintFormatLog( (int)startPlayerIndex, BattleTextId.FirstTurnLog, Battle.GetPlayerName( (int)startPlayerIndex ) );
		    			}
		    			else
		    			{
		        			PrintFormatLog( (int)startPlayerIndex, BattleTextId.FirstTurnLogNoInitialCard, Battle.GetPlayerName( (int)startPlayerIndex ) );
		    			}
		    		
		    			++sm.CurrentState.Step;
					}					
				}
				break;
			}
			case DecideTurnState.WaitPrintFirstPlayer:
			{
				// Waits for the announcement to start printing; End then waits until it has
				// finished.
				if ( IsPrintingLog )
				{
					++sm.CurrentState.Step;
				}
				break;
			}
			case DecideTurnState.End:
			{
				if (IsPrintingLog == false)
				{
					orderWindow.HideMenu();

					sm.ReserveState( ( int)State.GameIdle );
				}
				
				break;
			}
		}
	}
	
	public void OnPlaceInitialCard_Enter( StateMachine sm )
	{
		// Reads the placement from lastMessage, which keeps it after the message is consumed at
		// the end of Enter, so the Tick steps can read it again.
		var message = new PlaceInitialCard( lastMessage );
		
		waitTimer = 0.5f;
		
		int playerIndex = lastMessage.PlayerIndex;
		PlayerViewModel player = Battle.Players[ (int)playerIndex ];
		
		int badge = player.InitialSetupCount;
		
		string name = Battle.GetPlayerName( playerIndex );

		battleInfoWindow.ShowMenu();
		// The help text is filled with the player's initial setup count and name.
		string helpText = BattleResources.TextTable.GetFormatText( "HelpInitialTurn", badge, name );
		battleInfoWindow.SetText( helpText );
		
		enemyInfo.UpdateCoinValues(true, false, 0 );
		SetTouchedStageEnable(true);
		
		Battle.RefreshDiceSimulation( false, -1, 0, null );
		Battle.SaveDiceSimulations();
		
		enemyInfo.LockHandCardView( 0 );

		Battle.GetMessage();
	}

	public void OnPlaceInitialCard_Exit( StateMachine sm )
	{
		enemyInfo.NormalHandCardView( 0 );
	}

	public void OnPlaceInitialCard_Tick( StateMachine sm )
	{
		switch( ( InitCardState )sm.CurrentState.Step )
		{
		case InitCardState.Camera:
		{
			var message = new PlaceInitialCard( lastMessage );
			
			ulong battleCardId = lastMessage.BattleCardId;
			Location location = message.Location;
			
			if ( MovesCameraOnPlaceInitialCard )
			{
				battleCameraController.SetInitialCardSpawnCamera( location, battleCardId );
			}
			// With a zero timer, CamearWait advances after one frame.
			waitTimer = 0f;
			
			++sm.CurrentState.Step;
			
			break;
		}
		case InitCardState.CamearWait:
		{
			waitTimer -= Engine.GameDeltaTime;
			
			if ( waitTimer <= 0 )
			{
				++sm.CurrentState.Step;
			}
			break;
		}
		case InitCardState.Show:
		{
			var message = new PlaceInitialCard( lastMessage );
			
			int playerIndex = lastMessage.PlayerIndex;
			ulong battleCardId = lastMessage.BattleCardId;
			Location location = message.Location;
			
			enemyInfo.UpdateCoinValues(true, false, 0);
			enemyInfo.UpdateWinningPlacements();
			// An invalid location skips placement. waitTimer is already at or below 0 from
			// CamearWait, so ShowWait does not wait on it.
			if ( !Battle.IsValidLocation( location ) )
			{
				++sm.CurrentState.Step;
			}
			else
			{
				PlayerViewModel player = Battle.Players[(int)playerIndex];
				
				int imageId = player.AvatarImageId;

				battleStage.PlacePlayerCard( playerIndex, battleCardId, location, imageId, true );
		
				Battle.RefreshDiceSimulation( false, -1, 0, null );
				Battle.SaveDiceSimulations();
				
				// Switches off the game object of each particle system under battleMap after the
				// card is placed.
				UnityEngine.ParticleSystem[] ParticleSystems = battleMap.GetComponentsInChildren<UnityEngine.ParticleSystem>();
                if (ParticleSystems != null)
                {
                    foreach (var System in ParticleSystems)
					{
						System.gameObject.SetActive(false);
					}
                }
				
				// Allows 1.7 s when the camera moves, otherwise 0.25 s; unskippableTimer starts at
				// 0, so skip input can end this wait at once.
				if ( MovesCameraOnPlaceInitialCard )
				{
					waitTimer = 1.7f;
					unskippableTimer = 0f;
				}
				else
				{
					waitTimer = 0.25f;
					unskippableTimer = 0f;
				}
				++sm.CurrentState.Step;
			}
			break;
		}
		case InitCardState.ShowWait:
		{
			// Skip input clears only waitTimer; any time left on unskippableTimer must still run
			// out.
			if ( IsSkipInput() )
			{
				waitTimer = 0f;
			}
			if (waitTimer > 0f || unskippableTimer > 0)
			{
				waitTimer -= Engine.GameDeltaTime;
				unskippableTimer -= Engine.GameDeltaTime;
			
				break;
			}
			
			battleStage.UpdateStageEffects();
			
			// The combo effect is shown only when the combo rate percentage is above 0, and it
			// adds a 1 s wait; otherwise the timer stays 0.
			if (BattleContext.IsValidBattleCardId(lastMessage.BattleCardId) == true)
			{
				PlacementInfo placement = Battle.Stage.GetPlacementInfo(lastMessage.BattleCardId);
				if (placement != null)
				{
					int comboCount = placement.ComboCount;
					Fixed rate = Battle.GetCardComboRate(comboCount);
					
					waitTimer = 0f;
					if (rate.Percent > 0)
					{
					comboEffect.SetCombo( comboCount, rate ); 
					comboEffect.ShowMenu();
                    battleStage.PlayComboEffect(placement.Location, true);
					waitTimer = 1.0f;
					}
				}
			}
			++sm.CurrentState.Step;
			
			break;
		}
		case InitCardState.Combo:
		{
			if ( waitTimer > 0f )
			{
				waitTimer -= Engine.GameDeltaTime;
				break;
			}
			
			waitTimer = 0f;
			
			// Without camera moves, a 1.7 s pause is added only when the next queued message is
			// not another initial placement, so back-to-back placements follow each other without
			// this pause.
			if (  MovesCameraOnPlaceInitialCard == false)
			{
				if ( Battle.PeekMessage().Type !=  BattleMessageType.PlaceInitialCard)
				{
					waitTimer = 1.7f;
				}
			}
			
			++sm.CurrentState.Step;
			
			break;
		}
		case InitCardState.LastWait:
		{
			if ( waitTimer > 0f )
			{
				waitTimer -= Engine.GameDeltaTime;
				break;
			}
		
			// Returns to GameIdle, which routes the next message.
			sm.ReserveState( ( int )State.GameIdle );
			break;
		}
		}
	}

	public void OnStartGame_Enter( StateMachine sm )
	{
		// Applies the StartGame message's player status to the UI, hides the initial-placement
		// help window, refreshes the dice simulation and resets the view for play.
		UpdateUiPlayersStatus( lastMessage );
		
		battleInfoWindow.HideMenu();
		
		Battle.RefreshDiceSimulation( false, -1, 0, null );
		Battle.SaveDiceSimulations();
		
        enemyInfo.ShowMenu();
        enemyInfo.UpdateInfo();

		enemyInfo.UpdateCoinValues(false, false, 0);
		enemyInfo.UpdateWinningPlacements();

		enemyInfo.LockHandCardView( 0 );
		
		battleCameraController.SetDefaultCamera(1f);

        sm.CurrentState.Step = 0;
	}

	/// <summary>
	/// Consumes the StartGame message only on exit, so it stays at the head of the queue while the
	/// state runs.
	/// </summary>
	public void OnStartGame_Exit( StateMachine sm )
	{
		enemyInfo.NormalHandCardView( 0 );
		
		Battle.GetMessage();
	}	
}
