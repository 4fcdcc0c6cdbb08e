using UnityEngine;

/// <summary>
/// Holds a method for animation events to call.
/// </summary>
public class BattleMagicCardAnimationManager : EngineBehaviour
{
    //カードのフェードアウト音
    public void PlaySoundFadeOut()
    {
        AudioManager.PlaySystemSound((int)Sound.SeId.SE_91, 1f);
    }
}
