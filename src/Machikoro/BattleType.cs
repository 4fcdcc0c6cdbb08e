/*
 * Battle opponents: None is 0, Com is 1 and Multi is 2.
 */
namespace Machikoro
{
    public enum BattleType
    {
        None,
        Com,
        Multi
    }
}
