/*
 * Tracks whether the intro animation has finished and gates a button on it. StartAnimation rewinds
 * the child Animator to its idle state, clears the flag and disables the button, and
 * InAnimationComplete sets the flag and enables the button again.
 */
using UnityEngine;

/// <summary>
/// TITLE IN完了メッセージのコンポーネント
/// </summary>
public class PressStart : EngineBehaviour {
    public bool IsAnimationComplete { get; private set; }
    private static readonly int AnimationNameHash_idle = Animator.StringToHash("Base Layer.idle");
    public UI.ButtonBase Button;

    private void Awake() {
    }

    private void Start() {
    }

    // Animation complete.
    public void InAnimationComplete() {
        IsAnimationComplete = true;
        EnableButton();
    }

    public void EnableButton() {
        // A missing Button is tolerated, so only the flag changes.
        if (Button != null) {
            Button.interactable = true;
        }
    }

    public void DisableButton() {
        if (Button != null) {
            Button.interactable = false;
        }
    }

    public void StartAnimation() {
        var animator = gameObject.GetComponentInChildren<Animator>();
        if (animator != null) {
            //アニメーションステートを最初に戻す
            animator.Play(AnimationNameHash_idle);
        }

        IsAnimationComplete = false;

        DisableButton();
    }

    public void ShowMenu() {
        gameObject.SetActive(true);
    }

    public void HideMenu() {
        gameObject.SetActive(false);
    }
}
