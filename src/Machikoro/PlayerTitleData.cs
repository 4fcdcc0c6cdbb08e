/*
 * Serializable player title row with ids, sort key, rarity, name and help text.
 */
using System;

namespace Machikoro {
	[Serializable]
	public class PlayerTitleData {
		public int Id;
		public string Id2;
		public int SortKey;
		public PlayerTitleRarityType RarityType;
		public string Name;
		public string Help;
	}
}
