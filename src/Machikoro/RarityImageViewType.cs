/*
 * Rarity image placement: Center is 0 and so the default, followed by Left and Right.
 */
namespace Machikoro
{
    public enum RarityImageViewType
    {
        Center,
        Left,
        Right
    }
}
