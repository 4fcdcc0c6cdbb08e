/*
 * Battle item effects: four card-color income bonuses, a rental card and a miracle rate increase.
 */
namespace Machikoro
{
    public enum BattleItemEffectType
    {
        None,
        BlueIncomeBonus,
        GreenIncomeBonus,
        RedIncomeBonus,
        PurpleIncomeBonus,
        RentalCard,
        MiracleRateUp
    }
}
