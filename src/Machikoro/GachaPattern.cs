/*
 * Gacha draw patterns, from None at 0 through SingleToMax at 4.
 */
namespace Machikoro
{
    public enum GachaPattern
    {
        None,
        SingleOnly,
        MaxOnly,
        SingleOrMax,
        SingleToMax
    }
}
