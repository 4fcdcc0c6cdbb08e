/*
 * Gacha kinds, with None at 0 and Tutorial at 1, through Parking3 at 7.
 */
namespace Machikoro
{
    public enum GachaType
    {
        None,
        Tutorial,
        Gold,
        Diamond,
        Event,
        Parking1,
        Parking2,
        Parking3
    }
}
