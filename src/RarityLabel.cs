/*
 * Sets the rarity sprite on RarityImage, converting avatar rarities to card rarities first.
 */
using UnityEngine;
using UnityEngine.UI;
using Machikoro;

public class RarityLabel : EngineBehaviour 
{
	public Image RarityImage;

	public RarityImageViewType ViewType = RarityImageViewType.Right;

	/// <summary>
	/// レアリティを設定する
	/// </summary>
	public void SetRarity( CardRarity value )
	{
		// 画像設定
		RarityImageType imgType = (RarityImageType)value;
		
		// 画像を設定
		RarityImage.overrideSprite = ResourceManager.GetRarityImage( imgType, ViewType );
	}

	/// <summary>
	/// レアリティを設定する
	/// </summary>
	public void SetRarity( AvatarRarity value )
	{
		CardRarity card = CardRarity.None;
		if((int)value != 0 )
		{
			// Nonzero avatar rarities shift up by one, so avatar value 1 becomes card value 2;
			// zero stays CardRarity.None.
			card = (CardRarity)( (int)value + 1 );
		}
		SetRarity( card );
	}
}
