namespace Machikoro
{
    /// <summary>
    /// Card rarity from lowest to highest; comparisons such as Rarity >= S rely on this order.
    /// </summary>
    public enum CardRarity
    {
        None,
        D,
        C,
        B,
        A,
        S,
        SS,
        SSS
    }
}
