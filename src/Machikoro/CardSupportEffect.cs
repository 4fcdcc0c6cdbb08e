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
        PurpleIncomeBonus,
        // The names the effect tables in CardEnumTypeExtension give the same values.
        EnhancementOfFactoryProductionLine = 1,
        TourismDevelopment = 2,
        ElectricityBillTax = 3,
        PowerBillsTax = 4,
        FacilitySoliciting = 5,
        TokyoEducationDevelopmentRollout = 6,
    }
}
