/*
 * Displays one team member row. SetDispData keeps the model for GetDispData and calls the virtual
 * UpdateDisp, which subclasses can override. UpdateDisp writes the name, level, league, last
 * activity and title, picks the sort icon and number for the current sort set, and shows or hides
 * the helper card. It also sets the avatar and toggles the leader and subleader marks. Awake
 * builds the helper card icon from cardIconPrefab under helpCardRoot.
 */
using Machikoro;
using UiScene;
using UnityEngine;
using UnityEngine.UI;

namespace UI {

public class TeamMemberListItem : EngineBehaviour {
    [SerializeField] protected Text name;
    [SerializeField] protected Text level;
    [SerializeField] protected Text league;
    [SerializeField] protected Image sortDataTop;
    [SerializeField] protected Text sortDataNum;
    [SerializeField] protected Text login;
    [SerializeField] PlayerTitleIconBase PlayerTitle;
    [SerializeField] private GameObject leaderIconObject;
    [SerializeField] private GameObject subleaderIconObject;
    [SerializeField] private GameObject helpCardRoot;
    [SerializeField] protected PlayerStatusAvatar avatar;
    [SerializeField] private Sprite groupRankSprite;
    [SerializeField] private Sprite rankingPointSprite;
    [SerializeField] private Sprite donationPointSprite;
    [SerializeField] private GameObject cardIconPrefab;
    protected BuildingListButtonRoot helpCardIcon;
    private PlayerListItemViewModel dispData;

    public void SetDispData(PlayerListItemViewModel data, TeamMemberListRoot.ETeamTabType tabType, ESortSet sortSet) {
        dispData = data;
        UpdateDisp(data, tabType, sortSet);
    }

    protected virtual void UpdateDisp(PlayerListItemViewModel data, TeamMemberListRoot.ETeamTabType tabType, ESortSet sortSet) {
        name.text = data.Name;
        level.text = data.Level.ToString();
        league.text = data.Ranking.League.ToString();
        login.text = MachikoroClient.GetLastUpdateTimeString(data.LastActivityAt);
        var title=ResourceManager.PlayerTitleDatabase.GetPlayerTitleData(data.PlayerTitleId);
        // A title id with no database entry shows an empty title with the None rarity.
        if (title == null){
            PlayerTitle.SetInfo(string.Empty, Machikoro.PlayerTitleRarityType.None);
        }else{
            PlayerTitle.SetInfo(title.Name, title.RarityType);
        }
        // The league, rank and level sorts all show the group rank, and a rank of zero or below
        // shows a dash, so rank 3 shows 3 and rank 0 shows -. Any other sort set leaves
        // sortDataTop and sortDataNum unchanged.
        switch (sortSet) {
            case ESortSet.TeamMember_League:
            case ESortSet.TeamMember_Rank:
            case ESortSet.TeamMember_Level:
                sortDataTop.overrideSprite = groupRankSprite;
                sortDataNum.text = (data.Ranking.Rank > 0) ? data.Ranking.Rank.ToString() : "-";
                break;
            case ESortSet.TeamMember_Point:
                sortDataTop.overrideSprite = rankingPointSprite;
                sortDataNum.text = data.Ranking.Point.ToString();
                break;
            case ESortSet.TeamMember_Gold:
                sortDataTop.overrideSprite = donationPointSprite;
                sortDataNum.text = data.TeamDonationGold.ToString();
                break;
            default:
                break;
        }

        // ヘルプカードのIcon表示
        if (data.HelperCard != null) {
			// The helper card icon is rebuilt from the model on each call and shows the card's
			// level. helpCardIcon comes from Awake, so this path needs cardIconPrefab to be
			// assigned.
			helpCardIcon.SetCardListItem(new CardListItem(data.HelperCard));
			helpCardIcon.SetButtonActive(true);
            helpCardIcon.SetVisibleInfomation(ECardViewInfo.Level);
        } else {
            helpCardIcon.SetButtonActive(false);
        }

        //playerAvatar
        avatar.AvatarImage.overrideSprite = ResourceManager.GetAvatarBustImage(data.AvatarId);


        // Both marks are set in every branch because rows are reused. A member who is neither
        // leader nor subleader hides both marks.
        if (data.TeamMemberStatus == TeamMemberStatus.Leader) {
            leaderIconObject.SetActive(true);
            subleaderIconObject.SetActive(false);
        }
        else if (data.TeamMemberStatus == TeamMemberStatus.SubLeader) {
            leaderIconObject.SetActive(false);
            subleaderIconObject.SetActive(true);
        }
        else {
            leaderIconObject.SetActive(false);
            subleaderIconObject.SetActive(false);
        }
    }

    public PlayerListItemViewModel GetDispData() {
        return dispData;
    }

	void Awake() {
        if (cardIconPrefab != null) {
            GameObject iconObject = InstantiatePrefab(cardIconPrefab, helpCardRoot);
			iconObject.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
			helpCardIcon = iconObject.GetComponentInChildren<BuildingListButtonRoot>();
            // Turning off the button's transition keeps the card icon from showing pressed or
            // highlighted tints inside this row.
            helpCardIcon.ButtonScript.GetComponent<ButtonBase>().transition = Selectable.Transition.None;
        }
    }
}
}
