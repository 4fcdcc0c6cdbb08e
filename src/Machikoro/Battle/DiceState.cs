/*
 * Tracks a cursor over dice resolution, made of a type, a player-order position, a dice value, a
 * card position and an effect count; Reset sets all of them to zero.
 */
namespace Machikoro.Battle
{
	public class DiceState
	{
		BattleContext battle;
		public int TypeIndex;
		public int PlayerOrderIndex;
		public int DiceValue;
		public int CardIndex;
		public int CardEffectedTimes;

		public DiceState(BattleContext battle)
		{
			this.battle = battle;
			Reset();
		}

		public bool HasDone
		{
			get
			{
				return true;
			}
		}

		public void Reset()
		{
			this.TypeIndex = 0;
			this.PlayerOrderIndex = 0;
			this.DiceValue = 0;
			this.CardIndex = 0;
			this.CardEffectedTimes = 0;
		}

		/// <summary>
		/// Increments first and then checks the new value; for example, with four players, going
		/// from index 3 to 4 returns false.
		/// </summary>
		public bool NextPlayer()
		{
			PlayerOrderIndex++;
			return PlayerOrderIndex < battle.PlayerCount;
		}
	}
}
