/*
 * Option settings, from BGM at 0 through Quality at 6.
 */
namespace Machikoro
{
    public enum EOptionItem
    {
        BGM,
        Voice,
        SE,
        Camera,
        ChatDenial,
        PushNotification,
        Quality
    }
}
