namespace Machikoro
{
    /// <summary>
    /// Filter applied to a target; Reach has no numeric threshold.
    /// </summary>
    public enum CardEffectTargetCondition
    {
        None,
        GeqCoin,
        LeqCoin,
        Reach,
        // The names the effect tables in CardEnumTypeExtension give the same values.
        SumDiceValue = 1,
        Item = 2,
        InPlay = 3,
    }
}
