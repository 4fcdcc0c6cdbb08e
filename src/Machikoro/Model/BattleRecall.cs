/*
 * Pairs an interrupted battle with a detail record for each participant.
 */
using System;

namespace Machikoro.Model
{
	/// <summary>
	/// 中断したバトル
	/// </summary>
	[Serializable]
	public class BattleRecall
	{
		public Battle battle;
		public BattlePlayerDetail[] detail_json;
	}
}
