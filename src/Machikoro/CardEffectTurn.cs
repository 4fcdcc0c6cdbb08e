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
        Magic
    }
}
