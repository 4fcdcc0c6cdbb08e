/*
 * Target selection modes for a card effect, numbered consecutively from None at 0 to
 * MySuspendedCard at 21 with no shared values, so inserting a member would renumber every member
 * after it.
 */
namespace Machikoro
{
    public enum CardEffectSelectingTarget
    {
        None,
        AnyPlayerForAttack,
        OtherPlayerForAttack,
        AnyPlayerForSave,
        MyPlayerForSave,
        AnyonesCardForAttack,
        OthersCardForAttack,
        AnyonesCardForSave,
        MyCardForSave,
        AnyonesLandmarkForAttack,
        OthersLandmarkForAttack,
        MyLandmarkForAttack,
        AnyonesLandmarkForSave,
        MyLandmarkForSave,
        AnyonesDiceValueForAttack,
        OthersDiceValueForAttack,
        AnyonesDiceValueForSave,
        MyDiceValueForSave,
        SwapCard,
        GiveFacility,
        AnyonesSuspendedCard,
        MySuspendedCard
    }
}
