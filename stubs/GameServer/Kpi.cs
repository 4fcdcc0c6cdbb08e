// Stand-in for the game server's KPI log: each progress post (the client's funnel events, a
// comma-separated list such as "tutorial_100,tutorial_200") is kept with the player who sent it
// (0 before the login) for the operators; the client gets an empty answer.
using System.Text.Json.Nodes;

namespace GameServer;

public class KpiData
{
    public ulong Player { get; set; }
    public string[] Events { get; set; }
    public DateTime At { get; set; }
}

public static class Kpi
{
    public static JsonNode Progress(GameState state, PlayerData player, string code)
    {
        state.Kpi.Add(new KpiData { Player = player?.Id ?? 0, Events = code.Split(','), At = DateTime.UtcNow });
        return new JsonObject();
    }
}
