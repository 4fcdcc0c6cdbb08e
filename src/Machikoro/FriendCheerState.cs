/*
 * Cheer results, written in lowercase: success is 0 and limit_over is 1.
 */
namespace Machikoro
{
    public enum FriendCheerState
    {
        success,
        limit_over
    }
}
