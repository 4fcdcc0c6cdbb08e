/// <summary>CardData eqauls to master data in cache</summary>
public enum ECardViewInfo
{
    /// <summary>
    /// Price is 0 and each later member is one more.
    /// </summary>
    Price,
    Rarity,
    Category,
    SellPrice,
    Level,
    ExpGain,
    Awaken,
}
