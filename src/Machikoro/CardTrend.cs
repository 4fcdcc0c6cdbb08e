/*
 * Card trend labels: None at 0, then Safe, Steal, Block and Combo.
 */
namespace Machikoro
{
    public enum CardTrend
    {
        None,
        Safe,
        Steal,
        Block,
        Combo
    }
}
