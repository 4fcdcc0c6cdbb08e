using System;

namespace Machikoro.Model
{
	/// <summary>
	/// 持っている称号・街の背景 (フラグ ID)
	/// </summary>
	[Serializable]
	public class PlayerFlagsModel
	{
		public int[] player_title;
		public int[] town_bg;
	}
}
