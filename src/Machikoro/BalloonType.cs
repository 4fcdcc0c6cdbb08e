/*
 * Balloon kinds, with None at 0 and seven kinds numbered 1 to 7.
 */
namespace Machikoro
{
    public enum BalloonType
    {
        None,
        Angle,
        Exclamation,
        Inspiration,
        Note,
        Question,
        Sweat,
        Vortex
    }
}
