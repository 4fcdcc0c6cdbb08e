// Stand-in for the game server's data: players with their cards, decks and items, kept in a JSON
// file (state.json) under the data folder; the catalog (catalog.json there, written with
// defaults on first start) lists the starter cards and what each gacha can draw.
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer;

public class CardData
{
    public ulong Id { get; set; }
    public int CardId { get; set; }
    public int Level { get; set; } = 1;
    public int Exp { get; set; }
    public bool New { get; set; } = true;
    public bool Protected { get; set; }
}

public class DeckCard
{
    public ulong Id { get; set; }
    public int X { get; set; }
    public int Y { get; set; }
}

public class DeckData
{
    public ulong Id { get; set; }
    public string Name { get; set; }
    public int MapBase { get; set; }
    public List<DeckCard> Cards { get; set; } = new List<DeckCard>();
    public int[][] Tiles { get; set; } = new int[0][];
}

public class PlayerData
{
    public ulong Id { get; set; }
    public string DId { get; set; }
    public string SId { get; set; }
    public string Platform { get; set; }
    public string Name { get; set; } = "";
    public string Comment { get; set; } = "";
    public int AvatarId { get; set; }
    public int DiceId { get; set; }
    public int Level { get; set; } = 1;
    public int Exp { get; set; }
    public int Gold { get; set; }
    public int Diamond { get; set; }
    public string AgreedContract { get; set; }
    public int LoginCount { get; set; }
    public List<CardData> Cards { get; set; } = new List<CardData>();
    public List<DeckData> Decks { get; set; } = new List<DeckData>();
    public ulong DisplayDeck { get; set; }
    public ulong GhostDeck { get; set; }
    public Dictionary<int, int> Items { get; set; } = new Dictionary<int, int>();
    public Dictionary<int, int> QuestClears { get; set; } = new Dictionary<int, int>();
    public Dictionary<ulong, int> OpenBattles { get; set; } = new Dictionary<ulong, int>();
    // The settings (the client's JSON text) each open battle was started with, for its recall.
    public Dictionary<ulong, string> BattleSettings { get; set; } = new Dictionary<ulong, string>();
    public Dictionary<string, long> Counters { get; set; } = new Dictionary<string, long>();
    // The client's progress text per mission: "rate,num,btm,idx,tmp,dbg,new"; done is tmp - btm.
    public Dictionary<int, string> MissionProgress { get; set; } = new Dictionary<int, string>();
    public HashSet<int> ClearedMissions { get; set; } = new HashSet<int>();
    // The tutorial step the player has reached (the client's GameProgress value; 3010 is past the tutorial).
    public int Tutorial { get; set; } = GameState.TutorialSteps[^1];
    // Home's entry data: each login bonus's rewards got and the (UTC) day of the last; the battles of other players
    // that picked this player as helper since its last login; its ranking: the period of its last request, its exp
    // when that period began for it (the period's points are what it gained since), its league, and the result of
    // the last period it played in (shown once, at a login).
    public Dictionary<int, int> LoginBonusCounts { get; set; } = new Dictionary<int, int>();
    public Dictionary<int, string> LoginBonusDays { get; set; } = new Dictionary<int, string>();
    public int HelpCount { get; set; }
    public int HelpGold { get; set; }
    // The cheers the player's friends sent it since its last login, and the diamonds they give it there.
    public int CheerCount { get; set; }
    public int CheerDiamond { get; set; }
    public ulong RankingId { get; set; }
    public int RankingExpStart { get; set; }
    public string League { get; set; } = "None";
    public ulong ResultRankingId { get; set; }
    public ulong ShownResultId { get; set; }
    public int ResultRank { get; set; }
    public int ResultPoint { get; set; }
    public string ResultLeague { get; set; }
    // The catalog's presents the player has received and its mail the player has read.
    public HashSet<ulong> ReceivedPresents { get; set; } = new HashSet<ulong>();
    public HashSet<ulong> ReadMail { get; set; } = new HashSet<ulong>();
    // The player's friendships by the other player: friends, requesting (asked by this player) or requested.
    public Dictionary<ulong, string> Friendships { get; set; } = new Dictionary<ulong, string>();
    // The players this player muted, and the (UTC) day it last cheered each friend it cheered.
    public HashSet<ulong> Mutes { get; set; } = new HashSet<ulong>();
    public Dictionary<ulong, string> CheerDays { get; set; } = new Dictionary<ulong, string>();
    // The card box's size (the card box extensions bought raise it), the player titles won (flag ids) and the one shown (its id).
    public int CardMax { get; set; } = 200;
    public HashSet<int> Titles { get; set; } = new HashSet<int>();
    public int TitleId { get; set; }
    // The town backgrounds the player has (flag ids): a new player's default (fields), and those bought or given.
    public HashSet<int> TownBgs { get; set; } = new HashSet<int> { 2000001 };
    // The player's tickets (the ticket shop's price), given as rewards.
    public int Ticket { get; set; }
    // Hearts and stamina: spent by the quests that cost them, restored by items and the shop (above the max too), and
    // one back each healing interval from the heal time (unix seconds; 0 when none is coming back) up to the max.
    public int Heart { get; set; } = 5;
    public int HeartMax { get; set; } = 5;
    public long LastHealAt { get; set; }
    public int Stamina { get; set; } = 10;
    public int StaminaMax { get; set; } = 10;
    public long LastStaminaHealAt { get; set; }
    // The card lent to other players' battles (0: the first card), which growth and sale leave alone.
    public ulong HelperCard { get; set; }
    // The battles' replays: the last result's, and those saved (Replays.cs).
    public List<ReplayData> Replays { get; set; } = new List<ReplayData>();
    // The card book: each card kind the player has ever had, spent ones too.
    public HashSet<int> Book { get; set; } = new HashSet<int>();
}

/// <summary>A price or a thing given: its item type (Gold, Diamond, Money, Item ...), id and number.</summary>
public class ItemAmount
{
    public string Type { get; set; }
    public int Id { get; set; }
    public int Num { get; set; }
}

public class ShopProduct
{
    public int Id { get; set; }
    public string Group { get; set; } = "Gold";
    public ItemAmount Cost { get; set; }
    public ItemAmount[] Product { get; set; } = new ItemAmount[0];
    // The product's icon in the shop's list (the client lists only products whose icon it loads).
    public string AssetName { get; set; } = "shop_icon";
}

public class MissionData
{
    public int Id { get; set; }
    public ItemAmount Reward { get; set; }
}

public class GachaData
{
    public int Id { get; set; }
    public string PriceType { get; set; } = "Gold";
    public int Price { get; set; }
    public int[] Cards { get; set; } = new int[0];
    // The draws offered: one (SingleOnly), or also DrawMax at once (SingleOrMax ...).
    public string DrawPattern { get; set; } = "SingleOrMax";
    public int DrawMax { get; set; } = 10;
}

public class Catalog
{
    public string ContractHash { get; set; } = "terms-1";
    // The lowest app version the server takes: an older client's version check is answered that its app is out of date.
    public string MinAppVersion { get; set; } = "1.0.0";
    public int[] StarterCards { get; set; } = { 101, 103 };
    public int StarterGold { get; set; } = 1000;
    public int StarterDiamond { get; set; } = 50;
    public int[] Quests { get; set; } = { 1001001, 5001001, 1001, 1002, 1003, 1004, 7001001, 7002001, 4001001, 10001001, 1001002, 1001003, 1001004, 1001005, 1001006, 1001007 };
    // The raid quests, each with the item (its ticket) every player spends to start it, and the items a new player has.
    public Dictionary<int, int> RaidTickets { get; set; } = new Dictionary<int, int> { [10001001] = 3 };
    public Dictionary<int, int> StarterItems { get; set; } = new Dictionary<int, int> { [3] = 1 };
    public List<GachaData> Gachas { get; set; } = new List<GachaData> { new GachaData { Id = 20001, Price = 100, Cards = new[] { 101, 102, 103, 104, 105, 106 } } };
    // The tutorial's gachas (the client's tutorial products 1 and 2): the first gacha's buildings, the character gacha's characters.
    public List<GachaData> TutorialGachas { get; set; } = new List<GachaData> { new GachaData { Id = 1, Price = 0, Cards = new[] { 102, 104, 105, 106 } },
        new GachaData { Id = 2, Price = 0, Cards = new[] { 301, 302, 303 } } };
    public List<ShopProduct> Shop { get; set; } = new List<ShopProduct>
    {
        new ShopProduct { Id = 1, Group = "Diamond", Cost = new ItemAmount { Type = "Money", Num = 120 }, Product = new[] { new ItemAmount { Type = "DiamondCharge", Num = 10 } } },
        new ShopProduct { Id = 2, Group = "Gold", Cost = new ItemAmount { Type = "Diamond", Num = 10 }, Product = new[] { new ItemAmount { Type = "Gold", Num = 1000 }, new ItemAmount { Type = "Gold", Num = 100 } } },
        // The other shops of the shop's top menu: hearts and stamina for diamonds (a base and a bonus), a town for gold, the card box, the passport and an event set in the store, a ticket's card, character, decoration and dice.
        new ShopProduct { Id = 3, Group = "Heart", Cost = new ItemAmount { Type = "Diamond", Num = 5 }, Product = new[] { new ItemAmount { Type = "Heart", Num = 5 }, new ItemAmount { Type = "Heart", Num = 1 } } },
        new ShopProduct { Id = 4, Group = "Stamina", Cost = new ItemAmount { Type = "Diamond", Num = 5 }, Product = new[] { new ItemAmount { Type = "Stamina", Num = 10 }, new ItemAmount { Type = "Stamina", Num = 2 } } },
        new ShopProduct { Id = 5, Group = "TownBase", Cost = new ItemAmount { Type = "Gold", Num = 3000 }, Product = new[] { new ItemAmount { Type = "Flag", Id = 2000002, Num = 1 } } },
        new ShopProduct { Id = 6, Group = "CardBoxSize", Cost = new ItemAmount { Type = "Diamond", Num = 10 }, Product = new[] { new ItemAmount { Type = "CardBoxSize", Num = 10 } } },
        new ShopProduct { Id = 7, Group = "Passport", Cost = new ItemAmount { Type = "Money", Num = 480 }, Product = new[] { new ItemAmount { Type = "Passport", Num = 30 } } },
        new ShopProduct { Id = 8, Group = "ItemSet", Cost = new ItemAmount { Type = "Money", Num = 240 }, Product = new[] { new ItemAmount { Type = "DiamondCharge", Num = 20 }, new ItemAmount { Type = "Gold", Num = 1000 } } },
        new ShopProduct { Id = 9, Group = "TicketCard", Cost = new ItemAmount { Type = "Ticket", Num = 1 }, Product = new[] { new ItemAmount { Type = "Card", Id = 101, Num = 1 } } },
        new ShopProduct { Id = 10, Group = "TicketChara", Cost = new ItemAmount { Type = "Ticket", Num = 3 }, Product = new[] { new ItemAmount { Type = "Card", Id = 302, Num = 1 } } },
        new ShopProduct { Id = 11, Group = "TicketDeco", Cost = new ItemAmount { Type = "Ticket", Num = 1 }, Product = new[] { new ItemAmount { Type = "Flag", Id = 1, Num = 1 } } },
        new ShopProduct { Id = 12, Group = "TicketDice", Cost = new ItemAmount { Type = "Ticket", Num = 2 }, Product = new[] { new ItemAmount { Type = "Item", Id = 0, Num = 1 } } },
        // The battle items of the quest room (ids 20000 + the battle item's), bought for a battle at its start.
        new ShopProduct { Id = 20001, Group = "BattleOneTimeItem", Cost = new ItemAmount { Type = "Gold", Num = 100 }, Product = new[] { new ItemAmount { Type = "BattleOneTimeItem", Id = 1, Num = 1 } } },
        new ShopProduct { Id = 20002, Group = "BattleOneTimeItem", Cost = new ItemAmount { Type = "Gold", Num = 100 }, Product = new[] { new ItemAmount { Type = "BattleOneTimeItem", Id = 2, Num = 1 } } },
        new ShopProduct { Id = 20003, Group = "BattleOneTimeItem", Cost = new ItemAmount { Type = "Gold", Num = 100 }, Product = new[] { new ItemAmount { Type = "BattleOneTimeItem", Id = 3, Num = 1 } } },
        new ShopProduct { Id = 20004, Group = "BattleOneTimeItem", Cost = new ItemAmount { Type = "Gold", Num = 100 }, Product = new[] { new ItemAmount { Type = "BattleOneTimeItem", Id = 4, Num = 1 } } },
        new ShopProduct { Id = 20005, Group = "BattleOneTimeItem", Cost = new ItemAmount { Type = "Gold", Num = 700 }, Product = new[] { new ItemAmount { Type = "BattleOneTimeItem", Id = 5, Num = 1 } } },
    };
    public List<MissionData> Missions { get; set; } = new List<MissionData> { new MissionData { Id = 1, Reward = new ItemAmount { Type = "Gold", Num = 100 } } };
    public int ExpPerLevel { get; set; } = 100;
    // The tutorial step a new player starts at: past the tutorial; 200 (the player made) starts it at the prologue.
    public int TutorialStart { get; set; } = GameState.TutorialSteps[^1];
    // Home's entry data: the login bonuses (none by default), the gold a helper gets a battle, and the rankings:
    // periods of RankingDays from RankingStart, the leagues D to SSS reached by a period's points (LeaguePoints).
    public List<LoginBonusData> LoginBonuses { get; set; } = new List<LoginBonusData>();
    public int HelpGold { get; set; } = 10;
    public DateTime RankingStart { get; set; } = new DateTime(2026, 1, 5, 0, 0, 0, DateTimeKind.Utc);
    public int RankingDays { get; set; } = 7;
    public int[] LeaguePoints { get; set; } = { 1, 20, 50, 100, 200, 400, 800 };
    // The reward a player gets when a period it played in closes, by the league it played in (the client's SORanking).
    public Dictionary<string, ItemAmount> RankingRewards { get; set; } = new Dictionary<string, ItemAmount>
    {
        ["D"] = new ItemAmount { Type = "Gold", Num = 100 }, ["C"] = new ItemAmount { Type = "Gold", Num = 200 },
        ["B"] = new ItemAmount { Type = "Gold", Num = 300 }, ["A"] = new ItemAmount { Type = "Gold", Num = 500 },
        ["S"] = new ItemAmount { Type = "Gold", Num = 1000 }, ["SS"] = new ItemAmount { Type = "Gold", Num = 2000 },
        ["SSS"] = new ItemAmount { Type = "Gold", Num = 3000 },
    };
    // Home's banners: the gold gacha's, through the year.
    public List<BannerData> Banners { get; set; } = new List<BannerData> { new BannerData { Id = 1, Priority = 1,
        StartAt = new DateTime(2026, 1, 1, 0, 0, 0, DateTimeKind.Utc), EndAt = new DateTime(2028, 1, 1, 0, 0, 0, DateTimeKind.Utc), Action = "GachaGold" } };
    // The review prompts the client shows at its review points (RankC: after a ranking result in league S or above;
    // BeforeChapter1: the tutorial's, after its first gacha; AfterChapter1Gacha: as the tutorial unlocks the home menu).
    public List<ReviewPointData> ReviewPoints { get; set; } = new List<ReviewPointData> { new ReviewPointData { Id = 1, Point = "RankC" },
        new ReviewPointData { Id = 2, Point = "BeforeChapter1" }, new ReviewPointData { Id = 3, Point = "AfterChapter1Gacha" } };
    // The picture qualities the option screen offers (its quality row: ids 1 to 3), each an engine quality level and its effects.
    public List<QualityData> Qualities { get; set; } = new List<QualityData>
    {
        new QualityData { Index = 1, Level = "Low_NoShadow", Particles = false },
        new QualityData { Index = 2, Level = "Medium_Shadow", Shadows = true },
        new QualityData { Index = 3, Level = "High_Shadow", Shadows = true, TiltShift = true, Overlay = true, BattleSpotlight = true },
    };
    // The administration's presents and mail, in each player's box until received (read).
    public List<PresentData> Presents { get; set; } = new List<PresentData>
    {
        new PresentData { Id = 1, Title = "Welcome", Item = new ItemAmount { Type = "Gold", Num = 500 } },
        new PresentData { Id = 2, Title = "Hearts", Item = new ItemAmount { Type = "Item", Id = 1, Num = 2 } },
        new PresentData { Id = 3, Title = "Title", Item = new ItemAmount { Type = "Flag", Id = 1000001, Num = 1 } },
    };
    // A friend's cheer: the diamonds the cheering player gets at once and the cheered one at its next login, each
    // for the first cheers of a (UTC) day that it sends (CheerSentMax) or gets (CheerReceivedMax).
    public int CheerDiamond { get; set; } = 1;
    public int CheerSentMax { get; set; } = 10;
    public int CheerReceivedMax { get; set; } = 10;
    public List<MailData> Mail { get; set; } = new List<MailData> { new MailData { Id = 1, Title = "Welcome", Message = "Welcome to the town." } };
}

/// <summary>A login bonus: its rewards, a day each (given once a day, from the first again after the last).</summary>
public class LoginBonusData
{
    public int Id { get; set; }
    public string Type { get; set; } = "normal";
    public int PageSize { get; set; } = 7;
    public ItemAmount[] Rewards { get; set; } = new ItemAmount[0];
}

public class QualityData
{
    public int Index { get; set; }
    public string Level { get; set; }
    public bool TiltShift { get; set; }
    public bool Overlay { get; set; }
    public bool BattleSpotlight { get; set; }
    public bool Shadows { get; set; }
    public bool Particles { get; set; } = true;
}

public class ReviewPointData
{
    public int Id { get; set; }
    public string Point { get; set; }
    public string Text { get; set; } = "Enjoying the game? Please rate it in the store.";
    public string OkText { get; set; } = "Rate it";
    public string CancelText { get; set; } = "Later";
}

public class PresentData
{
    public ulong Id { get; set; }
    public string Title { get; set; } = "";
    public string Sender { get; set; } = "";
    public ItemAmount Item { get; set; }
}

public class MailData
{
    public ulong Id { get; set; }
    public string Title { get; set; } = "";
    public string Message { get; set; } = "";
}

public class SavedState
{
    public ulong NextId { get; set; } = 1;
    public List<PlayerData> Players { get; set; } = new List<PlayerData>();
    public List<TeamData> Teams { get; set; } = new List<TeamData>();
    public List<ReportData> Reports { get; set; } = new List<ReportData>();
    public List<KpiData> Kpi { get; set; } = new List<KpiData>();
}

public partial class GameState
{
    private static readonly JsonSerializerOptions Options = new JsonSerializerOptions { WriteIndented = true };
    private readonly string dir;
    private readonly Catalog catalog;
    private readonly SavedState saved;
    private readonly Dictionary<string, PlayerData> tokens = new Dictionary<string, PlayerData>();

    public string ContractHash => catalog.ContractHash;
    public Catalog Catalog => catalog;

    private GameState(string dir, Catalog catalog, SavedState saved)
    {
        this.dir = dir;
        this.catalog = catalog;
        this.saved = saved;
    }

    public static GameState Load(string dir)
    {
        Directory.CreateDirectory(dir);
        string catalogPath = Path.Combine(dir, "catalog.json");
        if (!File.Exists(catalogPath)) File.WriteAllText(catalogPath, JsonSerializer.Serialize(new Catalog(), Options));
        var catalog = JsonSerializer.Deserialize<Catalog>(File.ReadAllText(catalogPath));
        string statePath = Path.Combine(dir, "state.json");
        var saved = File.Exists(statePath) ? JsonSerializer.Deserialize<SavedState>(File.ReadAllText(statePath)) : new SavedState();
        return new GameState(dir, catalog, saved);
    }

    public void Save()
    {
        string path = Path.Combine(dir, "state.json");
        File.WriteAllText(path + ".tmp", JsonSerializer.Serialize(saved, Options));
        File.Move(path + ".tmp", path, true);
    }

    private ulong NextId() => saved.NextId++;
    public ulong NewTeamId() => NextId();
    public ulong NewCardId() => NextId();
    public ulong NewReplayId() => NextId();
    public List<GachaData> TutorialGachas => catalog.TutorialGachas;
    public List<TeamData> Teams => saved.Teams;
    public List<ReportData> Reports => saved.Reports;
    public List<KpiData> Kpi => saved.Kpi;
    public IEnumerable<PlayerData> AllPlayers => saved.Players;

    //------------------------------------------------------------------ players and sessions

    public JsonObject Version(string baseUrl, string appVersion) => !System.Version.TryParse(appVersion, out var v) || v < System.Version.Parse(catalog.MinAppVersion)
        ? throw new ApiError("SystemAppVersionExpired_0000", "the app is out of date") : new JsonObject
    {
        ["ver"] = "1",
        ["assets"] = "local",
        ["host_api"] = baseUrl,
        ["host_dl"] = baseUrl + "assets/",
        ["host_site"] = baseUrl,
        ["host_news"] = baseUrl + "news/",
        ["host_photon"] = baseUrl,
        ["host_firebase"] = baseUrl + "chat/",
        ["host_link"] = baseUrl,
        ["photon_app_id"] = "local",
        ["photon_region"] = "local",
        ["contract_hash"] = catalog.ContractHash,
    };

    public PlayerData NewPlayer(string dId, string platform)
    {
        if (string.IsNullOrEmpty(dId)) throw new ApiError("PLAYER_0002", "no device id");
        var p = new PlayerData
        {
            Id = NextId(),
            DId = dId,
            SId = RandomNumberGenerator.GetInt32(100000000, 1000000000).ToString(), // the search id players give, nine digits
            Platform = platform,
            Gold = catalog.StarterGold,
            Diamond = catalog.StarterDiamond,
            // A new player agrees to the terms in force when the account is made.
            AgreedContract = catalog.ContractHash,
            Tutorial = catalog.TutorialStart,
        };
        foreach (int cardId in catalog.StarterCards) p.Cards.Add(new CardData { Id = NextId(), CardId = cardId });
        foreach (var item in catalog.StarterItems) p.Items[item.Key] = item.Value;
        // Deck 0 is the home (town) deck, deck 1 the first battle deck; both hold the starter cards, on the default background.
        foreach (string name in new[] { "Home", "Deck 1" })
        {
            var deck = new DeckData { Id = NextId(), Name = name, MapBase = 1 };
            for (int i = 0; i < p.Cards.Count; i++) deck.Cards.Add(new DeckCard { Id = p.Cards[i].Id, X = i, Y = 0 });
            p.Decks.Add(deck);
        }
        p.DisplayDeck = p.Decks[0].Id;
        p.GhostDeck = p.Decks[1].Id;
        saved.Players.Add(p);
        return p;
    }

    public PlayerData FindPlayer(string dId, string sId) => saved.Players.FirstOrDefault(p => p.DId == dId && p.SId == sId);

    // An unknown search id is not a sync error: the client shows its message and stays on the search.
    public PlayerData PlayerBySearchId(string sid) => saved.Players.FirstOrDefault(p => p.SId == sid) ?? throw new ApiError("PLAYER_0001", "no such player");
    public PlayerData PlayerById(ulong id) => saved.Players.FirstOrDefault(p => p.Id == id) ?? throw new ApiError("PLAYER_0004", "no such player");

    public string NewToken(PlayerData p)
    {
        string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
        tokens[token] = p;
        return token;
    }

    public PlayerData PlayerOfToken(string token) => tokens.TryGetValue(token, out var p) ? p : null;

    //------------------------------------------------------------------ models (the client's JSON names)

    public JsonObject Status(PlayerData p) => new JsonObject
    {
        ["id"] = p.Id, ["s_id"] = p.SId, ["name"] = p.Name, ["comment"] = p.Comment,
        ["safe_name"] = p.Name, ["safe_comment"] = p.Comment, ["card_max"] = p.CardMax, ["title_id"] = p.TitleId,
        ["avatar_id"] = p.AvatarId, ["level"] = p.Level, ["exp"] = p.Exp, ["gold"] = p.Gold,
        ["diamond_free"] = p.Diamond, ["diamond_ios"] = 0, ["diamond_android"] = 0,
        ["heart"] = p.Heart, ["heart_max"] = p.HeartMax, ["stamina"] = p.Stamina, ["stamina_max"] = p.StaminaMax, ["friend_max"] = 30,
        ["last_heal_at_"] = p.LastHealAt, ["last_stamina_heal_at_"] = p.LastStaminaHealAt,
        ["cheer"] = new JsonObject { ["cheered"] = false, ["sent_count"] = GameServer.Friends.SentToday(p) },
        ["koro_ticket"] = p.Ticket,
        ["helper_card"] = GameServer.Cards.Helper(p) is CardData helper ? Card(helper) : null,
    };

    public JsonObject Profile(PlayerData p) => new JsonObject
    {
        ["id"] = p.Id, ["s_id"] = p.SId, ["name"] = p.Name, ["comment"] = p.Comment,
        ["safe_name"] = p.Name, ["safe_comment"] = p.Comment,
        ["avatar_id"] = p.AvatarId, ["level"] = p.Level,
        // No team, no friendship, no cheer sent.
        ["team"] = new JsonObject { ["id"] = 0, ["ranking"] = new JsonObject() }, ["friendship"] = new JsonObject { ["point"] = 0 },
        ["cheer"] = new JsonObject { ["cheered"] = false, ["sent_count"] = 0 },
    };

    public JsonObject Card(CardData c) => new JsonObject
    {
        ["id"] = c.Id, ["card_id"] = c.CardId, ["level"] = c.Level, ["exp"] = c.Exp,
        ["new_flg"] = c.New, ["protected_flg"] = c.Protected,
    };

    public JsonArray Items(PlayerData p) => new JsonArray(p.Items.Where(kv => kv.Value > 0)
        .Select(kv => (JsonNode)new JsonObject { ["id"] = kv.Key, ["quantity"] = kv.Value }).ToArray());

    public JsonObject FullModel(PlayerData p) => new JsonObject
    {
        ["player"] = Status(p),
        ["player_cards"] = new JsonArray(p.Cards.Select(c => (JsonNode)Card(c)).ToArray()),
        ["player_items"] = Items(p),
        ["deck_header"] = DeckHeader(p),
        ["my_team"] = GameServer.Teams.Info(this, p), // the player's team with its members, as the team routes answer it
        ["having_flags"] = new JsonObject { ["player_title"] = new JsonArray(p.Titles.Select(id => (JsonNode)id).ToArray()), ["town_bg"] = new JsonArray(p.TownBgs.Order().Select(id => (JsonNode)id).ToArray()) },
        // The card book: every card kind the player has owned is won.
        ["card_book_list"] = new JsonArray(Book(p).Select(id => (JsonNode)new JsonObject { ["card_id"] = id, ["status"] = "won" }).ToArray()),
    };

    /// <summary>The card book, with the kinds of the cards the player holds now.</summary>
    HashSet<int> Book(PlayerData p)
    {
        p.Book.UnionWith(p.Cards.Select(c => c.CardId));
        return p.Book;
    }

    public JsonObject DeckHeader(PlayerData p) => new JsonObject
    {
        ["deck_list"] = new JsonArray(p.Decks.Select(d => (JsonNode)new JsonObject { ["id"] = d.Id, ["name"] = d.Name }).ToArray()),
        ["display"] = p.DisplayDeck,
        ["ghost"] = p.GhostDeck,
    };

    public JsonObject Deck(DeckData d) => new JsonObject
    {
        ["id"] = d.Id,
        ["name"] = d.Name,
        ["map_base"] = d.MapBase,
        // Each card's kind, with which another player's town is built.
        ["cards"] = new JsonArray(d.Cards.Select(c => (JsonNode)new JsonObject { ["id"] = c.Id, ["x"] = c.X, ["y"] = c.Y,
            ["card_id"] = saved.Players.First(p => p.Decks.Contains(d)).Cards.FirstOrDefault(o => o.Id == c.Id)?.CardId ?? 0 }).ToArray()),
        ["tiles"] = JsonSerializer.SerializeToNode(d.Tiles),
    };

    //------------------------------------------------------------------ changes

    /// <summary>The client sends cards and tiles as JSON text; every card must be the player's own.</summary>
    public void SaveDeck(PlayerData p, DeckData deck, Request req)
    {
        var cards = JsonSerializer.Deserialize<List<DeckCard>>(req.Str("cards") ?? "[]", new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        if (cards.Any(c => p.Cards.All(owned => owned.Id != c.Id)) || cards.Select(c => c.Id).Distinct().Count() != cards.Count)
        {
            throw new ApiError("DECK_0002", "a card is not owned or used twice");
        }
        deck.Cards = cards;
        deck.Tiles = JsonSerializer.Deserialize<int[][]>(req.Str("tiles") ?? "[]");
        if (req.Has("name")) deck.Name = req.Str("name");
        // map_base comes as the town background's flag id; the number is what the deck keeps.
        if (req.Has("map_base")) deck.MapBase = (int)(req.Long("map_base") % 100000);
    }

    public void SetDefaultDecks(PlayerData p, ulong ghost, ulong display)
    {
        if (p.Decks.All(d => d.Id != ghost) || p.Decks.All(d => d.Id != display)) throw new ApiError("DECK_0001", "no such deck");
        p.GhostDeck = ghost;
        p.DisplayDeck = display;
    }

    public JsonArray Quests(PlayerData p) => new JsonArray(catalog.Quests.Select(q => (JsonNode)new JsonObject
    {
        ["quest_id"] = q,
        ["clear_count"] = p.QuestClears.GetValueOrDefault(q),
        ["try_count"] = 0, ["try_count_today"] = 0, ["try_max"] = 0,
        ["challenge_status"] = "", ["playable"] = true,
    }).ToArray());

    public JsonArray GachaList() => new JsonArray(catalog.Gachas.Select(g => (JsonNode)new JsonObject
    {
        ["id"] = g.Id, ["sort_key"] = g.Id, ["title"] = "", ["description"] = "",
        ["price"] = new JsonObject { ["type"] = g.PriceType, ["id"] = 0, ["num"] = g.Price },
        ["gacha_type"] = g.PriceType, ["draw_pattern"] = g.DrawPattern, ["draw_max"] = g.DrawMax, ["stock_cycle"] = "None",
    }).ToArray());

    /// <summary>Pays the price, draws count cards from the gacha's list; the cards are owned afterwards.</summary>
    public JsonObject GachaBuy(PlayerData p, int gachaId, int count)
    {
        var gacha = catalog.Gachas.FirstOrDefault(g => g.Id == gachaId) ?? throw new ApiError("GACHA_0001", "no such gacha");
        if (count < 1 || gacha.Cards.Length == 0) throw new ApiError("GACHA_0002", "nothing to draw");
        int cost = gacha.Price * count;
        if (gacha.PriceType == "Diamond")
        {
            if (p.Diamond < cost) throw new ApiError("GACHA_0003", "not enough diamonds");
            p.Diamond -= cost;
        }
        else
        {
            if (p.Gold < cost) throw new ApiError("GACHA_0003", "not enough gold");
            p.Gold -= cost;
        }
        var drawn = new JsonArray();
        for (int i = 0; i < count; i++)
        {
            var card = new CardData { Id = NextId(), CardId = gacha.Cards[RandomNumberGenerator.GetInt32(gacha.Cards.Length)] };
            p.Cards.Add(card);
            drawn.Add(Card(card));
        }
        var model = FullModel(p);
        model["product_player_cards"] = drawn;
        return model;
    }

    /// <summary>The town gold the client collected: its hash is md5("playerId:gold:count:ticket") in lower-case hex.</summary>
    public JsonObject TownGetGold(PlayerData p, int gold, int count, string ticket, string hash)
    {
        if (hash != Hash(p.Id, gold, count, ticket)) throw new ApiError("TOWN_0001", "the town gold hash does not match");
        if (gold < 0 || count < 0) throw new ApiError("TOWN_0002", "no negative town gold");
        p.Gold += gold;
        return new JsonObject { ["player"] = Status(p) };
    }

    /// <summary>The client's tamper check of a request: md5 of its parts joined by ':' in lower-case hex.</summary>
    static string Hash(params object[] parts) => Convert.ToHexString(MD5.HashData(System.Text.Encoding.UTF8.GetBytes(string.Join(":", parts)))).ToLowerInvariant();

    //------------------------------------------------------------------ shop, items, battles, missions

    private static JsonObject Amount(ItemAmount a) => new JsonObject { ["type"] = a.Type, ["id"] = a.Id, ["num"] = a.Num };

    public JsonArray ShopList(string group) => new JsonArray(catalog.Shop.Where(x => group == null || x.Group == group).Select(x => (JsonNode)new JsonObject
    {
        ["id"] = x.Id, ["name"] = "", ["description"] = "", ["shop_group"] = x.Group, ["stock_cycle"] = "None", ["asset_name"] = x.AssetName,
        ["cost"] = Amount(x.Cost).ToJsonString(),
        ["product"] = new JsonArray(x.Product.Select(a => (JsonNode)Amount(a)).ToArray()).ToJsonString(),
    }).ToArray());

    /// <summary>Takes a price from the player; a price in money is paid to the store, never here.</summary>
    public void Pay(PlayerData p, ItemAmount cost)
    {
        switch (cost.Type)
        {
        case "Gold":
            if (p.Gold < cost.Num) throw new ApiError("SHOP_0003", "not enough gold");
            p.Gold -= cost.Num;
            break;
        case "Diamond":
            if (p.Diamond < cost.Num) throw new ApiError("SHOP_0003", "not enough diamonds");
            p.Diamond -= cost.Num;
            break;
        case "Item":
            if (p.Items.GetValueOrDefault(cost.Id) < cost.Num) throw new ApiError("SHOP_0003", "not enough items");
            p.Items[cost.Id] -= cost.Num;
            break;
        case "Ticket":
            if (p.Ticket < cost.Num) throw new ApiError("SHOP_0003", "not enough tickets");
            p.Ticket -= cost.Num;
            break;
        default:
            throw new ApiError("SHOP_0002", "bought in the store only");
        }
    }

    public void Give(PlayerData p, ItemAmount a)
    {
        switch (a.Type)
        {
        case "Gold": p.Gold += a.Num; break;
        case "Diamond": case "DiamondCharge": p.Diamond += a.Num; break;
        case "Exp": AddExp(p, a.Num); break;
        case "CardBoxSize": p.CardMax += a.Num; break;
        case "Flag": (a.Id / 1000000 == 2 ? p.TownBgs : p.Titles).Add(a.Id); break; // a town background (type 2) or a title
        case "Ticket": p.Ticket += a.Num; break;
        case "Heart": p.Heart += a.Num; break;
        case "Stamina": p.Stamina += a.Num; break;
        case "Card": for (int i = 0; i < a.Num; i++) p.Cards.Add(new CardData { Id = NextId(), CardId = a.Id }); break;
        default: p.Items[a.Id] = p.Items.GetValueOrDefault(a.Id) + a.Num; break;
        }
    }

    public JsonObject ShopBuy(PlayerData p, int productId)
    {
        var product = catalog.Shop.FirstOrDefault(x => x.Id == productId) ?? throw new ApiError("SHOP_0001", "no such product");
        Pay(p, product.Cost);
        foreach (var a in product.Product) Give(p, a);
        return FullModel(p);
    }

    private static IEnumerable<ulong> Ids(string csv) => (csv ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(ulong.Parse);

    private static string SendAt => DateTimeOffset.UtcNow.Date.ToString("yyyy-MM-dd'T'HH:mm:sszzz");

    /// <summary>The presents the player has not received yet (the administration's: avatar 0).</summary>
    public JsonArray PresentList(PlayerData p) => new JsonArray(catalog.Presents.Where(x => !p.ReceivedPresents.Contains(x.Id)).Select(x => (JsonNode)new JsonObject
    {
        ["id"] = x.Id, ["title"] = x.Title, ["send_at"] = SendAt, ["sender"] = x.Sender, ["avatar_id"] = 0, ["item"] = Amount(x.Item).ToJsonString(),
    }).ToArray());

    /// <summary>Gives the player each present of the list not received yet; counts those given.</summary>
    public JsonObject PresentOpen(PlayerData p, string boxIds)
    {
        int count = 0;
        foreach (var present in Ids(boxIds).Select(id => catalog.Presents.FirstOrDefault(x => x.Id == id)).Where(x => x != null && p.ReceivedPresents.Add(x.Id)))
        {
            Give(p, present.Item);
            count++;
        }
        var body = FullModel(p);
        body["success_count"] = count;
        body["present_list"] = PresentList(p);
        return body;
    }

    public JsonArray MailList(PlayerData p, string readIds = null)
    {
        foreach (ulong id in Ids(readIds)) if (catalog.Mail.Any(m => m.Id == id)) p.ReadMail.Add(id);
        return new JsonArray(catalog.Mail.Select(m => (JsonNode)new JsonObject
        {
            ["id"] = m.Id, ["title"] = m.Title, ["message"] = m.Message, ["send_at"] = SendAt, ["receive_flg"] = p.ReadMail.Contains(m.Id),
        }).ToArray());
    }

    public JsonObject UseItem(PlayerData p, int itemId)
    {
        if (p.Items.GetValueOrDefault(itemId) <= 0) throw new ApiError("ITEM_0001", "no such item left");
        p.Items[itemId]--;
        GameServer.Cards.Restore(p, itemId);
        return new JsonObject { ["item"] = new JsonObject { ["id"] = itemId, ["quantity"] = p.Items[itemId] }, ["player"] = Status(p) };
    }

    private void AddExp(PlayerData p, int exp)
    {
        p.Exp += exp;
        p.Level = 1 + p.Exp / catalog.ExpPerLevel;
    }

    public JsonObject BattleStart(PlayerData p, int questId)
    {
        if (!catalog.Quests.Contains(questId)) throw new ApiError("BATTLE_0001", "no such quest");
        GameServer.Cards.SpendQuestCost(this, p, questId);
        ulong id = NextId();
        p.OpenBattles[id] = questId;
        return new JsonObject { ["battle"] = new JsonObject { ["id"] = id, ["quest_id"] = questId } };
    }

    /// <summary>Closes an open battle of the player with the quest's reward for a win (rank 1, or a seat of rank 1's team: in
    /// a two-on-two its pair, in a raid the other raiders) or a loss; a win clears the quest. A result with a check (a battle
    /// against the computer) is taken only when it matches.</summary>
    public JsonObject BattleResult(PlayerData p, ulong battleId, int rank, string replay, string check, string memberRanks = null)
    {
        if (!p.OpenBattles.ContainsKey(battleId)) throw new ApiError("BATTLE_0002", "no such battle in progress");
        if (check != null && !QuestRewards.Checks(battleId, rank, replay, check)) throw new ApiError("BATTLE_0003", "the battle result does not match its check");
        p.OpenBattles.Remove(battleId, out int questId);
        Replays.Keep(p, battleId, questId, rank, replay, check == null);
        var ranks = GameServer.Loadout.Csv(memberRanks).ToList();
        bool won = rank == 1 || ranks.Contains(rank) && ranks.Contains(1) && QuestRewards.Team(questId, ranks.IndexOf(rank), ranks.Count) == QuestRewards.Team(questId, ranks.IndexOf(1), ranks.Count);
        var (gold, exp, items) = QuestRewards.For(questId, won, won && !p.QuestClears.ContainsKey(questId));
        p.Gold += gold;
        AddExp(p, exp);
        foreach (ItemAmount item in items) Give(p, item);
        if (won) p.QuestClears[questId] = p.QuestClears.GetValueOrDefault(questId) + 1;
        var model = FullModel(p);
        model["battle"] = new JsonObject { ["battle_id"] = battleId, ["rank"] = rank, ["gold"] = gold, ["exp"] = exp, ["cards"] = new JsonArray() };
        return model;
    }

    // The online battle of each room: the players of a room, each starting it with the room's name, share one battle.
    private readonly Dictionary<string, ulong> roomBattles = new Dictionary<string, ulong>();

    /// <summary>Opens the room's battle for the player (a raid's spends its ticket); the members' details come back, the players' (not the NPCs') by their ids.</summary>
    public JsonObject BattleMultiStart(PlayerData p, string roomId, int questId, string detailJson, string settings)
    {
        if (!catalog.Quests.Contains(questId)) throw new ApiError("BATTLE_0001", "no such quest");
        if (catalog.RaidTickets.TryGetValue(questId, out int ticket))
        {
            if (p.Items.GetValueOrDefault(ticket) <= 0) throw new ApiError("BATTLE_0003", "no raid ticket left");
            p.Items[ticket]--;
        }
        GameServer.Cards.SpendQuestCost(this, p, questId);
        if (!roomBattles.TryGetValue(roomId ?? "", out ulong id)) roomBattles[roomId ?? ""] = id = NextId();
        p.OpenBattles[id] = questId;
        p.BattleSettings[id] = string.IsNullOrEmpty(settings) ? "{}" : settings;
        var details = JsonNode.Parse(detailJson ?? "[]").AsArray().Where(d => ulong.TryParse((string)d["player_id"], out _)).Select(d =>
        {
            var detail = d.DeepClone().AsObject();
            detail["player_id"] = ulong.Parse((string)d["player_id"]);
            return (JsonNode)detail;
        });
        return new JsonObject { ["battle"] = new JsonObject { ["id"] = id, ["quest_id"] = questId }, ["detail_json"] = new JsonArray(details.ToArray()) };
    }

    public JsonArray MissionList(PlayerData p) => new JsonArray(catalog.Missions.Select(m => (JsonNode)new JsonObject
    {
        ["mission_id"] = m.Id, ["progress"] = p.MissionProgress.GetValueOrDefault(m.Id),
        ["clear_at"] = p.ClearedMissions.Contains(m.Id) ? "cleared" : null,
        ["rewards"] = new JsonArray(Amount(m.Reward)),
    }).ToArray());

    public JsonObject Counters(PlayerData p) => new JsonObject { ["counters"] = JsonSerializer.SerializeToNode(p.Counters) };

    /// <summary>Adds the counters the client sends (a JSON object of name to count, as text).</summary>
    public void AddCounters(PlayerData p, string json)
    {
        var add = JsonSerializer.Deserialize<Dictionary<string, long>>(string.IsNullOrEmpty(json) ? "{}" : json);
        foreach (var kv in add) p.Counters[kv.Key] = p.Counters.GetValueOrDefault(kv.Key) + kv.Value;
    }

    /// <summary>Takes the client's progress (mission id to progress text); progress never goes down.</summary>
    public void SetProgress(PlayerData p, string json)
    {
        var progress = JsonSerializer.Deserialize<Dictionary<string, string>>(string.IsNullOrEmpty(json) ? "{}" : json);
        foreach (var kv in progress)
        {
            int id = int.Parse(kv.Key);
            if (catalog.Missions.Any(m => m.Id == id) && Done(kv.Value) >= Done(p.MissionProgress.GetValueOrDefault(id))) p.MissionProgress[id] = kv.Value;
        }
    }

    static int Done(string progress)
    {
        string[] f = (progress ?? "").Split(',');
        return f.Length >= 7 ? int.Parse(f[4]) - int.Parse(f[2]) : 0;
    }

    /// <summary>Clears a mission the client reached: the client counts its progress and sends the clear before it,
    /// checked by md5("playerId:missionId"). Gives the reward; answers it and the number of missions cleared.</summary>
    public JsonObject ClearMission(PlayerData p, int missionId, string hash)
    {
        var mission = catalog.Missions.FirstOrDefault(m => m.Id == missionId) ?? throw new ApiError("MISSION_0001", "no such mission");
        if (p.ClearedMissions.Contains(missionId)) throw new ApiError("MISSION_0002", "already cleared");
        if (hash != Hash(p.Id, missionId)) throw new ApiError("MISSION_0003", "the mission hash does not match");
        p.ClearedMissions.Add(missionId);
        Give(p, mission.Reward);
        return new JsonObject
        {
            ["mission_list"] = MissionList(p), ["unlocked_mission_ids"] = new JsonArray(),
            ["current_mission"] = new JsonObject { ["mission_id"] = missionId, ["rewards"] = new JsonArray(Amount(mission.Reward)) },
            ["mission_clear_count"] = new JsonObject { ["TOTAL"] = p.ClearedMissions.Count },
        };
    }

    //------------------------------------------------------------------ interrupted battles

    public JsonObject BattleComStart(PlayerData p, int questId, string settings)
    {
        JsonObject answer = BattleStart(p, questId);
        p.BattleSettings[(ulong)answer["battle"]["id"]] = string.IsNullOrEmpty(settings) ? "{}" : settings;
        return answer;
    }

    /// <summary>The last battle (online or not) the player started and did not close, with its settings; BATTLE_0025 when none.</summary>
    public JsonObject BattleRecall(PlayerData p, bool online)
    {
        foreach (ulong closed in p.BattleSettings.Keys.Where(id => !p.OpenBattles.ContainsKey(id)).ToList()) p.BattleSettings.Remove(closed);
        var open = p.BattleSettings.Where(kv => (JsonNode.Parse(kv.Value)?["IsOnlineMode"]?.GetValue<bool>() ?? false) == online).OrderBy(kv => kv.Key).LastOrDefault();
        if (open.Value == null) throw new ApiError("BATTLE_0025", "no battle to resume");
        return new JsonObject { ["battle"] = new JsonObject { ["id"] = open.Key, ["settings"] = open.Value }, ["detail_json"] = new JsonArray() };
    }

    /// <summary>A battle given up: it is closed with no reward.</summary>
    public JsonObject BattleFail(PlayerData p, ulong battleId)
    {
        p.OpenBattles.Remove(battleId);
        p.BattleSettings.Remove(battleId);
        return new JsonObject { ["player"] = Status(p) };
    }

    //------------------------------------------------------------------ Home's entry: login bonus, helpers, ranking result

    static readonly string[] Leagues = { "None", "D", "C", "B", "A", "S", "SS", "SSS" };

    /// <summary>What every request of a player brings: its hearts and stamina come back with the time passed, its
    /// ranking period moves on (closing the last one it played in), a battle started with another player as helper
    /// counts for that helper, and the card book keeps the cards had since the last.</summary>
    public void EntryRequest(PlayerData p, string path, long helperId)
    {
        GameServer.Cards.Refill(p);
        ulong now = RankingIdAt(DateTime.UtcNow);
        if (p.RankingId != now)
        {
            int points = p.Exp - p.RankingExpStart;
            if (p.RankingId != 0 && points > 0)
            {
                p.ResultRankingId = p.RankingId;
                p.ResultPoint = points;
                p.ResultLeague = p.League == "None" ? "D" : p.League;
                p.ResultRank = 1 + saved.Players.Count(q => q != p && PointsIn(q, p.RankingId) > points);
                p.League = Leagues[Math.Max(1, catalog.LeaguePoints.Count(min => points >= min))];
                if (catalog.RankingRewards.TryGetValue(p.ResultLeague, out var reward)) Give(p, reward);
            }
            p.RankingId = now;
            p.RankingExpStart = p.Exp;
        }
        var helper = path == "battle/com/start" ? saved.Players.FirstOrDefault(q => q.Id == (ulong)helperId && q != p) : null;
        if (helper != null)
        {
            helper.HelpCount++;
            helper.HelpGold += catalog.HelpGold;
        }
        Book(p);
    }

    int PointsIn(PlayerData q, ulong rankingId) =>
        q.RankingId == rankingId ? q.Exp - q.RankingExpStart : q.ResultRankingId == rankingId ? q.ResultPoint : 0;

    ulong RankingIdAt(DateTime time) => (ulong)Math.Max(0, (int)((time - catalog.RankingStart).TotalDays / catalog.RankingDays)) + 1;

    JsonObject RankingPeriod(ulong id) => new JsonObject
    {
        ["ranking_id"] = id,
        ["start_at"] = catalog.RankingStart.AddDays((id - 1) * (double)catalog.RankingDays).ToString("yyyy-MM-dd'T'HH:mm:ss'Z'"),
        ["end_at"] = catalog.RankingStart.AddDays(id * (double)catalog.RankingDays).ToString("yyyy-MM-dd'T'HH:mm:ss'Z'"),
    };

    /// <summary>A login: each login bonus gives its next day's reward once a (UTC) day; the gold of the battles the
    /// player helped in is paid; the reply tells both, and the player's league.</summary>
    public void LoginEntry(PlayerData p, JsonObject body)
    {
        body["login_bonuses"] = LoginBonuses(p, true);
        body["after_login_status"] = new JsonObject { ["cheer_count"] = 0, ["cheer_diamond"] = 0, ["help_count"] = p.HelpCount, ["help_gold"] = p.HelpGold };
        p.Gold += p.HelpGold;
        p.HelpCount = p.HelpGold = 0;
        // The friends' cheers since the last login: told, and their diamonds paid.
        body["after_login_status"]["cheer_count"] = p.CheerCount;
        body["after_login_status"]["cheer_diamond"] = p.CheerDiamond;
        p.Diamond += p.CheerDiamond;
        p.CheerCount = p.CheerDiamond = 0;
        var player = Status(p);
        player["ranking"] = new JsonObject { ["league"] = p.League, ["group"] = 0, ["rank"] = 0, ["point"] = p.Exp - p.RankingExpStart };
        body["player"] = player;
    }

    public JsonArray LoginBonuses(PlayerData p, bool login)
    {
        string today = DateTime.UtcNow.ToString("yyyy-MM-dd");
        var list = new JsonArray();
        foreach (var bonus in catalog.LoginBonuses.Where(b => b.Rewards.Length > 0))
        {
            bool got = login && p.LoginBonusDays.GetValueOrDefault(bonus.Id) != today;
            if (got)
            {
                p.LoginBonusDays[bonus.Id] = today;
                p.LoginBonusCounts[bonus.Id] = p.LoginBonusCounts.GetValueOrDefault(bonus.Id) + 1;
                Give(p, bonus.Rewards[(p.LoginBonusCounts[bonus.Id] - 1) % bonus.Rewards.Length]);
            }
            // The day within the bonus's rewards, and the page of rewards it falls on and the page after it.
            int day = (Math.Max(1, p.LoginBonusCounts.GetValueOrDefault(bonus.Id)) - 1) % bonus.Rewards.Length;
            JsonArray Page(int first) => new JsonArray(bonus.Rewards.Skip(first).Take(bonus.PageSize).Select(r => (JsonNode)new JsonArray(Amount(r))).ToArray());
            int page = day / bonus.PageSize * bonus.PageSize;
            list.Add(new JsonObject
            {
                ["id"] = bonus.Id, ["type"] = bonus.Type, ["end_at"] = null, ["is_get"] = got, ["page_size"] = bonus.PageSize,
                ["rewards_count"] = day + 1, ["current"] = Page(page),
                ["next"] = page + bonus.PageSize < bonus.Rewards.Length ? Page(page + bonus.PageSize) : null,
            });
        }
        return list;
    }

    /// <summary>The data the server delivers beside the master data: the review prompts and the picture qualities (no dynamic settings).</summary>
    public JsonObject DeliveryMaster() => new JsonObject
    {
        ["ReviewPoints"] = new JsonArray(catalog.ReviewPoints.Select(r => (JsonNode)new JsonObject { ["id"] = r.Id, ["label"] = r.Point,
            ["text"] = r.Text, ["ok_text"] = r.OkText, ["cancel_text"] = r.CancelText, ["point"] = r.Point, ["enebled"] = true }).ToArray()),
        ["QualityInfo"] = new JsonArray(catalog.Qualities.Select(q => (JsonNode)new JsonObject { ["index"] = q.Index, ["qualityLevel"] = q.Level,
            ["tiltshift"] = q.TiltShift, ["overlay"] = q.Overlay, ["battleSpotlight"] = q.BattleSpotlight, ["shadows"] = q.Shadows, ["particles"] = q.Particles }).ToArray()),
    };

    /// <summary>The checker: the result of the last period the player played in, told once.</summary>
    public JsonObject Checker(PlayerData p)
    {
        bool update = p.ResultRankingId != 0 && p.ResultRankingId != p.ShownResultId;
        if (update) p.ShownResultId = p.ResultRankingId;
        return new JsonObject
        {
            ["present_list"] = new JsonArray(),
            ["ranking"] = new JsonObject { ["ranking_id"] = p.RankingId, ["new_id"] = p.RankingId, ["old_id"] = p.ResultRankingId, ["need_update"] = update },
        };
    }

    //------------------------------------------------------------------ tutorial

    // The tutorial's steps in order (the client's GameProgress values).
    public static readonly int[] TutorialSteps = { 0, 100, 200, 500, 600, 605, 650, 655, 700, 705, 750, 755, 1000, 1005, 1010,
        1200, 1205, 1400, 1405, 2000, 2010, 2020, 2030, 2033, 2035, 2040, 2050, 2060, 3000, 3010 };

    public JsonObject TutorialStatus(PlayerData p) => new JsonObject { ["status"] = p.Tutorial, ["player"] = Status(p) };

    /// <summary>The client posts the step it leaves; the player moves on to the step after it. A step the player is
    /// past is refused (the client may be ahead of the server: its quest clears move it on too).</summary>
    public JsonObject TutorialNextStep(PlayerData p, int posted)
    {
        int i = Array.IndexOf(TutorialSteps, posted);
        if (i < 0 || i + 1 == TutorialSteps.Length) throw new ApiError("TUTORIAL_0001", "no tutorial step after " + posted);
        if (posted < p.Tutorial) throw new ApiError("TUTORIAL_0001", "the player is past tutorial step " + posted);
        p.Tutorial = TutorialSteps[i + 1];
        return TutorialStatus(p);
    }

    //------------------------------------------------------------------ card box, player titles

    /// <summary>The card box's extension: the shop's first card box product, paid and given (the box grows).</summary>
    public JsonObject ShopBoxBuy(PlayerData p)
    {
        var product = catalog.Shop.FirstOrDefault(x => x.Group == "CardBoxSize") ?? throw new ApiError("SHOP_0001", "no card box extension");
        return ShopBuy(p, product.Id);
    }

    /// <summary>The title the player shows: one of its titles (the client sends its flag id), or 0 for none. The
    /// player's status tells the title's own id (the flag id less its type).</summary>
    public JsonObject SetTitle(PlayerData p, int flagId)
    {
        if (flagId != 0 && !p.Titles.Contains(flagId)) throw new ApiError("FLAG_0001", "not the player's title");
        p.TitleId = flagId % 1000000;
        return FullModel(p);
    }
}
