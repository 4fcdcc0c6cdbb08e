/*
 * Supplies animation event handlers that play one of two voices at random or a system coin sound.
 */
using UnityEngine;

/// <summary>
/// タイトルロゴのアニメーションイベントを制御します
/// </summary>
public class TitleLogoAnimatorControl : EngineBehaviour {

    void PlaySound() {
        AudioManager.PlayRandomlyVoice(new string[] { 
            "Oneshotvoice_Neko_01",
            "Oneshotvoice_Macniko_12"});
    }

    void PlayCoinSound() {
        AudioManager.PlaySystemSound(146);
    }
}
