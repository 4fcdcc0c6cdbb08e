/*
 * Serializable card types, from None at 0 through Team at 10, with Landmark at 5.
 */
using System;
namespace Machikoro
{
    [Serializable]
    public enum CardType
    {
        None,
        Blue,
        Green,
        Red,
        Purple,
        Landmark,
        Boost,
        House,
        Deco,
        Magic,
        Team
    }
}
