using System;
using Object = UnityEngine.Object;
using UnityEngine;
using Color = UnityEngine.Color;
using Quaternion = UnityEngine.Quaternion;
using Light = UnityEngine.Light;
using MasterData;

/// <summary>
/// Values are implicit, starting at 0 in declaration order. Inserting or reordering a member shifts
/// every later value, so if these values are stored or sent as integers, add new members at the
/// end.
/// </summary>
public enum ESortSet
{
    Battle_Rarity,
    Battle_Dice,
    Battle_Type,
    Battle_Category,
    Battle_Price,
    Battle_HandCards,
    Dice,
    Type,
    Category,
    Sell_Price,
    Favorite_Level,
    Favorite_Rarity,
    New_Level,
    New_Rarity,
    ExpGain,
    Price,
    Evolve_Dice,
    Evolve_Rarity_Level,
    Evolve_Rarity_Rarity,
    Evolve_Type,
    Evolve_Category,
    Evolve_CardID,
    Size,
    Price_For_Sell,
    InUse_Level,
    InUse_Rarity,
    Rarity_Level,
    Rarity_Rarity,
    CardID,
    Awaken_Rarity,
    Awaken_Rate,
    Awaken_Rate_General,
    Level,
    Book_Dice,
    Book_Type,
    Book_Category,
    Book_Rarity,
    Book_Price,
    CardID_Chara,
    Friend_FriendPoint,
    Friend_PlayerRank,
    Friend_PlayerLevel,
    Friend_TeamMember,
    Friend_LastLogin,
    Helper_CardDiceValue,
    Helper_CardType,
    Helper_CardRarity,
    Helper_CardLevel,
    Helper_FriendPoint,
    Helper_PlayerRank,
    Helper_PlayerLevel,
    Helper_TeamMember,
    TeamStyle_All,
    TeamStyle_NotSerious,
    TeamStyle_LittleSerious,
    TeamStyle_Serious,
    TeamStyle_UltraSerious,
    TeamMember_League,
    TeamMember_Rank,
    TeamMember_Level,
    TeamMember_Point,
    TeamMember_Gold,
    PlayerTitle_Default,
    PlayerTitle_RearityUp,
    PlayerTitle_RearityDown,
    PlayerTitle_Get,
}
