/*
 * Helper card use modes; Enable is 0 and so the default.
 */
namespace Machikoro
{
    public enum HelperCardUseType
    {
        Enable,
        ForceUse,
        Disable
    }
}
