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
        SameRow
    }
}
