namespace Machikoro
{
    /// <summary>
    /// GetCoin takes coins from the bank and TakeCoin takes them from another player.
    /// </summary>
    public enum CardIncomeEffect
    {
        None,
        GetCoin,
        TakeCoin
    }
}
