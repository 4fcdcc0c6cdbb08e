/*
 * Notification ids: None at 0 and two full-recovery notices.
 */
namespace Machikoro
{
    public enum NotifyId
    {
        None,
        StaminaFullRecovery,
        HeartFullRecovery
    }
}
