namespace Machikoro
{
    /// <summary>
    /// Player or players an effect applies to; Selected entries come from the chosen target.
    /// </summary>
    public enum CardEffectTarget
    {
        None,
        CardPlayer,
        TurnPlayer,
        AllButCardPlayer,
        AllButTurnPlayer,
        All,
        SelectedPlayer,
        SelectedCardPlayer,
        // The names the effect tables in CardEnumTypeExtension give the same values.
        Player = 0,
        Card = 1,
        Landmark = 2,
        DiceValue = 3,
        LaunchedFacility = 4,
        Rival = 5,
        CardType = 6,
        CardCategory = 7,
    }
}
