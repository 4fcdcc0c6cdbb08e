/*
 * Help markers with explicit consecutive values from None at 0 to TeamHome_TeamFacility at 65; the
 * values are consecutive rather than powers of two, so each value stands alone rather than being
 * combined with others.
 */
namespace Machikoro
{
    public enum HelpFlags
    {
        /// <summary>
        /// ORing members gives another member: RakingTab 1 | RankingReward 2 equals Profile 3, so
        /// these values are compared, not masked.
        /// </summary>
        None = 0,
        RakingTab = 1,
        RankingReward = 2,
        Profile = 3,
        ProfileBattleTab = 4,
        ProfileReplayTab = 5,
        ChatTop = 6,
        ChatStamp = 7,
        HomeSubMenuOther = 8,
        HomeSubMenuCard = 9,
        HomeSubMenuFriend = 10,
        TeamTop = 11,
        TeamTopInTeam = 12,
        TeamFriendList = 13,
        TeamMuteList = 14,
        TeamFriendSearch = 15,
        ShopTop = 16,
        ShopMain = 17,
        ShopDiamond = 18,
        ShopGold = 19,
        ShopHeart = 20,
        ShopStamina = 21,
        ShopTicket = 22,
        ShopEvent = 23,
        ShopPasspport = 24,
        TownAddTop = 25,
        ExtendBoxTop = 26,
        TicketDiceTop = 27,
        TicketDecorationTop = 28,
        TicketCardTop = 29,
        TicketAvatarTop = 30,
        ItemBox = 31,
        CreateTown = 32,
        CardDictionary = 33,
        CharaDictionary = 34,
        Combiner = 35,
        Evolve = 36,
        Sell = 37,
        Awaken = 38,
        RankingBattleMenu = 39,
        QuestMenu = 40,
        TutorialList = 41,
        QuestList = 42,
        EventTop = 43,
        DailyList = 44,
        EventList = 45,
        PreBattle = 46,
        Rank1v1EasyList = 47,
        Rank1v1List = 48,
        Rank2v2List = 49,
        Rank4pList = 50,
        FriendRoomList = 51,
        FriendJoin = 52,
        BattleSelectHelpCard = 53,
        BattleMenuTop = 54,
        EditHome = 55,
        EditHome_OpenCardList = 56,
        EditHome_OpenDecoCardList = 57,
        EditHome_OpenLoad = 58,
        EditHome_OpenBGList = 59,
        EditHome_Preview = 60,
        TeamHome_Setting = 61,
        TeamHome_Member = 62,
        TeamHome_Donatyion = 63,
        TeamHome_Note = 64,
        /// <summary>
        /// TeamHome_TeamFacility closes the list at 65; because every value is explicit, reordering
        /// the lines would not change any number.
        /// </summary>
        TeamHome_TeamFacility = 65
    }
}
