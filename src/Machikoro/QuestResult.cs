namespace Machikoro
{
    /// <summary>
    /// Outcome of the last quest battle, kept by MachikoroViewModel.SetBattleResult.
    /// </summary>
    public class QuestResult
    {
        public int QuestId { get; set; }
        public bool IsSucceeded { get; set; }
        // True only the first time the quest is cleared.
        public bool IsFirstSucceeded { get; set; }
        // True when a challenge of the quest was cleared for the first time.
        public bool HasClearedNewChallenge { get; set; }

        public bool IsClearedNewChallenge()
        {
            return HasClearedNewChallenge;
        }
    }
}
