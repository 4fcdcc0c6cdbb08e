/*
 * Displays one chat channel row: a name, then a team emblem for team channels or an avatar bust
 * for other channels, plus an update badge. DispData wraps a ChatChannelViewModel and reads its
 * fields on each access. SetDispData stores the data and redraws, and UpdateDisp redraws from the
 * stored data.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class ChatChannelItem : EngineBehaviour
    {
        public class DispData
        {
            private readonly Machikoro.ChatChannelViewModel data;

            public DispData(Machikoro.ChatChannelViewModel chatData)
            {
                this.data = chatData;
            }

            public Machikoro.ChatChannelType Channeltype { get { return this.data.ChannelType; } }

            public ulong Id { get { return this.data.Id; } }

            public string Name { get { return this.data.Name; } }

            public int AvatarId { get { return this.data.AvatarId; } }

            public int TeamEmblemIconId { get { return this.data.TeamEmblemIconId; } }

            public int TeamEmblemBGId { get { return this.data.TeamEmblemBGId; } }

            public int TeamEmblemFrameId { get { return this.data.TeamEmblemFrameId; } }

            public bool Updated { get { return this.data.Updated; } }
        }
        
        [SerializeField] private Text name;

        [SerializeField] private GameObject avatarObject;
        [SerializeField] private Image avatar;

        [SerializeField] private GameObject badge;
        [SerializeField] private GameObject emblemRoot;
        [SerializeField] private GameObject emblemPrefab;
        private TeamEmblem emblem;

        private DispData dispData;

        private void Awake()
        {
            // The emblem is created once under emblemRoot, centred, and then reused by every
            // SetDispData call.
            var emblemObject = InstantiatePrefab(emblemPrefab, emblemRoot, false);
            var emblemRect = emblemObject.GetComponent<RectTransform>();
            emblemRect.anchoredPosition = Vector2.zero;
            this.emblem = emblemObject.GetComponent<TeamEmblem>();
        }

        /// <summary>
        /// data must not be null, because its fields are read unconditionally. Team channels show
        /// the emblem and hide the avatar, and every other type does the reverse.
        /// </summary>
        public void SetDispData(DispData data)
        {
            dispData = data;

            Text label = name;
            if (label != null)
            {
                label.text = data.Name;
            }

            if (data.Channeltype == Machikoro.ChatChannelType.Team)
            {
                emblemRoot.SetActive(true);
                avatarObject.SetActive(false);
                emblem.UpdateData(data.TeamEmblemIconId, data.TeamEmblemBGId, data.TeamEmblemFrameId);
            }
            else
            {
                emblemRoot.SetActive(false);
                avatarObject.SetActive(true);
                if (avatar != null)
                {
                    avatar.overrideSprite = ResourceManager.GetAvatarBustImage(data.AvatarId);
                }
            }

            if (badge != null)
            {
                // Unknown channels never show the badge; other channels show it exactly when
                // Updated is true.
                if (data.Channeltype == Machikoro.ChatChannelType.Unknown)
                {
                    badge.SetActive(false);
                }
                else
                {
                    badge.SetActive(data.Updated);
                }
            }
        }

        public DispData GetDispData()
        {
            return this.dispData;
        }

        /// <summary>
        /// Redraws from the stored data, for example after the wrapped view model's Updated value
        /// changes; SetDispData must have been called first.
        /// </summary>
        public void UpdateDisp()
        {
            SetDispData(this.dispData);
        }
    }
}
