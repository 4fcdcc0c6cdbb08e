/*
 * Shows a building's footprint size by activating only the image in CardSizeImages whose index
 * matches the given width and height, and hiding every other one.
 */
using UnityEngine;
using UnityEngine.UI;

//******************************************************************
//! 建物の大きさを表現するUIのSize.
/*! 画像の差し替え、及び表示非表示でサイズを表現.
*******************************************************************/
public class CardSizeRoot : EngineBehaviour 
{
	public enum ECardSizes
	{
		Size1x1,
		Size2x2,
		Size3x2,
		Size4x2,
		Size3x3,
		Size4x3,
		Size4x4,
	}

	public Image[] CardSizeImages;

	public void SetCardSize(int width, int height)
	{
		// Widths outside 1 to 4 fall back to index 0; width 2 ignores height, and widths 3 and 4
		// treat any unmatched height as the largest size, e.g. 4x5 gives Size4x4.
		int index = 0;
		if( width == 1 )
		{
			index = (int)ECardSizes.Size1x1;
		}
		else if(width == 2)
		{
			index = (int)ECardSizes.Size2x2;
		}
		else if(width == 3)
		{
			if(height == 2)
			{
				index = (int)ECardSizes.Size3x2;
			}
			else
			{
				index = (int)ECardSizes.Size3x3;
			}
		}
		else if(width == 4)
		{
			if(height == 2)
			{
				index = (int)ECardSizes.Size4x2;
			}
			else if(height == 3)
			{
				index = (int)ECardSizes.Size4x3;
			}
			else
			{
				index = (int)ECardSizes.Size4x4;
			}
		}

		for (int i = 0; i < CardSizeImages.Length; i++) 
		{
			CardSizeImages[i].gameObject.SetActive(i == index);
		}
	}
}
