/*
 * Copies a BattleReplayInfo record into read-only properties and translates the string battle_type
 * and battle_mode codes into BattleType and BattleMode enums; every other field is passed through
 * as it is.
 */
using Machikoro.Model;
namespace Machikoro
{
    public class BattleReplayInfoViewModel
    {
        public BattleReplayInfoViewModel(BattleReplayInfo info)
        {
            this.Id = info.id;
            this.PlayerId = info.player_id;
            this.BattleId = info.battle_id;

            // Only "com" and "multi" are recognised; any other string, including null, leaves
            // BattleType at its default enum value.
            if (info.battle_type == "com")
            {
                this.BattleType = BattleType.Com;
            }
            else if (info.battle_type == "multi")
            {
                this.BattleType = BattleType.Multi;
            }
            
            // "doubles" maps to TwoOnTwo, and an unmatched mode string leaves BattleMode at its
            // default enum value.
            if (info.battle_mode == "two_players")
            {
                this.BattleMode = BattleMode.TwoPlayers;
            }
            else if (info.battle_mode == "three_players")
            {
                this.BattleMode = BattleMode.ThreePlayers;
            }
            else if (info.battle_mode == "four_players")
            {
                this.BattleMode = BattleMode.FourPlayers;
            }
            else if (info.battle_mode == "doubles")
            {
                this.BattleMode = BattleMode.TwoOnTwo;
            }
            
            this.QuestId = info.quest_id;
            // The arrays are assigned by reference, so Members, MemberNames and MemberRanks share
            // storage with info, and a change made through either side shows in both.
            this.Members = info.members;
            this.MemberNames = info.member_names;
            this.MemberRanks = info.member_ranks;
            this.MyRank = info.my_rank;
            // Start and end times stay as the raw strings from info and are not converted to Unix
            // time.
            this.StartAt = info.start_at;
            this.EndAt = info.end_at;
            this.IsProtected = info.is_protected;
        }

        public ulong Id { get; private set; }
        public ulong PlayerId { get; private set; }
        public ulong BattleId { get; private set; }
        public BattleType BattleType { get; private set; }
        public BattleMode BattleMode { get; private set; }
        public int QuestId { get; private set; }
        public ulong[] Members { get; private set; }
        public string[] MemberNames { get; private set; }
        public int[] MemberRanks { get; private set; }
        public int MyRank { get; private set; }
        public string StartAt { get; private set; }
        public string EndAt { get; private set; }
        public bool IsProtected { get; private set; }
    }
}
