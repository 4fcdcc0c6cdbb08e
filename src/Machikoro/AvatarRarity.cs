/*
 * Avatar rarity grades, with None at 0 and then C through S as 1 to 4.
 */
namespace Machikoro
{
    public enum AvatarRarity
    {
        None,
        C,
        B,
        A,
        S
    }
}
