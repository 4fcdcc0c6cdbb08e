/*
 * Card book states, from None at 0 through Discovered, Won and Unmanaged.
 */
namespace Machikoro
{
    public enum CardBookStatus
    {
        None,
        Discovered,
        Won,
        Unmanaged
    }
}
