/*
 * A thin wrapper that a list slot uses to reach its helper row: it forwards display data to the
 * item script and returns that script.
 */
using Machikoro;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class BattleMenuHelperSelectListItemRoot : EngineBehaviour
    {
        [SerializeField]
        private GameObject ItemRoot;

        [SerializeField]
        private BattleMenuHelperSelectListItem ItemScript;

        public void SetDispData(Machikoro.PlayerListItemViewModel data, bool selected)
        {
            ItemScript.SetDispData(data, selected);
        }

        public BattleMenuHelperSelectListItem GetItem()
        {
            return ItemScript;
        }
    }
}
