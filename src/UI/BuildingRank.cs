/*
 * These are compile-time constants, so each rank name can stand wherever a constant CardRarity is
 * allowed, such as in a switch case.
 */
using Machikoro;

namespace UI
{
	/// <summary>
	/// ガチャ演出で使うランク名と CardRarity の対応
	/// </summary>
	public static class BuildingRank
	{
		public const CardRarity Epic = CardRarity.S;
		public const CardRarity Legend = CardRarity.SS;
		public const CardRarity LegendPlus = CardRarity.SSS;
	}
}
