/*
 * Row root that forwards display data to its TeamListItem and exposes that item, so the list can
 * reach the item under each pooled row.
 */
using Machikoro;
using UnityEngine;

namespace UI {

public class TeamListItemRoot : EngineBehaviour {

    [SerializeField]
    private TeamListItem ItemScript;

    public void SetDispData(TeamListItemViewModel data, UiScene.TeamListView.ListState listState) {
        ItemScript.SetDispData(data, listState);
    }

    public TeamListItem GetItem() {
        return ItemScript;
    }
}
}
