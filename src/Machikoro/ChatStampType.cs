/*
 * Chat stamp kinds, with None at 0 and then Normal, Battle and Event.
 */
namespace Machikoro
{
    public enum ChatStampType
    {
        None,
        Normal,
        Battle,
        Event
    }
}
