/*
 * A replay's id, with the replay itself held as a single string.
 */
using System;

namespace Machikoro.Model
{
	/// <summary>
	/// リプレイ
	/// </summary>
	[Serializable]
	public class BattleReplayModel
	{
		public ulong id;
		public string replay;
	}
}
