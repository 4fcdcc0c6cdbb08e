/*
 * Rank positions, from First at 0 through Fourth at 3, each one below its place number.
 */
namespace Machikoro
{
    public enum RankOrder
    {
        First,
        Second,
        Third,
        Fourth
    }
}
