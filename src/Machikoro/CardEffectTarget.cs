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
        SelectedCardPlayer
    }
}
