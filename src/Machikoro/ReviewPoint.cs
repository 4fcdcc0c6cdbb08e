/*
 * Progress points listed in order, from BeforeChapter1 at 0 to RankC at 6.
 */
namespace Machikoro
{
    public enum ReviewPoint
    {
        BeforeChapter1,
        AfterChapter1Gacha,
        AfterChapter2,
        FirstRankingBattleWin,
        Lv10,
        Lv20,
        RankC
    }
}
