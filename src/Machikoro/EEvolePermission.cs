/*
 * Evolve check outcomes: Invalid is 0, OK is 1, and five other outcomes run from 2 to 6.
 */
namespace Machikoro
{
    public enum EEvolePermission
    {
        Invalid,
        OK,
        ProtectedFavorite,
        ProtectedHelper,
        NoMat,
        NotMaxLevel,
        NoGold
    }
}
