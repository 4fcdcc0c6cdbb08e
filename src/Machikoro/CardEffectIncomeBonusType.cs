namespace Machikoro
{
    /// <summary>
    /// Source of the multiplier added to income; Argument uses the effect's own value.
    /// </summary>
    public enum CardEffectIncomeBonusType
    {
        None,
        Argument,
        EffectCount,
        MySpecifiedCardNum,
        MySpecifiedCategoryNum,
        TargetSpecifiedCardNum,
        TargetSpecifiedCategoryNum,
        AllSpecifiedCardNum,
        AllSpecifiedCategoryNum,
        GeqActivatedLandmarkNum,
        LeqActivatedLandmarkNum,
        MyCardPlaced,
        AnyonesCardPlaced,
        MyCardNotPlaced,
        AnyonesCardNotPlaced,
        SameCardPlaced,
        SameCardNotPlaced,
        MyHandCardNum,
        TargetHandCardNum,
        /// <summary>
        /// MapTime links the bonus to the time of day on the map.
        /// </summary>
        MapTime
    }
}
