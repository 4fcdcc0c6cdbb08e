namespace Machikoro
{
    /// <summary>
    /// Value an income effect is computed from, taken from the target player.
    /// </summary>
    public enum CardEffectIncomeBase
    {
        None,
        TargetTurnIncome,
        TargetCoin,
        TargetCardPrice
    }
}
