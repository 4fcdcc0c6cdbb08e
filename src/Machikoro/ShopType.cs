/*
 * Serializable shop kinds, with None at 0 and then Passport at 1 through BattleOneTimeItem at 13;
 * the values are implicit, so list order fixes them.
 */
using System;
namespace Machikoro
{
    [Serializable]
    public enum ShopType
    {
        None,
        Passport,
        ItemSet,
        Diamond,
        Gold,
        Heart,
        Stamina,
        TownBase,
        CardBoxSize,
        TicketCard,
        TicketChara,
        TicketDeco,
        TicketDice,
        BattleOneTimeItem
    }
}
