namespace Machikoro
{
    /// <summary>
    /// State left on a card or player after the effect resolves.
    /// </summary>
    public enum CardPostEffect
    {
        None,
        Suspended,
        RestTurn,
        BlockActivatingCard,
        BlockActivatingLandmark
    }
}
