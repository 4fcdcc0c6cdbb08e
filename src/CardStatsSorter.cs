/*
 * Splits card list items into labelled groups and orders each group for card list screens. A
 * caller picks an ESortSet, and SortWithSet looks up its SortSet entry. It takes landmark cards
 * out, splits the rest with SeperateList according to the entry's Seperations, then orders each
 * group with SortList. SortList is an insertion sort that asks Compare about each ESort key in the
 * entry's priority order. SetupSeperators writes the heading text and material of each
 * ListSeperator to match the group layout that SeperateList produces, and GetSortName gives the
 * label for a set. All members are static, so the only shared data is the SortSets table and the
 * resources read from ResourceManager.
 */
using System.Collections.Generic;
using UI;

/// <summary>
/// Holds no instance state; every member is static and is called through the class name.
/// </summary>
public class CardStatsSorter : EngineBehaviour
{
    /// <summary>
    /// Each key comes as a High/Low pair whose Compare results have opposite signs. SortList
    /// inserts a new item before the first existing item for which Compare(new, existing) is zero
    /// or below. So a _High key places items with the smaller computed value first, and a _Low key
    /// places the larger value first. For example, Level_Low returns card2.Level minus card1.Level,
    /// which puts level 40 ahead of level 10.
    /// </summary>
    public enum ESort
    {
        /// <summary>
        /// Both dice keys compare DiceValueMin plus Battle.Width rather than DiceValueMin alone;
        /// see Compare.
        /// </summary>
        Dice_High,         // サイコロ数大(180〜1)
        Dice_Low,          // サイコロ数小(1〜180)
        Type_High,         // カード種類大(5〜0)
        Type_Low,          // カード種類小(0〜5)
        Category_High,     // カードカテゴリ数大(30〜0)
        Category_Low,      // カードカテゴリ数小(0〜30)
        Rarity_High,       // レアリティ大(SSS〜None)
        Rarity_Low,        // レアリティ小(None〜SSS)
        ID_High,           // ID大(大〜小)
        ID_Low,            // ID小(小〜大)
        Level_High,        // 強化レベル大(大〜小)
        Level_Low,         // 強化レベル小(小〜大)
        Favorite_High,     // お気に入り(ON〜OFF
        Favorite_Low,      // お気に入り(OFF〜ON)
        Price_High,        // 価値大(大〜小)
        Price_Low,         // 価値小(小〜大)
        Sell_High,         // 売却金額大(大〜小)
        Sell_Low,          // 売却金額小(小〜大)
        New_High,          // GET順大(新しい〜古い)
        New_Low,           // GET順小(古い〜新しい)
        ExpGain_High,      // 獲得経験値(大〜小)
        ExpGain_Low,       // 獲得経験値(小〜大)
        Income_High,       // カードの収益大(大〜小)
        Income_Low,        // カードの収益小(小〜大)
        Size_High,         // 広さ大(大〜小)
        Size_Low,          // 広さ小(小〜大)
        Width_High,        // 幅大(大〜小)
        Width_Low,         // 幅小(小〜大)
        Awaken_High,       // 限界突破率大(大〜小)
        Awaken_Low         // 限界突破率小(小〜大)
    }

    /// <summary>
    /// SeperateDice builds MaxDicePatterns + 2 groups: indexes 0 to 22 for dice slots and 24 for
    /// cards without a dice value, leaving 23 as the last dice-derived slot. SetSeperatorDice gives
    /// a dice label only to separator indexes below this value and labels the rest "Other".
    /// </summary>
    public const int MaxDicePatterns = 23;  // サイコロパターン数
    
    /// <summary>
    /// GetSortSet and SortList read this table by (int)ESortSet, so each entry must sit at the
    /// position equal to its ID's integer value, and a new ESortSet member needs its entry at the
    /// matching index. SortTypes lists the tie-break keys in priority order: a later key is
    /// consulted only when all earlier ones compare equal. Seperations picks the grouping used by
    /// SeperateList and SetupSeperators. The trailing Friend, Helper, TeamStyle, TeamMember and
    /// PlayerTitle entries set only ID, and GetSortName gives labels for them.
    /// </summary>
    public static SortSet[] SortSets =
    {
        new SortSet(){ID = ESortSet.Battle_Rarity,    ViewInfo = ECardViewInfo.Price, Seperations = ESeperations.CanBuild,
            SortTypes = 
            new ESort[]{
                ESort.Rarity_Low,
                ESort.Level_Low,
                ESort.Awaken_Low,
                ESort.Dice_High,
                ESort.ID_High,
                ESort.Favorite_High}},
        new SortSet(){ID = ESortSet.Battle_Dice,    ViewInfo = ECardViewInfo.Price, Seperations = ESeperations.CanBuild,
            SortTypes = 
            new ESort[]{
                ESort.Dice_High,
                ESort.Rarity_Low,
                ESort.ID_High,
                ESort.Level_Low,
                ESort.Awaken_Low,
                ESort.Favorite_High}},
        new SortSet(){ID = ESortSet.Battle_Type,    ViewInfo = ECardViewInfo.Price, Seperations = ESeperations.CanBuild,
            SortTypes = 
            new ESort[]{
                ESort.Type_High,
                ESort.Dice_High,
                ESort.Rarity_Low,
                ESort.ID_High,
                ESort.Level_Low,
                ESort.Awaken_Low,
                ESort.Favorite_High}},
        new SortSet(){ID = ESortSet.Battle_Category,    ViewInfo = ECardViewInfo.Price, Seperations = ESeperations.CanBuild,
               SortTypes = 
            new ESort[]{
                ESort.Category_High,
                ESort.Dice_High,
                ESort.Rarity_Low,
                ESort.ID_High,
                ESort.Level_Low,
                ESort.Awaken_Low,
                ESort.Favorite_High}},
        new SortSet(){ID = ESortSet.Battle_Price,   ViewInfo = ECardViewInfo.Price, Seperations = ESeperations.CanBuild,
            SortTypes = 
            new ESort[]{
                ESort.Price_High,
                ESort.Income_Low,
                ESort.Rarity_Low,
                ESort.ID_High,
                ESort.Level_Low,
                ESort.Awaken_Low,
                ESort.Favorite_High}},
        new SortSet(){ID = ESortSet.Battle_HandCards,   ViewInfo = ECardViewInfo.Price, Seperations = ESeperations.None,
            SortTypes = 
            new ESort[]{
                ESort.Dice_High,
                ESort.Rarity_Low,
                ESort.ID_High,
                ESort.Level_Low,}},
        new SortSet(){ID = ESortSet.Dice,    ViewInfo = ECardViewInfo.Level, Seperations = ESeperations.Dice,
            SortTypes = 
            new ESort[]{
                ESort.Rarity_Low,
                ESort.ID_High,
                ESort.Level_Low,
                ESort.Awaken_Low,
                ESort.Favorite_High}},
        new SortSet(){ID = ESortSet.Type,    ViewInfo = ECardViewInfo.Level, Seperations = ESeperations.Type,
            SortTypes = 
            new ESort[]{
                ESort.Dice_High,
                ESort.Rarity_Low,
                ESort.ID_High,
                ESort.Level_Low,
                ESort.Awaken_Low,
                ESort.Favorite_High}},
        new SortSet(){ID = ESortSet.Category,    ViewInfo = ECardViewInfo.Level, Seperations = ESeperations.Category,
            SortTypes = 
            new ESort[]{
                ESort.Dice_High,
                ESort.Rarity_Low,
                ESort.ID_High,
                ESort.Level_Low,
                ESort.Awaken_Low,
                ESort.Favorite_High}},
        new SortSet(){ID = ESortSet.Sell_Price,    ViewInfo = ECardViewInfo.SellPrice, Seperations = ESeperations.None,
            SortTypes = 
            new ESort[]{
                ESort.Sell_Low,
                ESort.Rarity_High,
                ESort.ID_High,
                ESort.Level_High,
                ESort.Awaken_Low,
                ESort.Favorite_High}},
        new SortSet(){ID = ESortSet.Favorite_Level,    ViewInfo = ECardViewInfo.Level, Seperations = ESeperations.Favorite,
            SortTypes = 
            new ESort[]{
                ESort.Dice_High,
                ESort.Rarity_Low,
                ESort.ID_High,
                ESort.Level_Low,
                ESort.Awaken_Low,
                ESort.Favorite_High}},
        new SortSet(){ID = ESortSet.Favorite_Rarity,    ViewInfo = ECardViewInfo.Rarity, Seperations = ESeperations.Favorite,
            SortTypes = 
            new ESort[]{
                ESort.Dice_High,
                ESort.Rarity_Low,
                ESort.ID_High,
                ESort.Level_Low,
                ESort.Awaken_Low,
                ESort.Favorite_High}},
        new SortSet(){ID = ESortSet.New_Level,    ViewInfo = ECardViewInfo.Level, Seperations = ESeperations.None,
            SortTypes = 
            new ESort[]{ESort.New_High,ESort.ID_High,ESort.Favorite_High}},
        new SortSet(){ID = ESortSet.New_Rarity,    ViewInfo = ECardViewInfo.Rarity, Seperations = ESeperations.None,
            SortTypes = 
            new ESort[]{ESort.New_High,ESort.ID_High,ESort.Favorite_High}},
        new SortSet(){ID = ESortSet.ExpGain,    ViewInfo = ECardViewInfo.ExpGain, Seperations = ESeperations.None,
            SortTypes = 
            new ESort[]{
                ESort.ExpGain_Low,
                ESort.ID_High,
                ESort.Favorite_High}},
        new SortSet(){ID = ESortSet.Price,    ViewInfo = ECardViewInfo.Price, Seperations = ESeperations.None,
            SortTypes = 
            new ESort[]{
                ESort.Price_High,
                ESort.Income_Low,
                ESort.Rarity_Low,
                ESort.Level_High,
                ESort.Awaken_Low,
                ESort.ID_High,
                ESort.Favorite_High}},
        new SortSet(){ID = ESortSet.Evolve_Dice,    ViewInfo = ECardViewInfo.Level, Seperations = ESeperations.CanEvolve,
            SortTypes = 
            new ESort[]{
                ESort.Dice_High,
                ESort.Rarity_Low,
                ESort.ID_High,
                ESort.Level_Low,
                ESort.Awaken_Low,
                ESort.Favorite_High}},
        new SortSet(){ID = ESortSet.Evolve_Rarity_Level,    ViewInfo = ECardViewInfo.Level, Seperations = ESeperations.CanEvolve,
            SortTypes = 
            new ESort[]{
                ESort.Rarity_Low,
                ESort.Level_Low,
                ESort.Awaken_Low,
                ESort.Dice_High,
                ESort.ID_High,
                ESort.Favorite_High}},
        new SortSet(){ID = ESortSet.Evolve_Rarity_Rarity,    ViewInfo = ECardViewInfo.Rarity, Seperations = ESeperations.CanEvolve,
            SortTypes = 
            new ESort[]{
                ESort.Rarity_Low,
                ESort.Level_Low,
                ESort.Awaken_Low,
                ESort.Dice_High,
                ESort.ID_High,
                ESort.Favorite_High}},
        new SortSet(){ID = ESortSet.Evolve_Type,    ViewInfo = ECardViewInfo.Level, Seperations = ESeperations.CanEvolve,
            SortTypes = 
            new ESort[]{
                ESort.Type_High,
                ESort.Dice_High,
                ESort.Rarity_Low,
                ESort.ID_High,
                ESort.Awaken_Low,
                ESort.Level_Low,
                ESort.Favorite_High}},
        new SortSet(){ID = ESortSet.Evolve_Category,    ViewInfo = ECardViewInfo.Level, Seperations = ESeperations.CanEvolve,
            SortTypes = 
            new ESort[]{
                ESort.Category_High,
                ESort.Dice_High,
                ESort.Rarity_Low,
                ESort.ID_High,
                ESort.Awaken_Low,
                ESort.Level_Low,
                ESort.Favorite_High}},
        new SortSet(){ID = ESortSet.Evolve_CardID,    ViewInfo = ECardViewInfo.Rarity, Seperations = ESeperations.CanEvolve,
            SortTypes = 
            new ESort[]{
                ESort.ID_High,
                ESort.Level_Low,
                ESort.Awaken_Low,
                ESort.Favorite_High}},
        new SortSet(){ID = ESortSet.Size,    ViewInfo = ECardViewInfo.Rarity, Seperations = ESeperations.None,
            SortTypes = 
            new ESort[]{
                ESort.Size_Low,
                ESort.Width_Low,
                ESort.Rarity_Low,
                ESort.ID_High,
                ESort.Level_Low,
                ESort.Favorite_High}},
        new SortSet(){ID = ESortSet.Price_For_Sell,    ViewInfo = ECardViewInfo.Price, Seperations = ESeperations.None,
            SortTypes = 
            new ESort[]{
                ESort.Price_High,
                ESort.Income_Low,
                ESort.Rarity_Low,
                ESort.Awaken_Low,
                ESort.Level_High,
                ESort.Awaken_Low,
                ESort.ID_High,
                ESort.Favorite_High}},
        new SortSet(){ID = ESortSet.InUse_Level,    ViewInfo = ECardViewInfo.Level,  Seperations = ESeperations.InUse,
            SortTypes = 
            new ESort[]{ESort.Dice_High,ESort.Rarity_Low,ESort.ID_High,ESort.Level_Low,ESort.Favorite_High}},
        new SortSet(){ID = ESortSet.InUse_Rarity,    ViewInfo = ECardViewInfo.Rarity,  Seperations = ESeperations.InUse,
            SortTypes = 
            new ESort[]{ESort.Dice_High,ESort.Rarity_Low,ESort.ID_High,ESort.Level_Low,ESort.Favorite_High}},
        new SortSet(){ID = ESortSet.Rarity_Level,    ViewInfo = ECardViewInfo.Level,  Seperations = ESeperations.Rarity, 
            SortTypes = 
            new ESort[]{ESort.Level_Low,ESort.Dice_High,ESort.ID_High,ESort.Favorite_High}},
        new SortSet(){ID = ESortSet.Rarity_Rarity,    ViewInfo = ECardViewInfo.Rarity,  Seperations = ESeperations.Rarity,
            SortTypes = 
            new ESort[]{ESort.Level_Low,ESort.Dice_High,ESort.ID_High,ESort.Favorite_High}},
        new SortSet(){ID = ESortSet.CardID    ,    ViewInfo = ECardViewInfo.Rarity,  Seperations = ESeperations.None,
            SortTypes = 
            new ESort[]{ESort.ID_High,ESort.Level_Low,ESort.Awaken_Low,ESort.Favorite_High}},
        new SortSet(){ID = ESortSet.Awaken_Rarity,    ViewInfo = ECardViewInfo.Awaken,  Seperations = ESeperations.CanAwaken,
            SortTypes = 
            new ESort[]{
                ESort.Rarity_Low,
                ESort.Awaken_Low,
                ESort.ID_High,
                ESort.Favorite_High}},
        new SortSet(){ID = ESortSet.Awaken_Rate,    ViewInfo = ECardViewInfo.Awaken,  Seperations = ESeperations.CanAwaken,
            SortTypes = 
            new ESort[]{
                ESort.Level_Low,
                ESort.Awaken_Low,
                ESort.Rarity_Low,
                ESort.ID_High,
                ESort.Favorite_High}},
        new SortSet(){ID = ESortSet.Awaken_Rate_General,    ViewInfo = ECardViewInfo.Awaken,  Seperations = ESeperations.None,
            SortTypes = 
            new ESort[]{
                ESort.Rarity_Low,
                ESort.Awaken_Low,
                ESort.ID_High,
                ESort.Favorite_High}},
        new SortSet(){ID = ESortSet.Level,    ViewInfo = ECardViewInfo.Level,  Seperations = ESeperations.None, 
            SortTypes = 
            new ESort[]{ESort.Level_Low,ESort.Awaken_Low,ESort.Rarity_Low,ESort.ID_High,ESort.Favorite_High}},
        new SortSet(){ID = ESortSet.Book_Dice    ,    ViewInfo = ECardViewInfo.Rarity,  Seperations = ESeperations.Dice,
            SortTypes = 
            new ESort[]{ESort.ID_High}},
        new SortSet(){ID = ESortSet.Book_Type    ,    ViewInfo = ECardViewInfo.Rarity,  Seperations = ESeperations.Type,
            SortTypes = 
            new ESort[]{ESort.ID_High}},
        new SortSet(){ID = ESortSet.Book_Category    ,    ViewInfo = ECardViewInfo.Rarity,  Seperations = ESeperations.Category,
            SortTypes = 
            new ESort[]{ESort.ID_High}},
        new SortSet(){ID = ESortSet.Book_Rarity    ,    ViewInfo = ECardViewInfo.Rarity,  Seperations = ESeperations.Rarity_Down,
            SortTypes = 
            new ESort[]{ESort.ID_High}},
        new SortSet(){ID = ESortSet.Book_Price    ,    ViewInfo = ECardViewInfo.Price,  Seperations = ESeperations.None,
            SortTypes = 
            new ESort[]{ESort.Price_High,ESort.ID_High}},
        new SortSet(){ID = ESortSet.CardID_Chara,    ViewInfo = ECardViewInfo.Awaken,  Seperations = ESeperations.CanAwaken, 
            SortTypes = 
            new ESort[]{ESort.ID_High,ESort.Level_Low,ESort.Awaken_Low,ESort.Favorite_High}},
        new SortSet(){ID = ESortSet.Friend_FriendPoint},
        new SortSet(){ID = ESortSet.Friend_PlayerRank},
        new SortSet(){ID = ESortSet.Friend_PlayerLevel},
        new SortSet(){ID = ESortSet.Friend_TeamMember},
        new SortSet(){ID = ESortSet.Friend_LastLogin},
        new SortSet(){ID = ESortSet.Helper_CardDiceValue},
        new SortSet(){ID = ESortSet.Helper_CardType},
        new SortSet(){ID = ESortSet.Helper_CardRarity},
        new SortSet(){ID = ESortSet.Helper_CardLevel},
        new SortSet(){ID = ESortSet.Helper_FriendPoint},
        new SortSet(){ID = ESortSet.Helper_PlayerRank},
        new SortSet(){ID = ESortSet.Helper_PlayerLevel},
        new SortSet(){ID = ESortSet.Helper_TeamMember},
        new SortSet(){ID = ESortSet.TeamStyle_All},
        new SortSet(){ID = ESortSet.TeamStyle_NotSerious},
        new SortSet(){ID = ESortSet.TeamStyle_LittleSerious},
        new SortSet(){ID = ESortSet.TeamStyle_Serious},
        new SortSet(){ID = ESortSet.TeamStyle_UltraSerious},
        new SortSet(){ID = ESortSet.TeamMember_League},
        new SortSet(){ID = ESortSet.TeamMember_Rank},
        new SortSet(){ID = ESortSet.TeamMember_Level},
        new SortSet(){ID = ESortSet.TeamMember_Point},
        new SortSet(){ID = ESortSet.TeamMember_Gold},
        new SortSet(){ID = ESortSet.PlayerTitle_Default},
        new SortSet(){ID = ESortSet.PlayerTitle_RearityUp},
        new SortSet(){ID = ESortSet.PlayerTitle_RearityDown},
        new SortSet(){ID = ESortSet.PlayerTitle_Get},
    };

    /// <summary>
    /// Indexes the array directly with no range check. An ESortSet value whose integer is outside
    /// the table's bounds throws IndexOutOfRangeException.
    /// </summary>
    public static SortSet GetSortSet(ESortSet set)
    {
        return SortSets[(int)set];
    }

    /// <summary>
    /// Maps a set to its display label, and several sets share one label: for example Battle_Dice,
    /// Dice, Evolve_Dice and Book_Dice all return the "SortDice" text. Most keys come from the
    /// common text table through GetFormatText. The TeamStyle sets come from TeamStyleExtention,
    /// and the PlayerTitle sets use GetText.
    /// </summary>
    public static string GetSortName(ESortSet set)
    {
        TextTable table = ResourceManager.CommonTextTable;
        
        switch (set)
        {
            case ESortSet.Battle_Dice:
            case ESortSet.Dice:
            case ESortSet.Evolve_Dice:
            case ESortSet.Book_Dice:
                return table.GetFormatText("SortDice");
            case ESortSet.Battle_Type:
            case ESortSet.Type:
            case ESortSet.Evolve_Type:
            case ESortSet.Book_Type:
                return table.GetFormatText("SortColor");
            case ESortSet.Battle_Category:
            case ESortSet.Category:
            case ESortSet.Evolve_Category:
            case ESortSet.Book_Category:
                return table.GetFormatText("SortCategory");
            case ESortSet.Battle_Price:
            case ESortSet.Price:
            case ESortSet.Book_Price:
                return table.GetFormatText("SortPrice");
            case ESortSet.Favorite_Level:
            case ESortSet.Favorite_Rarity:
                return table.GetFormatText("SortFavorite");
            case ESortSet.New_Level:
            case ESortSet.New_Rarity:
                return table.GetFormatText("SortNew");
            case ESortSet.ExpGain:
                return table.GetFormatText("SortExpGain");
            case ESortSet.Sell_Price:
                return table.GetFormatText("SortSellPrice");
            case ESortSet.Size:
                return table.GetFormatText("SortSize");
            case ESortSet.Price_For_Sell:
                return table.GetFormatText("SortPriceForSell");
            case ESortSet.InUse_Level:
            case ESortSet.InUse_Rarity:
                return table.GetFormatText("SortInUse");
            case ESortSet.Evolve_CardID:
            case ESortSet.CardID    :
            case ESortSet.CardID_Chara:
                return table.GetFormatText("SortCardID");
            case ESortSet.Battle_Rarity:
            case ESortSet.Evolve_Rarity_Level:
            case ESortSet.Evolve_Rarity_Rarity:
            case ESortSet.Rarity_Level:
            case ESortSet.Rarity_Rarity:
            case ESortSet.Awaken_Rarity:
            case ESortSet.Book_Rarity:
                return table.GetFormatText("SortRarity");
            case ESortSet.Awaken_Rate:
            case ESortSet.Awaken_Rate_General:
                return table.GetFormatText("SortAwaken");
            case ESortSet.Level:
                return table.GetFormatText("SortLevel");
            case ESortSet.Friend_FriendPoint:
            case ESortSet.Helper_FriendPoint:
                return table.GetFormatText("SortFriendPoint");
            case ESortSet.Friend_PlayerRank:
                return table.GetFormatText("SortRank");
            case ESortSet.Friend_PlayerLevel:
                return table.GetFormatText("SortLevel");
            case ESortSet.Friend_TeamMember:              
            case ESortSet.Helper_TeamMember:
                return table.GetFormatText("SortTeamMember");
            case ESortSet.Friend_LastLogin:
                return table.GetFormatText("SortLastLogin");
            case ESortSet.Helper_PlayerRank:
                return table.GetFormatText("SortPlayerRank");
            case ESortSet.Helper_PlayerLevel:
                return table.GetFormatText("SortPlayerLevel");
            case ESortSet.Helper_CardRarity:
                return table.GetFormatText("SortCardRarity");                
            case ESortSet.Helper_CardLevel:
                return table.GetFormatText("SortCardLevel");
            case ESortSet.Helper_CardType:
                return table.GetFormatText("SortCardType");
            case ESortSet.Helper_CardDiceValue:
                return table.GetFormatText("SortCardDiceValue");
            case ESortSet.TeamStyle_All:
                return table.GetFormatText("SortTeamAll");
            case ESortSet.TeamStyle_NotSerious:
                // The four TeamStyle filters take their label from the team style text helper, not
                // from the common table, so they follow whatever text that helper has for easy,
                // normal, hard and super_hard.
                return Machikoro.TeamStyleExtention.GetText(Machikoro.TeamStyle.easy);
            case ESortSet.TeamStyle_LittleSerious:
                return Machikoro.TeamStyleExtention.GetText(Machikoro.TeamStyle.normal);
            case ESortSet.TeamStyle_Serious:
                return Machikoro.TeamStyleExtention.GetText(Machikoro.TeamStyle.hard);
            case ESortSet.TeamStyle_UltraSerious:
                return Machikoro.TeamStyleExtention.GetText(Machikoro.TeamStyle.super_hard);
            case ESortSet.TeamMember_League:
                return table.GetFormatText("SortRank");
            case ESortSet.TeamMember_Rank:
                return table.GetFormatText("SortOrder");
            case ESortSet.TeamMember_Level:
                return table.GetFormatText("SortLevel");
            case ESortSet.TeamMember_Point:
                return table.GetFormatText("SortPoint");
            case ESortSet.TeamMember_Gold:
                return table.GetFormatText("SortGold");
            case ESortSet.PlayerTitle_Default:
                // The PlayerTitle labels use GetText rather than GetFormatText, as the "Other"
                // label in the rarity separators does.
                return table.GetText("SortPlayerTitleDefault");
            case ESortSet.PlayerTitle_RearityUp:
                return table.GetText("SortPlayerTitleRarityUp");
            case ESortSet.PlayerTitle_RearityDown:
                return table.GetText("SortPlayerTitleRarityDown");
            case ESortSet.PlayerTitle_Get:
                return table.GetText("SortPlayerTitleGet");
            default:
                // Any set without a case, such as Battle_HandCards, gets an empty label.
                return string.Empty;
        }

    }

    /// <summary>
    /// Returns a list of groups in display order, each already sorted by the set's keys. The
    /// caller's list is not modified, but the items are the same objects. For sets up to
    /// Battle_Price, a landmark group is put first and the separation groups follow it.
    /// </summary>
    public static List<List<Machikoro.CardListItem>> SortWithSet(List<Machikoro.CardListItem> list, ESortSet set)
    {
        SortSet sortSet = GetSortSet(set);
        // Works on a copy so that removing landmarks below does not change the caller's list.
        List<Machikoro.CardListItem> newlist = new List<Machikoro.CardListItem>(list);
        List<Machikoro.CardListItem> landmarkList = new List<Machikoro.CardListItem>();
        // Walks backwards so that RemoveAt does not shift items not yet visited. Inserting each
        // landmark at index 0 keeps the landmarks in their input order.
        for (int i = newlist.Count - 1; i >= 0; i--)
        {
            if (newlist[i].Card.Type == Machikoro.CardType.Landmark)
            {
                landmarkList.Insert(0, newlist[i]);
                newlist.RemoveAt(i);
            }
        }

        // Only non-landmark cards are split and sorted.
        List<List<Machikoro.CardListItem>> seperatedList = SeperateList(newlist, sortSet.Seperations);
        List<List<Machikoro.CardListItem>> ret = new List<List<Machikoro.CardListItem>>();
        
        // ランドマークが含まれているならカード一式リストに追加する
        if (set <= ESortSet.Battle_Price)
        {
            // The landmark group is added unsorted and in input order, and it is added even when
            // empty. For every other set the landmarks removed above are left out of the result
            // entirely.
            ret.Add(landmarkList);
        }
        
        for (int i = 0; i < seperatedList.Count; i++)
        {
            // Each group is sorted on its own, so items never move between groups and the group
            // order from SeperateList is kept.
            ret.Add(SortList(seperatedList[i], set));
        }

        return ret;
    }

    /// <summary>
    /// Builds a new sorted list by insertion, leaving the input as it is. An empty input gives an
    /// empty list. The cost grows with the square of the item count, times the number of keys.
    /// Items equal on every key end up in reverse of their input order, because a new item goes in
    /// front of the first existing item that it does not follow.
    /// </summary>
    public static List<Machikoro.CardListItem> SortList(List<Machikoro.CardListItem> list, ESortSet set)
    {
        SortSet sortSet = SortSets[(int)set];
        List<Machikoro.CardListItem> sortedList = new List<Machikoro.CardListItem>();
        for (int i = 0; i < list.Count; i++)
        {
            // The first item has nothing to compare against.
            if (sortedList.Count == 0)
            {
                sortedList.Add(list[i]);
            }
            else
            {
                bool registered = false;
                // Scans the already sorted items from the front to find the first position where
                // the new item belongs.
                for (int j = 0; j < sortedList.Count; j++)
                {
                    int r = 0;
                    // Tries the keys in priority order and stops at the first one that tells the
                    // two cards apart. If every key returns 0, r stays 0 and the items count as
                    // equal.
                    for (int k = 0; k < sortSet.SortTypes.Length; k++)
                    {
                        var sortOrder = sortSet.SortTypes[k];
                        r = Compare(list[i], sortedList[j], sortOrder);
                        if (r != 0) break;
                    }
                    // A result of zero or below means the new item does not come after this one.
                    // For example, with Level_Low, a new level 30 card compared against existing
                    // level 20 gives 20 - 30 = -10, so it is inserted before the level 20 card.
                    if (r <= 0)
                    {
                        registered = true;
                        sortedList.Insert(j, list[i]);
                        break;
                    }
                }
                if (!registered)
                {
                    // The new item follows every existing item, so it goes at the end.
                    sortedList.Add(list[i]);
                }
            }
        }
     
        return sortedList;
    }

    /// <summary>
    /// Dispatches on the separation kind. For None, the single group is the input list object
    /// itself, not a copy. A value with no case leaves the outer list empty, so SortWithSet would
    /// add no sorted groups.
    /// </summary>
    public static List<List<Machikoro.CardListItem>> SeperateList(List<Machikoro.CardListItem> list, ESeperations seperation)
    {
        List<List<Machikoro.CardListItem>> seperatedList = new List<List<Machikoro.CardListItem>>();
        switch (seperation)
        {
            case ESeperations.None:
                seperatedList.Add(list);
                break;
            case ESeperations.CanBuild:
                seperatedList = SeperateCanBuild(list);
                break;
            case ESeperations.CanEvolve:
                seperatedList = SeperateCanEvolve(list);
                break;
            case ESeperations.CanAwaken:
                seperatedList = SeperateCanAwaken(list);
                break;
            case ESeperations.Dice:
                seperatedList = SeperateDice(list);
                break;
            case ESeperations.Rarity:
                seperatedList = SeperateRarity(list);
                break;
            case ESeperations.Rarity_Down:
                seperatedList = SeperateRarityDown(list);
                break;
            case ESeperations.Type:
                seperatedList = SeperateType(list);
                break;
            case ESeperations.Category:
                seperatedList = SeperateCategory(list);
                break;
            case ESeperations.Favorite:
                seperatedList = SeperateFavorite(list);
                break;
            case ESeperations.InUse:
                seperatedList = SeperateInUse(list);
                break;
        }
        return seperatedList;
    }


    /// <summary>
    /// Creates one group per ESeperate_CanBuild value below Max and puts each card into exactly one
    /// of them. The checks run in order, so the first matching condition wins.
    /// </summary>
    public static List<List<Machikoro.CardListItem>> SeperateCanBuild(List<Machikoro.CardListItem> list)
    {
        List<List<Machikoro.CardListItem>> ret = new List<List<Machikoro.CardListItem>>();
        for (int i = 0; i < (int)ESeperate_CanBuild.Max; i++)
        {
            ret.Add(new List<Machikoro.CardListItem>());
        }

        for (int i = 0; i < list.Count; i++)
        {
            // Lack of coins only counts for a card that is not purchased, not unplaceable and not
            // blocked. An unplaceable or blocked card that is also short on coins falls through to
            // the checks below.
            if (list[i].NotEnoughCoin && !list[i].Purchased && !list[i].Unplaceable && !list[i].IsBlocked)
            {
                ret[(int)ESeperate_CanBuild.NotEnoughMedal].Add(list[i]);
            }   
            else if (list[i].Purchased)
            {
                // Purchased is checked before UnPurchasable, so a card with both flags lands in
                // the Purchased group.
                ret[(int)ESeperate_CanBuild.Purchased].Add(list[i]);
            }
            else if (list[i].UnPurchasable)
            {
                ret[(int)ESeperate_CanBuild.UnBuildable].Add(list[i]);
            }
            else
            {
                // This is the fallback for everything else. It includes unplaceable or blocked
                // cards that are neither purchased nor flagged UnPurchasable.
                ret[(int)ESeperate_CanBuild.Buildable].Add(list[i]);
            }
        }
        return ret;
    }
    
    /// <summary>
    /// Sorts each card into one of the ESeperate_CanEvolve groups according to the view model's
    /// evolve check. Failed checks are split by whether the card lacks materials, lacks levels, or
    /// lacks both.
    /// </summary>
    public static List<List<Machikoro.CardListItem>> SeperateCanEvolve(List<Machikoro.CardListItem> list)
    {
        List<List<Machikoro.CardListItem>> ret = new List<List<Machikoro.CardListItem>>();
        for (int i = 0; i < (int)ESeperate_CanEvolve.Max; i++)
        {
            ret.Add(new List<Machikoro.CardListItem>());
        }

        for (int i = 0; i < list.Count; i++)
        {
            // The two false arguments are passed as they stand; the returned permission value
            // alone decides the branch below.
            var error = Machikoro.MachikoroClient.ViewModel.CanEvolve(list[i].Card, false, false);
            if (error == Machikoro.EEvolePermission.OK)
            {
                ret[(int)ESeperate_CanEvolve.CanEvolve].Add(list[i]);
            }
            else if (error != 0)
            {
                
                // 素材を持っているか
                bool hasMaterial = Machikoro.MachikoroClient.ViewModel.HasMaterialForEvolve(list[i].Card);
                
                // 最大まで育てているか
                bool enoughtLevel = list[i].Card.Level >= list[i].Card.MaxLevel;
                
                // With no material and a level below MaxLevel, the card counts as lacking both.
                // With no material but a maxed level, it lacks material only. Any card that has
                // material goes to NotEnoughLevel, even when its level is already at MaxLevel.
                if (!hasMaterial && !enoughtLevel)
                {
                    // レベルが足りない且つ素材もない
                    ret[(int)ESeperate_CanEvolve.NotEnoughBoth].Add(list[i]);
                }
                else if (!hasMaterial)
                {
                    // 素材が足りない 
                    ret[(int)ESeperate_CanEvolve.NotEnoughMaterial].Add(list[i]);
                }
                else
                {
                    // レベルが足りない
                    ret[(int)ESeperate_CanEvolve.NotEnoughLevel].Add(list[i]);
                }
            }
            else
            {
                // Reached only for a result whose integer value is 0 and which is not OK.
                ret[(int)ESeperate_CanEvolve.CantEvolve].Add(list[i]);
            }
        }
        
        return ret;
    }

    /// <summary>
    /// Decides awakening eligibility only by whether MachikoroClient has an evolve recipe for the
    /// card's Id. The card's level, materials and rarity are not checked here.
    /// </summary>
    public static List<List<Machikoro.CardListItem>> SeperateCanAwaken(List<Machikoro.CardListItem> list)
    {
        List<List<Machikoro.CardListItem>> ret = new List<List<Machikoro.CardListItem>>();
        for (int i = 0; i < (int)ESeperate_CanAwaken.Max; i++)
        {
            ret.Add(new List<Machikoro.CardListItem>());
        }

        for (int i = 0; i < list.Count; i++)
        {
            if (Machikoro.MachikoroClient.HasEvolveRecipe(list[i].Card.Id))
            {
                ret[(int)ESeperate_CanAwaken.CanAwaken].Add(list[i]);
            }
            else
            {
                ret[(int)ESeperate_CanAwaken.CantAwaken].Add(list[i]);
            }
        }

        return ret;
    }

    /// <summary>
    /// Groups cards by dice slot. Each dice value has two slots, one for width-1 cards and one for
    /// wider cards, and the last group holds cards with no dice value, sub-ordered by type.
    /// </summary>
    public static List<List<Machikoro.CardListItem>> SeperateDice(List<Machikoro.CardListItem> list)
    {
        List<List<Machikoro.CardListItem>> seperated = new List<List<Machikoro.CardListItem>>();

        // The loop bound is inclusive of MaxDicePatterns + 1, so it creates 25 groups, indexes 0
        // to 24.
        for (int i = 0, iMax = MaxDicePatterns + 1; i <= iMax; i++)
        {
            seperated.Add(new List<Machikoro.CardListItem>());
        }

        // Index 24 is the group for cards with no dice value.
        int dicePatternsIndex = seperated.Count - 1;
        for (int i = 0; i < list.Count; i++)
        {
            // A DiceValueMin of zero or below marks a card with no dice slot.
            if (list[i].Card.Battle.DiceValueMin <= 0)
            {
                seperated[dicePatternsIndex].Add(list[i]);
            }
            else
            {
                Machikoro.CardBattleData battleData = list[i].Card.Battle;
                // Each dice value owns two adjacent slots. For example, DiceValueMin 5 gives index
                // 8 for a width-1 card and 9 for any other width. Values 1 to 12 map into indexes
                // 0 to 23; a value of 13 would land in index 24, the no-dice group, or index 25,
                // past the last group.
                int index = (list[i].Card.Battle.DiceValueMin - 1) * 2;
                if (battleData.Width == 1)
                {
                    seperated[index].Add(list[i]);
                }
                else
                {
                    index++;
                    seperated[index].Add(list[i]);
                }
            }
        }

        // Reorders the no-dice group so that Boost cards come first, then House, then Deco, then
        // every other type. Within each type, cards keep their input order.
        List<List<Machikoro.CardListItem>> seperated2 = new List<List<Machikoro.CardListItem>>();
        Machikoro.CardType[] seperateType = new Machikoro.CardType[] {Machikoro.CardType.Boost,Machikoro.CardType.House,Machikoro.CardType.Deco };
        for (int i = 0; i < seperateType.Length + 1; i++)
        {
            seperated2.Add(new List<Machikoro.CardListItem>());
        }

        for (int i = 0; i < seperated[dicePatternsIndex].Count; i++)
        {
            Machikoro.CardListItem card = seperated[dicePatternsIndex][i];
            Machikoro.CardType type = card.Card.Type;
            bool isContained = false;
            // The three listed types differ from each other, so a card matches at most one of them
            // even though the loop does not break.
            for (int j = 0; j < seperateType.Length; j++)
            {
                if (type == seperateType[j])
                {
                    seperated2[j].Add(card);
                    isContained = true;
                }
            }
            if (!isContained)
            {
                // Cards of any other type go to the extra last bucket.
                seperated2[seperated2.Count - 1].Add(card);
            }
        }
        // The no-dice group is replaced by the concatenation of the type buckets, in the order of
        // the type array.
        seperated[dicePatternsIndex] = new List<Machikoro.CardListItem>();
        for (int i = 0; i < seperated2.Count; i++)
        {
            seperated[dicePatternsIndex].AddRange(seperated2[i]);
        }

        return seperated;
    }
    
    /// <summary>
    /// Splits cards into 8 groups by raw rarity value. A value r from 1 to 7 goes to index 7 - r,
    /// so 7 maps to 0 and 1 maps to 6, and 0 goes to the last index, 7. A value above 7 would give
    /// a negative index.
    /// </summary>
    public static List<List<Machikoro.CardListItem>> SeperateRarity(List<Machikoro.CardListItem> list)
    {
        List<List<Machikoro.CardListItem>> sortedLists = new List<List<Machikoro.CardListItem>>();
        for (int i = 0; i < 8; i++)
        {
            sortedLists.Add(new List<Machikoro.CardListItem>());
        }
        for (int i = 0; i < list.Count; i++)
        {
            int r = (int)list[i].Card.Rarity - 1;
            // With 8 groups this is 6 minus (rarity - 1). For example, a rarity of 3 gives 6 - 2 =
            // 4.
            r = sortedLists.Count - 2 - r;

            // A rarity of 0 would otherwise compute index 7 anyway. The explicit check makes the
            // rule that 0 always goes to the last group independent of the arithmetic above.
            if ((int)list[i].Card.Rarity == 0)
            {
                r = sortedLists.Count - 1;
            }
            sortedLists[r].Add(list[i]);
        }
        return sortedLists;
    }
    
    /// <summary>
    /// Like SeperateRarity but in raw order: a value r from 1 to 7 goes to index r - 1, so 1 maps
    /// to 0 and 7 maps to 6, and 0 goes to index 7.
    /// </summary>
    public static List<List<Machikoro.CardListItem>> SeperateRarityDown(List<Machikoro.CardListItem> list)
    {
        List<List<Machikoro.CardListItem>> sortedLists = new List<List<Machikoro.CardListItem>>();
        for (int i = 0; i < 8; i++)
        {
            sortedLists.Add(new List<Machikoro.CardListItem>());
        }
        for (int i = 0; i < list.Count; i++)
        {
            int r = (int)list[i].Card.Rarity - 1;
            if ((int)list[i].Card.Rarity == 0)
            {
                r = sortedLists.Count - 1;
            }
            sortedLists[r].Add(list[i]);
        }
        return sortedLists;
    }
    
    /// <summary>
    /// Creates one group for each of six types (Blue, Green, Red, Purple, Boost, Deco) plus a
    /// seventh group for all other types. Cards keep their input order within each group.
    /// </summary>
    public static List<List<Machikoro.CardListItem>> SeperateType(List<Machikoro.CardListItem> list)
    {
        List<List<Machikoro.CardListItem>> sortedLists = new List<List<Machikoro.CardListItem>>();
        Machikoro.CardType[] seperateType = new Machikoro.CardType[] {
            Machikoro.CardType.Blue,
            Machikoro.CardType.Green,
            Machikoro.CardType.Red,
            Machikoro.CardType.Purple,
            Machikoro.CardType.Boost,
            Machikoro.CardType.Deco};
        for (int i = 0; i < seperateType.Length + 1; i++)
        {
            sortedLists.Add(new List<Machikoro.CardListItem>());
        }
        for (int i = 0; i < list.Count; i++)
        {
            bool isContained = false;
            for (int j = 0; j < seperateType.Length; j++)
            {
                if (list[i].Card.Type == seperateType[j])
                {
                    sortedLists[j].Add(list[i]);
                    isContained = true;
                }
                else if (list[i].Card.Type == Machikoro.CardType.House && seperateType[j] == Machikoro.CardType.Deco)
                {
                    // House cards are merged into the Deco group, which is why SetSeperatorType
                    // has no separate House heading.
                    sortedLists[j].Add(list[i]);
                    isContained = true;
                }
            }
            if (isContained) continue;

            // Any type not matched above, House aside, goes to the last group.
            sortedLists[sortedLists.Count - 1].Add(list[i]);
        }
        return sortedLists;
    }
    
    /// <summary>
    /// Puts each card into the group whose index is the database's category sort key. It creates 31
    /// groups, so sort keys must lie between 0 and 30. A negative key sends the card to the last
    /// group, index 30.
    /// </summary>
    public static List<List<Machikoro.CardListItem>> SeperateCategory(List<Machikoro.CardListItem> list)
    {
        Machikoro.CardDatabase database = ResourceManager.CardDatabase;
        
        List<List<Machikoro.CardListItem>> sortedLists = new List<List<Machikoro.CardListItem>>();
        for (int i = 0, iMax = 31; i < iMax; i++)
        {
            sortedLists.Add(new List<Machikoro.CardListItem>());
        }

        for (int i = 0; i < list.Count; i++)
        {
            int category = database.GetCategorySortKey(list[i].Card.Category);
            if (category < 0)
            {
                category = sortedLists.Count - 1;
            }
            sortedLists[category].Add(list[i]);
        }

        return sortedLists;
    }

    /// <summary>
    /// Index 0 holds favorites and index 1 everything else, matching the two headings in
    /// SetSeperatorFavorite.
    /// </summary>
    public static List<List<Machikoro.CardListItem>> SeperateFavorite(List<Machikoro.CardListItem> list)
    {
        List<List<Machikoro.CardListItem>> sortedLists = new List<List<Machikoro.CardListItem>>();
        for (int i = 0; i < 2; i++)
        {
            sortedLists.Add(new List<Machikoro.CardListItem>());
        }

        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].Card.IsFavorite)
            {
                sortedLists[0].Add(list[i]);
            }
            else
            {
                sortedLists[1].Add(list[i]);
            }
        }

        return sortedLists;
    }

    /// <summary>
    /// Index 0 holds cards found in any deck by UniqueId and index 1 the rest, matching the two
    /// headings in SetSeperatorInUse.
    /// </summary>
    public static List<List<Machikoro.CardListItem>> SeperateInUse(List<Machikoro.CardListItem> list)
    {
        List<List<Machikoro.CardListItem>> sortedLists = new List<List<Machikoro.CardListItem>>();
        for (int i = 0; i < 2; i++)
        {
            sortedLists.Add(new List<Machikoro.CardListItem>());
        }

        for (int i = 0; i < list.Count; i++)
        {
            if (Machikoro.MachikoroClient.ViewModel.IsCardInAnyDeck(list[i].Card.UniqueId))
            {
                sortedLists[0].Add(list[i]);
            }
            else
            {
                sortedLists[1].Add(list[i]);
            }
        }

        return sortedLists;
    }

    /// <summary>
    /// Fills the separator rows for the set's separation kind. A null array is ignored. Each setter
    /// indexes the array without a length check, so the caller must supply at least as many
    /// separators as that setter labels.
    /// </summary>
    public static void SetupSeperators(ListSeperator[] seperatorList, SortSet sortSet)
    {
        if (seperatorList == null) return;
        
        switch (sortSet.Seperations)
        {
            case ESeperations.None:
                SetSeperatorNone();
                break;
            case ESeperations.Dice:
                SetSeperatorDice(seperatorList);
                break;
            case ESeperations.Rarity:
                SetSeperatorRarity(seperatorList);
                break;
            case ESeperations.Rarity_Down:
                SetSeperatorRarityDown(seperatorList);
                break;
            case ESeperations.Type:
                SetSeperatorType(seperatorList);
                break;
            case ESeperations.Category:
                SetSeperatorCategory(seperatorList);
                break;
            case ESeperations.Favorite:
                SetSeperatorFavorite(seperatorList);
                break;
            case ESeperations.InUse:
                SetSeperatorInUse(seperatorList);
                break;
            case ESeperations.CanBuild:
                SetSeperatorCanBuild(seperatorList);
                break;
            case ESeperations.CanEvolve:
                SetSeperatorEvolve(seperatorList);
                break;
            case ESeperations.CanAwaken:
                SetSeperatorAwaken(seperatorList);
                break;
        }
    }

    /// <summary>
    /// With no separation there is a single group and nothing to label, so the separators are left
    /// untouched.
    /// </summary>
    private static void SetSeperatorNone()
    {
    }


    /// <summary>
    /// Separator i below MaxDicePatterns gets a dice label built from n = i / 2 + 1, mirroring
    /// SeperateDice's slot layout. Index 8 gives "SeperatorDice" with 5, and index 9 gives
    /// "SeperatorDiceSize2" with 5 and 6. Index 23 onwards, which includes the no-dice group at 24,
    /// is labelled "Other".
    /// </summary>
    public static void SetSeperatorDice(ListSeperator[] seperatorList)
    {
        TextTable table = ResourceManager.CommonTextTable;
        
        for (int i = 0; i < seperatorList.Length; i++)
        {
            if (i < MaxDicePatterns)
            {
                int n = i / 2 + 1;
                if (i % 2 == 0)
                {
                    seperatorList[i].SetText(table.GetFormatText("SeperatorDice", n));
                }
                else
                {
                    seperatorList[i].SetText(table.GetFormatText("SeperatorDiceSize2", n, n + 1));
                }

            }
            else
            {
                seperatorList[i].SetText(table.GetFormatText("Other"));
            }
            
            // Every dice separator uses the default bar material, whatever its label.
            seperatorList[i].SetMaterial(EFontValueColor.SortBarDefaut);
        }
    }

    /// <summary>
    /// Labels separators 0 to 7 by position with the rarities in the listed order, to line up with
    /// the 8 groups from SeperateRarity.
    /// </summary>
    public static void SetSeperatorRarity(ListSeperator[] seperatorList)
    {
        Machikoro.CardRarity[] typeKeys = new Machikoro.CardRarity[]
        {
            Machikoro.CardRarity.SSS,
            Machikoro.CardRarity.SS,
            Machikoro.CardRarity.S,
            Machikoro.CardRarity.A,
            Machikoro.CardRarity.B,
            Machikoro.CardRarity.C,
            Machikoro.CardRarity.D,
            Machikoro.CardRarity.None
        };
    
        TextTable textTable = ResourceManager.CommonTextTable;
        TextList rarityTable = ResourceManager.CardRarityHelpTextList;

        string other = textTable.GetText("Other");
        int keyLength = typeKeys.Length;
        for (int i = 0; i < typeKeys.Length; i++)
        {
            Machikoro.CardRarity key = typeKeys[i];
            // A key whose integer value is 0 shows the common "Other" text. Any other key looks up
            // the rarity help text by its raw value.
            string text = (int)key != 0 ? rarityTable.GetText((int)key) : other;

            seperatorList[i].SetText(text);

            if ((int)key == 0)
            {
                seperatorList[i].SetMaterial(EFontValueColor.SortBarDefaut);
            }
            else
            {
                // The material is chosen by position, not by rarity value: for example, the third
                // entry gets material 35 + 2 = 37.
                seperatorList[i].SetMaterial((EFontValueColor)(35 + i));
            }
        }

    }

    /// <summary>
    /// Same as SetSeperatorRarity but with the rarities in the opposite order, to line up with
    /// SeperateRarityDown. Because the material still comes from 35 plus the position, a rarity
    /// gets a different material here: D is at position 0 and gets 35, while in SetSeperatorRarity
    /// it sits at position 6 and gets 41.
    /// </summary>
    public static void SetSeperatorRarityDown(ListSeperator[] seperatorList)
    {
        Machikoro.CardRarity[] typeKeys = new Machikoro.CardRarity[]
        {
            Machikoro.CardRarity.D,
            Machikoro.CardRarity.C,
            Machikoro.CardRarity.B,
            Machikoro.CardRarity.A,
            Machikoro.CardRarity.S,
            Machikoro.CardRarity.SS,
            Machikoro.CardRarity.SSS,
            Machikoro.CardRarity.None
        };
    
        TextTable textTable = ResourceManager.CommonTextTable;
        TextList rarityTable = ResourceManager.CardRarityHelpTextList;

        string other = textTable.GetText("Other");
        int keyLength = typeKeys.Length;
        for (int i = 0; i < typeKeys.Length; i++)
        {
            Machikoro.CardRarity key = typeKeys[i];
            string text = (int)key != 0 ? rarityTable.GetText((int)key) : other;

            seperatorList[i].SetText(text);

            if ((int)key == 0)
            {
                seperatorList[i].SetMaterial(EFontValueColor.SortBarDefaut);
            }
            else
            {
                seperatorList[i].SetMaterial((EFontValueColor)(35 + i));
            }
        }
    }

    
    /// <summary>
    /// Writes seven headings in the same order as SeperateType's groups, with the last one being
    /// "Other". Boost and Deco share the white material. Separator 7 and any after it are labelled
    /// "UnPurchasable" with the default material.
    /// </summary>
    public static void SetSeperatorType(ListSeperator[] seperatorList)
    {
        TextTable commonTable = ResourceManager.CommonTextTable;
        TextList typeTable = ResourceManager.CardTypeTextList;
        string[] keys =
        {
            typeTable.GetText((int)Machikoro.CardType.Blue),
            typeTable.GetText((int)Machikoro.CardType.Green),
            typeTable.GetText((int)Machikoro.CardType.Red),
            typeTable.GetText((int)Machikoro.CardType.Purple),
            typeTable.GetText((int)Machikoro.CardType.Boost),
            typeTable.GetText((int)Machikoro.CardType.Deco),
            commonTable.GetText("Other")
        };
        EFontValueColor[] materials = 
        {
            EFontValueColor.SortBarBlue,
            EFontValueColor.SortBarGreen,
            EFontValueColor.SortBarRed,
            EFontValueColor.SortBarPurple,
            EFontValueColor.SortBarWhite,
            EFontValueColor.SortBarWhite,
            EFontValueColor.SortBarDefaut
        };
        
        for (int i = 0; i < keys.Length; i++)
        {
            seperatorList[i].SetText(keys[i]);
            seperatorList[i].SetMaterial(materials[i]);
        }
        // Covers separators beyond the seven group headings, if the caller passes more.
        for (int i = keys.Length; i < seperatorList.Length; i++)
        {
            seperatorList[i].SetText(commonTable.GetText("UnPurchasable"));
            seperatorList[i].SetMaterial(materials[materials.Length - 1]);
            
        }
    }

    /// <summary>
    /// Orders the listed categories by the database's category sort key, then labels separators 0
    /// upwards in that order with each category's icon text on a blue bar. SeperateCategory places
    /// cards at the index equal to their sort key, so heading i matches group i only where the keys
    /// run 0, 1, 2 and so on without gaps.
    /// </summary>
    public static void SetSeperatorCategory(ListSeperator[] seperatorList)
    {
        var categoryTextTable = ResourceManager.CardCategoryTextList;
        var commonTable = ResourceManager.CommonTextTable;
        var database = ResourceManager.CardDatabase;
        Machikoro.CardCategory[] typeKeys = new Machikoro.CardCategory[]
        {
            Machikoro.CardCategory.Field,
            Machikoro.CardCategory.Farm,
            Machikoro.CardCategory.Orchid,
            Machikoro.CardCategory.FlowerBed,
            
            Machikoro.CardCategory.Material,
            Machikoro.CardCategory.Shop,
            Machikoro.CardCategory.Factory,
            Machikoro.CardCategory.Market,
            
            Machikoro.CardCategory.Food,
            Machikoro.CardCategory.Entertainment,
            Machikoro.CardCategory.Inn,

            Machikoro.CardCategory.Advertisement,
            Machikoro.CardCategory.Transport,
            Machikoro.CardCategory.Utility,
            Machikoro.CardCategory.Monument,
            Machikoro.CardCategory.Company,
            Machikoro.CardCategory.Fasion,
            Machikoro.CardCategory.House,
            Machikoro.CardCategory.Learning,

            Machikoro.CardCategory.Sake,
            Machikoro.CardCategory.Sport,
            Machikoro.CardCategory.Medal,
            Machikoro.CardCategory.None
        };

        List<Machikoro.CardCategory> list = new List<Machikoro.CardCategory>();

        for (int i = 0; i < typeKeys.Length; i++)
        {
            // This is an insertion by sort key. The strict less-than test places a category after
            // any already-placed category with an equal key, so ties keep the listing order.
            int key = database.GetCategorySortKey(typeKeys[i]);
            bool registered = false;
            for (int j = 0; j < list.Count; j++)
            {
                int comp = database.GetCategorySortKey(list[j]);
                if (key < comp)
                {
                    list.Insert(j, typeKeys[i]);
                    registered = true;
                    break;
                }
            }
            if (!registered)
            {
                list.Add(typeKeys[i]);
            }
        }
        
        // The headings use the category icon text list, indexed by the raw category value.
        TextList textTable = ResourceManager.CardCategoryIconTextList;

        for (int i = 0; i < list.Count; i++)
        {
            seperatorList[i].SetText(textTable.GetText((int)list[i]));
            seperatorList[i].SetMaterial(EFontValueColor.SortBarBlue);
        }
    }

    /// <summary>
    /// Two headings, favorite first, in the index order SeperateFavorite uses.
    /// </summary>
    public static void SetSeperatorFavorite(ListSeperator[] seperatorList)
    {
        string[] keys =
        {
            "SortFavorite",
            "Normal"
        };

        TextTable table = ResourceManager.CommonTextTable;
        for (int i = 0; i < keys.Length; i++)
        {
            seperatorList[i].SetText(table.GetFormatText(keys[i]));
            seperatorList[i].SetMaterial(EFontValueColor.SortBarDefaut);
        }
    }

    /// <summary>
    /// Two headings, in use first, in the index order SeperateInUse uses.
    /// </summary>
    public static void SetSeperatorInUse(ListSeperator[] seperatorList)
    {
        string[] keys =
        {
            "InUseAtDeck",
            "NotInUse"
        };

        TextTable table = ResourceManager.CommonTextTable;
        for (int i = 0; i < keys.Length; i++)
        {
            seperatorList[i].SetText(table.GetFormatText(keys[i]));
            seperatorList[i].SetMaterial(EFontValueColor.SortBarDefaut);
        }
    }

    /// <summary>
    /// Labels separators 0 to 3 by position. They match SeperateCanBuild's groups only if
    /// ESeperate_CanBuild orders Buildable, NotEnoughMedal, UnBuildable and Purchased in this same
    /// order.
    /// </summary>
    public static void SetSeperatorCanBuild(ListSeperator[] seperatorList)
    {
        string[] keys =
        {
            "Purchasable",
            "NotEnoughMedal",
            "UnPurchasable",
            "Purchased"
        };

        TextTable table = ResourceManager.CommonTextTable;
        for (int i = 0; i < keys.Length; i++)
        {
            seperatorList[i].SetText(table.GetFormatText(keys[i]));
            seperatorList[i].SetMaterial(EFontValueColor.SortBarDefaut);
        }
    }

    /// <summary>
    /// Labels separators 0 to 4 by position. They match SeperateCanEvolve's groups only if
    /// ESeperate_CanEvolve lists CanEvolve, NotEnoughLevel, NotEnoughMaterial, NotEnoughBoth and
    /// CantEvolve in this order.
    /// </summary>
    public static void SetSeperatorEvolve(ListSeperator[] seperatorList)
    {
        string[] keys =
        {
            "CanEvolve",
            "NotEnoughLevel",
            "NotEnoughMaterial",
            "NotEnoughBoth",
            "NoEvolve"
        };

        TextTable table = ResourceManager.CommonTextTable;
        for (int i = 0; i < keys.Length; i++)
        {
            seperatorList[i].SetText(table.GetFormatText(keys[i]));
            seperatorList[i].SetMaterial(EFontValueColor.SortBarDefaut);
        }
    }
    /// <summary>
    /// Labels separators 0 and 1 by position, to line up with the CanAwaken and CantAwaken groups.
    /// </summary>
    public static void SetSeperatorAwaken(ListSeperator[] seperatorList)
    {
        string[] keys =
        {
            "CanAwaken",
            "CantAwaken",
        };

        TextTable table = ResourceManager.CommonTextTable;
        for (int i = 0; i < keys.Length; i++)
        {
            seperatorList[i].SetText(table.GetFormatText(keys[i]));
            seperatorList[i].SetMaterial(EFontValueColor.SortBarDefaut);
        }
    }


    /// <summary>
    /// Returns a negative value, zero or a positive value for one key. SortList reads zero or below
    /// as "card1 goes before card2", and zero also passes the decision on to the next key. Most
    /// cases are a plain subtraction, so only the sign matters and the size does not.
    /// </summary>
    private static int Compare(Machikoro.CardListItem card1, Machikoro.CardListItem card2, ESort sort)
    {
        switch (sort)
        {
            case ESort.Dice_High:
            {
                // The dice value is DiceValueMin plus Battle.Width. A sum of zero or below is
                // treated as 15, so a card without dice counts as higher than any sum up to 14.
                // For example, min 3 and width 2 give 5.
                int value1 = card1.Card.Battle.DiceValueMin + card1.Card.Battle.Width;
                int value2 = card2.Card.Battle.DiceValueMin + card2.Card.Battle.Width;
                if (value1 <= 0) value1 = 15;
                if (value2 <= 0) value2 = 15;
                return value1 - value2;
            }
            case ESort.Dice_Low:
            {
                int value1 = card1.Card.Battle.DiceValueMin + card1.Card.Battle.Width;
                int value2 = card2.Card.Battle.DiceValueMin + card2.Card.Battle.Width;
                if (value1 <= 0) value1 = 15;
                if (value2 <= 0) value2 = 15;
                return value2 - value1;
            }
            case ESort.Type_High:
            {
                // Type values of 4 and above are clamped to 4, so all such types compare as equal
                // on this key and fall through to the next key.
                int value1 = (int)card1.Card.Type >= 4 ? 4 : (int)card1.Card.Type;
                int value2 = (int)card2.Card.Type >= 4 ? 4 : (int)card2.Card.Type;
                return value1 - value2;
            }
            case ESort.Type_Low:
            {
                int value1 = (int)card1.Card.Type >= 4 ? 4 : (int)card1.Card.Type;
                int value2 = (int)card2.Card.Type >= 4 ? 4 : (int)card2.Card.Type;
                return value2 - value1;
            }
            // Uses the database's category sort key rather than the raw category value, the same
            // key SeperateCategory uses for group indexes.
            case ESort.Category_High:
                {
                    var database = ResourceManager.CardDatabase;
                    return database.GetCategorySortKey(card1.Card.Category) -
                           database.GetCategorySortKey(card2.Card.Category);
                }
            case ESort.Category_Low:
                {
                    var database = ResourceManager.CardDatabase;
                    return database.GetCategorySortKey(card2.Card.Category) -
                           database.GetCategorySortKey(card1.Card.Category);
                }
            case ESort.Rarity_High:
                return ((int)card1.Card.Rarity) - ((int)card2.Card.Rarity);
            case ESort.Rarity_Low:
                return ((int)card2.Card.Rarity) - ((int)card1.Card.Rarity);
            // The ID keys compare Card.SortKey, not Card.Id.
            case ESort.ID_High:
                return card1.Card.SortKey - card2.Card.SortKey;
            case ESort.ID_Low:
                return card2.Card.SortKey - card1.Card.SortKey;
            case ESort.Level_High:
                return card1.Card.Level - card2.Card.Level;
            case ESort.Level_Low:
                return card2.Card.Level - card1.Card.Level;
            case ESort.Favorite_High:
                {
                    // Favorites count as 1 and others as 0. Under SortList, Favorite_High
                    // therefore places non-favorites before favorites when all earlier keys are
                    // equal.
                    int value1 = card1.Card.IsFavorite ? 1 : 0;
                    int value2 = card2.Card.IsFavorite ? 1 : 0;
                    return value1 - value2;
                }
            case ESort.Favorite_Low:
                {
                    int value1 = card1.Card.IsFavorite ? 1 : 0;
                    int value2 = card2.Card.IsFavorite ? 1 : 0;
                    return value2 - value1;
                }
            // The price keys compare BattlePrice, while the Sell keys below compare SellPrice.
            case ESort.Price_High:
                return card1.Card.BattlePrice - card2.Card.BattlePrice;
            case ESort.Price_Low:
                return card2.Card.BattlePrice - card1.Card.BattlePrice;
            case ESort.Sell_High:
                return card1.Card.SellPrice - card2.Card.SellPrice;        
            case ESort.Sell_Low:
                return card2.Card.SellPrice - card1.Card.SellPrice;
            case ESort.New_High:
                // Never returns 0, even for equal UniqueIds, so it always settles the comparison.
                // Under SortList, a new item goes in front of the first existing item whose
                // UniqueId is not larger, which puts larger UniqueIds first. New_Low puts smaller
                // UniqueIds first.
                return card2.Card.UniqueId > card1.Card.UniqueId ? 1 : -1;
            case ESort.New_Low:
                return card1.Card.UniqueId > card2.Card.UniqueId ? 1 : -1;
            case ESort.ExpGain_High:
                return card1.Card.MaterialExp - card2.Card.MaterialExp;
            case ESort.ExpGain_Low:
                return card2.Card.MaterialExp - card1.Card.MaterialExp;
            case ESort.Income_High:
                return card1.Card.Battle.EffectParam.Income - card2.Card.Battle.EffectParam.Income;
            case ESort.Income_Low:
                return card2.Card.Battle.EffectParam.Income - card1.Card.Battle.EffectParam.Income;
            case ESort.Size_High:
                {
                    // Size is the town footprint, Width times Depth. For example, a 2 by 3 card
                    // gives 6 and beats a 1 by 4 card's 4 on this key.
                    int value1 = card1.Card.Town.Width * card1.Card.Town.Depth;
                    int value2 = card2.Card.Town.Width * card2.Card.Town.Depth;
                    return value1 - value2;
                }
            case ESort.Size_Low:
                {
                    int value1 = card1.Card.Town.Width * card1.Card.Town.Depth;
                    int value2 = card2.Card.Town.Width * card2.Card.Town.Depth;
                    return value2 - value1;
                }
            case ESort.Width_High:
                return card1.Card.Town.Width - card2.Card.Town.Width;
            case ESort.Width_Low:
                return card2.Card.Town.Width - card1.Card.Town.Width;
            case ESort.Awaken_High:
                // The float difference is scaled by 10000 and truncated toward zero, so rates
                // closer together than 0.0001 count as equal. For example, 0.50 against 0.49995
                // gives 0.5, which truncates to 0.
                return (int)((card1.Card.AwakenRate - card2.Card.AwakenRate) * 10000.0f);
            case ESort.Awaken_Low:
                return (int)((card2.Card.AwakenRate - card1.Card.AwakenRate) * 10000.0f);
        }
        // Every named ESort member has a case above, so this is reached only for a value outside
        // those members. It treats the two cards as equal on that key.
        return 0;
    }
}
