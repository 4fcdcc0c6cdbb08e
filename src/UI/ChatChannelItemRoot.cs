/*
 * Pairs a channel list slot's root object with its ChatChannelItem and forwards display data to
 * it.
 */
using UnityEngine;

namespace UI
{
    public class ChatChannelItemRoot : MonoBehaviour
    {
        [SerializeField] private GameObject ItemRoot;
        [SerializeField] private ChatChannelItem ItemScript;
       
        public void SetDispData(ChatChannelItem.DispData data)
        {
            ItemScript.SetDispData(data);
        }

        public ChatChannelItem GetItem()
        {
            return ItemScript;
        }
    }
}
