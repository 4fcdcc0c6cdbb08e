/*
 * Result of the periodic check: the current presents and whether the ranking needs updating.
 */
using System;

namespace Machikoro.Model
{
	/// <summary>
	/// 定期チェックの結果
	/// </summary>
	[Serializable]
	public class Checker
	{
		public PresentModel[] present_list;
		public CheckerRanking ranking;
	}
}
