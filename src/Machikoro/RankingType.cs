/*
 * Ranking kinds: None at 0, Individual at 1 and Team at 2.
 */
namespace Machikoro
{
    public enum RankingType
    {
        None,
        Individual,
        Team
    }
}
