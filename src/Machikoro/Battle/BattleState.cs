namespace Machikoro.Battle
{
	/// <summary>
	/// Progress of BattleContext; the scene also reserves ReceiveMessage in its state machine.
	/// </summary>
	public enum BattleState
	{
		None,
		Setup,
		WaitingClientReady,
		DecideStartPlayer,
		StartGame,
		StartTurn,
		StartPlayerTurn,
		RollDiceWaiting,
		TurnCardWaiting,
		CardEffectTargetWaiting,
		CardEffectWithTarget,
		DiscardWaiting,
		EndPlayerTurn,
		ReceiveMessage,
		EndBattle,
		End,
		Error,
	}

	/// <summary>
	/// A chat stamp sent by a seat during the battle.
	/// </summary>
	public class ChatMessage
	{
		public int playerIndex;
		public int stampID;

		public ChatMessage(int playerIndex, int stampID)
		{
			this.playerIndex = playerIndex;
			this.stampID = stampID;
		}
	}

	public partial class BattleContext
	{
		/// <summary>
		/// Where ProcRollResult stands while it walks the card types, players and rows for one
		/// dice value; DiceSimulation is set only when the pass is a simulation.
		/// </summary>
		public class RollResultContext
		{
			public int DicePlayerIndex;
			public int DiceValue;
			public int CardTypeOrderIndex;
			public int PlayerOrderIndex;
			public int StageRowIndex;
			public int ProcCount;
			public int CardEffectTarget = -1;
			public DiceSimulationUtil DiceSimulation;
		}
	}
}
