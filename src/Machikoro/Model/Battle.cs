/*
 * A server-side battle record. settings arrives as a string, while battle_settings is marked
 * JsonIgnore and is never mapped from JSON.
 */
using System;
using LitJson;

namespace Machikoro.Model
{
	/// <summary>
	/// サーバーが始めたバトル
	/// </summary>
	[Serializable]
	public class Battle
	{
		public ulong id;
		public string settings;
		[JsonIgnore] public Machikoro.Battle.BattleSettings battle_settings;
	}
}
