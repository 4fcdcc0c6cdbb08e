/*
 * Difficulty levels, rising from Normal at 0 to Chaos at 5.
 */
namespace Machikoro
{
    public enum DifficultyKind
    {
        Normal,
        Hard,
        Super,
        Ultra,
        Ultimate,
        Chaos
    }
}
