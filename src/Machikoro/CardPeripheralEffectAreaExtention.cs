/*
 * Reports whether a peripheral effect area includes the card itself: MySelf and the three
 * AndMySelf areas answer true, and every other area answers false.
 */
using UnityEngine;


namespace Machikoro
{
    /// <summary>
    /// CardPeripheralEffectAreaクラス型の拡張クラス
    /// </summary>
    public static class CardPeripheralEffectAreaExtention
    {
        // 自分自身を対象とする効果かどうか
        public static bool IsTargetingMySelf(this CardPeripheralEffectArea area)
        {
            switch (area)
            {
                case CardPeripheralEffectArea.MySelf:
                case CardPeripheralEffectArea.SurroundingsAndMySelf:
                case CardPeripheralEffectArea.AdjacentAndMySelf:
                case CardPeripheralEffectArea.SameRowAndMySelf:
                    return true;
                default:
                    return false;
            }
        }
    }
}
