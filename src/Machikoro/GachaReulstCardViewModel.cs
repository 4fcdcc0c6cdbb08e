/*
 * Plain record of one drawn card: unique id, card id, new flag.
 */
using Machikoro.Model;

namespace Machikoro
{
	/// <summary>
	/// ガチャ抽選結果カードビューモデル.
	/// </summary>
	public class GachaReulstCardViewModel
	{
		public ulong UniqueId;
		public int CardId;
		public bool IsNew;
	}
}
