/*
 * Gold shop view model: Setup fixes both shop types to ShopType.Gold.
 */
using Machikoro;

namespace UiScene
{
    public class ShopMenuGoldViewModel : ShopMenuViewModel
    {
        public override void Setup(int prevSceneId)
        {
            Setup(prevSceneId, ShopType.Gold, ShopType.Gold);
        }
    }
}
