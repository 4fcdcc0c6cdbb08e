/*
 * Serializable level grades, from M at 0 through S at 5.
 */
using System;
namespace Machikoro
{
    [Serializable]
    public enum LevelType
    {
        M,
        D,
        C,
        B,
        A,
        S
    }
}
