namespace Machikoro
{
    /// <summary>
    /// Condition a card effect checks before it runs.
    /// </summary>
    public enum CardEffectCondition
    {
        None,
        /// <summary>
        /// Geq means at least and Leq means at most the given number of landmarks.
        /// </summary>
        GeqActivatedLandmarkNum,
        LeqActivatedLandmarkNum,
        MyCardPlaced,
        AnyonesCardPlaced,
        MyCategoryCardPlaced,
        AnyonesCategoryCardPlaced,
        MyCardNotPlaced,
        AnyonesCardNotPlaced,
        SameCardPlaced,
        SameCardNotPlaced,
        MyHandCardExist,
        TargetHandCardExist
    }
}
