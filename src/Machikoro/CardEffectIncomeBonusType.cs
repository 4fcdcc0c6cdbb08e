/*
 * Income bonus kinds for card effects, numbered 0 to 19; each value from 1 to 19 has a second
 * name, so Enum.ToString on such a value may return either name.
 */
namespace Machikoro
{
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
        MapTime,
        // The names the effect tables in CardEnumTypeExtension give the same values.
        PlusValue = 1,
        Landmark = 2,
        Card = 3,
        Type = 4,
        SelfperipheralCard = 5,
        SelfperipheralType = 6,
        PeripheralCard = 7,
        PeripheralType = 8,
        CoinOfOther = 9,
        NumberOfCopy = 10,
        DoubleCard = 11,
        DoubleType = 12,
        EachOfOtherCard = 13,
        EachOfSelfperipheralCard = 14,
        IntegerMultipleItem = 15,
        CoinOfAll = 16,
        CopyTargetLandmark = 17,
        NumberOfSuspension = 18,
        /// <summary>
        /// LandmarkCompletionBonus is 19, the same as MapTime, so both sets of names end on the
        /// same value.
        /// </summary>
        LandmarkCompletionBonus = 19,
    }
}
