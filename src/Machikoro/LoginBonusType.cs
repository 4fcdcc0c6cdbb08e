/*
 * Login bonus kinds, with None at 0 and then Normal, Passport and Event.
 */
namespace Machikoro
{
    public enum LoginBonusType
    {
        None,
        Normal,
        Passport,
        Event
    }
}
