namespace Machikoro
{
    /// <summary>
    /// Cells a magic effect reaches around its target.
    /// </summary>
    public enum CardMagicEffectArea
    {
        None,
        UpAndDown,
        LeftAndRight,
        SameRow,
        // The names the effect tables in CardEnumTypeExtension give the same values.
        Own = 1,
        All = 2,
        Other = 3,
    }
}
