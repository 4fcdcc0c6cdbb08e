/*
 * Sends a finished battle's result. Ranks, the replay JSON and a quest result summary are computed
 * once, before any request. Online battles send ranks and the replay only; computer battles also
 * send SHA-256 hashes over the battle id with each cleared challenge, and over the battle id, the
 * 1-based rank and the replay. Both paths end with a local step that stores the quest result in
 * the view model.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using LitJson;
using Machikoro;
using Machikoro.Battle;

namespace WebApi
{
    /// <summary>
    /// バトル結果の送信: 順位、リプレイ、クリアしたチャレンジのハッシュとバトルのハッシュを送る
    /// (マルチバトルは順位とリプレイ)
    /// </summary>
    public class BattleResultTask : AppWebApiTask
    {
        public BattleResultTask(ulong battleId, BattleContext battle, int playerIndex, int[] challengesCleared)
        {
            this.BattleId = battleId;
            this.Battle = battle;
            this.PlayerIndex = playerIndex;
            this.ChallengesCleared = challengesCleared;
        }

        public ulong BattleId { get; private set; }
        public BattleContext Battle { get; private set; }
        public int PlayerIndex { get; private set; }
        public int[] ChallengesCleared { get; private set; }

        public override bool UsesInputBlockPlane { get { return true; } }

        public override IEnumerator TaskCoroutine()
        {
            // Computed before either path branches, so the rank, the replay and the hashes all
            // describe the same state.
            List<int> ranks = GetRanks(Battle);
            string replay = CreateReplay(Battle, PlayerIndex);
            // myRank is 0-based here.
            int myRank = ranks[PlayerIndex];
            // Built now, from the quest status as it stands before any request is sent.
            QuestResult questResult = CreateQuestResult();

            if (Battle.IsOnlineMode)
            {
                return RunSteps(new Func<WebApiBase>[] {
                    () => new BattleMultiResult(BattleId, myRank, ranks, replay),
                    () => RecordQuestResult(questResult),
                });
            }

            string challengeHashes = CreateChallengeHashes(BattleId, ResourceManager.QuestDatabase.TryGetQuest(Battle.Settings.QuestId), ChallengesCleared);
            string battleHash = CreateBattleHash(BattleId, myRank, replay);
            return RunSteps(new Func<WebApiBase>[] {
                () => new BattleComResult(BattleId, myRank, replay, challengeHashes, battleHash),
                () => RecordQuestResult(questResult),
            });
        }

        // The quest's outcome against its status before this battle: first clear, new challenges.
        QuestResult CreateQuestResult()
        {
            QuestStatusViewModel status = MachikoroClient.ViewModel.GetQuestStatus(Battle.Settings.QuestId);
            var result = new QuestResult();
            result.QuestId = Battle.Settings.QuestId;
            result.IsSucceeded = Battle.IsCleared;
            // A clear is first only when the quest has no status or its status is not yet cleared.
            result.IsFirstSucceeded = Battle.IsCleared && (status == null || !status.IsCleared);
            for (int i = 0; ChallengesCleared != null && i < ChallengesCleared.Length; ++i)
            {
                // Any nonzero slot whose challenge was not already cleared marks a new challenge
                // clear.
                if (ChallengesCleared[i] != 0 && (status == null || !status.IsChallengeCleared(i)))
                {
                    result.HasClearedNewChallenge = true;
                }
            }
            return result;
        }

        // Once the server took the result, the view model keeps it for the result screens.
        WebApiBase RecordQuestResult(QuestResult questResult)
        {
            // Runs as the last step, so the result is stored only after the server request before
            // it.
            MachikoroClient.ViewModel.SetBattleResult(questResult, null);
            return null;
        }

        /// <summary>
        /// 0-based ranks by player index: the winner and its team first, then the others by
        /// landmarks, then coins.
        /// </summary>
        public static List<int> GetRanks(BattleContext battle)
        {
            int count = battle.PlayerCount;
            var order = new List<int>();
            for (int i = 0; i < count; ++i)
            {
                order.Add(i);
            }
            int winner = battle.WinnerPlayerIndex;
            // Sorts seats so the winner's team comes first, then by landmarks descending, then
            // coins descending, with the index breaking ties so the order is total. With
            // WinnerPlayerIndex below 0, no seat counts as a winner.
            order.Sort((a, b) =>
            {
                bool aWon = winner >= 0 && battle.IsSameTeam(winner, a);
                bool bWon = winner >= 0 && battle.IsSameTeam(winner, b);
                if (aWon != bWon)
                {
                    return aWon ? -1 : 1;
                }
                int landmarks = battle.Stage.GetPlayerLandmarkCount(b).CompareTo(battle.Stage.GetPlayerLandmarkCount(a));
                if (landmarks != 0)
                {
                    return landmarks;
                }
                int coins = battle.Players[b].Coin.CompareTo(battle.Players[a].Coin);
                return coins != 0 ? coins : a.CompareTo(b);
            });

            // Inverts the sorted order into ranks by index. For example, with order [2, 0, 1],
            // seat 2 gets rank 0, seat 0 gets rank 1 and seat 1 gets rank 2, giving [1, 2, 0].
            var ranks = new List<int>(new int[count]);
            for (int rank = 0; rank < count; ++rank)
            {
                ranks[order[rank]] = rank;
            }
            return ranks;
        }

        // The replay is the settings and every command of the battle, as BattleContext replays it, and
        // the battle's last message (its winner), which the replay's end is checked against.
        public static string CreateReplay(BattleContext battle, int playerIndex)
        {
            var replay = new BattleReplay();
            // The replay belongs to the seat that submits the result.
            replay.PlayerId = battle.PlayerSettings[playerIndex].PlayerId;
            replay.Settings = battle.Settings;
            replay.Commands = BattleCommand.CompressCommandArray(battle.CommandHistory);
            replay.LastMessage = battle.MessageHistory.FindLast(m => m.Type == BattleMessageType.PlayerWin);
            return JsonMapper.ToJson(replay);
        }

        // One hash a cleared challenge, by the challenge id, comma separated.
        public static string CreateChallengeHashes(ulong battleId, QuestData quest, int[] cleared)
        {
            if (quest == null || cleared == null)
            {
                return string.Empty;
            }
            var hashes = new List<string>();
            // Stops at the shorter of the cleared flags and the quest's challenges.
            for (int i = 0; i < cleared.Length && i < quest.Challenge.Length; ++i)
            {
                if (cleared[i] != 0)
                {
                    // For example, battle 12 and challenge value 5 hash "12:challenge:5".
                    hashes.Add(Hash(battleId + ":challenge:" + quest.Challenge[i]));
                }
            }
            return string.Join(",", hashes.ToArray());
        }

        public static string CreateBattleHash(ulong battleId, int myRank, string replay)
        {
            // The rank is sent 1-based: battle 7 won by this player hashes "7:1:" followed by the
            // replay JSON.
            return Hash(battleId + ":" + (myRank + 1) + ":" + replay);
        }

        static string Hash(string text)
        {
            // SHA-256 of the UTF-8 bytes, returned as 64 lowercase hex digits.
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(text));
            return Convert.ToHexString(hash).ToLowerInvariant();
        }
    }
}
