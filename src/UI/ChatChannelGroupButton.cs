/*
 * A ButtonBase bound to one chat channel group, whose Selected method can only select the button
 * and never deselects it.
 */
using UnityEngine;

namespace UI
{
    public class ChatChannelGroupButton : ButtonBase
    {
        [SerializeField] private ChatRoot.ChannelGroupKind Group;

        public ChatRoot.ChannelGroupKind GetMyGroup()
        {
            return Group;
        }
        
        /// <summary>
        /// The early return stops a second call from toggling a toggle-type button off.
        /// </summary>
        public void Selected()
        {
            if (IsSelected)
            {
                return;
            }

            SetSelected(true);
        }
    }
}
