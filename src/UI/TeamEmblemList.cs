/*
 * Shows a scrolling list of team emblems on top of BasicList, which owns the pooled row objects
 * and the scroll position. Reset stores the view models and sizes the list. UpdateObjects then
 * maps rows from topIndex onward to data entries and hands each shown entry to the
 * TeamEmblemListButton cached for that row in Awake.
 */
using System.Collections.Generic;
using Machikoro;
using UnityEngine;

namespace UI {
public class TeamEmblemList : BasicList {
    private TeamEmblemListButton[] buttonScriptList;
    private List<TeamEmblemViewModel> dataList;

    /// <summary>
    /// A null list sizes the list to zero and skips UpdateObjects, and UpdateObjects itself returns
    /// early while dataList is null.
    /// </summary>
    public void Reset(List<TeamEmblemViewModel> list) {
        dataList = list;
        if (dataList == null) {
            ResetList(0);
        }
        else {
            int listCount = dataList.Count;
            ResetList(listCount);
            UpdateObjects(0);
        }
    }

    protected override void Awake() {
        base.Awake();
        buttonScriptList = new TeamEmblemListButton[objectList.Length];
        for (int i = 0; i < buttonScriptList.Length; i++) {
            buttonScriptList[i] = objectList[i].GetComponentInChildren<TeamEmblemListButton>(true);
        }
        RegisterButtons(gameObject);
    }

    protected override void UpdateObjects(int topIndex) {
        if (dataList == null) {
            return;
        }
        int id = 0;

        // The row id and data index i advance together. With topIndex 4 and five rows, rows 0..4
        // show entries 4..8, and any row whose index reaches ObjectListNum is hidden.
        for (int i = topIndex, end = topIndex + objectList.Length; i < end; i++) {
            if (i >= ObjectListNum) {
                objectList[id].SetActive(false);
                id++;
                continue;
            }
            objectList[id].SetActive(true);
            TeamEmblemListButton button = buttonScriptList[id];

            button.SetInfo(dataList[i]);
            id++;
        }
    }
}
}
