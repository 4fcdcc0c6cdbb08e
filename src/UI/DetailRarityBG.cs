using UnityEngine;
using UnityEngine.UI;
using Machikoro;

/// <summary>
/// カード詳細用背景画像クラス.
/// </summary>
namespace UI
{
	public class DetailRarityBG : EngineInitializeBehaviour
	{
		public Image RarityImage;

		/// <summary>
		/// The mask component.
		/// </summary>
		public Mask MaskComponent;
		public Sprite[] RaritySprites;

		/// <summary>
		/// 建物データを設定.
		/// </summary>
		/// <param name="card">Card.</param>
		public void SetCard(CardViewModel card)
		{
			// Rarity is 1-based, so rarity 1 picks sprite 0; rarity 0 would give -1 and throw on
			// the array access.
			int spriteIndex = (int)card.Rarity - 1;

			// 風水はレアリティがないので4をいれる
			if( card.Type == CardType.Landmark ) 
			{
				spriteIndex = 3;
			}

			if (MaskComponent != null)
			{
				// The mask is used only for sprite indices 0 to 3; higher rarities draw unmasked.
				MaskComponent.enabled = spriteIndex < 4;
			}
			RarityImage.sprite = RaritySprites[spriteIndex];
		}
	}
}
