namespace Machikoro
{
    /// <summary>
    /// Area a peripheral effect covers; each AndMySelf entry adds the card's own cell.
    /// </summary>
    public enum CardPeripheralEffectArea
    {
        None,
        MySelf,
        Surroundings,
        SurroundingsAndMySelf,
        Adjacent,
        AdjacentAndMySelf,
        SameRow,
        SameRowAndMySelf,
        // The names the effect tables in CardEnumTypeExtension give the same values.
        All = 7,
    }
}
