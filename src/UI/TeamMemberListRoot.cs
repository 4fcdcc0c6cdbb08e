/*
 * Member panel with three tabs, a sort label, a member list and an In/Out animator. UpdateDisp
 * stores the tab and sort set, always shows the sort label with the sort name, and marks the
 * matching tab button as selected. ResetList then passes the stored tab and sort set to every row,
 * so UpdateDisp should run before ResetList whenever either changes. Show, hide and the animation
 * queries work as on the other team panels.
 */
using System.Collections.Generic;
using Machikoro;
using UiScene;
using UnityEngine;
using UnityEngine.UI;

namespace UI {

public class TeamMemberListRoot : EngineBehaviour {

    public enum ETeamTabType {
        Member,
        Requested,
        Invited,
    }

    [SerializeField]
    private TeamMemberList teamList;
    [SerializeField]
    private GameObject sortObject;
    [SerializeField]
    private Text sortText;
    [SerializeField]
    private Animator animator;
    [SerializeField]
    private ManagedUI managedUI;
    public SelectButtonGroup BtnGroup;
    public ButtonBase MemberButton;
    public ButtonBase RequestedButton;
    public ButtonBase InvitedButton;
    /// <summary>
    /// Set only by UpdateDisp, so callers can read which tab was last chosen.
    /// </summary>
    public ETeamTabType TabType { get; private set; }

    private ESortSet sortSet;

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

    public void ResetList(List<PlayerListItemViewModel> dataList) {
        // Passes the tab and sort set saved by the last UpdateDisp call. Before any call they hold
        // their default values, which for the tab is Member.
        teamList.Reset(dataList,TabType,sortSet);
    }

    public void UpdateDisp(ETeamTabType tabType, ESortSet sortSet) {
        TabType = tabType;
        this.sortSet = sortSet;
        sortObject.SetActive(true);
        sortText.text = CardStatsSorter.GetSortName(sortSet);
        // Only the chosen tab's button is set selected here; the other tab buttons are not
        // touched.
        switch (TabType) {
            case ETeamTabType.Member:
                MemberButton.SetSelected(true);
                break;
            case ETeamTabType.Requested:
                RequestedButton.SetSelected(true);
                break;
            case ETeamTabType.Invited:
                InvitedButton.SetSelected(true);
                break;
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
