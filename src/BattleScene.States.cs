/*
 * Declares the nested state enumerations for the battle scene's phases, covering entry, turn
 * order, dice rolls, card effects, the win screen and resume, plus a check that a replay ends the
 * same way as a live battle. VerifyReplay stands alone: it reads only its two arguments. It passes
 * only when both final messages are wins whose random state and four coin counts match.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Message = Machikoro.Battle.Message;
using CardType = Machikoro.CardType;

public partial class BattleScene : SceneBase
{
	/// <summary>
	/// Returns false for a null replay or when either final message is not a PlayerWin. Otherwise
	/// it returns true only if both win messages carry equal random state and equal coins for
	/// player slots 0 to 3.
	/// </summary>
	bool VerifyReplay(Machikoro.Battle.BattleReplay replay, Machikoro.Battle.BattleMessage lastMessage)
	{
		// Strict check: Message type whether same or not
		if(replay == null) return false;

		var lastMessage2 = replay.LastMessage;

		// Both type checks run before any PlayerWin wrapper is built, so the wrappers below only
		// ever receive win messages.
		if(lastMessage.Type != Machikoro.Battle.BattleMessageType.PlayerWin) return false;
		if(lastMessage2.Type != Machikoro.Battle.BattleMessageType.PlayerWin) return false;

		// A mismatch clears this flag instead of returning early, so every comparison still runs;
		// the boolean result is the same either way.
		var isCorrect = true;

		var msg1 = new Machikoro.Battle.Message.PlayerWin(lastMessage);
		var msg2 = new Machikoro.Battle.Message.PlayerWin(lastMessage2);

		var rand1 = msg1.RandomState;
		var rand2 = msg2.RandomState;

		if(rand1 != rand2)
		{
			isCorrect = false;
		}

		// Exactly four slots are compared whatever the player count. For example, coins 5,3,0,0
		// against 5,3,0,1 fail on slot 3.
		for(int i = 0; i < 4; i++)
		{
			var mc1 = lastMessage.GetPlayerCoin(i);
			var mc2 = lastMessage2.GetPlayerCoin(i);
			if(mc1 != mc2)
			{
				isCorrect = false;
			}
		}

		return isCorrect;		
	}


	public enum ActivateTurnCardState
	{
		Initial,
		MoveCamera,
		WaitCamera,
		CardDetail,
		CardDetailWaiting,
		ActivateLog,
		ActivateLogWaiting,
		ActivateLogWaiting2,
		Done,
	}


	enum BattleStartState
	{
		Start,
		DrawCards,
		StartAnim,
		WaitAnim,
		StopAnim,
		End,
	}

	/// <summary>
	/// Carries a battle message together with the message before it and the message after it.
	/// </summary>
	struct CardEffectMessagePack
	{
		public Machikoro.Battle.BattleMessage Message;
		public Machikoro.Battle.BattleMessage Prev;
		public Machikoro.Battle.BattleMessage Next;
	}

	enum CardEffectState
	{
		None,
		MoveCamera,
		WaitCamera,
		MoveTurnIncomeCamera,
		WaitTurnIncomeCamera,
		Proc,
		CoinCamera,
		CoinEffectStart,
		CoinEffect,
		WaitLog,
		WaitLogDone,
		WaitEffectScene,
		CoinEffectWait,
		End,
	}

	enum DecideTurnState
	{
		Prep,
		StartPrint,
		ShowOrderSelect,
		UpdateOrderSelect,
		ShowWinner,
		PrintFirstPlayer,
		WaitPrintFirstPlayer,
		End,
	}

	public enum DiceRollState
	{
		PlayableSelectDiceNum,
		PlayableWaitSelectDiceNum,
		PlayableViewMap,
		PlayableMagicCardSelect,
		PlayableMagicCardSelectWait,
		PlayableMagicCardSelectConfirmPrep,
		PlayableMagicCardSelectConfirm,

		PlayableMagicCardTargetNone,
		PlayableMagicCardTargetNoneEnd,

		PlayableMagicCardTargetPlayerSelect,
		PlayableMagicCardTargetPlayerSelectEnd,

		PlayableMagicCardTargetSwapCardSelect,

		PlayableMagicCardTargetLocationSelect,
		PlayableMagicCardTargetLocationSelectConfirm,
		PlayableMagicCardTargetLocationSelectEnd,

		PlayableMagicCardTargetDiceValueSelect,
		PlayableMagicCardTargetDiceValueSelectConfirm,
		PlayableMagicCardTargetDiceValueSelectEnd,

		PlayableMagicCardTargetSelectEnd,

		PlayableMessageWaiting,

		PlayableMagicCardScene,
		PlayableMagicCardSceneWait,
		PlayableMagicCardPrepare,
		PlayableMagicCardEffect,
		PlayableMagicCardEffectWait,

		PlayablePlayAnimRolledDice,
		PlayableWaitAnimRolledDice,

		PlayableMoveCamera,

		PlayablePlayAnimDiceValue,
		PlayableWaitAnimDiceValue,

		PlayableCheckReroll,

		PlayableDone,

		/// <summary>
		/// Marker that splits the enum: every Playable value has a lower ordinal and every
		/// Unplayable value a higher one. A single comparison against it therefore tells the two
		/// groups apart.
		/// </summary>
		UnplayableStateBegin,

		UnplayableMessageWaiting,

		UnplayableMagicCardScene,
		UnplayableMagicCardSceneWait,
		UnplayableMagicCardPrepare,
		UnplayableMagicCardEffect,
		UnplayableMagicCardEffectWait,

		UnplayablePlayAnimRolledDice,
		UnplayableWaitAnimRolledDice,

		UnplayableMoveCamera,

		UnplayablePlayAnimDiceValue,
		UnplayableWaitAnimDiceValue,

		UnplayableCheckReroll,

		UnplayableDone,
	}


	enum EEntryState
	{
		Prep,

		ShowRule,
		HideRule,

		ShowFirstMeessage,
		ShowWaitAllPlayers,
		HideWaitAllPlayers,

		StartGame,

		ShowPrebuild,
		HidePrebuild,
		SpawnPrebuildCamera,
		SpawnPrebuild,
		ContinuePrebuild,

		ShowGoal,

		ShowGoalLandmark,
		HideGoalLandmark,
		SpawnGoalLandmarkCamera,
		SpawnGoalLandmark,
		ContinueGoal,

		End,
	}

	enum EResumeEntryState
	{
		Prep,
		PlaceCard,
		WaitPlaceCard,
		UpdateUI,
		End,
	}

	enum InitCardState
	{
		Camera,
		CamearWait,
		Show,
		ShowWait,
		Combo,
		LastWait,
	}

	enum PlayerWinState
	{
		Start,
		Wait,
		ShowMessage,
		WaitInput,
		CloseLog,
		WaitEnd,
		End,
	}

	enum SelectionState
	{
		SelectGiveCard,
		SelectGiveCardConfirm,

		SelectPlayer,
		SelectPlayerEnd,
			
		SelectSwapCard,
		SelectSwapCardConfirm,

		SelectLocation,
		SelectLocationConfirm,
		SelectLocationEnd,

		SelectDiceValue,
		SelectDiceValueConfirm,
		SelectDiceValueEnd,

		End,
	}

	/// <summary>
	/// The top-level battle scene states. The finer step enums above sit alongside these.
	/// </summary>
	public enum State
	{
		None,
		Setup,
		Entry,
		ResumeEntry,

		GameIdle,
		ViewerMode,

		OnDecidePlayerTurns,
		OnPlaceInitialCard,
		OnStartGame,
		OnStartRound,
		OnPlayerResumeWaiting,
		OnStartPlayerTurn,
		OnRestPlayerTurn,
		OnRollDice,
		OnRollResultDone,
		OnCardEffectTarget,
		OnCardEffect,
		OnTurnIncomeEffect,
		OnDrawCard,
		OnDrawHelperCard,
		OnDrawAdditionalCard,
		OnTurnCard,
		OnTurnLandmarkBlocked,
		OnTurnCardBlocked,
		OnActivateTurnCard,
		OnPlayerBankrupted,
		OnDiscardCard,

		EndingState,
		OnPlayerWin,
		Result,
		PostResult,

		UpdateRankingList,
		Reward,

		PreEnd,
		End,

		Fatal,
	}

	enum TurnLandmarkBlockedState
	{
		PrintLog,
		WaitPrintLog,
		WaitPrintLogDone,
		Done,
	}

	enum TurnCardState
	{
		PlayableSelect,
		PlayableSelectWaiting,
		PlayableViewMap,
		PlayableSelectLocation,
		PlayableConfirmLocation,
		PlayableConfirmLocationWaiting,
		PlayableMessageWaiting,

		UnplayableMessageWaiting,
	}
}
