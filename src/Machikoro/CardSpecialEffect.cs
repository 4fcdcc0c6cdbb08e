namespace Machikoro
{
    /// <summary>
    /// Effects outside plain income.
    /// </summary>
    public enum CardSpecialEffect
    {
        None,
        /// <summary>
        /// The Others entry leaves the card owner's own cards untouched.
        /// </summary>
        SuspendCardsOnTargetDiceValue,
        SuspendOthersCardsOnTargetDiceValue,
        RevertTargetCard,
        RevertTargetLandmark,
        TakeAnotherTurn,
        IncActivatableCardNum,
        SwapCard,
        GiveFacility,
        GetCoinOnActivate
    }
}
