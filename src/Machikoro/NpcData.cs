/*
 * Serializable NPC row with numeric id, text label, avatar and name.
 */
using System;

namespace Machikoro {
	[Serializable]
	public class NpcData {
		public int Id;
		public string Label;//文字列の「ID」
		public int AvatarId;
		public string Name;
	}
}
