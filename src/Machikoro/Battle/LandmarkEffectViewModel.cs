/*
 * Builds the current rule changes granted by landmarks from the battle state. Refresh first resets
 * every property to its default, then walks the battle's landmark list and applies each qualifying
 * landmark's effect through one switch. RefreshForSim does the same but also counts one chosen
 * landmark, so a caller can preview the rules as if it were active. Properties are read-only from
 * outside and reflect the last refresh until the next one.
 */
using System;

namespace Machikoro.Battle {
    // ランドマーク効力値
    public class LandmarkEffectViewModel {
        /// <summary>
        /// Supplies the landmark id list, the placement info and the card data read on every
        /// refresh.
        /// </summary>
        private BattleContext Battle;

        public LandmarkEffectViewModel(BattleContext battle) {
            this.Battle = battle;
            // Each array gets one slot per enum value and is later indexed by (int)type or
            // (int)category.
            this.IncomeBonusOfCardType = new Fixed[Utils.EnumLength<CardType>()];
            this.IncomeBonusOfCardCategory = new Fixed[Utils.EnumLength<CardCategory>()];
            this.PriceBonusOfCardType = new Fixed[Utils.EnumLength<CardType>()];
            this.PriceBonusOfCardCategory = new Fixed[Utils.EnumLength<CardCategory>()];
            this.SuspendOnEffectedOfCardType = new bool[Utils.EnumLength<CardType>()];
            this.SuspendOnEffectedOfCardCategory = new bool[Utils.EnumLength<CardCategory>()];
            // Must run after the arrays are allocated, because Reset loops over them.
            Refresh();
        }

        public bool IsBunkruptRuleEnabled { get; private set; }
        public bool IsMatchingDiceRuleEnabled { get; private set; }
        public bool RestsTurnAfterActivatingLandmark { get; private set; }
        public int IncreasingDiceValue { get; private set; }
        /// <summary>
        /// Bit n set means n is an allowed dice count.
        /// </summary>
        public int RollableDiceNumBits { get; private set; }
        /// <summary>
        /// Bit n set marks dice value n as invalid.
        /// </summary>
        public int InvalidatedDiceValueBits { get; private set; }
        public int ActivatableCardNum { get; private set; }
        public int RerollableCount { get; private set; }
        public int LimitIncome { get; private set; }
        public int NotActivationBonus { get; private set; }
        public Fixed SystemIncomeBonus { get; private set; }
        public Fixed TurnIncomeBonus { get; private set; }
        public Fixed IncomeBonus { get; private set; }
        public Fixed[] IncomeBonusOfCardType { get; private set; }
        public Fixed[] IncomeBonusOfCardCategory { get; private set; }
        public Fixed PriceBonus { get; private set; }
        public Fixed[] PriceBonusOfCardType { get; private set; }
        public Fixed[] PriceBonusOfCardCategory { get; private set; }
        public bool SuspendOnEffected { get; private set; }
        public bool[] SuspendOnEffectedOfCardType { get; private set; }
        public bool[] SuspendOnEffectedOfCardCategory { get; private set; }
        public bool DisablePlaceSameCard { get; private set; }
        public bool DisableSuspend { get; private set; }
        public bool DisableMiracle { get; private set; }
        public bool EnableUsingMultiMagicCard { get; private set; }
        public bool DisableFacilityOverwrite { get; private set; }

        /// <summary>
        /// Example: after InvalidateDiceValue with values {7}, the bits are 128, so
        /// IsDiceValueValid(7) is false and IsDiceValueValid(6) is true. C# uses only the low five
        /// bits of an int shift count.
        /// </summary>
        public bool IsDiceValueValid(int diceValue) { return (InvalidatedDiceValueBits & (1 << diceValue)) == 0; }

        public void Reset() {
            IsBunkruptRuleEnabled = false;
            IsMatchingDiceRuleEnabled = false;
            RestsTurnAfterActivatingLandmark = false;
            IncreasingDiceValue = 0;
            // 2 is bit 1, so only the count 1 is set until a landmark changes the set.
            RollableDiceNumBits = 2;
            InvalidatedDiceValueBits = 0;
            ActivatableCardNum = 1;
            RerollableCount = 0;
            // int.MaxValue acts as no cap until a LimitIncome landmark sets one.
            LimitIncome = int.MaxValue;
            NotActivationBonus = 0;
            SystemIncomeBonus = Fixed.FromInt(0);
            TurnIncomeBonus = Fixed.FromInt(0);
            IncomeBonus = Fixed.FromInt(0);
            PriceBonus = Fixed.FromInt(0);
            SuspendOnEffected = false;

            // All three type arrays share one length, so one loop clears them together. The
            // category loop below does the same for its arrays.
            for (var i = 0; i < IncomeBonusOfCardType.Length; i++) {
                IncomeBonusOfCardType[i] = Fixed.FromInt(0);
                PriceBonusOfCardType[i] = Fixed.FromInt(0);
                SuspendOnEffectedOfCardType[i] = false;
            }
            for (var i = 0; i < IncomeBonusOfCardCategory.Length; i++) {
                IncomeBonusOfCardCategory[i] = Fixed.FromInt(0);
                PriceBonusOfCardCategory[i] = Fixed.FromInt(0);
                SuspendOnEffectedOfCardCategory[i] = false;
            }
            DisablePlaceSameCard = false;
            DisableSuspend = false;
            DisableMiracle = false;
            EnableUsingMultiMagicCard = false;
            DisableFacilityOverwrite = false;
        }

        public void Refresh() {
            // Normal refresh: only landmarks whose placement reports IsActivated contribute.
            Refresh((a) => a.IsActivated);
        }

        /// <summary>
        /// Landmarks combine in different ways. Flags OR together, IncreasingDiceValue sums, and
        /// the dice bit sets accumulate. Scalar values such as RerollableCount, ActivatableCardNum,
        /// LimitIncome and the bonuses are overwritten, so the last landmark in list order wins.
        /// </summary>
        private void Refresh(Func<PlacementInfo, bool> activateCheck) {
            Reset();
            for (var i = 0; i < Battle.LandmarkCount; i++) {
                var id = Battle.LandmarkBattleCardIdList[i];
                var landmark = Battle.Stage.GetPlacementInfo(id);
                // The assert reports a missing placement, and the null check below then skips that
                // landmark instead of failing.
                Battle.checkAssert(landmark != null);
                if (landmark != null && activateCheck(landmark)) {
                    var ls = Battle.GetBattleCard(id);
                    var effect = ls.Battle.Effect;
                    var param = ls.Battle.EffectParam;
                    // A missing param or Values array falls back to income 0 and value 0, so a
                    // landmark without parameters sets its numeric effect to zero.
                    var income = (param != null) ? param.Income : 0;
                    var values = (param != null) ? param.Values : null;
                    var valuesLength = (values != null) ? values.Length : 0;
                    // The scalar cases use only the first entry of Values. The dice-set cases read
                    // the whole array.
                    var value = ((valuesLength > 0) ? values[0] : 0);

                    switch (effect.LandmarkEffect) {
                    case CardLandmarkEffect.Bunkrupt:
                        IsBunkruptRuleEnabled = true;
                        break;
                    case CardLandmarkEffect.TakeAnotherTurnIfMatchingDice:
                        IsMatchingDiceRuleEnabled = true;
                        break;
                    case CardLandmarkEffect.RestTurnAfterActivatingLandmark:
                        RestsTurnAfterActivatingLandmark = true;
                        break;
                    case CardLandmarkEffect.SelectableDiceNum:
                        // Adds bits to the existing set. Example: values {1,2} with the default 2
                        // give 2|2|4 = 6. The & 0x1f keeps each shift count within 0..31.
                        for (var j = 0; j < valuesLength; j++) { RollableDiceNumBits |= 1 << (values[j] & 0x1f); }
                        break;
                    // Example: values {3,4} give 8, then 8|16 = 24, and the default 2 is dropped.
                    // With no values the loop does not run, so the previous set stays.
                    case CardLandmarkEffect.ForceDiceNum:
                        // The values together replace the set, so only they stay. This shift is
                        // not masked.
                        for (var j = 0; j < valuesLength; j++) { RollableDiceNumBits = ((j == 0) ? 0 : RollableDiceNumBits) | (1 << values[j]); }
                        break;
                    case CardLandmarkEffect.IncreaseDiceValue:
                        // Sums across landmarks, unlike the scalar cases, which overwrite.
                        IncreasingDiceValue += value;
                        break;
                    case CardLandmarkEffect.InvalidateDiceValue:
                        for (var j = 0; j < valuesLength; j++) {
                            InvalidatedDiceValueBits |= 1 << (values[j] & 0x1f);
                        }
                        break;
                    case CardLandmarkEffect.Rerollable:
                        RerollableCount = value;
                        break;
                    case CardLandmarkEffect.ActivatableCardNum:
                        ActivatableCardNum = value;
                        break;
                    case CardLandmarkEffect.NotActivatingBonus:
                        // Reads param.Income rather than Values.
                        NotActivationBonus = income;
                        break;
                    case CardLandmarkEffect.LimitIncome:
                        LimitIncome = value;
                        break;
                    case CardLandmarkEffect.SystemRateBonus:
                        // Example: value 50 gives FromPercent(50), which is Raw 500, or 0.5.
                        SystemIncomeBonus = Fixed.FromPercent(value);
                        break;
                    case CardLandmarkEffect.TurnIncomeBonus:
                        TurnIncomeBonus = Fixed.FromPercent(value);
                        break;
                    case CardLandmarkEffect.IncomeBonus:
                        IncomeBonus = Fixed.FromPercent(value);
                        break;
                    case CardLandmarkEffect.IncomeBonusOfCardType:
                        if (param != null && param.Types != null) {
                            for (var j = 0; j < param.Types.Length; j++) {
                                var type = param.Types[j];
                                // Every listed type gets the same first value. A later landmark
                                // that names the same type overwrites it.
                                IncomeBonusOfCardType[(int)type] = Fixed.FromPercent(value);
                            }
                        }
                        break;
                    case CardLandmarkEffect.IncomeBonusOfCardCategory:
                        if (param != null && param.Categories != null) {
                            for (var j = 0; j < param.Categories.Length; j++) {
                                var category = param.Categories[j];
                                IncomeBonusOfCardCategory[(int)category] = Fixed.FromPercent(value);
                            }
                        }
                        break;
                    case CardLandmarkEffect.PriceBonus:
                        PriceBonus = Fixed.FromPercent(value);
                        break;
                    case CardLandmarkEffect.PriceBonusOfCardType:
                        if (param != null && param.Types != null) {
                            for (var j = 0; j < param.Types.Length; j++) {
                                var type = param.Types[j];
                                PriceBonusOfCardType[(int)type] = Fixed.FromPercent(value);
                            }
                        }
                        break;
                    case CardLandmarkEffect.PriceBonusOfCardCategory:
                        if (param != null && param.Categories != null) {
                            for (var j = 0; j < param.Categories.Length; j++) {
                                var category = param.Categories[j];
                                PriceBonusOfCardCategory[(int)category] = Fixed.FromPercent(value);
                            }
                        }
                        break;
                    case CardLandmarkEffect.SuspendOnEffected:
                        SuspendOnEffected = true;
                        break;
                    case CardLandmarkEffect.SuspendOnEffectedOfCardType:
                        if (param != null && param.Types != null) {
                            for (var j = 0; j < param.Types.Length; j++) {
                                var type = param.Types[j];
                                // These flags only turn on during a refresh; only Reset turns them
                                // off.
                                SuspendOnEffectedOfCardType[(int)type] = true;
                            }
                        }
                        break;
                    case CardLandmarkEffect.SuspendOnEffectedOfCardCategory:
                        if (param != null && param.Categories != null) {
                            for (var j = 0; j < param.Categories.Length; j++) {
                                var category = param.Categories[j];
                                SuspendOnEffectedOfCardCategory[(int)category] = true;
                            }
                        }
                        break;
                    case CardLandmarkEffect.DisablePlaceSameCard:
                        DisablePlaceSameCard = true;
                        break;
                    case CardLandmarkEffect.DisableSuspend:
                        DisableSuspend = true;
                        break;
                    case CardLandmarkEffect.DisableMiracle:
                        DisableMiracle = true;
                        break;
                    case CardLandmarkEffect.EnableUsingMultiMagicCard:
                        EnableUsingMultiMagicCard = true;
                        break;
                    case CardLandmarkEffect.DisableFacilityOverwrite:
                        DisableFacilityOverwrite = true;
                        break;
                    }
                }
            }
        }

        public void RefreshForSim(ulong selectedLandmarkCardId) {
            // Counts activated landmarks plus the chosen one, even if that one is not activated.
            // The properties stay in this simulated state until the next Refresh.
            Refresh((a) => a.IsActivated || a.BattleCardId == selectedLandmarkCardId);
        }
    }
}
