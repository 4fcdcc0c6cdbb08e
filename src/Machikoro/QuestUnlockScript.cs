namespace Machikoro
{
    /// <summary>
    /// Script that decides when a quest is open, named by the quest data's UnlockCheckScriptLabel;
    /// None leaves the quest always open.
    /// </summary>
    public enum QuestUnlockScript
    {
        None,
        Monday,
        Tuesday,
        Wednesday,
        Thursday,
        Friday,
        Weekend
    }
}
