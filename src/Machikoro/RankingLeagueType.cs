namespace Machikoro
{
    /// <summary>
    /// Ranking league, read from the server's league name. None is 0 and the leagues run on from D
    /// to SSS with the same values as CardRarity, so a league can stand for a rarity image;
    /// Unknown lies outside that range and has no image.
    /// </summary>
    public enum RankingLeagueType
    {
        Unknown = -1,
        None = 0,
        D,
        C,
        B,
        A,
        S,
        SS,
        SSS,
    }
}
