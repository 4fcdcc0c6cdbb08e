/*
 * Displays one team in the team list. Awake builds the emblem from emblemPrefab under emblemRoot.
 * SetDispData copies the view model's name, league, level, member count, style, join icons and
 * emblem ids into the row, and keeps the model for GetDispData.
 */
using Machikoro;
using UnityEngine;
using UnityEngine.UI;

namespace UI {
public class TeamListItem : EngineBehaviour {

    [SerializeField] private Text name;
    [SerializeField] private Text rank;
    [SerializeField] private Text level;
    [SerializeField] private Text member;
    [SerializeField] private Text style;
    [SerializeField] private TeamProfileJoinIcons icons;
    [SerializeField] private GameObject emblemRoot;
    [SerializeField] private GameObject emblemPrefab;

    private TeamEmblem emblem;
    private TeamListItemViewModel dispData;

    /// <summary>
    /// This relies on Awake having created emblem. The member text reads as count over maximum, so
    /// 12 of 30 shows 12/30.
    /// </summary>
    public void SetDispData(TeamListItemViewModel data, UiScene.TeamListView.ListState listState) {
        dispData = data;
        name.text = data.Name;
        rank.text = data.Ranking.League.ToString();
        level.text = data.Level.ToString();
        member.text = data.MemberCount.ToString() + "/" + data.MemberMax.ToString();
        style.text = data.TeamStyle.GetText();
        icons.SetIcon(data);
        emblem.UpdateData(data.Emblem.IconId, data.Emblem.BgId, data.Emblem.FrameId);
    }

    public TeamListItemViewModel GetDispData() {
        return dispData;
    }

    private void Awake() {
        GameObject emblemObject = InstantiatePrefab(emblemPrefab, emblemRoot);
        emblemObject.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        emblem = emblemObject.GetComponent<TeamEmblem>();
    }
}
}
