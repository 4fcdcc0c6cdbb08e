/*
 * Sorts CardEffectSelectingTarget members by what a player picks: a player, a card, a landmark, a
 * dice value, a card swap, a facility to give, or a suspended card. Each predicate is a switch
 * that returns true for its listed members and false for everything else, so None matches none of
 * them. The groups overlap: the two suspended-card members satisfy both SelectsCardType and
 * SelectsSuspendedCardType.
 */
using UnityEngine;


namespace Machikoro
{
    public static class CardEffectSelectingTargetExtension
    {
        public static bool SelectsPlayerType(this CardEffectSelectingTarget type)
        {
            switch (type)
            {
                case CardEffectSelectingTarget.AnyPlayerForAttack:
                case CardEffectSelectingTarget.OtherPlayerForAttack:
                case CardEffectSelectingTarget.AnyPlayerForSave:
                case CardEffectSelectingTarget.MyPlayerForSave:
                    return true;
                default:
                    return false;
            }
        }
        /// <summary>
        /// AnyonesSuspendedCard and MySuspendedCard answer true here as well as in
        /// SelectsSuspendedCardType, so a check on this method alone cannot tell a suspended-card
        /// selection from an ordinary card one.
        /// </summary>
        public static bool SelectsCardType(this CardEffectSelectingTarget type)
        {
            switch (type)
            {
                case CardEffectSelectingTarget.AnyonesCardForAttack:
                case CardEffectSelectingTarget.OthersCardForAttack:
                case CardEffectSelectingTarget.AnyonesCardForSave:
                case CardEffectSelectingTarget.MyCardForSave:
                case CardEffectSelectingTarget.AnyonesSuspendedCard:
                case CardEffectSelectingTarget.MySuspendedCard:
                    return true;
                default:
                    return false;
            }
        }
        /// <summary>
        /// This group includes MyLandmarkForAttack, while the card and dice-value groups have no
        /// My...ForAttack member.
        /// </summary>
        public static bool SelectsLandmarkType(this CardEffectSelectingTarget type)
        {
            switch (type)
            {
                case CardEffectSelectingTarget.AnyonesLandmarkForAttack:
                case CardEffectSelectingTarget.OthersLandmarkForAttack:
                case CardEffectSelectingTarget.MyLandmarkForAttack:
                case CardEffectSelectingTarget.AnyonesLandmarkForSave:
                case CardEffectSelectingTarget.MyLandmarkForSave:
                    return true;
                default:
                    return false;
            }
        }
        public static bool SelectsDiceValueType(this CardEffectSelectingTarget type)
        {
            switch (type)
            {
                case CardEffectSelectingTarget.AnyonesDiceValueForAttack:
                case CardEffectSelectingTarget.OthersDiceValueForAttack:
                case CardEffectSelectingTarget.AnyonesDiceValueForSave:
                case CardEffectSelectingTarget.MyDiceValueForSave:
                    return true;
                default:
                    return false;
            }
        }
        /// <summary>
        /// A switch with a single case; it gives the same answer as comparing against SwapCard.
        /// </summary>
        public static bool SelectsSwapCardType(this CardEffectSelectingTarget type)
        {
            switch (type)
            {
                case CardEffectSelectingTarget.SwapCard:
                    return true;
                default:
                    return false;
            }
        }
        /// <summary>
        /// Likewise a single case, matching only GiveFacility.
        /// </summary>
        public static bool SelectsGiveFacilityType(this CardEffectSelectingTarget type)
        {
            switch (type)
            {
                case CardEffectSelectingTarget.GiveFacility:
                    return true;
                default:
                    return false;
            }
        }
        public static bool SelectsSuspendedCardType(this CardEffectSelectingTarget type)
        {
            switch (type)
            {
                case CardEffectSelectingTarget.AnyonesSuspendedCard:
                case CardEffectSelectingTarget.MySuspendedCard:
                    return true;
                default:
                    return false;
            }
        }
    }
}
