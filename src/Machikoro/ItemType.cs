/*
 * Lists the kinds of item a reward or purchase can carry; PresentItemViewModel converts an item
 * model's type field into it, and extension methods group Diamond with DiamondCharge and single
 * out Card.
 */
using System;
namespace Machikoro
{
    /// <summary>
    /// Serializable for Unity; new entries go at the end so stored values keep their meaning.
    /// </summary>
    [Serializable]
    public enum ItemType
    {
        None,
        Free,
        Money,
        Diamond,
        DiamondCharge,
        Gold,
        Ticket,
        Heart,
        Stamina,
        Card,
        CardBoxSize,
        Item,
        Flag,
        TeamItem,
        TeamFlag,
        ItemSet,
        /// <summary>
        /// BattleOneTimeItem is also in ShopType.
        /// </summary>
        Passport,
        BattleOneTimeItem
    }
}
