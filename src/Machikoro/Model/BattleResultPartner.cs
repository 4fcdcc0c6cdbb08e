/*
 * Identifies the doubles partner by player id only.
 */
using System;

namespace Machikoro.Model
{
	/// <summary>
	/// ダブルスの相方
	/// </summary>
	[Serializable]
	public class BattleResultPartner
	{
		public ulong player_id;
	}
}
