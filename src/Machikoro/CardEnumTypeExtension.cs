/*
 * Maps each card-effect enum member to a CardEnumTypeInfo row that says how many consecutive
 * entries of the Values, Types, Categories and Cards arrays in CardEffectParam that member
 * consumes. Each enum type has its own static table, built by field initializers before the class
 * is first used. The public Info overloads cast the member to int and use that number directly as
 * the array position, so rows have to sit in the same order as the enum's numeric values with no
 * gaps, and a value past the end throws IndexOutOfRangeException. The rows returned are the
 * right-hand operand of CardEffectParamInfo's + operator, which moves start indices past the
 * entries a member takes.
 */
using UnityEngine;

namespace Machikoro
{
    /// <summary>
    /// CardクラスのEnum型に関連する処理をまとめた拡張クラス
    /// </summary>
    public static class CardEnumTypeExtension
    {
        /// <summary>
        /// No turn row sets a count, so Info for any turn value returns all zeros. This table has
        /// no None row, so ActivationOfOwner has to be the enum's value 0 and
        /// ActivationWhenLandmarkCompleted value 6 for lookups to land on the right rows.
        /// </summary>
        static CardEnumTypeInfo[] TurnTable = new CardEnumTypeInfo[]
        {
            new CardEnumTypeInfo((int)CardEffectTurn.ActivationOfOwner                          ),
            new CardEnumTypeInfo((int)CardEffectTurn.ActivationOfOther                          ),
            new CardEnumTypeInfo((int)CardEffectTurn.ActivationOfAll                            ),
            new CardEnumTypeInfo((int)CardEffectTurn.ActivationWhenSuspend                      ),
            new CardEnumTypeInfo((int)CardEffectTurn.ActivationWhenDiceChange                   ),
            new CardEnumTypeInfo((int)CardEffectTurn.ActivationWhenLouunch                      ),
            new CardEnumTypeInfo((int)CardEffectTurn.ActivationWhenLandmarkCompleted            ),
        };

        /// <summary>
        /// DiceValue and SumDiceValue each take one Values entry. The six count conditions each
        /// take one Cards entry and nothing from Values. None and the last four take nothing.
        /// Example: OwnCountAtLeast moves CardIndex by 1 and leaves ParamIndex unchanged. IsDouble
        /// is the thirteenth row, so its value has to be 12.
        /// </summary>
        static CardEnumTypeInfo[] ConditionTable = new CardEnumTypeInfo[]
        {
            new CardEnumTypeInfo((int)CardEffectCondition.None                                                                                                              ),
            new CardEnumTypeInfo((int)CardEffectCondition.DiceValue                                    ) { ParamCount = 1                                                   },
            new CardEnumTypeInfo((int)CardEffectCondition.SumDiceValue                                 ) { ParamCount = 1                                                   },
            new CardEnumTypeInfo((int)CardEffectCondition.OwnCountAtLeast                              ) { CardCount = 1                                                    },
            new CardEnumTypeInfo((int)CardEffectCondition.OwnCountAtMost                               ) { CardCount = 1                                                    },
            new CardEnumTypeInfo((int)CardEffectCondition.OtherCountAtLeast                            ) { CardCount = 1                                                    },
            new CardEnumTypeInfo((int)CardEffectCondition.OtherCountAtMost                             ) { CardCount = 1                                                    },
            new CardEnumTypeInfo((int)CardEffectCondition.AllCountAtLeast                              ) { CardCount = 1                                                    },
            new CardEnumTypeInfo((int)CardEffectCondition.AllCountAtMost                               ) { CardCount = 1                                                    },
            new CardEnumTypeInfo((int)CardEffectCondition.EqualsRollCount                              ),
            new CardEnumTypeInfo((int)CardEffectCondition.MiddleOfRollingDice                          ),
            new CardEnumTypeInfo((int)CardEffectCondition.DuringReroll                                 ),
            new CardEnumTypeInfo((int)CardEffectCondition.IsDouble                                     ),
        };

        /// <summary>
        /// Only the four ForSave members from AnyonesLandmarkForSave to MyDiceValueForSave take
        /// entries, two Values slots each. The ForAttack members, the player and card ForSave
        /// members, SwapCard, GiveFacility and the suspended-card members take none.
        /// </summary>
        static CardEnumTypeInfo[] SelectingTargetTable = new CardEnumTypeInfo[]
        {
            new CardEnumTypeInfo((int)CardEffectSelectingTarget.None                                   ),
            new CardEnumTypeInfo((int)CardEffectSelectingTarget.AnyPlayerForAttack                     ),
            new CardEnumTypeInfo((int)CardEffectSelectingTarget.OtherPlayerForAttack                   ),
            new CardEnumTypeInfo((int)CardEffectSelectingTarget.AnyonesCardForAttack                   ),
            new CardEnumTypeInfo((int)CardEffectSelectingTarget.OthersCardForAttack                    ),
            new CardEnumTypeInfo((int)CardEffectSelectingTarget.AnyonesLandmarkForAttack               ),
            new CardEnumTypeInfo((int)CardEffectSelectingTarget.OthersLandmarkForAttack                ),
            new CardEnumTypeInfo((int)CardEffectSelectingTarget.MyLandmarkForAttack                    ),
            new CardEnumTypeInfo((int)CardEffectSelectingTarget.AnyonesDiceValueForAttack              ),
            new CardEnumTypeInfo((int)CardEffectSelectingTarget.OthersDiceValueForAttack               ),
            new CardEnumTypeInfo((int)CardEffectSelectingTarget.AnyPlayerForSave                       ),
            new CardEnumTypeInfo((int)CardEffectSelectingTarget.MyPlayerForSave                        ),
            new CardEnumTypeInfo((int)CardEffectSelectingTarget.AnyonesCardForSave                     ),
            new CardEnumTypeInfo((int)CardEffectSelectingTarget.MyCardForSave                          ),
            new CardEnumTypeInfo((int)CardEffectSelectingTarget.AnyonesLandmarkForSave                 ) { ParamCount = 2                },
            new CardEnumTypeInfo((int)CardEffectSelectingTarget.MyLandmarkForSave                      ) { ParamCount = 2                },
            new CardEnumTypeInfo((int)CardEffectSelectingTarget.AnyonesDiceValueForSave                ) { ParamCount = 2                },
            new CardEnumTypeInfo((int)CardEffectSelectingTarget.MyDiceValueForSave                     ) { ParamCount = 2                },
            new CardEnumTypeInfo((int)CardEffectSelectingTarget.SwapCard                               ),
            new CardEnumTypeInfo((int)CardEffectSelectingTarget.GiveFacility                           ),
            new CardEnumTypeInfo((int)CardEffectSelectingTarget.AnyonesSuspendedCard                   ),
            new CardEnumTypeInfo((int)CardEffectSelectingTarget.MySuspendedCard                        ),
        };

        /// <summary>
        /// No CardEffectTarget member takes entries. With no None row, Player sits at position 0
        /// and has to be the enum's zero value.
        /// </summary>
        static CardEnumTypeInfo[] TargetTable = new CardEnumTypeInfo[]
        {
            new CardEnumTypeInfo((int)CardEffectTarget.Player                                          ),
            new CardEnumTypeInfo((int)CardEffectTarget.Card                                            ),
            new CardEnumTypeInfo((int)CardEffectTarget.Landmark                                        ),
            new CardEnumTypeInfo((int)CardEffectTarget.DiceValue                                       ),
            new CardEnumTypeInfo((int)CardEffectTarget.LaunchedFacility                                ),
            new CardEnumTypeInfo((int)CardEffectTarget.Rival                                           ),
            new CardEnumTypeInfo((int)CardEffectTarget.CardType                                        ),
            new CardEnumTypeInfo((int)CardEffectTarget.CardCategory                                    ),
        };

        /// <summary>
        /// SumDiceValue and Item each take one Values slot; None and InPlay take none.
        /// </summary>
        static CardEnumTypeInfo[] TargetConditionTable = new CardEnumTypeInfo[]
        {
            new CardEnumTypeInfo((int)CardEffectTargetCondition.None                                   ),
            new CardEnumTypeInfo((int)CardEffectTargetCondition.SumDiceValue                           ) { ParamCount = 1                },
            new CardEnumTypeInfo((int)CardEffectTargetCondition.Item                                   ) { ParamCount = 1                },
            new CardEnumTypeInfo((int)CardEffectTargetCondition.InPlay                                 ),
        };

        /// <summary>
        /// All four income-base members take no entries, ConstValue and ConstValueWhenDiceIsZero
        /// included.
        /// </summary>
        static CardEnumTypeInfo[] IncomeBaseTable = new CardEnumTypeInfo[]
        {
            new CardEnumTypeInfo((int)CardEffectIncomeBase.None                                        ),
            new CardEnumTypeInfo((int)CardEffectIncomeBase.DiceValue                                   ),
            new CardEnumTypeInfo((int)CardEffectIncomeBase.ConstValue                                  ),
            new CardEnumTypeInfo((int)CardEffectIncomeBase.ConstValueWhenDiceIsZero                    ),
        };

        /// <summary>
        /// The most varied table. Members take Values, Cards or Categories entries, and the four
        /// from DoubleCard to EachOfSelfperipheralCard take one Cards and one Values slot each.
        /// Type, SelfperipheralType and PeripheralType use Categories, not Types. CoinOfOther and
        /// NumberOfCopy take two Values slots. Example from a zero start: DoubleCard gives
        /// ParamIndex 1 and CardIndex 1, and adding CoinOfOther then gives ParamIndex 3.
        /// </summary>
        static CardEnumTypeInfo[] IncomeBonusTypeTable = new CardEnumTypeInfo[]
        {
            new CardEnumTypeInfo((int)CardEffectIncomeBonusType.None                                   ),
            new CardEnumTypeInfo((int)CardEffectIncomeBonusType.PlusValue                              ) { ParamCount    = 1             },
            new CardEnumTypeInfo((int)CardEffectIncomeBonusType.Landmark                               ),
            new CardEnumTypeInfo((int)CardEffectIncomeBonusType.Card                                   ) { CardCount     = 1             },
            new CardEnumTypeInfo((int)CardEffectIncomeBonusType.Type                                   ) { CategoryCount = 1             },
            new CardEnumTypeInfo((int)CardEffectIncomeBonusType.SelfperipheralCard                     ) { CardCount     = 1             },
            new CardEnumTypeInfo((int)CardEffectIncomeBonusType.SelfperipheralType                     ) { CategoryCount = 1             },
            new CardEnumTypeInfo((int)CardEffectIncomeBonusType.PeripheralCard                         ) { CardCount     = 1             },
            new CardEnumTypeInfo((int)CardEffectIncomeBonusType.PeripheralType                         ) { CategoryCount = 1             },
            new CardEnumTypeInfo((int)CardEffectIncomeBonusType.CoinOfOther                            ) { ParamCount    = 2             },
            new CardEnumTypeInfo((int)CardEffectIncomeBonusType.NumberOfCopy                           ) { ParamCount    = 2             },
            new CardEnumTypeInfo((int)CardEffectIncomeBonusType.DoubleCard                             ) { CardCount     = 1, ParamCount = 1 },
            new CardEnumTypeInfo((int)CardEffectIncomeBonusType.DoubleType                             ) { CardCount     = 1, ParamCount = 1 },
            new CardEnumTypeInfo((int)CardEffectIncomeBonusType.EachOfOtherCard                        ) { CardCount     = 1, ParamCount = 1 },
            new CardEnumTypeInfo((int)CardEffectIncomeBonusType.EachOfSelfperipheralCard               ) { CardCount     = 1, ParamCount = 1 },
            new CardEnumTypeInfo((int)CardEffectIncomeBonusType.IntegerMultipleItem                    ) { ParamCount    = 1             },
            new CardEnumTypeInfo((int)CardEffectIncomeBonusType.CoinOfAll                              ) { ParamCount    = 1             },
            new CardEnumTypeInfo((int)CardEffectIncomeBonusType.CopyTargetLandmark                     ),
            new CardEnumTypeInfo((int)CardEffectIncomeBonusType.NumberOfSuspension                     ),
            new CardEnumTypeInfo((int)CardEffectIncomeBonusType.LandmarkCompletionBonus                ),
        };

        /// <summary>
        /// None, Normal and Copy take no entries.
        /// </summary>
        static CardEnumTypeInfo[] IncomeEffectTable = new CardEnumTypeInfo[]
        {
            new CardEnumTypeInfo((int)CardIncomeEffect.None                                            ),
            new CardEnumTypeInfo((int)CardIncomeEffect.Normal                                          ),
            new CardEnumTypeInfo((int)CardIncomeEffect.Copy                                            ),
        };

        /// <summary>
        /// ItemReward is the only special effect that takes an entry, one Values slot; the other
        /// nine rows take none.
        /// </summary>
        static CardEnumTypeInfo[] SpecialEffectTable = new CardEnumTypeInfo[]
        {
            new CardEnumTypeInfo((int)CardSpecialEffect.None                                           ),
            new CardEnumTypeInfo((int)CardSpecialEffect.GetCoinOnActivate                              ),
            new CardEnumTypeInfo((int)CardSpecialEffect.GetCoin                                        ),
            new CardEnumTypeInfo((int)CardSpecialEffect.LoseCoin                                       ),
            new CardEnumTypeInfo((int)CardSpecialEffect.FreeInstallation                               ),
            new CardEnumTypeInfo((int)CardSpecialEffect.AnyonesSuspension                              ),
            new CardEnumTypeInfo((int)CardSpecialEffect.ReRollDice                                     ),
            new CardEnumTypeInfo((int)CardSpecialEffect.AnyonesDiceRoll                                ),
            new CardEnumTypeInfo((int)CardSpecialEffect.SwapCoin                                       ),
            new CardEnumTypeInfo((int)CardSpecialEffect.ItemReward                                     ) { ParamCount = 1                }
        };

        /// <summary>
        /// DoubleIncome takes one Values slot and two Types slots. DoubleAmount takes one Values
        /// slot and two Categories slots. The other four peripheral effects take none. From a zero
        /// start, DoubleIncome moves ParamIndex to 1 and TypeIndex to 2.
        /// </summary>
        static CardEnumTypeInfo[] PeripheralEffectTable = new CardEnumTypeInfo[]
        {
            new CardEnumTypeInfo((int)CardPeripheralEffect.None                                        ),
            new CardEnumTypeInfo((int)CardPeripheralEffect.DoubleIncome                                ) { ParamCount= 1, TypeCount = 2 },
            new CardEnumTypeInfo((int)CardPeripheralEffect.DoubleAmount                                ) { ParamCount= 1, CategoryCount = 2  },
            new CardEnumTypeInfo((int)CardPeripheralEffect.FreeInstallation                            ),
            new CardEnumTypeInfo((int)CardPeripheralEffect.DoubleBonus                                 ),
            new CardEnumTypeInfo((int)CardPeripheralEffect.ReplaceCategory                             )
        };

        /// <summary>
        /// Areas take no entries. As there is no None row, MySelf sits at position 0 and All at
        /// position 7.
        /// </summary>
        static CardEnumTypeInfo[] PeripheralEffectAreaTable = new CardEnumTypeInfo[]
        {
            new CardEnumTypeInfo((int)CardPeripheralEffectArea.MySelf                                  ),
            new CardEnumTypeInfo((int)CardPeripheralEffectArea.Surroundings                            ),
            new CardEnumTypeInfo((int)CardPeripheralEffectArea.SurroundingsAndMySelf                   ),
            new CardEnumTypeInfo((int)CardPeripheralEffectArea.Adjacent                                ),
            new CardEnumTypeInfo((int)CardPeripheralEffectArea.AdjacentAndMySelf                       ),
            new CardEnumTypeInfo((int)CardPeripheralEffectArea.SameRow                                 ),
            new CardEnumTypeInfo((int)CardPeripheralEffectArea.SameRowAndMySelf                        ),
            new CardEnumTypeInfo((int)CardPeripheralEffectArea.All                                     )
        };

        /// <summary>
        /// Magic effects take zero, one or two Values slots. Some also take one Types slot
        /// (BusinessTrip, HolidayAssignment, ChangeBusinessCategory) or one Categories slot
        /// (OvertimeIncomeIncrease, TransferProperty). BusinessTrip is the only row here that uses
        /// Types without any Values. Example from a zero start: HolidayAssignment gives ParamIndex
        /// 1 and TypeIndex 1.
        /// </summary>
        static CardEnumTypeInfo[] MagicEffectTable = new CardEnumTypeInfo[]
        {
            new CardEnumTypeInfo((int)CardMagicEffect.None                                             ),
            new CardEnumTypeInfo((int)CardMagicEffect.MorningListenJackpot                             ) { ParamCount    = 1             },
            new CardEnumTypeInfo((int)CardMagicEffect.FunKindergarten                                  ) { ParamCount    = 1             },
            new CardEnumTypeInfo((int)CardMagicEffect.LocationBranding                                 ) { ParamCount    = 1             },
            new CardEnumTypeInfo((int)CardMagicEffect.Reorder                                          ),
            new CardEnumTypeInfo((int)CardMagicEffect.Limited                                          ),
            new CardEnumTypeInfo((int)CardMagicEffect.SellingAgentCooperative                          ),
            new CardEnumTypeInfo((int)CardMagicEffect.LongTermOrderFee                                 ),
            new CardEnumTypeInfo((int)CardMagicEffect.ChargedFlowerBed                                 ),
            new CardEnumTypeInfo((int)CardMagicEffect.StrictLegKeeping                                 ) { ParamCount    = 1 },
            new CardEnumTypeInfo((int)CardMagicEffect.PrimUpGift                                       ),
            new CardEnumTypeInfo((int)CardMagicEffect.Dormancy                                         ),
            new CardEnumTypeInfo((int)CardMagicEffect.BusinessTrip                                     ) { TypeCount     = 1             },
            new CardEnumTypeInfo((int)CardMagicEffect.StampRally                                       ) { ParamCount    = 1             },
            new CardEnumTypeInfo((int)CardMagicEffect.Smile                                            ),
            new CardEnumTypeInfo((int)CardMagicEffect.DiceRollDirecting                                ) { ParamCount    = 1             },
            new CardEnumTypeInfo((int)CardMagicEffect.DiceStickDirecting                               ) { ParamCount    = 1             },
            new CardEnumTypeInfo((int)CardMagicEffect.OvertimeIncomeIncrease                           ) { ParamCount    = 1, CategoryCount = 1},
            new CardEnumTypeInfo((int)CardMagicEffect.TransferProperty                                 ) { ParamCount    = 1, CategoryCount = 1},
            new CardEnumTypeInfo((int)CardMagicEffect.HolidayAssignment                                ) { ParamCount    = 1, TypeCount = 1},
            new CardEnumTypeInfo((int)CardMagicEffect.ChangeBusinessCategory                           ) { ParamCount    = 1, TypeCount = 1},
            new CardEnumTypeInfo((int)CardMagicEffect.RentForAll                                       ) { ParamCount    = 1             },
            new CardEnumTypeInfo((int)CardMagicEffect.RentForOwn                                       ) { ParamCount    = 1             },
            new CardEnumTypeInfo((int)CardMagicEffect.PersonnelTransition                              ) { ParamCount    = 2             },
            new CardEnumTypeInfo((int)CardMagicEffect.ChangeOfProductionLineStructure                  ) { ParamCount    = 2             },
            new CardEnumTypeInfo((int)CardMagicEffect.FixedAssetTaxCorrection                          ) { ParamCount    = 1             },
            new CardEnumTypeInfo((int)CardMagicEffect.ExtendBusinessHoursToNight                       ) { ParamCount    = 1             },
            new CardEnumTypeInfo((int)CardMagicEffect.ExtendBusinessHoursToMorning                     ) { ParamCount    = 1             },
            new CardEnumTypeInfo((int)CardMagicEffect.BudgetExecution                                  ) { ParamCount    = 2             },
            new CardEnumTypeInfo((int)CardMagicEffect.UsingTechniqueTransform                          ) { ParamCount    = 2             },
            new CardEnumTypeInfo((int)CardMagicEffect.AttendingToSupporters                            ) { ParamCount    = 2             },
            new CardEnumTypeInfo((int)CardMagicEffect.OpenMyHand                                       ) { ParamCount    = 2             },
            new CardEnumTypeInfo((int)CardMagicEffect.OpenOthersHand                                   ) { ParamCount    = 2             },
            new CardEnumTypeInfo((int)CardMagicEffect.IncreasePopular                                  ) { ParamCount    = 1             },
            new CardEnumTypeInfo((int)CardMagicEffect.IncreasePopularEquals                            ) { ParamCount    = 1             },
            new CardEnumTypeInfo((int)CardMagicEffect.IncreasePopularTop                               ) { ParamCount    = 1             },
            new CardEnumTypeInfo((int)CardMagicEffect.KeepCurrentPopular                               ),
        };

        /// <summary>
        /// Area members take no entries. The rows run None, Own, All, Other, and lookups follow
        /// that numeric order.
        /// </summary>
        static CardEnumTypeInfo[] MagicEffectAreaTable = new CardEnumTypeInfo[]
        {
            new CardEnumTypeInfo((int)CardMagicEffectArea.None                                         ),
            new CardEnumTypeInfo((int)CardMagicEffectArea.Own                                          ),
            new CardEnumTypeInfo((int)CardMagicEffectArea.All                                          ),
            new CardEnumTypeInfo((int)CardMagicEffectArea.Other                                        ),
        };

        /// <summary>
        /// No post effect takes entries.
        /// </summary>
        static CardEnumTypeInfo[] PostEffectTable = new CardEnumTypeInfo[]
        {
            new CardEnumTypeInfo((int)CardPostEffect.None                                              ),
            new CardEnumTypeInfo((int)CardPostEffect.Card                                              ),
            new CardEnumTypeInfo((int)CardPostEffect.IncomeBase                                        ),
            new CardEnumTypeInfo((int)CardPostEffect.IncomeBase2                                       ),
            new CardEnumTypeInfo((int)CardPostEffect.IncomeBonus                                       ),
        };

        /// <summary>
        /// No landmark effect takes entries. The 28 rows fix positions 0 to 27, so Airport has to
        /// be value 27.
        /// </summary>
        static CardEnumTypeInfo[] LandmarkEffectTable = new CardEnumTypeInfo[]
        {
            new CardEnumTypeInfo((int)CardLandmarkEffect.None                                          ),
            new CardEnumTypeInfo((int)CardLandmarkEffect.StreetVendor                                  ),
            new CardEnumTypeInfo((int)CardLandmarkEffect.OfficeSupporter                               ),
            new CardEnumTypeInfo((int)CardLandmarkEffect.EventVenue                                    ),
            new CardEnumTypeInfo((int)CardLandmarkEffect.StudentGathering                              ),
            new CardEnumTypeInfo((int)CardLandmarkEffect.RotationSushiBar                              ),
            new CardEnumTypeInfo((int)CardLandmarkEffect.EarthquakeDisaster                            ),
            new CardEnumTypeInfo((int)CardLandmarkEffect.DiningCapacity                                ),
            new CardEnumTypeInfo((int)CardLandmarkEffect.BusinessCapacity                              ),
            new CardEnumTypeInfo((int)CardLandmarkEffect.AuctionSiteDrawing                            ),
            new CardEnumTypeInfo((int)CardLandmarkEffect.ConcentratedSupervision                       ),
            new CardEnumTypeInfo((int)CardLandmarkEffect.TheosophicalEpiphany                          ),
            new CardEnumTypeInfo((int)CardLandmarkEffect.OldTownSurprise                               ),
            new CardEnumTypeInfo((int)CardLandmarkEffect.ScarcityProduct                               ),
            new CardEnumTypeInfo((int)CardLandmarkEffect.StrongDance                                   ),
            new CardEnumTypeInfo((int)CardLandmarkEffect.LevelUpResearch                               ),
            new CardEnumTypeInfo((int)CardLandmarkEffect.CreativeConcept                               ),
            new CardEnumTypeInfo((int)CardLandmarkEffect.WildHighGraduate                              ),
            new CardEnumTypeInfo((int)CardLandmarkEffect.SelfDefenseForce                              ),
            new CardEnumTypeInfo((int)CardLandmarkEffect.WellDoneUnderExaminationByTheHighCourt        ),
            new CardEnumTypeInfo((int)CardLandmarkEffect.HowAreYou                                     ),
            new CardEnumTypeInfo((int)CardLandmarkEffect.PrivateSchool                                 ),
            new CardEnumTypeInfo((int)CardLandmarkEffect.SuddenRich                                    ),
            new CardEnumTypeInfo((int)CardLandmarkEffect.Gym                                           ),
            new CardEnumTypeInfo((int)CardLandmarkEffect.CompanyTrip                                   ),
            new CardEnumTypeInfo((int)CardLandmarkEffect.Factory                                       ),
            new CardEnumTypeInfo((int)CardLandmarkEffect.Harbor                                        ),
            new CardEnumTypeInfo((int)CardLandmarkEffect.Airport                                       ),
        };

        /// <summary>
        /// No support effect takes entries. The seven rows cover None through
        /// TokyoEducationDevelopmentRollout at positions 0 to 6.
        /// </summary>
        static CardEnumTypeInfo[] SupportEffectTable = new CardEnumTypeInfo[]
        {
            new CardEnumTypeInfo((int)CardSupportEffect.None                                           ),
            new CardEnumTypeInfo((int)CardSupportEffect.EnhancementOfFactoryProductionLine             ),
            new CardEnumTypeInfo((int)CardSupportEffect.TourismDevelopment                             ),
            new CardEnumTypeInfo((int)CardSupportEffect.ElectricityBillTax                             ),
            new CardEnumTypeInfo((int)CardSupportEffect.PowerBillsTax                                  ),
            new CardEnumTypeInfo((int)CardSupportEffect.FacilitySoliciting                             ),
            new CardEnumTypeInfo((int)CardSupportEffect.TokyoEducationDevelopmentRollout               ),
        };

        /// <summary>
        /// Plain array indexing. The stored Index field is never compared with the requested value,
        /// so a table out of step with its enum returns the wrong row silently, and a negative or
        /// too-large value throws IndexOutOfRangeException.
        /// </summary>
        static CardEnumTypeInfo Info(CardEnumTypeInfo[] table, int index)
        {
            var info = table[index];
            return info;
        }

        /// <summary>
        /// Each overload casts its enum to int and picks its own table. The row returned is the
        /// shared table instance, not a copy, so changing its counts would change every later
        /// lookup of that member.
        /// </summary>
        public static CardEnumTypeInfo Info(this CardEffectTurn        index) { return Info(TurnTable            , (int)index); }
        public static CardEnumTypeInfo Info(this CardEffectCondition   index) { return Info(ConditionTable       , (int)index); }
        public static CardEnumTypeInfo Info(this CardEffectSelectingTarget index) { return Info(SelectingTargetTable  , (int)index); }
        public static CardEnumTypeInfo Info(this CardEffectTarget      index) { return Info(TargetTable          , (int)index); }
        public static CardEnumTypeInfo Info(this CardEffectTargetCondition index) { return Info(TargetConditionTable , (int)index); }
        public static CardEnumTypeInfo Info(this CardEffectIncomeBase  index) { return Info(IncomeBaseTable      , (int)index); }
        public static CardEnumTypeInfo Info(this CardEffectIncomeBonusType index) { return Info(IncomeBonusTypeTable , (int)index); }
        public static CardEnumTypeInfo Info(this CardIncomeEffect      index) { return Info(IncomeEffectTable    , (int)index); }
        public static CardEnumTypeInfo Info(this CardSpecialEffect     index) { return Info(SpecialEffectTable   , (int)index); }
        public static CardEnumTypeInfo Info(this CardMagicEffect       index) { return Info(MagicEffectTable     , (int)index); }
        public static CardEnumTypeInfo Info(this CardMagicEffectArea   index) { return Info(MagicEffectAreaTable , (int)index); }
        public static CardEnumTypeInfo Info(this CardPostEffect        index) { return Info(PostEffectTable      , (int)index); }
        public static CardEnumTypeInfo Info(this CardPeripheralEffect  index) { return Info(PeripheralEffectTable, (int)index); }
        /// <summary>
        /// Tables without a None row (Turn, Target, PeripheralEffectArea) map the value 0 to a real
        /// member, so an unset field of these types, whose value is 0, returns that first row.
        /// </summary>
        public static CardEnumTypeInfo Info(this CardPeripheralEffectArea index) { return Info(PeripheralEffectAreaTable  , (int)index); }
        public static CardEnumTypeInfo Info(this CardLandmarkEffect    index) { return Info(LandmarkEffectTable  , (int)index); }
        public static CardEnumTypeInfo Info(this CardSupportEffect     index) { return Info(SupportEffectTable   , (int)index); }
    }
}
