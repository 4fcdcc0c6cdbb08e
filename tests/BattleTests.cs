/*
 * Builds a small card and AI catalogue in memory and drives BattleContext through its public
 * command and update loop to check game rules. Cards defines each card with an effect row, while
 * Seat and Battle turn lists of card ids into a two-seat Com battle with a fixed random seed. Run
 * advances the context step by step and records every message type it emits. Tests either let both
 * AI seats play, or set a seat's ClientIndex to 0 and send that seat's commands themselves. Some
 * tests fix the position first by placing cards directly or setting coins.
 */
using System.Collections.Generic;
using Machikoro;
using Machikoro.Battle;
using Xunit;

// A quest battle run through BattleContext: two AI seats play to a winner, and the rules the
// context applies turn by turn.
public class BattleTests
{
	/// <summary>
	/// Card ids: the 1xx ids are field cards, the 2xx ids landmarks and 301 the magic card, and the
	/// tests look cards up by these ids.
	/// </summary>
	const int Wheat = 101, Cafe = 102, Store = 103, WideCafe = 104, Hall = 201, Tower = 202, Harbor = 203, Bank = 204, Thief = 301;

	static CardDatabase Cards()
	{
		var db = new CardDatabase();
		db.SetupLevelExpTable(new CardLevelExpList[0]);
		db.SetupLevelParamTable(new CardLevelTypeParam[0]);
		db.SetupCharaAdvanceDataList(new CardCharaAdvanceData[0]);
		// Cards point at these rows by EffectId: 1 pays on anyone's turn, 2 on the owner's turn, 3
		// on others' turns with Special income, 4 to 6 are landmark rules (Harbor uses 5 for the
		// dice count, Bank uses 6 for bankruptcy) and 7 takes coins from a chosen opponent.
		db.SetupCardEffectData(new[] {
			new CardEffectData { Id = 1, Turn = CardEffectTurn.AnyonesTurn, IncomeType = CardEffectIncomeType.Normal },
			new CardEffectData { Id = 2, Turn = CardEffectTurn.MyTurn, IncomeType = CardEffectIncomeType.Normal },
			new CardEffectData { Id = 3, Turn = CardEffectTurn.OthersTurn, IncomeType = CardEffectIncomeType.Special },
			new CardEffectData { Id = 4, Turn = CardEffectTurn.Landmark },
			new CardEffectData { Id = 5, Turn = CardEffectTurn.Landmark, LandmarkEffect = CardLandmarkEffect.SelectableDiceNum },
			new CardEffectData { Id = 6, Turn = CardEffectTurn.Landmark, LandmarkEffect = CardLandmarkEffect.Bunkrupt },
			new CardEffectData { Id = 7, Turn = CardEffectTurn.Magic, MagicEffect = CardMagicEffect.TakeCoin, SelectingTarget = CardEffectSelectingTarget.OtherPlayerForAttack },
		});
		// The arguments are id, type, price, effect id, income and an optional width; WideCafe
		// differs from Cafe only in width 6, the same as MapWidth.
		db.SetupCardData(new[] {
			Card(Wheat, CardType.Blue, 1, 1, 1), Card(Cafe, CardType.Red, 2, 3, 2), Card(Store, CardType.Green, 2, 2, 3),
			Card(Hall, CardType.Landmark, 4, 4, 0), Card(Tower, CardType.Landmark, 8, 4, 0),
			Card(WideCafe, CardType.Red, 2, 3, 2, 6), Card(Harbor, CardType.Landmark, 4, 5, 0), Card(Bank, CardType.Landmark, 4, 6, 0),
			Card(Thief, CardType.Magic, 1, 7, 5),
		});
		return db;
	}

	/// <summary>
	/// DiceValueMin 1 and Max 6 cover every face of one die, so these cards are not limited to
	/// particular values; Values[0] is 2 for every card.
	/// </summary>
	static CardData Card(int id, CardType type, int price, int effectId, int income, int width = 1)
	{
		return new CardData { Id = id, Bid = "c" + id, Type = type, Battle = new CardBattleData {
			DiceValueMin = 1, DiceValueMax = 6, Width = width, Price = price, EffectId = effectId,
			EffectParam = new CardEffectParam { Income = income, Values = new[] { 2, 0, 0, 0 }, Cards = new int[4], Types = new CardType[4], Categories = new CardCategory[4] } } };
	}

	/// <summary>
	/// Builds an AI seat (NpcId index + 1, AiId 1, ClientIndex -1) that holds the given ids in
	/// order; InitialIncome 3 is the 3 coins the magic-card test takes from its target.
	/// </summary>
	static BattlePlayerSettings Seat(int index, params int[] cards)
	{
		var list = new List<BattleCardInfo>();
		foreach (int c in cards) { list.Add(new BattleCardInfo { Id = c }); }
		return new BattlePlayerSettings { NpcId = index + 1, ClientIndex = -1, PlayerIndex = index, AiId = 1, DisplayName = "npc" + index,
			InitialIncome = 3, TurnIncome = 1, Cards = list, OverwrittenInitialCardCount = 0 };
	}

	/// <summary>
	/// Neither default landmark is marked Actv, so neither the two-dice rule nor the bankruptcy
	/// rule is in play.
	/// </summary>
	static BattleContext Battle(ulong seed, int landmarksToWin, params BattlePlayerSettings[] seats)
	{
		return Battle(seed, landmarksToWin, new List<BattleCardInfo> { new BattleCardInfo { Id = Hall }, new BattleCardInfo { Id = Tower } }, seats);
	}

	static BattleContext Battle(ulong seed, int landmarksToWin, List<BattleCardInfo> landmarks, params BattlePlayerSettings[] seats)
	{
		// The fixed seed makes the AI game repeatable, which the replay check depends on; a 6 by 3
		// map holds the locations the tests place cards on, such as (3, 2).
		var settings = new BattleSettings {
			RandomSeed = seed, MaxInitialCardNum = 0, InitialDrawCount = 1, MaxHandCardNum = 5, MaxHandCardNumInTurn = 7,
			ComboBonusPecentTable = new[] { 0 }, MapWidth = 6, MapRow = 3, Round = 40, LandmarksToWin = landmarksToWin,
			Landmarks = landmarks,
			BattleType = BattleType.Com, BattleMode = BattleMode.TwoPlayers, StartPlayerIndex = 0, PlayerSettings = seats,
			TimerSettings = new BattleTimerSettings(),
		};
		var ai = new AIDatabase();
		ai.SetupAIData(new[] { new AIData { Id = 1 } });
		ai.SetupMagicCardTriggerData(new MagicCardTriggerData[0]);
		var challenges = new ChallengeDatabase();
		challenges.Setup(new ChallengeData[0]);
		var context = new BattleContext();
		context.Setup(settings, null, ai, Cards(), new DiceDatabase(), new BattleItemDatabase(), challenges, 0, null, null, null, null);
		return context;
	}

	/// <summary>
	/// Each step applies player-state commands, then queued commands, then advances the state, then
	/// drains queued messages until PeekMessage gives None. It stops early at IsEnd, so steps is
	/// only an upper bound. The returned types keep their order across all steps.
	/// </summary>
	static List<BattleMessageType> Run(BattleContext context, int steps)
	{
		var seen = new List<BattleMessageType>();
		for (int i = 0; i < steps && !context.IsEnd; i++)
		{
			context.HandlePlayerStateCommand();
			context.HandleCommand();
			context.UpdateState();
			while (context.PeekMessage().Type != BattleMessageType.None) { seen.Add(context.GetMessage().Type); }
		}
		return seen;
	}

	[Fact]
	public void AiAgainstAiPlaysToALandmarkWin()
	{
		var context = Battle(7, 2, Seat(0, Wheat, Wheat, Store, Cafe, Wheat), Seat(1, Wheat, Cafe, Store, Wheat, Cafe));
		var seen = Run(context, 5000);

		Assert.True(context.IsEnd);
		Assert.Contains(BattleMessageType.PlayerWin, seen);
		// With LandmarksToWin 2 and only Hall and Tower on offer, the winner must hold both.
		Assert.Equal(2, context.Stage.GetTeamLandmarkCount(context.WinnerPlayerIndex));
		Assert.True(context.CommandHistory.Count > 0);
		// The result posted to the server ranks the winner first.
		var ranks = WebApi.BattleResultTask.GetRanks(context);
		Assert.Equal(0, ranks[context.WinnerPlayerIndex]);
		Assert.Equal(1, ranks[1 - context.WinnerPlayerIndex]);

		// The same seed and the same commands give the same game on a second client.
		var replay = Battle(7, 2, Seat(0, Wheat, Wheat, Store, Cafe, Wheat), Seat(1, Wheat, Cafe, Store, Wheat, Cafe));
		// Every recorded command is queued before the replay runs, so Run consumes them in order
		// and the seed decides the rest.
		foreach (var command in context.CommandHistory) { replay.PushCommand(command); }
		Run(replay, 5000);
		Assert.Equal(context.WinnerPlayerIndex, replay.WinnerPlayerIndex);
		Assert.Equal(context.Round, replay.Round);
	}

	[Fact]
	public void IncomeFollowsTheIncomeTypeAndNobodyPaysBelowZero()
	{
		var context = Battle(1, 2, Seat(0, Wheat, Store), Seat(1, Cafe));
		context.DirectPlacePlayerCardForTutorial(0, context.Players[0].GetBattleCardId(Wheat), new Location(0, 1));
		context.DirectPlacePlayerCardForTutorial(0, context.Players[0].GetBattleCardId(Store), new Location(1, 1));
		context.DirectPlacePlayerCardForTutorial(1, context.Players[1].GetBattleCardId(Cafe), new Location(1, 2));

		// Seat 0 rolls 2: the red cafe takes 2 of its 3 coins first, then its own store pays 3.
		Assert.Equal(1, context.GetPlayerDiceSimulation(0, 0, 2).Income);
		Assert.Equal(2, context.GetPlayerDiceSimulation(0, 1, 2).Income);
		// Seat 1 rolls 1: a blue card pays its owner on anyone's turn; 2: the cafe pays nothing on its owner's turn.
		Assert.Equal(1, context.GetPlayerDiceSimulation(1, 0, 1).Income);
		Assert.Equal(0, context.GetPlayerDiceSimulation(1, 1, 2).Income);

		var poor = Battle(1, 2, Seat(0, Store), Seat(1, Cafe));
		poor.Players[0].Coin = 1;
		poor.DirectPlacePlayerCardForTutorial(1, poor.Players[1].GetBattleCardId(Cafe), new Location(1, 2));
		// With 1 coin the roller can hand over only 1, and because the cafe is paid before the
		// store income arrives, the store's 3 does not cover the rest: the cafe owner gets 1, not
		// 2.
		Assert.Equal(1, poor.GetPlayerDiceSimulation(0, 1, 2).Income);
	}

	[Fact]
	public void AnUnpaidDebtBankruptsTheRollerOnlyUnderTheBankruptcyLandmark()
	{
		var bankRule = new List<BattleCardInfo> { new BattleCardInfo { Id = Bank, Actv = true }, new BattleCardInfo { Id = Hall } };
		// With Bank active and one landmark to win, seat 0 starts at 0 coins facing seat 1's
		// WideCafe, so its first roll leaves a debt it cannot pay.
		var ruined = Battle(3, 1, bankRule, Seat(0, Wheat), Seat(1, WideCafe));
		ruined.Players[0].Coin = 0;
		ruined.DirectPlacePlayerCardForTutorial(1, ruined.Players[1].GetBattleCardId(WideCafe), new Location(0, 1));
		var seen = Run(ruined, 50);
		Assert.Contains(BattleMessageType.PlayerBankrupted, seen);
		Assert.True(ruined.Players[0].IsBankrupt);
		Assert.Equal(1, ruined.WinnerPlayerIndex);

		// This is the same position without Bank: the take-coin effect still fires within 6 steps,
		// but a roller at 0 coins is not bankrupted.
		var floor = Battle(3, 1, Seat(0, Wheat), Seat(1, WideCafe));
		floor.Players[0].Coin = 0;
		floor.DirectPlacePlayerCardForTutorial(1, floor.Players[1].GetBattleCardId(WideCafe), new Location(0, 1));
		seen = Run(floor, 6);
		Assert.DoesNotContain(BattleMessageType.PlayerBankrupted, seen);
		Assert.Contains(BattleMessageType.CardEffectTakeCoin, seen);
		Assert.False(floor.Players[0].IsBankrupt);
	}

	[Fact]
	public void APlayerRollsTwoDiceOnlyWithTheLandmarkThatAllowsIt()
	{
		var plain = Battle(5, 2, Seat(0, Wheat), Seat(1, Wheat));
		Assert.True(plain.CanPlayerRollDices(0, 1));
		Assert.False(plain.CanPlayerRollDices(0, 2));

		// Marking Harbor Actv brings in its SelectableDiceNum rule, which allows the second die.
		var harbor = new List<BattleCardInfo> { new BattleCardInfo { Id = Harbor, Actv = true }, new BattleCardInfo { Id = Hall } };
		var two = Battle(5, 2, harbor, Seat(0, Wheat), Seat(1, Wheat));
		Assert.True(two.CanPlayerRollDices(0, 2));
	}

	[Fact]
	public void APlayerBuysTheDrawnCardWithItsCoins()
	{
		// With NpcId 0 and ClientIndex 0 the test plays seat 0 itself, so it sends the ready and
		// start-player commands and runs three steps after each.
		var human = Seat(0, Store, Store, Store);
		human.NpcId = 0;
		human.ClientIndex = 0;
		var context = Battle(9, 2, human, Seat(1, Wheat));
		context.CommandClientReady();
		Run(context, 3);
		context.CommandClientDecideStartPlayer();
		Run(context, 3);
		Assert.Equal(BattleState.RollDiceWaiting, context.State);

		context.CommandRollDice(true, 0, 1, 0);
		context.CommandFixDiceValue(true, 0);
		Run(context, 3);
		Assert.Equal(BattleState.TurnCardWaiting, context.State);
		// Every card in seat 0's deck is a Store priced 2, so whichever card was drawn, the coin
		// drop is 2. Coins are read after the roll, so roll income does not enter the comparison.
		ulong card = context.Players[0].DrawnCards[0];
		int coins = context.Players[0].Coin;
		context.CommandPlacePlayerCard(true, 0, card, new Location(3, 2));
		Run(context, 1);
		Assert.Equal(coins - 2, context.Players[0].Coin);
		Assert.Equal(0, context.Stage.GetPlacementInfo(card).PlayerIndex);
		Assert.False(context.Players[0].HasDrawnCard(card));
	}

	[Fact]
	public void AMagicCardTakesCoinsFromTheChosenPlayer()
	{
		var human = Seat(0, Thief);
		human.NpcId = 0;
		human.ClientIndex = 0;
		var context = Battle(11, 2, human, Seat(1, Wheat));
		context.CommandClientReady();
		Run(context, 3);
		context.CommandClientDecideStartPlayer();
		Run(context, 3);
		// Thief is seat 0's only card, so it is the first card drawn.
		ulong thief = context.Players[0].DrawnCards[0];
		Assert.Equal(ECardUnusuableType.None, context.CanUseMagicCard(0, thief));

		context.CommandUseMagicCard(true, 0, thief, 1, 0);
		var seen = Run(context, 1);
		Assert.Contains(BattleMessageType.MagicEffectEnd, seen);
		// Only the 3 coins the target has can be taken, though the card asks for 5.
		Assert.Equal(6, context.Players[0].Coin);
		// Seat 0's 6 is its own starting 3 plus the 3 taken, and seat 1, which also started with
		// 3, is left with 0.
		Assert.Equal(0, context.Players[1].Coin);
		Assert.False(context.Players[0].HasDrawnCard(thief));
		// Once the card is used it is no longer among the drawn cards, so the check gives Standard
		// where it gave None before.
		Assert.Equal(ECardUnusuableType.Standard, context.CanUseMagicCard(0, thief));
	}
}
