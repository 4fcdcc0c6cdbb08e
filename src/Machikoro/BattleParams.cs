/*
 * Bundles a battle id with its settings, resume and replay data.
 */
namespace Machikoro {
	public class BattleParams {
		public ulong BattleId;
		public Battle.BattleSettings BattleSettings;
		public Battle.BattleResume BattleResume;
		public Battle.BattleReplay BattleReplay;
	}
}
