/*
 * Team card bonuses for heart, stamina, gold and Exp, after None at 0.
 */
namespace Machikoro
{
    public enum CardTeamEffect
    {
        None,
        HeartBonus,
        StaminaBonus,
        GoldBonus,
        ExpBonus
    }
}
