/*
 * Row root that passes the member model, tab and sort set to its TeamMemberListItem and exposes
 * that item, so the list can reach it.
 */
using Machikoro;
using UnityEngine;

namespace UI {

public class TeamMemberListItemRoot : EngineBehaviour {

    [SerializeField]
    private TeamMemberListItem ItemScript;

    public void SetDispData(PlayerListItemViewModel data, TeamMemberListRoot.ETeamTabType tabType, ESortSet sortSet) {
        ItemScript.SetDispData(data, tabType, sortSet);
    }

    public TeamMemberListItem GetItem() {
        return ItemScript;
    }
}
}
