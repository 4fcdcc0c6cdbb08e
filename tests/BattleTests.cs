using System.Collections.Generic;
using Machikoro;
using Machikoro.Battle;
using Xunit;

// A quest battle run through BattleContext: two AI seats play to a winner, and the rules the
// context applies turn by turn.
public class BattleTests
{
	const int Wheat = 101, Cafe = 102, Store = 103, Hall = 201, Tower = 202;

	static CardDatabase Cards()
	{
		var db = new CardDatabase();
		db.SetupLevelExpTable(new CardLevelExpList[0]);
		db.SetupLevelParamTable(new CardLevelTypeParam[0]);
		db.SetupCharaAdvanceDataList(new CardCharaAdvanceData[0]);
		db.SetupCardEffectData(new[] {
			new CardEffectData { Id = 1, Turn = CardEffectTurn.AnyonesTurn, IncomeType = CardEffectIncomeType.Normal },
			new CardEffectData { Id = 2, Turn = CardEffectTurn.MyTurn, IncomeType = CardEffectIncomeType.Normal },
			new CardEffectData { Id = 3, Turn = CardEffectTurn.OthersTurn, IncomeType = CardEffectIncomeType.Special },
			new CardEffectData { Id = 4, Turn = CardEffectTurn.Landmark },
		});
		db.SetupCardData(new[] {
			Card(Wheat, CardType.Blue, 1, 1, 1), Card(Cafe, CardType.Red, 2, 3, 2), Card(Store, CardType.Green, 2, 2, 3),
			Card(Hall, CardType.Landmark, 4, 4, 0), Card(Tower, CardType.Landmark, 8, 4, 0),
		});
		return db;
	}

	static CardData Card(int id, CardType type, int price, int effectId, int income)
	{
		return new CardData { Id = id, Bid = "c" + id, Type = type, Battle = new CardBattleData {
			DiceValueMin = 1, DiceValueMax = 6, Width = 1, Price = price, EffectId = effectId,
			EffectParam = new CardEffectParam { Income = income, Values = new int[4], Cards = new int[4], Types = new CardType[4], Categories = new CardCategory[4] } } };
	}

	static BattlePlayerSettings Seat(int index, params int[] cards)
	{
		var list = new List<BattleCardInfo>();
		foreach (int c in cards) { list.Add(new BattleCardInfo { Id = c }); }
		return new BattlePlayerSettings { NpcId = index + 1, ClientIndex = -1, PlayerIndex = index, AiId = 1, DisplayName = "npc" + index,
			InitialIncome = 3, TurnIncome = 1, Cards = list, OverwrittenInitialCardCount = 0 };
	}

	static BattleContext Battle(ulong seed, int landmarksToWin, params BattlePlayerSettings[] seats)
	{
		var settings = new BattleSettings {
			RandomSeed = seed, MaxInitialCardNum = 0, InitialDrawCount = 1, MaxHandCardNum = 5, MaxHandCardNumInTurn = 7,
			ComboBonusPecentTable = new[] { 0 }, MapWidth = 6, MapRow = 3, Round = 40, LandmarksToWin = landmarksToWin,
			Landmarks = new List<BattleCardInfo> { new BattleCardInfo { Id = Hall }, new BattleCardInfo { Id = Tower } },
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
		Assert.Equal(2, context.Stage.GetTeamLandmarkCount(context.WinnerPlayerIndex));
		Assert.True(context.CommandHistory.Count > 0);

		// The same seed and the same commands give the same game on a second client.
		var replay = Battle(7, 2, Seat(0, Wheat, Wheat, Store, Cafe, Wheat), Seat(1, Wheat, Cafe, Store, Wheat, Cafe));
		foreach (var command in context.CommandHistory) { replay.PushCommand(command); }
		Run(replay, 5000);
		Assert.Equal(context.WinnerPlayerIndex, replay.WinnerPlayerIndex);
		Assert.Equal(context.Round, replay.Round);
	}
}
