/*
 * Displays one helper player row: name, level, league, friend points against the maximum, last
 * activity, avatar bust, helper card icon and a friend badge. It also has a decide button that is
 * disabled while the row is the selected one. Awake instantiates the card icon once, and
 * SetDispData then refreshes the whole row. A null entry shows only the no-helper placeholder.
 */
using Machikoro;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class BattleMenuHelperSelectListItem : EngineBehaviour
    {
        [SerializeField]
        private GameObject noHelperObject;

        [SerializeField]
        private GameObject helperObject;

        [SerializeField]
        private Text name;

        [SerializeField]
        private Text level;

        [SerializeField]
        private Text rank;

        [SerializeField]
        private Text closeness;

        [SerializeField]
        private Text login;

        [SerializeField]
        private GameObject helpCardRoot;

        [SerializeField]
        private PlayerStatusAvatar avatar;

        [SerializeField]
        private GameObject teamSpriteObject;

        [SerializeField]
        private GameObject friendSpriteObject;

        [SerializeField]
        private GameObject newSpriteObject;

        [SerializeField]
        private ButtonBase decideButton;
        [SerializeField]
        private Text decideButtonText;

        [SerializeField]
        private GameObject cardIconPrefab;
        /// <summary>
        /// Created in Awake from cardIconPrefab, so SetDispData requires Awake to have run.
        /// </summary>
        private BuildingListButtonRoot helpCardIcon;

        private Machikoro.PlayerListItemViewModel dispData;

        public void SetDispData(Machikoro.PlayerListItemViewModel data, bool selected)
        {
            dispData = data;

            noHelperObject.SetActive(data == null);
            helperObject.SetActive(data != null);
            // A selected row disables its button and switches the button label to the alternate
            // fixed text.
            decideButton.interactable = !selected;
            decideButtonText.text = selected ? "選択中" : "選択";

            if (data == null)
            {
                return;
            }

            name.text = data.Name;
            level.text = data.Level.ToString();
            rank.text = data.Ranking.League.ToString();
            // Shows the player's friend points together with the configured maximum through the
            // FriendCloseness format.
            closeness.text = ResourceManager.CommonTextTable.GetFormatText(
                "FriendCloseness",
                data.FriendPoint, MachikoroClient.GameConfig.MaxFriendPointNum);
            login.text = MachikoroClient.GetLastUpdateTimeString(data.LastActivityAt);
            // Without a helper card, the icon's button is turned off rather than the icon being
            // cleared.
            if (data.HelperCard != null)
            {
                helpCardIcon.SetCardListItem(new Machikoro.CardListItem(data.HelperCard));
                helpCardIcon.SetButtonActive(true);
                helpCardIcon.SetVisibleInfomation(ECardViewInfo.Level);
            }
            else
            {
                helpCardIcon.SetButtonActive(false);
            }

            Sprite avatarBust = ResourceManager.GetAvatarBustImage(data.AvatarId);
            // The avatar is hidden when no bust sprite is found for the id.
            avatar.gameObject.SetActive(avatarBust != null);
            if (avatar.gameObject.activeSelf)
            {
                avatar.AvatarImage.overrideSprite = avatarBust;
            }

            // All three badges are reset before the friend badge is set, because a reused row
            // could still carry the previous player's badge. The team and new badges stay off.
            teamSpriteObject.SetActive(false);
            friendSpriteObject.SetActive(false);
            newSpriteObject.SetActive(false);
            if (data.FriendState == FriendState.friends)
            {
                friendSpriteObject.SetActive(true);
            }
        }

        public Machikoro.PlayerListItemViewModel GetDispData()
        {
            return dispData;
        }

        private void Awake()
        {
            // The icon is placed at the root's anchor, and its button transition is disabled so
            // that pressing it shows no tint or sprite change.
            GameObject newRoot = InstantiatePrefab(cardIconPrefab, helpCardRoot, false);
            newRoot.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            helpCardIcon = newRoot.GetComponentInChildren<BuildingListButtonRoot>();

            var tempButton = helpCardIcon.ButtonScript.GetComponent<ButtonBase>();
            tempButton.transition = Selectable.Transition.None;
        }
    }
}
