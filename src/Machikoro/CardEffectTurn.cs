namespace Machikoro
{
    /// <summary>
    /// Turn in which a card activates; Landmark, Support and Magic mark cards outside dice
    /// activation.
    /// </summary>
    public enum CardEffectTurn
    {
        None,
        MyTurn,
        OthersTurn,
        AnyonesTurn,
        Landmark,
        Support,
        Magic,
        // The names the effect tables in CardEnumTypeExtension give the same values.
        ActivationOfOwner = 0,
        ActivationOfOther = 1,
        ActivationOfAll = 2,
        ActivationWhenSuspend = 3,
        ActivationWhenDiceChange = 4,
        ActivationWhenLouunch = 5,
        ActivationWhenLandmarkCompleted = 6,
    }
}
