/*
 * Income kinds for a card effect; Normal is 0 and so the default.
 */
namespace Machikoro
{
    public enum CardEffectIncomeType
    {
        Normal,
        Special,
        Undetermined
    }
}
