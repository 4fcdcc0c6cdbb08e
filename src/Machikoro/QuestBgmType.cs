/*
 * Quest BGM kinds, from None at 0 through QuestBoss at 3.
 */
namespace Machikoro
{
    public enum QuestBgmType
    {
        None,
        Normal,
        Quest,
        QuestBoss
    }
}
