/*
 * Ranking play states: NotPlayed is 0 and so the default, and Played is 1.
 */
namespace Machikoro
{
    public enum RankingState
    {
        NotPlayed,
        Played
    }
}
