/*
 * Runs the battle scene's per-frame handlers for a blocked turn card and for picking a card
 * effect's target, plus helpers for placing a turn card and for bounding card-effect locations.
 * The target flow starts in OnCardEffectTarget_Enter, which peeks the pending message, sets up the
 * UI and picks a SelectionState step. OnCardEffectTarget_Tick then moves through the select and
 * confirm steps, sends one command to Battle and reserves state 4. OnCardEffectTarget_Exit
 * consumes the peeked message. Across these calls the code shares lastMessage,
 * lastCardEffectTargetMessage, selectedCard, SwapCardLocation, GiveCardLocation and the per-state
 * flags, and the flag checks send the auto-target command at most once per Enter.
 */
using UnityEngine;
using System.Collections.Generic;
using Machikoro;

public partial class BattleScene : SceneBase {

	/// <summary>
	/// Step 0 reads and logs the blocked card; steps 1 and 2 wait first for the log to start
	/// printing and then for it to finish, and step 3 hands over to state 4.
	/// </summary>
	public void OnTurnCardBlocked_Tick(StateMachine sm) {
		switch (sm.CurrentState.Step) {
		case 0:
			// 更新
			lastMessage = Battle.GetMessage();
			checkMessage(ref lastMessage, Machikoro.Battle.BattleMessageType.TurnCardBlocked);
			var message = new Machikoro.Battle.Message.TurnCardBlocked(lastMessage);
			int playerIndex = lastMessage.PlayerIndex;
			ulong battleCardId = lastMessage.BattleCardId;
			var card = Battle.GetBattleCard( battleCardId );
			var cardName = card.Name;

			PrintFormatLog( playerIndex, BattleTextId.TurnCardBlocked, Battle.GetPlayerName( playerIndex ), string.Empty, cardName );
			sm.CurrentState.Step++;
			break;

		case 1:
			// Without this wait, step 2 could see IsPrintingLog still false before printing begins
			// and move on at once.
			if( IsPrintingLog ) {
				sm.CurrentState.Step++;
			}
			break;

		case 2:
			if( ! IsPrintingLog ) {
				sm.CurrentState.Step++;
			}
			break;

		case 3:
			sm.ReserveState( 4 );
			break;
		}
	}

	/// <summary>
	/// Clears the per-state flags and any earlier swap, give or selected card, so choices from a
	/// previous target selection cannot leak into this one.
	/// </summary>
	public void OnCardEffectTarget_Enter(StateMachine sm)
	{
		SetTouchedStageEnable( false );
		// The away-from-keyboard flag is read once on entry, so a change during the state does not
		// switch this state between the interactive and automatic paths.
		IsAwayFromKeyboardInState = IsAwayFromKeyboard;
		IsTimeOutInState = false;
		IsTappedInState = false;
		sendCommandAutoCardEffectTarget = false;
		SwapCardLocation.Invalidate();
		GiveCardLocation.Invalidate();
		selectedCard = null;

		// ここで更新処理は行わない

		enemyInfo.SetTimer( lastMessage.PlayerIndex, BattleSettings.TimerSettings.ActionTimeLimit );

		// The message is only peeked here; Exit reads it off the queue with Battle.GetMessage.
		lastCardEffectTargetMessage = new Machikoro.Battle.Message.CardEffectTarget( Battle.PeekMessage() );

		// The selection UI is shown only when this client controls the player, the player was not
		// away on entry and the battle is not in CardEffectWithTarget; otherwise the state jumps
		// straight to End.
		if( Battle.ControlsPlayer( lastCardEffectTargetMessage.Message.PlayerIndex ) && ! IsAwayFromKeyboardInState && Battle.State != Machikoro.Battle.BattleState.CardEffectWithTarget ) {

			var message = lastCardEffectTargetMessage.Message;
			int playerIndex = message.PlayerIndex;
			ulong battleCardId = message.BattleCardId;
			var battleCard = Battle.GetBattleCard(battleCardId);
			battleInfoWindow.ShowMenu();
			battleInfoWindow.SetText( GetText( BattleTextId.SelectCardEffectTarget ) );

			var loc = Battle.Stage.GetLocation(battleCardId);
			if(loc.IsValid)
			{
				float upZ = 3f;
				battleStage.RaiseStageCard(loc, upZ);
			}

			var targetType = lastCardEffectTargetMessage.CardEffectSelectTargetType;
			var diceValueMin = lastCardEffectTargetMessage.SelectTargetDiceValueMin;
			var diceValueMax = lastCardEffectTargetMessage.SelectTargetDiceValueMax;

			var selectablePlayerBits = Battle.GetCardSelectingTargetSelectablePlayerBits(playerIndex, targetType);
			// 土産物は事情が少し異なる
			if( targetType.SelectsGiveFacilityType() ) {
				// Give-facility targets first highlight the player's own cards (MyCardForSave);
				// the players who can receive the card are worked out later, once a card is
				// confirmed.
				selectablePlayerBits = Battle.GetCardSelectingTargetSelectablePlayerBits(playerIndex, CardEffectSelectingTarget.MyCardForSave );
			}

			if(targetType.SelectsPlayerType())
			{
				// プレイヤー選択
				battleCameraController.SetDiceAreaCamera(loc.DiceValue - 1);

				var uiCard = EngineSingleton<UIManager>.Instance.GetBattleCard();
				uiCard.SetCard(battleCard);
				uiCard.ShowCard(false);
				uiCard.ShowDeckInfo(false); // デッキ上に浮いたアイコンが表示されないようにする。
				uiCard.SetTargetScale(new Vector3(CardSelectionWaitTime, CardSelectionWaitTime, 1f), true);
				uiCard.SetTargetPos(new Vector3(420f, 0f, 0f), true);

				ShowPlayerSelect(selectablePlayerBits);
				sm.CurrentState.Step = (int)SelectionState.SelectPlayer;
			} else {
				// スタック選択
				var uiCard = EngineSingleton<UIManager>.Instance.GetBattleCard();
				uiCard.SetCard(battleCard);
				uiCard.ShowCard(false);
				uiCard.ShowDeckInfo(false); // デッキ上に浮いたアイコンが表示されないようにする。
				uiCard.SetTargetScale(new Vector3(CardSelectionWaitTime, CardSelectionWaitTime, 1f), true);
				uiCard.SetTargetPos(new Vector3(420f, 0f, 0f), true);

				// Selectable stage locations are highlighted for every stack-selection type before
				// the specific step is chosen below.
				ShowSelectStageLoc(playerIndex, targetType, selectablePlayerBits, diceValueMin, diceValueMax );

				// The checks run in this order (swap, give, dice value, then any facility), so a
				// target type matching more than one check takes the first.
				if( targetType.SelectsSwapCardType() ) {
					// 交換する施設を選択
					battleInfoWindow.ShowMenu();
					battleInfoWindow.SetText( ResourceManager.BattleTextTable.GetFormatText( "SwapTake" ) );
					sm.CurrentState.Step = (int)SelectionState.SelectSwapCard;
				} else
				if( targetType.SelectsGiveFacilityType() ) {
					// あげる施設を選択
					battleInfoWindow.ShowMenu();
					battleInfoWindow.SetText( ResourceManager.BattleTextTable.GetFormatText( "GiveFacility" ) );
					sm.CurrentState.Step = (int)SelectionState.SelectGiveCard;
				} else
				if( targetType.SelectsDiceValueType() ) {
					// サイコロの目を選択
					battleInfoWindow.ShowMenu();
					battleInfoWindow.SetText( ResourceManager.BattleTextTable.GetFormatText( "HelpUseMagicCardForSelectDiceValue" ) );
					sm.CurrentState.Step = (int)SelectionState.SelectDiceValue;
				} else {
					// 施設を選択
					battleInfoWindow.ShowMenu();
					battleInfoWindow.SetText( ResourceManager.BattleTextTable.GetFormatText( "HelpUseMagicCardForSelectFacility" ) );
					sm.CurrentState.Step = (int)SelectionState.SelectLocation;
				}
			}
		} else {
			// 自動でスキップする
			sm.CurrentState.Step = (int)SelectionState.End;

			// On the skip path only a controlled, away player sends the automatic choice; for a
			// player this client does not control nothing is sent here.
			int playerIndex = lastCardEffectTargetMessage.Message.PlayerIndex;
			if( Battle.ControlsPlayer( playerIndex ) && IsAwayFromKeyboardInState && ! sendCommandAutoCardEffectTarget ) {
				Battle.CommandAutoCardEffectTarget( playerIndex );
				sendCommandAutoCardEffectTarget = true;
			}
		}
	}

	/// <summary>
	/// Hides the selection UI and then consumes the message peeked on Enter, which lets the card
	/// effect finish.
	/// </summary>
	public void OnCardEffectTarget_Exit(StateMachine sm)
	{
		battleInfoWindow.HideMenu();
		turnButtons.SetConfirmButtonsVisible( false );
		battleStage.UpdateStageAvatars();

		var uiCard = EngineSingleton<UIManager>.Instance.GetBattleCard();
		uiCard.HideCard( 0f );

		// ビューモデルを取得しないとカードエフェクトの処理が終わらない。
		Battle.GetMessage();
	}

	/// <summary>
	/// The first switch advances the selection steps and the second keeps the card info overlay
	/// playing only during select and confirm steps. Each Step++ moves to the next SelectionState
	/// value, and the code relies on that value being the matching confirm or end step.
	/// </summary>
	public void OnCardEffectTarget_Tick(StateMachine sm)
	{
		switch( (SelectionState)sm.CurrentState.Step ) {

		case SelectionState.SelectPlayer:
			{
				int playerIndex = lastMessage.PlayerIndex;
				// On timeout or an auto-play request the player picker is closed, and the
				// automatic command is sent once the picker reports it is done.
				if( IsTimerDoneOrReqestedAutoPlay( playerIndex ) ) {
					IsTimeOutInState = true;
					HidePlayerSelect();
				}

				if( IsPlayerSelectDone() ) {

					if( IsTimerDoneOrReqestedAutoPlay( playerIndex ) ) {
						if( ! sendCommandAutoCardEffectTarget ) {
							Battle.CommandAutoCardEffectTarget( playerIndex );
							sendCommandAutoCardEffectTarget = true;
						}
					} else {
						// A valid GiveCardLocation means this step was reached from the
						// give-facility confirm, so the command carries the given card's id and
						// then the chosen player; otherwise it carries the chosen player and -1.
						if( GiveCardLocation.IsValid ) {
							// 土産物などの動作
							var placementInfo = Battle.Stage.GetPlacementInfo( GiveCardLocation );
							Battle.CommandCardEffectTarget( true, lastMessage.PlayerIndex, (int)placementInfo.BattleCardId, GetSelectedPlayer() );
						} else {
							Battle.CommandCardEffectTarget( true, playerIndex, GetSelectedPlayer(), -1 );
						}
					}

					sm.CurrentState.Step++;
				}
			}
			break;

		case SelectionState.SelectSwapCard:
			// 交換カード用は個別にカードを回転させる
			{
				var uiCard = EngineSingleton<UIManager>.Instance.GetBattleCard();
				Machikoro.CardViewModel mapDetailCardViewModel = null;

				// The floating card is hidden while a map detail card is shown, so the two do not
				// overlap.
				if( CheckShowMapDetailCard( out mapDetailCardViewModel ) || mapDetailCardViewModel != null ) {
					uiCard.HideCard();
				} else {
					uiCard.ShowCard();
				}

				if( ! InputManager.IsInputNone( 0 ) ) {
					var startTouchPos = InputManager.GetVurtualPosition( 0 );
					float center = Engine.ScreenManager.VirtualGameWidth / 2f;

					// The card preview goes to the side away from the touch; with a virtual width
					// of 1280, the center is 640, and a touch at x = 300 puts the card at +420.
					if( startTouchPos.x < center ) {
						// 左半分ならカード情報は右
						uiCard.SetTargetPos( new Vector3( 420f, 0f, 0f ), true );
					} else {
						// 右半分ならカード情報は左
						uiCard.SetTargetPos( new Vector3( -420f, 0f, 0f ), true );
					}
				}
			}

			{
				int playerIndex = lastMessage.PlayerIndex;
				var collider = GetTouchedCollider( true );
				var card = GetTouchedStageCard( collider );

				// A timeout sends the automatic command and moves on, and a touch on the same
				// frame is ignored.
				if( IsTimerDoneOrReqestedAutoPlay( playerIndex ) ) {
					IsTimeOutInState = true;

					battleStage.StopAllPlaceableEffect( false );

					if( ! sendCommandAutoCardEffectTarget ) {
						Battle.CommandAutoCardEffectTarget( playerIndex );
						sendCommandAutoCardEffectTarget = true;
					}

					sm.CurrentState.Step++;

				} else if( card != null && card.TouchEffectActive ) {

					battleStage.StopAllPlaceableEffect( true );

					selectedCard = card;
					cancelReq = false;
					confirmReq = false;
					turnButtons.SetCancelButtonVisible(false);
					turnButtons.SetConfirmButtonsVisible(true);
					turnButtons.SetConfirmButtonsScale(1f);
					battleInfoWindow.SetText( ResourceManager.BattleTextTable.GetFormatText( "SelectFacility" ) );
					ShowConfirmButtonOnLocation( playerIndex, selectedCard, false );

					sm.CurrentState.Step++;
				}
			}
			break;

		case SelectionState.SelectGiveCard:
		case SelectionState.SelectLocation:
		case SelectionState.SelectDiceValue:
			// 個人でカードを回転させる 選ぶのは場所
			{
				var uiCard = EngineSingleton<UIManager>.Instance.GetBattleCard();
				Machikoro.CardViewModel mapDetailCardViewModel = null;

				if( CheckShowMapDetailCard( out mapDetailCardViewModel ) || mapDetailCardViewModel != null ) {
					uiCard.HideCard();
				} else {
					uiCard.ShowCard();
				}

				if( ! InputManager.IsInputNone( 0 ) ) {
					Vector2 startTouchPos = InputManager.GetVurtualPosition( 0 );
					float center = Engine.ScreenManager.VirtualGameWidth / 2f;

					if( startTouchPos.x < center ) {
						// 左半分ならカード情報は右
						uiCard.SetTargetPos( new Vector3( 420f, 0f, 0f ), true );
					} else {
						// 右半分ならカード情報は左
						uiCard.SetTargetPos( new Vector3( -420f, 0f, 0f ), true );
					}
				}
			}

			{
				int playerIndex = lastMessage.PlayerIndex;
				var collider = GetTouchedCollider( true );
				var card = GetTouchedStageCard( collider );

				// The timeout and touch handling matches the swap step, but this branch also
				// handles give, location and dice-value picks.
				if( IsTimerDoneOrReqestedAutoPlay( playerIndex ) ) {
					IsTimeOutInState = true;

					battleStage.StopAllPlaceableEffect( false );

					if( ! sendCommandAutoCardEffectTarget ) {
						Battle.CommandAutoCardEffectTarget( playerIndex );
						sendCommandAutoCardEffectTarget = true;
					}

					sm.CurrentState.Step++;

				} else if( card != null && card.TouchEffectActive ) {

					selectedCard = card;

					battleStage.StopAllPlaceableEffect( true );

					cancelReq = false;
					confirmReq = false;
					battleInfoWindow.ShowMenu();
					turnButtons.SetCancelButtonVisible(false);
					turnButtons.SetConfirmButtonsVisible(true);
					turnButtons.SetConfirmButtonsScale(1f);
					// The last argument tells the confirm button whether it is confirming a dice
					// value rather than a facility.
					ShowConfirmButtonOnLocation( playerIndex, selectedCard, sm.CurrentState.Step == (int)SelectionState.SelectDiceValue );

					// The Step value is still the select step here, since the increment below
					// comes after this check.
					if( sm.CurrentState.Step != (int)SelectionState.SelectDiceValue ) {
						battleInfoWindow.SetText( ResourceManager.BattleTextTable.GetFormatText( "SelectFacility" ) );
					} else {
						battleInfoWindow.SetText( ResourceManager.BattleTextTable.GetFormatText( "SelectDice" ) );
					}

					sm.CurrentState.Step++;
				}
			}
			break;

		case SelectionState.SelectGiveCardConfirm:
		case SelectionState.SelectSwapCardConfirm:
		case SelectionState.SelectLocationConfirm:
		case SelectionState.SelectDiceValueConfirm:
			{
				int playerIndex = lastMessage.PlayerIndex;

				if( IsTimerDoneOrReqestedAutoPlay( playerIndex ) ) {
					IsTimeOutInState = true;

					battleStage.StopAllPlaceableEffect( false );

					battleCameraController.SetDefaultCamera();
					turnButtons.SetConfirmButtonsVisible( false );

					if( ! sendCommandAutoCardEffectTarget ) {
						Battle.CommandAutoCardEffectTarget( playerIndex );
						sendCommandAutoCardEffectTarget = true;
					}

					sm.CurrentState.Step++;

				} else if( cancelReq ) {
					cancelReq = false;
					turnButtons.SetConfirmButtonsVisible(false);
					battleInfoWindow.ShowMenu();

					if( sm.CurrentState.Step == (int)SelectionState.SelectGiveCardConfirm ) {
						// 土産物カードの
						battleStage.ReshowTouchablePlacementEffects( playerIndex, false );
						battleInfoWindow.SetText( ResourceManager.BattleTextTable.GetFormatText( "GiveFacility" ) );
					
						sm.CurrentState.Step = (int)SelectionState.SelectGiveCard;

					} else if( sm.CurrentState.Step == (int)SelectionState.SelectSwapCardConfirm ) {
						// 交換カードの
						battleStage.ReshowTouchablePlacementEffects( playerIndex, false );
						battleInfoWindow.SetText( ResourceManager.BattleTextTable.GetFormatText( "SwapTake" ) );
					
						sm.CurrentState.Step = (int)SelectionState.SelectSwapCard;

					} else if( sm.CurrentState.Step == (int)SelectionState.SelectLocationConfirm ) {
						// 交換先選択か発電所の受け取り先選択に戻る
						battleStage.ReshowTouchablePlacementEffects( playerIndex, false );

						// A stored SwapCardLocation means the player is choosing their own card to
						// give in a swap, so the swap prompt comes back instead of the generic
						// facility prompt.
						if( SwapCardLocation.IsValid ) {
							battleInfoWindow.SetText( ResourceManager.BattleTextTable.GetFormatText( "SwapGive" ) );
						} else {
							battleInfoWindow.SetText( ResourceManager.BattleTextTable.GetFormatText( "HelpUseMagicCardForSelectFacility" ) );
						}

						sm.CurrentState.Step = (int)SelectionState.SelectLocation;

					} else {
						// サイコロを再決定の確認からの戻り
						battleStage.ReshowTouchablePlacementEffects( playerIndex, true );
						battleInfoWindow.SetText( ResourceManager.BattleTextTable.GetFormatText( "HelpUseMagicCardForSelectDiceValue" ) );
					
						sm.CurrentState.Step = (int)SelectionState.SelectDiceValue;
					}

				} else if( confirmReq ) {
					confirmReq = false;

					battleStage.StopAllPlaceableEffect( false );

					battleCameraController.SetDefaultCamera();
					turnButtons.SetConfirmButtonsVisible( false );

					// Confirming a give card stores its location and opens the player picker; the
					// shared Step++ below moves on from here, so the step after
					// SelectGiveCardConfirm has to handle that player choice.
					if( sm.CurrentState.Step == (int)SelectionState.SelectGiveCardConfirm ) {
						// あげる施設の場所を保存しておく
						GiveCardLocation = selectedCard.Location;

						// プレイヤー選択に移る
						var card = Battle.GetBattleCard( lastMessage.BattleCardId );
						var uiCard = EngineSingleton<UIManager>.Instance.GetBattleCard();
						uiCard.SetCard(card);
						uiCard.ShowCard(false);
						uiCard.ShowDeckInfo(false); // デッキ上に浮いたアイコンが表示されないようにする。
						uiCard.SetTargetScale(new Vector3(CardSelectionWaitTime, CardSelectionWaitTime, 1f), true);
						uiCard.SetTargetPos(new Vector3(420f, 0f, 0f), true);

						var targetType = lastCardEffectTargetMessage.CardEffectSelectTargetType;
						// The receiving players are based on the selected card's owner and the
						// original target type, not the MyCardForSave type used to highlight cards
						// on Enter.
						var selectablePlayerBits = Battle.GetCardSelectingTargetSelectablePlayerBits(selectedCard.PlayerIndex, targetType);
						ShowPlayerSelect(selectablePlayerBits);

						battleInfoWindow.ShowMenu();
						battleInfoWindow.SetText( ResourceManager.BattleTextTable.GetFormatText( "GivePlayer" ) );

					} else if( sm.CurrentState.Step == (int)SelectionState.SelectSwapCardConfirm ) {
						// 交換カードの交換場所を仮保存しておく
						SwapCardLocation = selectedCard.Location;
						turnButtons.AddSwapArrow( selectedCard.ModelPosition );

						// そして場所選択に移る
						var targetType = Machikoro.Battle.ESelectLocationType.LocationCard;
						var option = Machikoro.Battle.ESelectLocationOption.OptionAll;
						int swapDiceValue = 0;

						var swapCardType = CardType.None;
						var swapCardCategory = CardCategory.None;
						int swapDiceValueMax = 0;

						var diceValueMin = lastCardEffectTargetMessage.SelectTargetDiceValueMin;
						var diceValueMax = lastCardEffectTargetMessage.SelectTargetDiceValueMax;

						// Only the acting player's own stage can be picked as the card to give;
						// for player 2 this is 1 << 2 = 4.
						var selectablePlayerBits = 1 << playerIndex;
						battleStage.SetUpSelectableLocationsAll(playerIndex, targetType,
							diceValueMin, diceValueMax, selectablePlayerBits,
							option, swapDiceValue, swapCardType, swapCardCategory,
							swapDiceValueMax, false);
						SetTouchedStageEnable( true );

						battleCameraController.SetBuildCamera();

						battleInfoWindow.ShowMenu();
						battleInfoWindow.SetText( ResourceManager.BattleTextTable.GetFormatText( "SwapGive" ) );

					} else if( sm.CurrentState.Step == (int)SelectionState.SelectLocationConfirm ) {
						// 場所選択の場合
						if( SwapCardLocation.IsValid ) {
							// For a swap, the command carries the card being taken first and the
							// player's own chosen card second.
							var swapDestPlacementInfo = Battle.Stage.GetPlacementInfo( SwapCardLocation );
							var swapSrcPlacementInfo = Battle.Stage.GetPlacementInfo( selectedCard.Location );
							Battle.CommandCardEffectTarget( true, playerIndex, (int)(swapDestPlacementInfo.BattleCardId), (int)(swapSrcPlacementInfo.BattleCardId) );
						} else {
							var placementInfo = Battle.Stage.GetPlacementInfo( selectedCard.Location );
							Battle.CommandCardEffectTarget( true, playerIndex, (int)(placementInfo.BattleCardId), -1 );
						}

					} else {
						// サイコロを再決定する場合

						var diceValue = selectedCard.Location.DiceValueIndex;
						Battle.CommandCardEffectTarget( true, playerIndex, diceValue, -1 );
					}
					
					sm.CurrentState.Step++;

				} else {
					// 置きなおし検討 交換先を決めた状態で交換元を切り替える場合のみ置きなおしを行う
					var collider = GetTouchedCollider( true );
					var card = GetTouchedStageCard( collider );

					if( ! Battle.Settings.IsCardSwapDisabled && card != null && card.TouchEffectActive ) {
						battleStage.StopPlaceableEffect( selectedCard.Location, true );

						// カードの置きなおし処理
						selectedCard = card;

						ShowConfirmButtonOnLocation( playerIndex, selectedCard, sm.CurrentState.Step == (int)SelectionState.SelectDiceValueConfirm );
					}
				}
			}
			break;

		case SelectionState.SelectPlayerEnd:
		case SelectionState.SelectLocationEnd:
		case SelectionState.SelectDiceValueEnd:
		case SelectionState.End:
			{
				var uiCard = EngineSingleton<UIManager>.Instance.GetBattleCard();
				uiCard.HideCard( 0f );

				// コラボ用: タイムアウト判定を移動 自分だけに設定
				if( IsTimeOutInState && ! IsTappedInState && Battle.IsClientPlayer( lastMessage.PlayerIndex ) ) {
					IsAwayFromKeyboard = true;
				}
				
				battleStage.UpdateStageAvatars();
				battleStage.StopAllPlaceableEffect( false );
				turnButtons.ClearSwapArrows();

				sm.ReserveState( 4 );
			}
			break;
		}
		
		// Runs after the step change above, so the overlay follows the step that was just entered.
		switch( (SelectionState)sm.CurrentState.Step ) {

		case SelectionState.SelectGiveCard:
		case SelectionState.SelectGiveCardConfirm:
		case SelectionState.SelectSwapCard:
		case SelectionState.SelectSwapCardConfirm:
		case SelectionState.SelectLocation:
		case SelectionState.SelectLocationConfirm:
		case SelectionState.SelectDiceValue:
		case SelectionState.SelectDiceValueConfirm:
			if( ! this.BattleStageOverlay.IsPlaying ) {
				this.BattleStageOverlay.PlayCardInfo();
			}	
			break;

		default:
			if( this.BattleStageOverlay.IsPlaying ) {
				this.BattleStageOverlay.Stop();
			}
			break;
		}
	}

	/// <summary>
	/// A null card counts as a pass and sends a place command with id 0 and an invalid location.
	/// Landmark cards are activated, and any other card is placed at loc.
	/// </summary>
	public void PlaceTurnCard( int playerIndex, ulong battleCardId, Machikoro.Battle.Location loc ) {

		var card = Battle.GetBattleCard( (ulong)battleCardId );
		StopCardPlaceableEffect( card );

		battleInfoWindow.HideMenu();

		if( card == null ) {
			// パスを選択した
			Battle.CommandPlacePlayerCard( true, playerIndex, 0, Machikoro.Battle.Location.InvalidLocation );
			return;
		}

		if( card.IsLandmarkCard ) {
			Battle.CommandActivateLandmark( true, playerIndex, battleCardId );

		} else {
			// 施設カードをディストリビュートする
			Battle.CommandPlacePlayerCard( true, playerIndex, battleCardId, loc );
		}
	}

	/// <summary>
	/// Builds a bounding box of dice-value columns and rows over the cards of the given messages. A
	/// card's right edge adds its width minus one, so a card at index 2 with width 2 reaches column
	/// 3. Null or empty input gives (0,0) for both corners.
	/// </summary>
	void GetCardEffectMinMaxLoc( List<CardEffectMessagePack> messages, out Machikoro.Battle.Location minLoc, out Machikoro.Battle.Location maxLoc ) {

		var count = (messages != null) ? messages.Count : 0;
		var minDiceValue = 0;
		var maxDiceValue = 0;
		var minRow = 0;
		var maxRow = 0;

		for( int i = 0; i < count; ++i ) {
			var message = messages[i].Message;
			var battleCardId = message.BattleCardId;
			var battleCard = Battle.GetBattleCard( battleCardId );

			var loc = Battle.Stage.GetLocation( battleCardId );

			if( loc.IsValid ) {
				int diceValue = loc.DiceValueIndex;
				int diceValueMax = diceValue + battleCard.Battle.Width - 1;
				int row = loc.RowIndex;

				if( i == 0 ) {
					minDiceValue = diceValue;
					maxDiceValue = diceValueMax;
					minRow = row;
					maxRow = row;
				} else {
					minDiceValue = System.Math.Min( minDiceValue, diceValue );
					maxDiceValue = System.Math.Max( maxDiceValue, diceValueMax );
					minRow = System.Math.Min( minRow, row );
					maxRow = System.Math.Max( maxRow, row );
				}
			} else {
				// 場所未入力は全域を指定する
				minDiceValue = 0;
				maxDiceValue = Battle.Settings.MapWidth - 1;
				minRow = 0;
				maxRow = Battle.Settings.MapRow - 1;
			}
		}

		minLoc = new Machikoro.Battle.Location( minDiceValue, minRow );
		maxLoc = new Machikoro.Battle.Location( maxDiceValue, maxRow );
	}

	/// <summary>
	/// Starts at step 1 and clears the redistribute flag each time a card effect begins.
	/// </summary>
	public void OnCardEffect_Enter( StateMachine sm ) {
		// 再ロールは１回に
		sm.CurrentState.Step = 1;
		isRedistributeActivated = false;
	}

	/// <summary>
	/// Recalculates the dice simulation and updates the reach marker of each player except the
	/// current one.
	/// </summary>
	public void OnCardEffect_Exit( StateMachine sm ) {
		Battle.RefreshDiceSimulation( false );

		for( int i = 0; i < Battle.PlayerCount; i++ ) {
			bool isShow = Battle.IsPlayerReach( i );
			// The reach marker of the current player is left unchanged here.
			if( i == Battle.CurrentPlayerIndex ) {
				continue;
			}
			enemyInfo.ShowReach( i, isShow );
		}
	}
}
