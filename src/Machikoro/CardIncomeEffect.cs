namespace Machikoro
{
    /// <summary>
    /// GetCoin takes coins from the bank and TakeCoin takes them from another player.
    /// </summary>
    public enum CardIncomeEffect
    {
        None,
        GetCoin,
        TakeCoin,
        // The names the effect tables in CardEnumTypeExtension give the same values.
        Normal = 1,
        Copy = 2,
    }
}
