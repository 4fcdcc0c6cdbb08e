namespace Machikoro
{
    /// <summary>
    /// Effect of a magic card.
    /// </summary>
    public enum CardMagicEffect
    {
        None,
        AnotherDraw,
        DestroyCard,
        TakeCard,
        TakeCoin,
        GetCoin,
        GetCoinEverySuspendedCard,
        GetCoinEveryMySuspendedCard,
        RevertCard,
        RevertAllLowPriceCards,
        ResumeCard,
        SuspendCard,
        TypeSuspendCard,
        OverwriteMiracleProbability,
        EnableDiceReroll,
        /// <summary>
        /// Each Bonus entry has a matching Onus entry that lowers the same value.
        /// </summary>
        CardIncomeRateBonus,
        CardIncomeRateOnus,
        CategoryIncomeRateBonus,
        CategoryIncomeRateOnus,
        TypeIncomeRateBonus,
        TypeIncomeRateOnus,
        /// <summary>
        /// The dice entries fix the value's parity or move the value up or down.
        /// </summary>
        ForceDiceValueOdd,
        ForceDiceValueEven,
        /// <summary>
        /// Incleasedecl names spelled as they stand; their string form must stay as written.
        /// </summary>
        IncleaseDiceValue,
        DecleaseDiceValue,
        ReturnHandCardAndDraw,
        ReturnFacilityCardInCemetery,
        ReturnCardInCemetery,
        ControlDiceNum,
        CardPriceBonus,
        CardPriceOnus,
        TurnIncomeBonus,
        TurnIncomeOnus,
        SealMagicCard,
        BlockSelectingMagicTarget,
        BlockOverwriteCard,
        /// <summary>
        /// Cancels magic effects already in play.
        /// </summary>
        ResetMagicEffect
    }
}
