namespace Machikoro
{
    /// <summary>
    /// Challenge conditions for a battle, numbered implicitly from None at 0 to UseDice at 37;
    /// since the numbers follow list order, inserting a member in the middle would shift every
    /// later value.
    /// </summary>
    public enum ChallengeType
    {
        None,
        TotalIncome,
        RemainingCoin,
        ActivateLandmark,
        OverActivateLandmarkCount,
        NotActivateLandmark,
        NotActivateLandmarkByRival,
        AchieveCombo,
        NotAchieveCombo,
        ClearInGivenTurns,
        AllBanklupted,
        NoOneBanklpted,
        GivenCardInDeck,
        GivenTypeInDeck,
        NotGivenTypeInDeck,
        AllGivenTypeInDeck,
        OverGivenCategoryCountInDeck,
        OverFacilityCardRarityInDeck,
        UnderFacilityCardRarityInDeck,
        NotUseCharacterCard,
        UseCharacterCard,
        UseGivenCharacterCard,
        NotOverwriteFacility,
        OverwriteFacility,
        UnderCardCountInDeck,
        OverCardCountInDeck,
        OverBuiltCount,
        UnderBuiltCount,
        NotBuiltFacilityOnDiceValue,
        TotalIncomeOfOneThrow,
        OverOwnCoin,
        EmptyOwnCoin,
        OverDiceValueCount,
        UseHelper,
        NotUseHelper,
        GivenZeroDigitOfOwnCoin,
        UseBattleItem,
        /// <summary>
        /// UseDice is 37, and a member added after it leaves all earlier values unchanged.
        /// </summary>
        UseDice
    }
}
