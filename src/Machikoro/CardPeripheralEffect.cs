namespace Machikoro
{
    /// <summary>
    /// Effect a placed card has on cards near it.
    /// </summary>
    public enum CardPeripheralEffect
    {
        None,
        IncomeBonusOfCardType,
        IncomeBonusOfCardCategory,
        BlockActivatingCard,
        BlockOverwriteCard,
        BlockSelectingMagicTarget,
        // The names the effect tables in CardEnumTypeExtension give the same values.
        DoubleIncome = 1,
        DoubleAmount = 2,
        FreeInstallation = 3,
        DoubleBonus = 4,
        ReplaceCategory = 5,
    }
}
