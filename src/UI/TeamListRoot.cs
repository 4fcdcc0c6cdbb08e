/*
 * Panel holding the team list, its sort label and an In/Out animator. UpdateDisp records the list
 * state and shows the sort label with the sort name only in the List state while no request is
 * pending. ResetList passes that stored state to every row, so UpdateDisp should run first when
 * the state changes. Scrolling and button interaction can be switched off through the list and the
 * ManagedUI.
 */
using System.Collections.Generic;
using Machikoro;
using UiScene;
using UnityEngine;
using UnityEngine.UI;

namespace UI {
public class TeamListRoot : EngineBehaviour {
    [SerializeField]
    private TeamList teamList;
    [SerializeField]
    private GameObject sortObject;
    [SerializeField]
    private Text sortText;
    [SerializeField]
    private Animator animator;
    [SerializeField]
    private ManagedUI managedUI;

     private TeamListView.ListState listState;

    private static readonly int AnimationNameHash_In = Animator.StringToHash("Base Layer.In");
    private static readonly int AnimationNameHash_Out = Animator.StringToHash("Base Layer.Out");

    public bool IsDisp() {
        return gameObject.activeSelf;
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

    public void ResetList(List<TeamListItemViewModel> dataList) {
        teamList.Reset(dataList,listState);
    }

    public void UpdateDisp(TeamListView.ListState listState, ESortSet sortSet, bool requesting) {
        this.listState = listState;
        // In any other state, or while requesting, the sort label is hidden; for example, List
        // with requesting set to true hides it.
        if (listState == TeamListView.ListState.List && !requesting) {
            sortObject.SetActive(true);
            sortText.text = CardStatsSorter.GetSortName(sortSet);
        }
        else {
            sortObject.SetActive(false);
        }
    }

    public void SetListScrollable(bool flg) {
        teamList.AllowInput = flg;
    }

    public void SetAllButtonInterracterble(bool flg) {
        managedUI.SetButtonsEnable(flg);
    }
}
}
