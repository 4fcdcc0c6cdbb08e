/*
 * Adds a Digit key that ImageValueRootAdjustPosition uses to pick this instance.
 */
namespace UI
{
	using UnityEngine;

	public class ImageFontValueRootForAdjustPosition : ImageFontValueRoot
	{
		public EMoneyDigit Digit;
	}
}
