/*
 * Sits on a list row and forwards display data to its FriendListItem. GetItem exposes that item,
 * so list code can work through the row root.
 */
using UnityEngine;
using UiScene;
using Machikoro;

namespace UI
{
    public class FriendListItemRoot : EngineBehaviour
    {
        [SerializeField]
        private GameObject ItemRoot;
        [SerializeField]
        private FriendListItem ItemScript;

        public void SetDispData(PlayerListItemViewModel data, FriendMenuView.ListState listState)
        {
            ItemScript.SetDispData(data, listState);
        }

        public FriendListItem GetItem()
        {
            return this.ItemScript;
        }

    }
}
