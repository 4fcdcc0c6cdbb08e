/*
 * Conditions under which a card effect applies, numbered 0 to 12; each value from 1 to 12 also has
 * a second name, running from DiceValue to IsDouble.
 */
namespace Machikoro
{
    public enum CardEffectCondition
    {
        None,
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
        TargetHandCardExist,
        // The names the effect tables in CardEnumTypeExtension give the same values.
        DiceValue = 1,
        SumDiceValue = 2,
        OwnCountAtLeast = 3,
        OwnCountAtMost = 4,
        OtherCountAtLeast = 5,
        OtherCountAtMost = 6,
        AllCountAtLeast = 7,
        AllCountAtMost = 8,
        EqualsRollCount = 9,
        MiddleOfRollingDice = 10,
        DuringReroll = 11,
        /// <summary>
        /// Because values are shared, a switch can label only one name per value; IsDouble and
        /// TargetHandCardExist are both 12.
        /// </summary>
        IsDouble = 12,
    }
}
