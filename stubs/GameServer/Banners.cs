// Stand-in for the game server's Home banners: the catalog's banners whose period holds today, by priority, each
// with the image this server hosts for it (/banners/ID.png) and the shortcut its press follows, as the client reads
// them (Machikoro.Model.BannerModel).
using System.Text.Json.Nodes;

namespace GameServer;

public class BannerData
{
    public int Id { get; set; }
    public int Priority { get; set; }
    public DateTime StartAt { get; set; }
    public DateTime EndAt { get; set; }
    // The client's ShortcutType name and its option (a number, or the page of an ExternalSite).
    public string Action { get; set; }
    public string Option { get; set; } = "";
}

public partial class GameState
{
    public JsonObject BannerList(string baseUrl) => new JsonObject
    {
        ["banners"] = new JsonArray(catalog.Banners.Where(b => b.StartAt <= DateTime.UtcNow && DateTime.UtcNow < b.EndAt)
            .OrderByDescending(b => b.Priority).Select(b => (JsonNode)new JsonObject
            {
                ["url"] = baseUrl + "banners/" + b.Id + ".png", ["priority"] = b.Priority,
                ["start_at"] = b.StartAt.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'"), ["end_at"] = b.EndAt.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'"),
                ["client_action"] = b.Action, ["client_option"] = b.Option,
            }).ToArray()),
    };

    public bool HasBanner(int id) => catalog.Banners.Any(b => b.Id == id);
}

public static class BannerEndpoints
{
    // A plain image: a 1x1 PNG.
    static readonly byte[] Image = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==");

    public static void Map(WebApplication app, GameState state)
    {
        app.MapGet("/banners/{id:int}.png", (int id) => state.HasBanner(id) ? Results.Bytes(Image, "image/png") : Results.NotFound());
    }
}
