// Stand-in for the game server: answers the client's web API (src/WebApi, AppWebApi's URLs) on
// 127.0.0.1, keeping players, cards, decks, items and quests in memory and in a JSON file under
// the data folder, so that a new player can log in, play and come back.
//   dotnet run --project stubs/GameServer [--urls http://127.0.0.1:18080] [--data <folder>]
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer;

public static class Program
{
    public const string DefaultUrl = "http://127.0.0.1:18080";

    public static void Main(string[] args)
    {
        var app = Build(args);
        app.Run();
    }

    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        if (string.IsNullOrEmpty(builder.Configuration["urls"]))
        {
            builder.WebHost.UseUrls(DefaultUrl);
        }
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        string dataDir = builder.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "data");
        var state = GameState.Load(dataDir);
        var app = builder.Build();
        var api = new Api(state);
        // Maintenance: while the data folder holds maintenance.txt, every web API request is answered with
        // the maintenance status (WebApiErrorCode.SystemServerMaintenance, number 0) and the file's text.
        string maintenance = Path.Combine(dataDir, "maintenance.txt");
        app.Use(async (ctx, next) =>
        {
            if (!ctx.Request.Path.StartsWithSegments("/api") || !File.Exists(maintenance)) { await next(); return; }
            ctx.Response.ContentType = "application/json; charset=utf-8";
            await ctx.Response.WriteAsync(new JsonObject
            {
                ["status"] = "SystemServerMaintenance_0000",
                ["time"] = DateTimeOffset.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:sszzz"),
                ["message"] = File.ReadAllText(maintenance).Trim(),
            }.ToJsonString());
        });
        app.Map("/api/{**path}", api.Handle);
        RoomEndpoints.Map(app);
        ChatEndpoints.Map(app);
        BannerEndpoints.Map(app, state);
        Announcements.Start(dataDir);
        LinkEndpoints.Map(app);
        SiteEndpoints.Map(app);
        AssetEndpoints.Map(app, dataDir);
        return app;
    }
}

/// <summary>One request: its path, its parameters (query and JSON body merged) and its player.</summary>
public class Request
{
    public string[] Path;
    public string Method;
    public JsonObject Params = new JsonObject();
    public PlayerData Player;
    public string BaseUrl;

    public string Str(string key) => Params[key] is JsonValue v ? (v.TryGetValue(out string s) ? s : v.ToJsonString()) : null;
    public long Long(string key, long def = 0) => long.TryParse(Str(key), out var l) ? l : def;
    public bool Has(string key) => Params.ContainsKey(key);
}

/// <summary>An answer with a status other than OK, as the client reads it (e.g. SYSTEM_0007).</summary>
public class ApiError : Exception
{
    public string Status;
    public ApiError(string status, string message = null) : base(message ?? status) { Status = status; }
}

public class Api
{
    private readonly GameState state;
    private const string SessionCookie = "session";

    public Api(GameState state) { this.state = state; }

    public async Task Handle(HttpContext ctx)
    {
        var req = new Request
        {
            Path = ((string)ctx.Request.RouteValues["path"] ?? "").Split('/', StringSplitOptions.RemoveEmptyEntries),
            Method = ctx.Request.Method,
            BaseUrl = $"{ctx.Request.Scheme}://{ctx.Request.Host}/",
        };
        foreach (var q in ctx.Request.Query) req.Params[q.Key] = q.Value.ToString();
        using (var reader = new StreamReader(ctx.Request.Body, Encoding.UTF8))
        {
            // The client ends its JSON with a NUL byte.
            string body = (await reader.ReadToEndAsync()).TrimEnd('\0', ' ', '\r', '\n');
            if (body.Length > 0 && JsonNode.Parse(body) is JsonObject obj)
            {
                foreach (var kv in obj.ToList()) { obj.Remove(kv.Key); req.Params[kv.Key] = kv.Value; }
            }
        }
        string status = "OK", message = null;
        JsonNode result = null;
        lock (state)
        {
            try
            {
                string token = ctx.Request.Cookies[SessionCookie];
                if (token != null) req.Player = state.PlayerOfToken(token);
                result = Dispatch(req, ctx);
                state.Save();
            }
            catch (ApiError e) { status = e.Status; message = e.Message; }
        }
        var reply = new JsonObject
        {
            ["status"] = status,
            ["ticket"] = req.Str("ticket"),
            ["time"] = DateTimeOffset.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:sszzz"),
            ["message"] = message,
            ["body"] = result,
        };
        ctx.Response.ContentType = "application/json; charset=utf-8";
        await ctx.Response.WriteAsync(reply.ToJsonString());
    }

    private PlayerData Me(Request req) => req.Player ?? throw new ApiError("SYSTEM_0003", "not logged in");

    private JsonNode Dispatch(Request req, HttpContext ctx)
    {
        string path = string.Join("/", req.Path.Select(p => long.TryParse(p, out _) ? "#" : p));
        // Home's entry data: the ranking period each request of a player falls in, the helper a battle picks.
        if (req.Player != null) state.EntryRequest(req.Player, path, req.Long("helper_id"));
        // A shop list of one shop names the shop (its group) after the path.
        if (req.Path.Length == 3 && req.Path[0] == "shop" && req.Path[1] == "list")
            return new JsonObject { ["shop_items"] = state.ShopList(req.Path[2]) };
        // The teams (Teams.cs), the profile's and the etc menu's edits.
        if (path.StartsWith("team") && Teams.Dispatch(state, Me(req), req, path) is JsonNode teamAnswer) return teamAnswer;
        if (path == "player/#/report") return Reports.Report(state, Me(req), ulong.Parse(req.Path[1]), req.Str("message"));
        if (path == "battle/helper/list") return Helpers.List(state, Me(req));
        if (path == "kpi/progress") return Kpi.Progress(state, req.Player, req.Str("progress_code"));
        if ((path.StartsWith("friends") || path.StartsWith("mutes") || path.StartsWith("player/search/name")) && Friends.Dispatch(state, Me(req), req, path) is JsonNode friendAnswer) return friendAnswer;
        if (path.StartsWith("cards/") && Cards.Dispatch(state, Me(req), req, path) is JsonNode cardAnswer) return cardAnswer;
        if (path.StartsWith("battle/") && path.Contains("replay") && Replays.Dispatch(state, Me(req), req, path) is JsonNode replayAnswer) return replayAnswer;
        if (path.StartsWith("tutorial/next/") && Tutorial.Dispatch(state, Me(req), req, path) is JsonNode tutorialAnswer) return tutorialAnswer;
        switch (path)
        {
        case "version/check":
            return state.Version(req.BaseUrl, req.Str("ver"));
        case "player/new":
        {
            var p = state.NewPlayer(req.Str("d_id"), req.Str("platform"));
            return new JsonObject { ["d_id"] = p.DId, ["s_id"] = p.SId };
        }
        case "token":
        {
            var p = state.FindPlayer(req.Str("d_id"), req.Str("s_id")) ?? throw new ApiError("PLAYER_0001", "unknown player");
            string token = state.NewToken(p);
            ctx.Response.Cookies.Append(SessionCookie, token);
            return new JsonObject { ["token"] = token };
        }
        case "login":
        {
            var p = Me(req);
            string hash = req.Str("contract_hash");
            if (p.AgreedContract != state.ContractHash)
            {
                if (hash != state.ContractHash) throw new ApiError("SYSTEM_0007", "the terms of service changed");
                p.AgreedContract = hash;
            }
            p.LoginCount++;
            var body = state.FullModel(p);
            body["date_in_game"] = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
            state.LoginEntry(p, body);
            return body;
        }
        case "player":
            return state.FullModel(Me(req));
        case "player/rename":
            Me(req).Name = req.Str("new_name") ?? throw new ApiError("PLAYER_0002", "no name");
            return new JsonObject { ["player"] = state.Status(Me(req)) };
        case "player/comment":
            Me(req).Comment = req.Str("new_comment") ?? "";
            return new JsonObject { ["player"] = state.Status(Me(req)) };
        case "player/avatar":
            Me(req).AvatarId = (int)req.Long("avatar_id", Me(req).AvatarId);
            return new JsonObject { ["player"] = state.Status(Me(req)) };
        case "player/dice":
            return Loadout.PickDice(state, Me(req), (int)req.Long("dice_id"));
        case "player/#":
            return new JsonObject { ["player"] = state.Profile(state.PlayerById(ulong.Parse(req.Path[1]))) };
        case "player/search/sid/#":
            // The search id a player gives (the profile's "ID"), as the friend search sends it.
            return new JsonObject { ["player"] = state.Profile(state.PlayerBySearchId(req.Path[3])) };
        case "checker":
            return state.Checker(Me(req));
        case "decks":
            return state.DeckHeader(Me(req));
        case "decks/all":
            return new JsonObject { ["deck_header"] = state.DeckHeader(Me(req)), ["decks"] = new JsonArray(Me(req).Decks.Select(d => state.Deck(d)).ToArray()) };
        case "decks/#":
        {
            var deck = Me(req).Decks.FirstOrDefault(d => d.Id == ulong.Parse(req.Path[1])) ?? throw new ApiError("DECK_0001", "no such deck");
            if (req.Method == "POST") state.SaveDeck(Me(req), deck, req);
            return state.Deck(deck);
        }
        case "decks/default":
            state.SetDefaultDecks(Me(req), (ulong)req.Long("ghost"), (ulong)req.Long("display"));
            return state.DeckHeader(Me(req));
        case "decks/others/#/display":
        case "decks/others/#/ghost":
        {
            var other = state.PlayerById(ulong.Parse(req.Path[2]));
            ulong id = req.Path[3] == "display" ? other.DisplayDeck : other.GhostDeck;
            return state.Deck(other.Decks.First(d => d.Id == id));
        }
        case "decks/others/#/decks/#":
            return state.Deck(state.PlayerById(ulong.Parse(req.Path[2])).Decks.First(d => d.Id == ulong.Parse(req.Path[4])));
        case "quests":
            return new JsonObject { ["quest_list"] = state.Quests(Me(req)) };
        case "ranking":
            return state.Rankings(Me(req));
        case "banners":
            return state.BannerList(req.BaseUrl);
        case "items":
            return new JsonObject { ["player_items"] = state.Items(Me(req)) };
        case "cards/new/flg/off":
            foreach (var id in (req.Str("player_card_ids") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries))
                Me(req).Cards.Where(c => c.Id == ulong.Parse(id)).ToList().ForEach(c => c.New = false);
            return state.FullModel(Me(req));
        case "cards/new/flg/all/off":
            Me(req).Cards.ForEach(c => c.New = false);
            return state.FullModel(Me(req));
        case "town/get/gold":
            return state.TownGetGold(Me(req), (int)req.Long("gold"), (int)req.Long("count"), req.Str("ticket"), req.Str("hash"));
        case "gacha/list":
            return new JsonObject { ["gacha_list"] = state.GachaList() };
        case "gacha/#/buy":
            return state.GachaBuy(Me(req), int.Parse(req.Path[1]), (int)req.Long("count", 1));
        case "missions":
            return new JsonObject { ["mission_list"] = state.MissionList(Me(req)) };
        case "missions/mission/counters":
            return state.Counters(Me(req));
        case "missions/mission/counters/update":
            state.AddCounters(Me(req), req.Str("counters"));
            return state.Counters(Me(req));
        case "missions/progress/bulk":
            state.SetProgress(Me(req), req.Str("progress"));
            return new JsonObject { ["mission_list"] = state.MissionList(Me(req)) };
        case "missions/#/clear":
            return state.ClearMission(Me(req), int.Parse(req.Path[1]), req.Str("check_hash"));
        case "shop/list":
            return new JsonObject { ["shop_items"] = state.ShopList(null) };
        case "shop/buy/#":
            return state.ShopBuy(Me(req), int.Parse(req.Path[2]));
        case "items/#/use":
            return state.UseItem(Me(req), int.Parse(req.Path[1]));
        case "battle/com/start":
            return Loadout.Spend(state, Me(req), Loadout.Csv(req.Str("items")), Loadout.Csv(req.Str("battle_shop_items")),
                () => state.BattleComStart(Me(req), (int)req.Long("quest_id"), req.Str("settings")));
        case "battle/com/result":
            return state.BattleResult(Me(req), (ulong)req.Long("battle_id"), (int)req.Long("my_rank"), req.Str("replay"), req.Str("battle_check") ?? "");
        // An interrupted battle: the one the player started and never closed, to resume or to give up.
        case "battle/com/recall":
        case "battle/multi/recall":
            return state.BattleRecall(Me(req), req.Path[1] == "multi");
        case "battle/com/fail/result":
        case "battle/multi/fail/result":
            return state.BattleFail(Me(req), (ulong)req.Long("battle_id"));
        case "battle/multi/start":
            return Loadout.SpendMember(state, Me(req), req.Str("detail_json"),
                () => state.BattleMultiStart(Me(req), req.Str("room_id"), (int)req.Long("quest_id"), req.Str("detail_json"), req.Str("settings")));
        case "battle/multi/result":
            return state.BattleResult(Me(req), (ulong)req.Long("battle_id"), (int)req.Long("my_rank"), req.Str("replay"), null, req.Str("member_ranks"));
        case "present/list":
            return new JsonObject { ["present_list"] = state.PresentList(Me(req)) };
        case "present/open":
            return state.PresentOpen(Me(req), req.Str("box_ids"));
        case "mail/list":
            return new JsonObject { ["mail_list"] = state.MailList(Me(req)) };
        case "mail/open":
            return new JsonObject { ["mail_list"] = state.MailList(Me(req), req.Str("box_ids")) };
        case "firebase/token":
            return new JsonObject { ["token"] = ChatEndpoints.IssueToken(Me(req).Id), ["expires_at"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 24 * 3600 };
        case "aiming/link/save":
            return LinkEndpoints.SaveAccount(Me(req), req.Str("link_auth_token"));
        case "aiming/link/restore":
            return LinkEndpoints.RestoreAccount(state, req.Str("link_auth_token"));
        case "login/bonuses/list":
            return new JsonObject { ["login_bonuses"] = state.LoginBonuses(Me(req), false) };
        case "delivery/master":
            return state.DeliveryMaster();
        case "tutorial/status":
            return state.TutorialStatus(Me(req));
        case "schedule/buff/effect":
            // No buff is running: the battle menu shows its plain costs and rewards.
            return new JsonObject { ["buff_effects"] = new JsonArray() };
        // The card box's extension and the player's title.
        case "shop/box/buy":
            return state.ShopBoxBuy(Me(req));
        case "player/title/#":
            return state.SetTitle(Me(req), int.Parse(req.Path[2]));
        }
        throw new ApiError("ROUTE_ERROR", "no API at " + string.Join("/", req.Path));
    }
}
