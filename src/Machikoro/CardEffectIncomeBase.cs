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
        TargetCardPrice,
        // The names the effect tables in CardEnumTypeExtension give the same values.
        DiceValue = 1,
        ConstValue = 2,
        ConstValueWhenDiceIsZero = 3,
    }
}
