/*
 * Shows a scrolling member list on BasicList, with one TeamMemberListItemRoot per pooled row.
 * Reset copies the player models and stores the tab and sort set that every row needs. It then
 * resizes the list, refills it from the top and restores the previous scroll offset and rate, so a
 * refresh keeps the user's place. UpdateObjects hands each row the entry at topIndex plus its row
 * index, or hides the row.
 */
using System.Collections.Generic;
using Machikoro;
using UiScene;
using UnityEngine;

namespace UI {

public class TeamMemberList : BasicList {
    private TeamMemberListItemRoot[] items;
    private List<PlayerListItemViewModel> teamData;
    private TeamMemberListRoot.ETeamTabType tabType;
    private ESortSet sortSet;

    public void Reset(List<PlayerListItemViewModel> data, TeamMemberListRoot.ETeamTabType tabType, ESortSet sortSet) {
        teamData = data == null ? new List<PlayerListItemViewModel>() : new List<PlayerListItemViewModel>(data);
        this.tabType = tabType;
        this.sortSet = sortSet;

        int listCount = teamData.Count;
        float lastScroll = currentScroll;
        float lastScrollRate = GetScrollRate();
        ResetList(listCount);
        UpdateObjects(0);
        currentScroll = lastScroll;
        SetScrollRate(lastScrollRate);
    }

    /// <inheritdoc />
    /// <summary>
    /// BasicList での前提が変わる。
    /// 具体的には RootObject をデータ分生成しておき、それを親にもつアイテム一覧 Object にアタッチされたスクリプトと
    /// ルートのリストクラスで機能を持たせるが、
    /// どう見てもこっちは useChild = true であり、 prefab にたいして BasicList を入れての運用を想定されていなさそう。
    /// </summary>
    protected override void Awake() {
        base.Awake();
        // なぜかアイテムのボタン全てが一時的に押されたことにするのを防止する
        for (int i = 0; i < ObjectListNum; i++) {
            objectList[i].SetActive(false);
        }
        // Rows are looked up from objectList once here, so items and objectList share the same
        // indices.
        items = new TeamMemberListItemRoot[objectList.Length];
        for (int i = 0; i < items.Length; i++) {
            items[i] = objectList[i].GetComponentInChildren<TeamMemberListItemRoot>();
        }
        UpdateObjects(0);
        RegisterButtons(gameObject);
    }

    protected override void Update() {
        base.Update();
    }

    protected override void UpdateScrollInput(Vector2 delta) {
        base.UpdateScrollInput(delta);
    }

    protected override void Initialize() {
        base.Initialize();
    }

    protected override void UpdateObjects(int topIndex) {
        for (int i = 0; i < items.Length; i++) {
            var dataIndex = topIndex + i;
            // Rows past the end of the data, or holding a null entry, are hidden. With topIndex 8,
            // ten rows and 12 entries, rows 0..3 show entries 8..11 and rows 4..9 are hidden.
            if (teamData == null || teamData.Count <= dataIndex || teamData[dataIndex] == null) {
                items[i].gameObject.SetActive(false);
                continue;
            }
            items[i].gameObject.SetActive(true);
            items[i].SetDispData(teamData[dataIndex], tabType, sortSet);
        }
    }
}
}
