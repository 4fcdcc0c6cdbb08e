/*
 * Chooses the card detail background sprite: the card's type selects a sprite list and its rarity
 * selects the entry in that list.
 */
using UnityEngine;
using UnityEngine.UI;
using Machikoro;

namespace UI
{
	/// <summary>
	/// カード詳細用背景画像クラス.
	/// </summary>
	public class DetailBG : EngineInitializeBehaviour
	{
		public Image MainImage;
		public Sprite[] BlueSprites;
		public Sprite[] GreenSprites;
		public Sprite[] PurpleSprites;
		public Sprite[] RedSprites;
		public Sprite[] CharaSprites;
		public Sprite[] LandmarkSprites;
		public Sprite[] BoostSprites;
		public Sprite[] DecoSprites;

		/// <summary>
		/// 建物データを設定.
		/// </summary>
		/// <param name="card">Card.</param>
		public void SetCard(CardViewModel card)
		{
			Sprite[] sprites = null;

			int spritesIndex = 0;
			// Rarity values 7 and up use entry 3, 6 uses entry 2, 5 uses entry 1, and anything
			// lower uses entry 0, e.g. rarity 6 picks entry 2.
			if((int)card.Rarity >= 7)
			{
				spritesIndex = 3;	// ゴールド
			}
			else if((int)card.Rarity >= 6)
			{
				spritesIndex = 2;	// シルバー
			}
			else if((int)card.Rarity >= 5)
			{
				spritesIndex = 1;	// ブロンズ
			}

			switch(card.Type)
			{
			case CardType.Blue:		sprites = BlueSprites;		break;
			case CardType.Green:	sprites = GreenSprites;		break;
			case CardType.Red:		sprites = RedSprites;		break;
			case CardType.Purple:	sprites = PurpleSprites;	break;
			case CardType.Landmark:	sprites = LandmarkSprites;	break;
			case CardType.Magic:	sprites = CharaSprites;		break;
			case CardType.Boost:	sprites = BoostSprites;		break;
			case CardType.Deco:		sprites = DecoSprites;		break;
			// Unlisted types share the landmark sprites.
			default:				sprites = LandmarkSprites;	break;
			}

			// The sprite stays unchanged when the chosen list is too short for the entry.
			if(MainImage != null && sprites != null 
				&& spritesIndex < sprites.Length)
			{
				MainImage.overrideSprite = sprites[spritesIndex];
			}
		}
	}
}
