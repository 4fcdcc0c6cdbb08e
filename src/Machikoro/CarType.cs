/*
 * Car kinds: None is 0, Normal is 1 and Truck is 2.
 */
namespace Machikoro
{
    public enum CarType
    {
        None,
        Normal,
        Truck
    }
}
