/*
 * The choices for how the AI picks dice; Random is 0 and so the default.
 */
namespace Machikoro
{
    public enum AiDiceSelectType
    {
        Random,
        ExpectedIncome,
        Reach,
        OneDice,
        TwoDice
    }
}
