/*
 * Holds the cards a gacha draw returned, as one serializable result.
 */
using System;

namespace Machikoro.Model
{
	/// <summary>
	/// ガチャの結果
	/// </summary>
	[Serializable]
	public class GachaResultModel
	{
		public CardModel[] cards;
	}
}
