/*
 * Holds fixed battle-rule switches as constants and as getters that always return the same value;
 * every switch is on except SimulationsWithTurnIncome.
 */
using Machikoro.Model;
using Machikoro.Battle.Command;

namespace Machikoro.Battle
{
	public static class Config
	{
		public const bool CanSelectDiceNumOnReroll = true;
		public const bool NoLimitDiceMatching = true;
		public const bool CanActivateCardOnRollsAgain = true;

		/// <summary>
		/// 雑なシミュレーションにターン収入を含めるか
		/// </summary>
		public static bool SimulationsWithTurnIncome { get { return false; } }

		/// <summary>
		/// 買わないか効力を発揮しないプレイヤーもターン収入を得られるようにするかどうか
		/// </summary>
		public static bool ObtainsTurnIncomeAlways { get { return true; } }

		public static bool IsFriendlyFireRule { get { return true; } }
	}
}
