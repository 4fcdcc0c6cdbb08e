/*
 * Reasons a card cannot be used, from None at 0 to MapSizeOff at 7.
 */
namespace Machikoro
{
    public enum ECardUnusuableType
    {
        None,
        Standard,
        MaxCards,
        BlockedByLandMark,
        SuspendDisabled,
        MiracleDisabled,
        MagicCardDisabled,
        MapSizeOff
    }
}
