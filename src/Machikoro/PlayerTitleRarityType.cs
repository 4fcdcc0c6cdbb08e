/*
 * Player title rarities, with None at 0 and then Bronze up to Miracle at 4.
 */
namespace Machikoro
{
    public enum PlayerTitleRarityType
    {
        None,
        Bronze,
        Silver,
        Gold,
        Miracle
    }
}
