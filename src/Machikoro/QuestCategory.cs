/*
 * Quest categories, from None at 0 through Raid at 5.
 */
namespace Machikoro
{
    public enum QuestCategory
    {
        None,
        Ranking,
        Quest,
        Event,
        Friend,
        Raid
    }
}
