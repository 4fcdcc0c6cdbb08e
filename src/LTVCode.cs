/// <summary>
/// Consecutive milestone codes, running from Start at 8099 through RankingBattle at 8108.
/// </summary>
public enum LTVCode
{
    Start = 8099,
    Agree = 8100,
    SelectAvatar = 8101,
    SetPlayerName = 8102,
    ClearTutorial01 = 8103,
    ClearTutorial = 8104,
    ClearQuest1_3 = 8105,
    FirstPurchase = 8106,
    Purchase = 8107,
    RankingBattle = 8108,
}
