/*
 * Flag kinds: None at 0, PlayerTitle at 1 and TownBg at 2.
 */
namespace Machikoro
{
    public enum FlagType
    {
        None,
        PlayerTitle,
        TownBg
    }
}
