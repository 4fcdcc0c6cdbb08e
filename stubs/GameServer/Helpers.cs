// Stand-in for the game server's helper list: the players a player may take along into a quest, each
// with the card that helps (their first card), as the battle menu's helper select reads them.
using System.Text.Json.Nodes;

namespace GameServer;

public static class Helpers
{
    public const int ListMax = 10;

    public static JsonObject List(GameState state, PlayerData me) => new JsonObject
    {
        ["player_list"] = new JsonArray(state.AllPlayers.Where(p => p.Id != me.Id && p.Cards.Count > 0).Reverse().Take(ListMax).Select(p =>
        {
            JsonObject helper = Teams.Member(state, p, Teams.Of(state, p), "nothing");
            helper["helper_card"] = state.Card(p.Cards[0]);
            return (JsonNode)helper;
        }).ToArray()),
    };
}
