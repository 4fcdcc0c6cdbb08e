/*
 * Holds the five player fields needed for a town resident entry, filled from one of three player
 * sources. The avatar card id can be changed afterwards, and AvatarId is looked up from the
 * current card id each time it is read.
 */
using Machikoro.Model;

namespace Machikoro
{
    public class TownPeopleViewModel
    {
        /// <summary>
        /// Each constructor copies the same five fields, taking them from a different player
        /// source.
        /// </summary>
        public TownPeopleViewModel (PlayerInfoViewModel pinfo)
        {
            PlayerId = pinfo.PlayerId;
            PlayerSearchId = pinfo.PlayerSearchId;
            PlayerName = pinfo.Name;
            Comment = pinfo.Comment;
            AvatarCardId = pinfo.AvatarCardId;
        }

        public TownPeopleViewModel( PlayerDataModel player )
        {
            PlayerId = player.id;
            PlayerSearchId = player.s_id;
            PlayerName = player.name;
            Comment = player.comment;
            AvatarCardId = player.avatar_id;
        }

        public TownPeopleViewModel( PlayerListItemViewModel player )
        {
            PlayerId = player.Id;
            PlayerSearchId = player.SearchId;
            PlayerName = player.Name;
            Comment = player.Comment;
            AvatarCardId = player.AvatarCardId;
        }

        public ulong PlayerId { get; private set; }
        public string PlayerSearchId { get; private set; }
        public string PlayerName { get; private set; }
        public string Comment { get; private set; }
        public int AvatarCardId { get; private set; }

        /// <summary>
        /// Computed on each read through CardDatabase.GetAvatarId, so it follows any change made by
        /// SetAvatarCardId.
        /// </summary>
        public int AvatarId
        {
            get { return ResourceManager.CardDatabase.GetAvatarId( AvatarCardId ); }
        }

        /// <summary>
        /// The only way to change a field after construction, because the property setters are
        /// private.
        /// </summary>
        public void SetAvatarCardId( int avatarCardId )
        {
            AvatarCardId = avatarCardId;
        }
    }
}

/* EOF */
