/*
 * Team main menu with an invited-teams button, a count badge and an In/Out animator. UpdateDisp
 * enables the button and shows the badge only when at least one invitation exists. Show and hide
 * only toggle the object, and the animation queries let a caller wait on transitions.
 */
using UiScene;
using UnityEngine;
using UnityEngine.UI;

namespace UI {
public class TeamMainMenuRoot : EngineBehaviour {
    [SerializeField]
    private ButtonBase invitedTeamButton;
    [SerializeField]
    private GameObject invitedTeamBadge;
    [SerializeField]
    private Text invitedTeamBadgeText;
    [SerializeField]
    private Animator animator;

    private static readonly int AnimationNameHash_In = Animator.StringToHash("Base Layer.In");
    private static readonly int AnimationNameHash_Out = Animator.StringToHash("Base Layer.Out");

    public void UpdateDisp(int invitedTeamCount) {
        // With a count of zero or below, the button is disabled and the badge hidden, and the
        // badge text is left as it was.
        if (invitedTeamCount > 0) {
            invitedTeamButton.interactable = true;
            invitedTeamBadge.SetActive(true);
            invitedTeamBadgeText.text = invitedTeamCount.ToString();
        }
        else {
            invitedTeamButton.interactable = false;
            invitedTeamBadge.SetActive(false);
        }
    }

    public void ShowMenu() {
        gameObject.SetActive(true);
    }

    public void HideMenu() {
        gameObject.SetActive(false);
    }

    public void StartAnimation() {
        if (animator != null) {
            animator.Play(AnimationNameHash_In);
        }
    }

    public void CloseAnimation() {
        if (animator != null) {
            animator.Play(AnimationNameHash_Out);
        }
    }

    public bool IsPlayingAnimation() {
        if (animator != null) {
            return animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f;
        }
        return false;
    }

    public bool IsPlayingStartAnimation() {
        if (animator != null) {
            // Compares the current state's full path hash with Base Layer.In, so this stays true
            // while In is the current state even after it has finished, unlike IsPlayingAnimation.
            return animator.GetCurrentAnimatorStateInfo(0).fullPathHash == AnimationNameHash_In;
        }
        return false;
    }
}
}
