namespace Machikoro
{
    /// <summary>
    /// Bonus given by a support card; the colour entries follow CardKind order.
    /// </summary>
    public enum CardSupportEffect
    {
        None,
        InitialCoinBonus,
        TurnIncomeBonus,
        BlueIncomeBonus,
        GreenIncomeBonus,
        RedIncomeBonus,
        PurpleIncomeBonus
    }
}
