/*
 * Special card effects numbered 0 to 9; the second names cover only 2 to 9, so
 * SuspendCardsOnTargetDiceValue at 1 has no second name.
 */
namespace Machikoro
{
    public enum CardSpecialEffect
    {
        None,
        SuspendCardsOnTargetDiceValue,
        SuspendOthersCardsOnTargetDiceValue,
        RevertTargetCard,
        RevertTargetLandmark,
        TakeAnotherTurn,
        IncActivatableCardNum,
        SwapCard,
        GiveFacility,
        GetCoinOnActivate,
        // The names the effect tables in CardEnumTypeExtension give the same values.
        GetCoin = 2,
        LoseCoin = 3,
        FreeInstallation = 4,
        AnyonesSuspension = 5,
        ReRollDice = 6,
        AnyonesDiceRoll = 7,
        SwapCoin = 8,
        ItemReward = 9,
    }
}
