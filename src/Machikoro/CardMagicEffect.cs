/*
 * Effects a magic card can apply, numbered consecutively from None at 0 to ResetMagicEffect at 36;
 * each value from 1 to 36 has a second name in the set running from MorningListenJackpot to
 * KeepCurrentPopular, so both sets cover the same 36 values.
 */
namespace Machikoro
{
    public enum CardMagicEffect
    {
        None,
        AnotherDraw,
        DestroyCard,
        TakeCard,
        TakeCoin,
        GetCoin,
        GetCoinEverySuspendedCard,
        GetCoinEveryMySuspendedCard,
        RevertCard,
        RevertAllLowPriceCards,
        ResumeCard,
        SuspendCard,
        TypeSuspendCard,
        OverwriteMiracleProbability,
        EnableDiceReroll,
        CardIncomeRateBonus,
        CardIncomeRateOnus,
        CategoryIncomeRateBonus,
        CategoryIncomeRateOnus,
        TypeIncomeRateBonus,
        TypeIncomeRateOnus,
        ForceDiceValueOdd,
        ForceDiceValueEven,
        IncleaseDiceValue,
        DecleaseDiceValue,
        ReturnHandCardAndDraw,
        ReturnFacilityCardInCemetery,
        ReturnCardInCemetery,
        ControlDiceNum,
        CardPriceBonus,
        CardPriceOnus,
        TurnIncomeBonus,
        TurnIncomeOnus,
        SealMagicCard,
        BlockSelectingMagicTarget,
        BlockOverwriteCard,
        ResetMagicEffect,
        // The names the effect tables in CardEnumTypeExtension give the same values.
        MorningListenJackpot = 1,
        FunKindergarten = 2,
        LocationBranding = 3,
        Reorder = 4,
        Limited = 5,
        SellingAgentCooperative = 6,
        LongTermOrderFee = 7,
        ChargedFlowerBed = 8,
        StrictLegKeeping = 9,
        PrimUpGift = 10,
        Dormancy = 11,
        BusinessTrip = 12,
        StampRally = 13,
        Smile = 14,
        /// <summary>
        /// DiceRollDirecting is 15 and equals CardIncomeRateBonus; the dice members of the first
        /// set sit at ForceDiceValueOdd 21 to DecleaseDiceValue 24 and at ControlDiceNum 28.
        /// </summary>
        DiceRollDirecting = 15,
        DiceStickDirecting = 16,
        OvertimeIncomeIncrease = 17,
        TransferProperty = 18,
        HolidayAssignment = 19,
        ChangeBusinessCategory = 20,
        RentForAll = 21,
        RentForOwn = 22,
        PersonnelTransition = 23,
        ChangeOfProductionLineStructure = 24,
        FixedAssetTaxCorrection = 25,
        ExtendBusinessHoursToNight = 26,
        ExtendBusinessHoursToMorning = 27,
        BudgetExecution = 28,
        UsingTechniqueTransform = 29,
        AttendingToSupporters = 30,
        OpenMyHand = 31,
        OpenOthersHand = 32,
        IncreasePopular = 33,
        IncreasePopularEquals = 34,
        IncreasePopularTop = 35,
        /// <summary>
        /// KeepCurrentPopular is 36, the same as ResetMagicEffect, the last value of the first set.
        /// </summary>
        KeepCurrentPopular = 36,
    }
}
