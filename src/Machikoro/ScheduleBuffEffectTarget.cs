/*
 * Targets of a scheduled buff: None at 0, then Friend, TeamMember and All.
 */
namespace Machikoro
{
    public enum ScheduleBuffEffectTarget
    {
        None,
        Friend,
        TeamMember,
        All
    }
}
