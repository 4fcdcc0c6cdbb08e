/*
 * AI styles; None is 5 and All is 6, so Random at 0 is the default.
 */
namespace Machikoro
{
    public enum PlayerAiType
    {
        Random,
        EarnMoney,
        BuyLand,
        Conserve,
        Hinder,
        None,
        All
    }
}
