/*
 * Sets the shop up for stamina only, giving ShopType.Stamina both as the starting type and as the
 * types argument.
 */
using Machikoro;

namespace UiScene
{
	public class ShopMenuStaminaViewModel : ShopMenuViewModel
	{
		public override void Setup (int prevSceneId)
		{
			Setup(prevSceneId, ShopType.Stamina, ShopType.Stamina);
		}
	}
}
