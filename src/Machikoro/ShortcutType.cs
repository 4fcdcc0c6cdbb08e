/*
 * Serializable shortcut destinations, numbered implicitly from None at 0 through OtherProfile at
 * 34; they cover home, shop, gacha, picture book, combiner, team, friend, battle select and
 * profile screens, plus ExternalSite.
 */
using System;
namespace Machikoro
{
    [Serializable]
    public enum ShortcutType
    {
        None,
        ExternalSite,
        HomeTop,
        HomeRanking,
        HomeRankingReward,
        HomeMenuOpen,
        HomeFriendOpen,
        HomeCardOpen,
        HomeShopOpen,
        ShopMenuTop,
        KoroTicketShop,
        Gacha,
        GachaDiamond,
        GachaGold,
        GachaChara,
        PictureBookCard,
        PictureBookChara,
        PresentMenuTop,
        DeckEdit,
        HomeEdit,
        CombinerMenuCobine,
        CombinerMenuEvolve,
        CombinerMenuSell,
        CombinerMenuAwaken,
        TeamMenu,
        FriendMenuMain,
        FriendMenuSearch,
        BattleSelectTop,
        BattleSelectQuestTop,
        BattleSelectEventTop,
        BattleSelectFriendTop,
        BattleSelectRankingTop,
        BattleSelectQuest,
        Profile,
        /// <summary>
        /// OtherProfile is 34; inserting a member above it would renumber it and every member after
        /// the insertion.
        /// </summary>
        OtherProfile
    }
}
