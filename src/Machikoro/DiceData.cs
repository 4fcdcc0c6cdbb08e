/*
 * Serializable dice item definition with text, a prefab name and a DiceIndexBonus array; ids 1 and
 * below count as consumable.
 */
using System;
using UnityEngine;

namespace Machikoro {
	[Serializable]
	public class DiceData {
		public int Id;
		public string Id2;
		public string Label;
		public string Name;
		public string Help;
		public string PrefabName;
		public int[] DiceIndexBonus;

        /// <summary>
        /// 使用後にアイテムが消失するかどうか
        /// </summary>
        public bool IsConsumable {
			get { return Id <= 1; }
		}
	}
}
