namespace Machikoro
{
    /// <summary>
    /// Main is zero, the default.
    /// </summary>
    public enum MissionGroup
    {
        Main,
        Daily,
        LimitedTime
    }
}
