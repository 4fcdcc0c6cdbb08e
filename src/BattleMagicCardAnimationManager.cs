/*
 * Exposes a single method that plays the battle card fade-out sound effect at volume 1.
 */
using UnityEngine;

public class BattleMagicCardAnimationManager : EngineBehaviour
{
    //カードのフェードアウト音
    public void PlaySoundFadeOut()
    {
        AudioManager.PlaySystemSound((int)Sound.BattleSeId.SE_34, 1f);
    }
}
