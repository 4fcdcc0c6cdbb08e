using System;
using System.Collections.Generic;

namespace Machikoro.Model
{
	/// <summary>
	/// デッキ (街) の内容
	/// </summary>
	[Serializable]
	public class DeckModel
	{
		public ulong id;
		public string name;
		public int map_base;
		public List<CardModel> cards;
		public int[][] tiles;

		/// <summary>
		/// map_base は街の背景のフラグ ID で届くことがあるので、送る前に背景の番号へ揃える
		/// </summary>
		public void NormalizeFlagId()
		{
			map_base = FlagTypeUtils.FlagIdToId(FlagType.TownBg, map_base);
		}
	}
}
