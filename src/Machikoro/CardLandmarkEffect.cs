/*
 * Effects a landmark card can apply, numbered 0 to 27 in list order; every value from 1 to 27 also
 * has a name in a second set, StreetVendor to Airport, which matches the first set one for one by
 * value.
 */
namespace Machikoro
{
    public enum CardLandmarkEffect
    {
        None,
        Bunkrupt,
        TakeAnotherTurnIfMatchingDice,
        RestTurnAfterActivatingLandmark,
        SelectableDiceNum,
        ForceDiceNum,
        IncreaseDiceValue,
        InvalidateDiceValue,
        Rerollable,
        ActivatableCardNum,
        NotActivatingBonus,
        LimitIncome,
        SystemRateBonus,
        TurnIncomeBonus,
        IncomeBonus,
        IncomeBonusOfCardType,
        IncomeBonusOfCardCategory,
        PriceBonus,
        PriceBonusOfCardType,
        PriceBonusOfCardCategory,
        SuspendOnEffected,
        SuspendOnEffectedOfCardType,
        SuspendOnEffectedOfCardCategory,
        DisablePlaceSameCard,
        DisableSuspend,
        DisableMiracle,
        EnableUsingMultiMagicCard,
        DisableFacilityOverwrite,
        // The names the effect tables in CardEnumTypeExtension give the same values.
        StreetVendor = 1,
        OfficeSupporter = 2,
        EventVenue = 3,
        StudentGathering = 4,
        RotationSushiBar = 5,
        EarthquakeDisaster = 6,
        DiningCapacity = 7,
        BusinessCapacity = 8,
        AuctionSiteDrawing = 9,
        ConcentratedSupervision = 10,
        TheosophicalEpiphany = 11,
        OldTownSurprise = 12,
        ScarcityProduct = 13,
        StrongDance = 14,
        LevelUpResearch = 15,
        CreativeConcept = 16,
        WildHighGraduate = 17,
        SelfDefenseForce = 18,
        WellDoneUnderExaminationByTheHighCourt = 19,
        HowAreYou = 20,
        PrivateSchool = 21,
        SuddenRich = 22,
        Gym = 23,
        CompanyTrip = 24,
        Factory = 25,
        Harbor = 26,
        /// <summary>
        /// Airport is 27, the same as DisableFacilityOverwrite, so both sets of names end together
        /// and a switch can label only one of the two.
        /// </summary>
        Airport = 27,
    }
}
