// Stand-in for the game server's reports of players: a report (the reporter, the player reported and
// the text) is kept for the operators; the client gets an empty answer.
using System.Text.Json.Nodes;

namespace GameServer;

public class ReportData
{
    public ulong From { get; set; }
    public ulong Target { get; set; }
    public string Message { get; set; }
    public DateTime At { get; set; }
}

public static class Reports
{
    public static JsonNode Report(GameState state, PlayerData me, ulong target, string message)
    {
        state.PlayerById(target);
        if (target == me.Id) throw new ApiError("PLAYER_0005", "a player cannot report themselves");
        if (string.IsNullOrWhiteSpace(message)) throw new ApiError("PLAYER_0006", "no report text");
        state.Reports.Add(new ReportData { From = me.Id, Target = target, Message = message, At = DateTime.UtcNow });
        return new JsonObject();
    }
}
