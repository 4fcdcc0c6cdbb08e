/*
 * Shows the team home header. Awake creates and centres an emblem instance under EmblemRoot when
 * both the prefab and the root are assigned. Setup writes the team's name, capped available points
 * and emblem ids to the view. Showing and hiding only toggle the object, while StartAnimation and
 * CloseAnimation play In and Out separately, and IsPlayingAnimation lets a caller wait for them.
 */
using Machikoro;
using UnityEngine;
using UnityEngine.UI;

namespace UI {
public class TeamHomeRoot : EngineBehaviour {
    public Animator Animation;
    public Text NameText;
    public Text PointText;
    public GameObject EmblemRoot;
    public GameObject EmblemPrefab;
    public GameObject SettingInfoIcon;

    private static readonly int AnimationNameHash_In = Animator.StringToHash("Base Layer.In");
    private static readonly int AnimationNameHash_Out = Animator.StringToHash("Base Layer.Out");

    private TeamEmblem emblem;

    private void Awake() {
        if (EmblemPrefab != null && EmblemRoot != null) {
            GameObject emblemObject = InstantiatePrefab(EmblemPrefab, EmblemRoot);
            emblemObject.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            emblem = emblemObject.GetComponent<TeamEmblem>();
        }
    }

    public void Setup(TeamViewModel team) {
        NameText.text = team.Name;
        // オーバーフローでバグるので、上限を超えていたら上限値を表示する
        var availableAssignPoint = team.AvailableTeamPoint < 2000000000 ? (int)team.AvailableTeamPoint : 2000000000;
        PointText.text = string.Empty + availableAssignPoint;
        if (SettingInfoIcon != null) {
            SettingInfoIcon.SetActive(false);
        }

        if (emblem != null) {
            emblem.UpdateData(team.Emblem.IconId, team.Emblem.BgId, team.Emblem.FrameId);
        }
    }

    public void ShowMenu() {
        gameObject.SetActive(true);
    }

    public void HideMenu() {
        gameObject.SetActive(false);
    }

    public void StartAnimation() {
        if (Animation != null) {
            Animation.Play(AnimationNameHash_In);
        }
    }

    public void CloseAnimation() {
        if (Animation != null) {
            Animation.Play(AnimationNameHash_Out);
        }
    }
    
    public bool IsPlayingAnimation() {
        // An inactive header reports that it is not playing, so callers waiting on the animation
        // are not held up by a hidden object.
        if (gameObject.activeSelf == false) {
            return false;
        }

        if (Animation != null) {
            return Animation.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f;
        }
        return false;
    }
}
}
