/*
 * Quest groups; None and Test share 0, and the groups step by thousands up to MaxGroup at 20000.
 */
namespace Machikoro
{
    public enum QuestGroup
    {
        None,
        Test = 0,
        Tutorial = 1,
        Quest = 1000,
        DowQuest = 3000,
        EventQuest = 4000,
        Friend = 5000,
        EventFriend = 6000,
        Ranking = 7000,
        EventRanking = 8000,
        Ghost = 9000,
        RaidQuest = 10000,
        MaxGroup = 20000
    }
}
