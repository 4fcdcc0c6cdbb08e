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
        BlockSelectingMagicTarget
    }
}
