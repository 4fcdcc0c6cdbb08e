namespace Machikoro
{
    /// <summary>
    /// Passive rules a landmark adds once it is activated.
    /// </summary>
    public enum CardLandmarkEffect
    {
        None,
        /// <summary>
        /// Name spelled as it stands; its string form must stay as written.
        /// </summary>
        Bunkrupt,
        TakeAnotherTurnIfMatchingDice,
        RestTurnAfterActivatingLandmark,
        SelectableDiceNum,
        ForceDiceNum,
        IncreaseDiceValue,
        InvalidateDiceValue,
        Rerollable,
        ActivatableCardNum,
        NotActivatingBonus,
        /// <summary>
        /// LimitIncome caps income while the bonus entries raise it.
        /// </summary>
        LimitIncome,
        SystemRateBonus,
        TurnIncomeBonus,
        IncomeBonus,
        IncomeBonusOfCardType,
        IncomeBonusOfCardCategory,
        PriceBonus,
        PriceBonusOfCardType,
        PriceBonusOfCardCategory,
        /// <summary>
        /// The Suspend entries narrow from all cards down to a card type and then a category.
        /// </summary>
        SuspendOnEffected,
        SuspendOnEffectedOfCardType,
        SuspendOnEffectedOfCardCategory,
        DisablePlaceSameCard,
        DisableSuspend,
        DisableMiracle,
        EnableUsingMultiMagicCard,
        DisableFacilityOverwrite
    }
}
