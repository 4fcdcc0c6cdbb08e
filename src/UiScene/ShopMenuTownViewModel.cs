/*
 * Sets the shop up for the town base type only, giving it both as the starting type and as the
 * types argument.
 */
using Machikoro;

namespace UiScene
{
	public class ShopMenuTownViewModel : ShopMenuViewModel
	{
		public override void Setup (int prevSceneId)
		{
			Setup(prevSceneId, ShopType.TownBase, ShopType.TownBase);
		}
	}
}
