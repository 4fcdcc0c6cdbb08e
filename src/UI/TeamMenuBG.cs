/*
 * Team menu background whose isOpened flag stops In and Out from being replayed. StartAnimation
 * plays In only when the background is closed, and CloseAnimation plays Out only when it is open.
 * HideMenu clears the flag as it deactivates the object.
 */
using UnityEngine;

namespace UI {
public class TeamMenuBG : EngineBehaviour {
    [SerializeField]
    private Animator animator;
    private bool isOpened;

    private static readonly int AnimationNameHash_In = Animator.StringToHash("Base Layer.In");
    private static readonly int AnimationNameHash_Out = Animator.StringToHash("Base Layer.Out");
    private static readonly int AnimationNameHash_Normal = Animator.StringToHash("Base Layer.Normal");

    public void ShowMenu() {
        gameObject.SetActive(true);
    }

    public void HideMenu() {
        isOpened = false;
        gameObject.SetActive(false);
    }

    public void StartAnimation() {
        if (isOpened) {
            return;
        }
        if (animator != null) {
            animator.Play(AnimationNameHash_In);
            // The flag changes only when an animator exists, so without one the background stays
            // marked as closed.
            isOpened = true;
        }
    }

    public void CloseAnimation() {
        if (!isOpened) {
            return;
        }
        if (animator != null) {
            animator.Play(AnimationNameHash_Out);
            isOpened = false;
        }
    }

    public void OpenedAnimation() {
        if (animator != null) {
            animator.Play(AnimationNameHash_Normal);
        }
    }

    public void OnHideComplete() {
        HideMenu();
    }
}
}
