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
        Reach
    }
}
