/*
 * Friend link states, written in lowercase, from nothing at 0 to rejected at 4.
 */
namespace Machikoro
{
    public enum FriendState
    {
        nothing,
        friends,
        requesting,
        requested,
        rejected
    }
}
