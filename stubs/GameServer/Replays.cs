// Stand-in for the game server's battle replays: a battle's result brings its replay (the battle's settings
// and commands, WebApi.BattleResultTask.CreateReplay), kept with the battle; the result screen's save puts it
// in the player's replays (up to TotalLimit: a save past it drops the oldest unprotected one); a replay is
// protected and unprotected (up to ProtectLimit protected); the lists (the player's own, another's) and a
// replay's text are answered as the client reads them (Machikoro.Model.BattleReplayInfo, BattleReplayModel).
using System.Text.Json.Nodes;

namespace GameServer;

/// <summary>A battle's replay of a player: the battle, its members and ranks, and the replay's text.</summary>
public class ReplayData
{
    public ulong Id { get; set; }
    public ulong BattleId { get; set; }
    public int QuestId { get; set; }
    public string BattleType { get; set; }
    public List<ulong> Members { get; set; } = new List<ulong>();
    public List<string> MemberNames { get; set; } = new List<string>();
    public List<int> MemberRanks { get; set; } = new List<int>();
    public int MyRank { get; set; }
    // The time the result came (the replay list's date).
    public string At { get; set; }
    public string Replay { get; set; }
    public bool Saved { get; set; }
    public bool Protected { get; set; }
}

public static class Replays
{
    // The client's GameConfig (Resources/SOGameConfig.json): battle_replay_total_limit, battle_replay_protect_limit.
    public const int TotalLimit = 3;
    public const int ProtectLimit = 1;

    /// <summary>Keeps a battle's replay with its result, until it is saved; the player's unsaved one before is dropped.
    /// The members are the replay's seats; the player has its rank, the others the ranks left in seat order.</summary>
    public static void Keep(PlayerData p, ulong battleId, int questId, int rank, string replay, bool online)
    {
        if (string.IsNullOrEmpty(replay)) return;
        var seats = (JsonNode.Parse(replay)?["Settings"]?["PlayerSettings"] as JsonArray ?? new JsonArray()).ToList();
        var data = new ReplayData
        {
            BattleId = battleId, QuestId = questId, BattleType = online ? "multi" : "com", MyRank = rank,
            At = DateTimeOffset.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:sszzz"), Replay = replay,
        };
        int next = 1;
        foreach (JsonNode seat in seats)
        {
            ulong id = (ulong?)seat?["PlayerId"] ?? 0;
            data.Members.Add(id);
            data.MemberNames.Add((string)seat?["DisplayName"] ?? "");
            if (next == rank) next++;
            data.MemberRanks.Add(id == p.Id ? rank : next++);
        }
        p.Replays.RemoveAll(r => !r.Saved);
        p.Replays.Add(data);
    }

    /// <summary>The replays routes (battle/replay/..., battle/#/replay/save); null for a path that is not one.</summary>
    public static JsonNode Dispatch(GameState state, PlayerData me, Request req, string path)
    {
        switch (path)
        {
        case "battle/replay/list":
            return List(me);
        case "battle/replay/#/list":
            return List(state.PlayerById(ulong.Parse(req.Path[2])));
        case "battle/#/replay/save":
        {
            ulong battleId = ulong.Parse(req.Path[1]);
            var replay = me.Replays.FirstOrDefault(r => r.BattleId == battleId) ?? throw new ApiError("BATTLE_0010", "no replay of that battle");
            if (!replay.Saved && Saved(me).Count() >= TotalLimit)
            {
                var oldest = Saved(me).FirstOrDefault(r => !r.Protected) ?? throw new ApiError("BATTLE_0011", "every replay kept is protected");
                me.Replays.Remove(oldest);
            }
            if (!replay.Saved) { replay.Saved = true; replay.Id = state.NewReplayId(); }
            return List(me);
        }
        case "battle/replay/#/protect/on":
        case "battle/replay/#/protect/off":
        {
            var replay = Saved(me).FirstOrDefault(r => r.Id == ulong.Parse(req.Path[2])) ?? throw new ApiError("BATTLE_0010", "no such replay");
            bool on = req.Path[4] == "on";
            if (on && !replay.Protected && Saved(me).Count(r => r.Protected) >= ProtectLimit) throw new ApiError("BATTLE_0012", "the replays protected are at their limit");
            replay.Protected = on;
            return List(me);
        }
        case "battle/replay/#/#":
        {
            var replay = Saved(state.PlayerById(ulong.Parse(req.Path[2]))).FirstOrDefault(r => r.BattleId == ulong.Parse(req.Path[3]))
                ?? throw new ApiError("BATTLE_0010", "no replay of that battle");
            return new JsonObject { ["replay"] = new JsonObject { ["id"] = replay.Id, ["replay"] = replay.Replay } };
        }
        }
        return null;
    }

    // The saved replays, the oldest first.
    private static IEnumerable<ReplayData> Saved(PlayerData p) => p.Replays.Where(r => r.Saved);

    private static JsonObject List(PlayerData p) => new JsonObject
    {
        ["replays"] = new JsonArray(Saved(p).Select(r => (JsonNode)new JsonObject
        {
            ["id"] = r.Id, ["battle_id"] = r.BattleId, ["player_id"] = p.Id, ["quest_id"] = r.QuestId, ["battle_type"] = r.BattleType,
            ["battle_mode"] = new[] { "two_players", "three_players", "four_players" }[Math.Clamp(r.Members.Count - 2, 0, 2)],
            ["members"] = new JsonArray(r.Members.Select(m => (JsonNode)m).ToArray()),
            ["member_names"] = new JsonArray(r.MemberNames.Select(m => (JsonNode)m).ToArray()),
            ["member_ranks"] = new JsonArray(r.MemberRanks.Select(m => (JsonNode)m).ToArray()),
            ["my_rank"] = r.MyRank, ["start_at"] = r.At, ["end_at"] = r.At, ["is_protected"] = r.Protected,
        }).ToArray()),
    };
}
