/*
 * Shows a scrolling team list on BasicList, with one TeamListItemRoot per pooled row. Reset copies
 * the incoming data, keeps the list state for the rows, resizes the list and refills rows from the
 * top, then restores the previous scroll position. UpdateObjects fills each row from topIndex
 * onward.
 */
using System.Collections.Generic;
using Machikoro;
using UiScene;
using UnityEngine;

namespace UI {

public class TeamList : BasicList {
    private TeamListItemRoot[] items;
    private List<TeamListItemViewModel> teamData;
    private TeamListView.ListState listState;

    public void Reset(List<TeamListItemViewModel> data, TeamListView.ListState listState) {
        // The list is copied, so later changes to the caller's list do not reach the rows until
        // the next Reset, and a null argument becomes an empty list.
        teamData = data == null ? new List<TeamListItemViewModel>() : new List<TeamListItemViewModel>(data);
        this.listState = listState;

        int listCount = teamData.Count;
        // The scroll offset and rate are captured before ResetList and written back after it, so a
        // data refresh keeps the position the user was at.
        float lastScroll = currentScroll;
        float lastScrollRate = GetScrollRate();
        ResetList(listCount);
        UpdateObjects(0);
        currentScroll = lastScroll;
        SetScrollRate(lastScrollRate);
    }

    protected override void Awake() {
        base.Awake();
        // なぜかアイテムのボタン全てが一時的に押されたことにするのを防止する
        for (int i = 0; i < ObjectListNum; i++) {
            objectList[i].SetActive(false);
        }
        items = new TeamListItemRoot[objectList.Length];
        for (int i = 0; i < items.Length; i++) {
            items[i] = objectList[i].GetComponentInChildren<TeamListItemRoot>();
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
    // データ数よりも多い場合が来そうなのでフィルターを追加する
    protected override void UpdateObjects(int topIndex) {
        for (int i = 0; i < items.Length; i++) {
            var dataIndex = topIndex + i;
            if (teamData == null || teamData.Count <= dataIndex || teamData[dataIndex] == null) {
                items[i].gameObject.SetActive(false);
                continue;
            }
            items[i].gameObject.SetActive(true);
            items[i].SetDispData(teamData[dataIndex], listState);
        }
    }
}
}
