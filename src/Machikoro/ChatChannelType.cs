/*
 * Chat channels; Global is 0, and Unknown comes last at 4.
 */
namespace Machikoro
{
    public enum ChatChannelType
    {
        Global,
        Team,
        OneToOne,
        Promotion,
        Unknown
    }
}
