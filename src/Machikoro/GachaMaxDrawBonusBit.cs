/*
 * Bonus bits with one power of two per grade, so B | A gives 12.
 */
namespace Machikoro
{
    public enum GachaMaxDrawBonusBit
    {
        None = 0,
        D = 1,
        C = 2,
        B = 4,
        A = 8,
        S = 16,
        SS = 32,
        SSS = 64
    }
}
