/*
 * Conditions that can trigger a magic card, numbered implicitly from None at 0 to
 * MyCardInTalonCountOver at 24; they include reach, bankrupt, and count or coin thresholds for
 * oneself or the enemy team.
 */
namespace Machikoro
{
    public enum MagicCardTriggerConditionType
    {
        None,
        NotUse,
        EnemyTeamReach,
        MyReach,
        EnableBankrupt,
        DisableBankrupt,
        MyHandCardCountOver,
        MyHandCardCountUnder,
        EnemyTeamHandCardCountOver,
        EnemyTeamHandCardCountUnder,
        MyCoinOver,
        MyCoinUnder,
        EnemyTeamCoinOver,
        EnemyTeamCoinUnder,
        MyTeamSuspendCountOver,
        RoundOver,
        MyColorFacilityCountOver,
        EnemyTeamColorFacilityCountOver,
        MyCategoryFacilityCountOver,
        EnemyTeamCategoryFacilityCountOver,
        MyFacilityCountOver,
        SelectedPlayerInLocalPlayer,
        SelectedPlayerCoinOver,
        MyCardInCemetaryCountOver,
        /// <summary>
        /// MyCardInTalonCountOver is 24, the last value.
        /// </summary>
        MyCardInTalonCountOver
    }
}
