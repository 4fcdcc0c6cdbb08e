/*
 * Level parameter grades, from M at 0 through S at 5, in the same order as LevelType.
 */
namespace Machikoro
{
    public enum LevelParamType
    {
        M,
        D,
        C,
        B,
        A,
        S
    }
}
