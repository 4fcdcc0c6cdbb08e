using UnityEngine;

/// <summary>
/// Holds a method for animation events to call.
/// </summary>
public class BattleMagicCardAnimationManager : EngineBehaviour
{
    //カードのフェードアウト音
    public void PlaySoundFadeOut()
    {
        AudioManager.PlaySystemSound(SystemSound.Battle_CardAnim_SE_4, 1f);
    }
}
