/*
 * Serializable recipe: a base card plus material cards and a cost yield a result card.
 */
using System;
using Machikoro;

namespace Machikoro {
	[Serializable]
	public class CardEvolveRecipe {
		// スプレッドシートのカラム定義と揃えます
		public int Id;
		public int Cost;
		public int BaseCardId;
		public int ResultCardId;
		public int[] MaterialCardIds;
	}
}
