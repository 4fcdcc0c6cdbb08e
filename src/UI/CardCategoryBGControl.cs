/*
 * Maps a card category value to a background sprite. GetBGSprite asks GetFrameSpriteIndex for a
 * fixed slot number, then reads that slot from the inspector-assigned TypeIconBGList, and returns
 * null when the list is unset or too short.
 */
using UnityEngine;

namespace UI
{
	/// <summary>
	/// カテゴリ用の背景UI操作用クラス
	/// </summary>
	public class CardCategoryBGControl : EngineBehaviour
	{
		/// <summary>
		/// カテゴリ用背景（UI_icon）スプライトリスト
		/// </summary>
		public Sprite[] TypeIconBGList;

		/// <summary>
		/// CardTypeカテゴリ値に対応するカテゴリ用背景スプライトを返す
		/// </summary>
		/// <param name="cardType">カテゴリ値</param>
		/// <returns>カテゴリ用背景スプライト</returns>
		public Sprite GetBGSprite(Machikoro.CardType cardType)
		{
			if (TypeIconBGList == null) {
				return null;
			}

			int nFrameSpriteIndex = GetFrameSpriteIndex(cardType);

			// The index is never negative, so only the upper bound is checked; for example, Magic
			// gives slot 7, which needs at least eight sprites assigned.
			if (nFrameSpriteIndex < TypeIconBGList.Length) {
				return TypeIconBGList[nFrameSpriteIndex];
			}

			return null;
		}

		/// <summary>
		/// CardTypeカテゴリ値に対応するスプライトの参照IndexをTypeIconBGListに設定したものから取得する
		/// </summary>
		/// <param name="type">カテゴリ種類値</param>
		/// <returns>使用するスプライトのIndex</returns>
		int GetFrameSpriteIndex( Machikoro.CardType type )
		{
			// Any category not listed below falls back to slot 5, the same slot Boost uses.
			int idx = 5;					// デフォルト背景No

			switch ( type )
			{
			case Machikoro.CardType.Blue:
				idx = 0;
				break;

			case Machikoro.CardType.Green:
				idx = 1;
				break;

			case Machikoro.CardType.Red:
				idx = 2;
				break;

			case Machikoro.CardType.Purple:
				idx = 3;
				break;

			case Machikoro.CardType.Landmark:
				idx = 4;
				break;

			case Machikoro.CardType.Boost:
				idx = 5;
				break;

			case Machikoro.CardType.Deco:
				idx = 6;
				break;

			case Machikoro.CardType.Magic:
				idx = 7;
				break;
			}
			return idx;
		}
	}
}
