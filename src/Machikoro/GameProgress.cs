/*
 * Tutorial and early-game progress markers, each with an explicit value that rises in list order
 * from None at 0 to TutorialCompleted at 3010.
 */
namespace Machikoro
{
    public enum GameProgress
    {
        None,
        NewCardsDone = 100,
        NewPlayerDone = 200,
        PlayerMakingDone = 500,
        Match1PostTown = 600,
        Match1PostDeck = 605,
        Match2PostTown = 650,
        Match2PostDeck = 655,
        Match3PostTown = 700,
        Match3PostDeck = 705,
        Match4PostTown = 750,
        Match4PostDeck = 755,
        Gacha1Done = 1000,
        Gacha1PostTown = 1005,
        Gacha1PostDeck = 1010,
        Match5PostTown = 1200,
        Match5PostDeck = 1205,
        Match6PostTown = 1400,
        Match6PostDeck = 1405,
        Combiner1Done = 2000,
        PostCombiner1Done = 2010,
        CharaCardPresent1Done = 2020,
        PostCharaCardPresent1Done = 2030,
        /// <summary>
        /// Because the values rise, progress steps can be compared by number: Match7PostTown, at
        /// 2033, lies between PostCharaCardPresent1Done at 2030 and Match7PostDeck at 2035.
        /// </summary>
        Match7PostTown = 2033,
        Match7PostDeck = 2035,
        DiamondPresent1Done = 2040,
        CardPresent1Done = 2050,
        HomeMenu1Unlocked = 2060,
        CharaGacha1Done = 3000,
        TutorialCompleted = 3010
    }
}
