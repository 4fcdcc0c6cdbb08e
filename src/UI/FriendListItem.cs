/*
 * Fills one friend row from a player view model: name, level, league, closeness and last-activity
 * texts, a title with its rarity, a helper card icon, the avatar, at most one status marker, and
 * an assist button whose presence shifts the background. The list state passed with the data
 * decides which of these parts appear. Awake has to run before SetDispData, because it creates the
 * helper card icon that SetDispData uses.
 */
using Machikoro;
using UiScene;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class FriendListItem : EngineBehaviour
    {
        [SerializeField]
        private RectTransform bg;
        [SerializeField]
        private Text name;
        [SerializeField]
        private Text level;
        [SerializeField]
        private Text rank;
        [SerializeField]
        private GameObject closenessObject;
        [SerializeField]
        private Text closeness;
        [SerializeField]
        private Text login;
        [SerializeField]
        private PlayerTitleIconBase PlayerTitle;
        [SerializeField] GameObject helpCardRoot;
        [SerializeField] PlayerStatusAvatar avatar;
        [SerializeField] GameObject teamSpriteObject;		// チームキャプテンのスプライト
        [SerializeField] GameObject friendSpriteObject;     // フレンドのスプライト
        [SerializeField] GameObject newSpriteObject;        // NEWスプライト

        [SerializeField] FriendGoodButton assistButton;		// アシストボタン
        [SerializeField] float bgPosXOfAssistOn;			// アシストがオンの時の背景のX      
        [SerializeField] float bgPosXOfAssistOff;			// アシストがオフの時の背景のX

        [SerializeField] GameObject cardIconPrefab;

        private BuildingListButtonRoot helpCardIcon;
        /// <summary>
        /// The last data shown, returned by GetDispData so callers can tell which player a row
        /// holds.
        /// </summary>
        private PlayerListItemViewModel dispData;


//--- メソッド -------------------------------------------------------------------------------
        public void SetDispData(PlayerListItemViewModel data, FriendMenuView.ListState listState)
        {
            this.dispData = data;

            name.text = data.Name;
            level.text = data.Level.ToString();
            rank.text = data.Ranking.League.ToString();
            closeness.text = ResourceManager.CommonTextTable.GetFormatText("FriendCloseness", data.FriendPoint, MachikoroClient.GameConfig.MaxFriendPointNum);
            // Closeness is hidden only in the Mute list for someone who is not a friend; every
            // other case shows it.
            closenessObject.SetActive((listState != FriendMenuView.ListState.Mute) || (data.FriendState == FriendState.friends));
            login.text = MachikoroClient.GetLastUpdateTimeString(data.LastActivityAt);
            var titleData = ResourceManager.PlayerTitleDatabase.GetPlayerTitleData(data.PlayerTitleId);
            // A title id that is not found falls back to an empty title with no rarity.
            if (titleData == null)
            {
                PlayerTitle.SetInfo(string.Empty, PlayerTitleRarityType.None);
            }
            else
            {
                PlayerTitle.SetInfo(titleData.Name, titleData.RarityType);
            }

            // With no helper card, the icon button is turned off and its earlier card stays set.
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


            avatar.AvatarImage.overrideSprite = ResourceManager.GetAvatarBustImage(data.AvatarId);

            // スプライトの非表示化
            teamSpriteObject.SetActive(false);
            friendSpriteObject.SetActive(false);
            // All markers are cleared first, so a reused row drops its earlier marker. The chain
            // below then turns on at most one: NEW in the Friend list, then captain, then friend
            // outside the Friend list. A new team member in the Friend list gets only NEW.
            newSpriteObject.SetActive(false);

            // 最近会った人
            if (data.New && listState == FriendMenuView.ListState.Friend) { newSpriteObject.SetActive(true); }
            // キャプテン
            else if (data.TeamMember)
            {
                teamSpriteObject.SetActive(true);
            }
            // フレンド
            else if (data.FriendState == FriendState.friends && listState != FriendMenuView.ListState.Friend)
            {
                friendSpriteObject.SetActive(true);
            }

            // アシストのオンオフ
            if ((data.FriendState == FriendState.friends) &&
                (listState != FriendMenuView.ListState.Mute) &&
                (listState != FriendMenuView.ListState.SearchResult))
            {
                // 背景および子ウィジェットの位置を調整
                var pos = bg.anchoredPosition;
                // The assist layout applies only to friends outside the Mute and SearchResult
                // lists.
                pos.x = bgPosXOfAssistOn;
                bg.anchoredPosition = pos;

                // ボタンの初期化
                if (assistButton != null)
                {
                    // The button is enabled only while Cheered is false, so a friend who has
                    // already been cheered shows the disabled overlay.
                    assistButton.SetButtonInfo(true, (!data.Cheered));
                }
            }
            else
            {
                // 背景および子ウィジェットの位置を調整
                var pos = bg.anchoredPosition;
                pos.x = bgPosXOfAssistOff;
                bg.anchoredPosition = pos;

                // ボタンの初期化
                if (assistButton != null)
                {
                    // SetButtonInfo returns right after hiding, so the enable flag passed here has
                    // no effect.
                    assistButton.SetButtonInfo(false, true);
                }
            }
        }

        public PlayerListItemViewModel GetDispData()
        {
            return this.dispData;
        }

        private void Awake()
        {
            // The helper icon is created under helpCardRoot at zero offset, and its button
            // transition is turned off so a press shows no tint or sprite swap.
            var helpCardIconObj = EngineBehaviour.InstantiatePrefab(cardIconPrefab, helpCardRoot, false);
            helpCardIconObj.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            helpCardIcon = helpCardIconObj.GetComponentInChildren<BuildingListButtonRoot>();
            helpCardIcon.ButtonScript.GetComponent<ButtonBase>().transition = Selectable.Transition.None;

		}
    }   
}
