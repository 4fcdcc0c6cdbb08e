/*
 * Chat errors: None at 0, and SendFailed at 1 as the only failure.
 */
namespace Machikoro
{
    public enum ChatError
    {
        None,
        SendFailed
    }
}
