/*
 * Misc item kinds, from None at 0 through RaidTicket at 8, including dice and restores.
 */
namespace Machikoro
{
    public enum MiscItemType
    {
        None,
        Dice,
        GachaCoupon,
        HeartRestore,
        HeartFullRestore,
        StaminaRestore,
        StaminaFullRestore,
        Town,
        RaidTicket
    }
}
