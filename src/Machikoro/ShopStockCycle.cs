/*
 * Shop restock cycles, with None at 0 and then Unlimited, Daily, Weekly and Monthly.
 */
namespace Machikoro
{
    public enum ShopStockCycle
    {
        None,
        Unlimited,
        Daily,
        Weekly,
        Monthly
    }
}
