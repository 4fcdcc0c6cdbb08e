/*
 * The previous and next league and the motion between them, all held as strings.
 */
using System;

namespace Machikoro.Model
{
	/// <summary>
	/// 前回と次回のリーグ
	/// </summary>
	[Serializable]
	public class LeagueMotion
	{
		public string last;
		public string next;
		public string motion;
	}
}
