namespace Machikoro
{
    /// <summary>
    /// Main is zero, the default.
    /// </summary>
    public enum MissionGroup
    {
        Main,
        Daily,
        LimitedTime,
        // The total slot of ClearedMissionCount, and the length of that array.
        Total,
        Num
    }
}
