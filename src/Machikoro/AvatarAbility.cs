/*
 * Avatar abilities, with None as 0 and three kinds after it.
 */
namespace Machikoro
{
    public enum AvatarAbility
    {
        None,
        ExpUp,
        IncomeUp,
        CardDropUp
    }
}
