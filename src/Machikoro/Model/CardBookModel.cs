/*
 * The card book state of one card id, with the status held as a string.
 */
using System;

namespace Machikoro.Model
{
	/// <summary>
	/// 図鑑の状態
	/// </summary>
	[Serializable]
	public class CardBookModel
	{
		public int card_id;
		public string status;
	}
}
