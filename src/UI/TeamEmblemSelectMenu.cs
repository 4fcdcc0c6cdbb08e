/*
 * Opens and closes the emblem selection panel using an In/Out animator and a small state machine.
 * ShowMenu activates the object, plays In and moves straight to View. HideMenu either deactivates
 * at once when forced, or plays Out and moves to StartClose. Update then waits one frame and polls
 * the animator each frame, deactivating the object and returning to None once Out has finished.
 * Setup hands the emblem models and a saved scroll rate to the list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UI {

public class TeamEmblemSelectMenu : EngineBehaviour {
    private enum State {
        None,
        View,
        StartClose,
        Closing,
    }

    public static readonly int AnimationHashTag_In = Animator.StringToHash("Base Layer.In");
    public static readonly int AnimationHashTag_Out = Animator.StringToHash("Base Layer.Out");

    public Animator Animator;
    public TeamEmblemList List;

    private State currentState;

    public bool IsOpened() {
        return currentState == State.View;
    }

    public bool IsClosed() {
        return currentState == State.None;
    }

    public float GetListScrollRate() {
        if (List != null) {
            return List.GetScrollRate();
        }
        return 0;
    }

    public void Setup(List<TeamEmblemViewModel> list, float scrollRate = 0) {
        if (List != null) {
            List.Reset(list);
            List.SetScrollRate(scrollRate);
        }
    }

    public void ShowMenu() {
        gameObject.SetActive(true);
        if (Animator != null) {
            Animator.Play(AnimationHashTag_In);
        }

        currentState = State.View;
    }

    public void HideMenu(bool isForce = false) {
        if (isForce) {
            gameObject.SetActive(false);
            currentState = State.None;
            return;
        }

        // Repeated hide calls while already closing or closed are ignored, so Out is not restarted
        // part way.
        if (currentState == State.StartClose || currentState == State.Closing || currentState == State.None) {
            return;
        }

        if (Animator != null) {
            Animator.Play(AnimationHashTag_Out);
        }

        currentState = State.StartClose;
    }

    private void Update() {
        switch (currentState) {
            case State.None:
                break;
            case State.View:
                break;
            // The one-frame step gives the animator an update to switch to the Out state before
            // its normalized time is read, instead of reading the state that was playing before.
            case State.StartClose:
                currentState = State.Closing;
                break;
            case State.Closing:
                if (IsPlayingAnimation()) {
                    break;
                }

                gameObject.SetActive(false);
                currentState = State.None;
                break;
        }
    }

    private bool IsPlayingAnimation() {
        if (Animator != null) {
            return Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f;
        }
        return false;
    }
}

}
