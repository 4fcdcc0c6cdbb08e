/*
 * A named check that is true only for CardSpecialEffect.GetCoinOnActivate and false for every
 * other special effect.
 */
using UnityEngine;


namespace Machikoro
{
    /// <summary>
    /// CardSpecialEffectクラス型の拡張クラス
    /// </summary>
    public static class CardSpecialEffectExtention
    {
        // 即時にコインを獲得する効果かどうか
        public static bool IsGetCoinOnActivateEffect(this CardSpecialEffect effect)
        {
            return effect == CardSpecialEffect.GetCoinOnActivate;
        }
    }
}
