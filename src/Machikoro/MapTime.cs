/*
 * Map times of day: None at 0, then Day, Evening and Night.
 */
namespace Machikoro
{
    public enum MapTime
    {
        None,
        Day,
        Evening,
        Night
    }
}
