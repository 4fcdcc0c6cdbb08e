namespace Machikoro
{
    /// <summary>
    /// State left on a card or player after the effect resolves.
    /// </summary>
    public enum CardPostEffect
    {
        None,
        Suspended,
        RestTurn,
        BlockActivatingCard,
        BlockActivatingLandmark,
        // The names the effect tables in CardEnumTypeExtension give the same values.
        Card = 1,
        IncomeBase = 2,
        IncomeBase2 = 3,
        IncomeBonus = 4,
    }
}
