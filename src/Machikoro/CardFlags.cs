/*
 * Flags marking a card; New | Favorite is 3, meaning both are set.
 */
using System;
namespace Machikoro
{
    [Flags]
    public enum CardFlags
    {
        None = 0,
        New = 1,
        Favorite = 2
    }
}
