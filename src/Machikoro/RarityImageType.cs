namespace Machikoro
{
    /// <summary>
    /// Index of a rarity image in the rarity sprite sets; the values are those of CardRarity and
    /// RankingLeagueType, which are cast to it.
    /// </summary>
    public enum RarityImageType
    {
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
