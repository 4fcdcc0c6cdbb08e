namespace Machikoro
{
    /// <summary>
    /// Result of the last ranking battle, kept by MachikoroViewModel.SetBattleResult; null when
    /// the last battle was not a ranking battle.
    /// </summary>
    public class RankingResult
    {
    }
}
