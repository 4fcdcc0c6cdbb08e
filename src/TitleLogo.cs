/*
 * Wraps the title logo object: it plays sounds from animation events, shows or hides itself, and
 * reports whether the logo's intro animation is done.
 */
using UnityEngine;

public class TitleLogo : EngineBehaviour {

    public Animator Animator;

    private static readonly int AnimationNameHash_In = Animator.StringToHash("Base Layer.TitleLogoIn");

    // アニメーションイベント！
    void PlayStartSound() {
        AudioManager.PlayBgm(1, 1.5f);
    }

    // アニメーションイベント！
    void PlaySound() {
        AudioManager.PlayRandomlyVoice(new string[] {
            "Oneshotvoice_Neko_01",
            "Oneshotvoice_Macniko_12" });
    }

    /// <summary>
    /// タイトルロゴの演出が完了しているか
    /// </summary>
    /// <returns></returns>
    public bool IsCompletePlayAnimation() {
        if (!gameObject.activeSelf) {
            return true;
        }
        if (Animator == null) {
            return true;
        }

        var st = Animator.GetCurrentAnimatorStateInfo(0);
        // Completion means layer 0 is in any state other than TitleLogoIn, and an inactive object
        // or a missing Animator also counts as complete.
        return st.fullPathHash != AnimationNameHash_In;
    }

    public void ShowMenu() {
        gameObject.SetActive(true);
    }

    public void HideMenu() {
        gameObject.SetActive(false);
    }
}
