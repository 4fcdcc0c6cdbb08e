/*
 * Gold shop menu whose behavior comes from ShopMenuRootBase.
 */
namespace UI
{
    public class GoldMenuRoot : ShopMenuRootBase
    {
		public GoldMenuRoot()
		{

		}
    }
}
