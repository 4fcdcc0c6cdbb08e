/*
 * League moves: None at 0, Promotion at 1 and Demotion at 2.
 */
namespace Machikoro
{
    public enum RankingLeagueMotionType
    {
        None,
        Promotion,
        Demotion
    }
}
