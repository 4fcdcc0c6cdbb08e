// Stand-in for the game server's card growth: a card combined with others (cards/buildup/#), evolved by its
// recipe (cards/evolve/#), awakened with character cards (cards/awaken/#), cards sold (cards/sell) and a card
// protected or not (cards/#/protect/on|off), the helper card set (cards/#/set/helper), each computed from the
// client's master data (Resources/SO*.json: the cards, their level tables, evolve recipes and awakening data);
// and a quest's cost (hearts, stamina) spent, an item's restore, hearts and stamina back with time.
using System.Text.Json.Nodes;

namespace GameServer;

public static class Cards
{
    /// <summary>The card routes (cards/...); null for a path that is not one.</summary>
    public static JsonNode Dispatch(GameState state, PlayerData me, Request req, string path)
    {
        switch (path)
        {
        case "cards/buildup/#":
            return Buildup(state, me, req, req.Path[2]);
        case "cards/evolve/#":
            return Evolve(state, me, Owned(me, req.Path[2]), Materials(me, req));
        case "cards/awaken/#":
            return Awaken(state, me, Owned(me, req.Path[2]), Materials(me, req));
        case "cards/sell":
            return Sell(state, me, Materials(me, req, "sell_cards"));
        case "cards/#/protect/on":
        case "cards/#/protect/off":
            Owned(me, req.Path[1]).Protected = req.Path[3] == "on";
            return state.FullModel(me);
        case "cards/#/set/helper":
            me.HelperCard = Owned(me, req.Path[1]).Id;
            return state.FullModel(me);
        }
        return null;
    }

    /// <summary>The card lent to other players' battles: the one set, else the first.</summary>
    public static CardData Helper(PlayerData me) => me.Cards.FirstOrDefault(c => c.Id == me.HelperCard) ?? me.Cards.FirstOrDefault();

    static CardData Owned(PlayerData me, string id) =>
        me.Cards.FirstOrDefault(c => c.Id == ulong.Parse(id)) ?? throw new ApiError("GeneralError_0007", "not the player's card");

    /// <summary>The cards sent as materials (or sold): each the player's own once, neither protected nor in a deck.</summary>
    static List<CardData> Materials(PlayerData me, Request req, string key = "add_cards")
    {
        var ids = (req.Str(key) ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(ulong.Parse).ToList();
        var cards = ids.Distinct().Select(id => me.Cards.FirstOrDefault(c => c.Id == id)).ToList();
        if (ids.Count == 0 || cards.Count != ids.Count || cards.Any(c => c == null || c.Protected || c == Helper(me) || me.Decks.Any(d => d.Cards.Any(x => x.Id == c.Id))))
            throw new ApiError("GeneralError_0007", "a card is not the player's, is protected, the helper or in a deck");
        return cards;
    }

    static JsonObject Reply(GameState state, PlayerData me, List<CardData> used, string pattern)
    {
        me.Cards.RemoveAll(used.Contains);
        var body = state.FullModel(me);
        if (pattern != null) body["success_pattern"] = pattern;
        return body;
    }

    /// <summary>The build-up of a card (by its id) with the materials the request sends.</summary>
    public static JsonObject Buildup(GameState state, PlayerData me, Request req, string cardId) => Buildup(state, me, Owned(me, cardId), Materials(me, req));

    /// <summary>The base gains each material's exp (its MaterialExp times its level), up to its max level's.</summary>
    static JsonObject Buildup(GameState state, PlayerData me, CardData card, List<CardData> materials)
    {
        if (materials.Contains(card)) throw new ApiError("GeneralError_0007", "the base is a material");
        int[] exp = Master.LevelExp(card.CardId);
        if (card.Level >= exp.Length - 1) throw new ApiError("CARD_0001", "the card is at its max level");
        card.Exp = Math.Min(exp[^1], card.Exp + materials.Sum(m => Master.Card(m.CardId)?["MaterialExp"]?.GetValue<int>() * m.Level ?? 0));
        card.Level = Master.Level(card.CardId, card.Exp);
        return Reply(state, me, materials, "success");
    }

    /// <summary>A card at its max level becomes its recipe's result (level 1) for the recipe's materials and cost.</summary>
    static JsonObject Evolve(GameState state, PlayerData me, CardData card, List<CardData> materials)
    {
        var recipe = Master.Table("SOCardEvolveRecipes").FirstOrDefault(r => (int)r["BaseCardId"] == card.CardId) ?? throw new ApiError("CARD_0002", "no recipe");
        if (card.Level < Master.LevelExp(card.CardId).Length - 1) throw new ApiError("CARD_0003", "the card is below its max level");
        var need = recipe["MaterialCardIds"].AsArray().Select(id => (int)id).OrderBy(id => id);
        if (materials.Contains(card) || !need.SequenceEqual(materials.Select(m => m.CardId).OrderBy(id => id)))
            throw new ApiError("GeneralError_0007", "not the recipe's materials");
        state.Pay(me, new ItemAmount { Type = "Gold", Num = (int)recipe["Cost"] });
        card.CardId = (int)recipe["ResultCardId"];
        card.Exp = 0;
        card.Level = 1;
        return Reply(state, me, materials, null);
    }

    /// <summary>A character card's awakening rate (its exp, in hundredths of a percent) grows by its awakening
    /// data's rate for its rarity a character material, for the data's cost; at 100% it has awakened.</summary>
    static JsonObject Awaken(GameState state, PlayerData me, CardData card, List<CardData> materials)
    {
        var data = Master.Card(card.CardId);
        var advance = Master.Table("SOCardCharaAdvanceDataList").ElementAtOrDefault((int?)data?["CharaAdvanceId"] ?? 0);
        if ((int?)data?["CharaId"] is not > 0 || advance == null) throw new ApiError("CARD_0004", "the card cannot awaken");
        if (materials.Contains(card) || materials.Any(m => (int?)Master.Card(m.CardId)?["CharaId"] is not > 0))
            throw new ApiError("GeneralError_0007", "a material is not a character");
        state.Pay(me, new ItemAmount { Type = (string)advance["Cost"]["type"], Id = (int)advance["Cost"]["id"], Num = (int)advance["Cost"]["num"] });
        int rarity = (int?)data["Rarity"] ?? 0; // D ... A, S, SS and above
        float rate = (float)advance[rarity >= 6 ? "SuccessRateSS" : rarity == 5 ? "SuccessRateS" : "SuccessRateA"];
        card.Exp = Math.Min(10000, card.Exp + (int)(rate * 100) * materials.Count);
        var body = Reply(state, me, materials, card.Exp >= 10000 ? "success" : "failure");
        body["target_card"] = state.Card(card);
        return body;
    }

    /// <summary>Each card sold pays its price (SellPrice) times its level's rate (SellPriceRate).</summary>
    static JsonObject Sell(GameState state, PlayerData me, List<CardData> cards)
    {
        foreach (var c in cards)
        {
            var data = Master.Card(c.CardId);
            var rates = Master.Table("SOCardLevelParamTable").ElementAtOrDefault((int?)data?["LevelParamType"] ?? 0)?["LevelParams"]?.AsArray();
            float rate = rates == null || rates.Count < 2 ? 0f : (float)rates[Math.Clamp(c.Level, 1, rates.Count - 1)]["SellPriceRate"];
            me.Gold += (int)(((int?)data?["SellPrice"] ?? 0) * rate);
        }
        return Reply(state, me, cards, null);
    }

    /// <summary>A quest's cost (its master data's Cost: hearts, stamina or diamonds), spent as its battle starts.</summary>
    public static void SpendQuestCost(GameState state, PlayerData me, int questId)
    {
        var cost = Master.Table("SOQuests").FirstOrDefault(q => (int)q["Id"] == questId)?["Cost"];
        int num = (int?)cost?["num"] ?? 0;
        switch ((string)cost?["type"])
        {
        case "Heart":
            if (me.Heart < num) throw new ApiError("BATTLE_0003", "not enough hearts");
            me.Heart -= num;
            break;
        case "Stamina":
            if (me.Stamina < num) throw new ApiError("BATTLE_0003", "not enough stamina");
            me.Stamina -= num;
            break;
        case "Diamond":
            state.Pay(me, new ItemAmount { Type = "Diamond", Num = num });
            break;
        }
        Refill(me);
    }

    /// <summary>Hearts and stamina come back one each healing interval of the game config (SOGameConfig) since the
    /// heal time, up to the max; the time passed toward the next stays. Below the max a heal time runs (from now
    /// when none ran), at the max or above none does.</summary>
    public static void Refill(PlayerData me)
    {
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        (me.Heart, me.LastHealAt) = Refill(me.Heart, me.HeartMax, me.LastHealAt, Master.Config("heart_healing_interval"), now);
        (me.Stamina, me.LastStaminaHealAt) = Refill(me.Stamina, me.StaminaMax, me.LastStaminaHealAt, Master.Config("stamina_healing_interval"), now);
    }

    static (int, long) Refill(int count, int max, long healAt, int interval, long now)
    {
        if (count >= max) return (count, 0);
        if (healAt <= 0) return (count, now);
        int healed = (int)Math.Clamp((now - healAt) / interval, 0, max - count);
        return count + healed >= max ? (max, 0) : (count + healed, healAt + healed * interval);
    }

    /// <summary>An item used: a heart or stamina restore (SOItems' SubItemType) adds its SubItemOption, a full restore fills to the max.</summary>
    public static void Restore(PlayerData me, int itemId)
    {
        var item = Master.Table("SOItems").FirstOrDefault(i => (int)i["ItemId"] == itemId);
        int option = (int?)item?["SubItemOption"] ?? 0;
        switch ((string)item?["SubItemType"])
        {
        case "HeartRestore": me.Heart += option; break;
        case "HeartFullRestore": me.Heart = Math.Max(me.Heart, me.HeartMax); break;
        case "StaminaRestore": me.Stamina += option; break;
        case "StaminaFullRestore": me.Stamina = Math.Max(me.Stamina, me.StaminaMax); break;
        }
    }

    /// <summary>The client's master data, read from its Resources folder (RESOURCES_PATH, else the repository's).</summary>
    public static class Master
    {
        static readonly Dictionary<string, JsonArray> tables = new Dictionary<string, JsonArray>();

        static string Folder()
        {
            string dir = Environment.GetEnvironmentVariable("RESOURCES_PATH");
            if (!string.IsNullOrEmpty(dir)) return dir;
            for (dir = AppContext.BaseDirectory; dir != null && !File.Exists(Path.Combine(dir, "Resources", "SOCards.json")); dir = Path.GetDirectoryName(dir)) { }
            return Path.Combine(dir ?? ".", "Resources");
        }

        public static JsonArray Table(string name)
        {
            lock (tables)
            {
                if (!tables.TryGetValue(name, out var table))
                    tables[name] = table = JsonNode.Parse(File.ReadAllText(Path.Combine(Folder(), name + ".json")))["Data"].AsArray();
                return table;
            }
        }

        static JsonNode config;

        /// <summary>A value of the game config (Resources/SOGameConfig.json).</summary>
        public static int Config(string name) => (int)(config ??= JsonNode.Parse(File.ReadAllText(Path.Combine(Folder(), "SOGameConfig.json"))))["Data"][name];

        public static JsonNode Card(int cardId) => Table("SOCards").FirstOrDefault(c => (int)c["Id"] == cardId);

        /// <summary>The total exp each level needs (index 0 unused), by the card's LevelType; one level when none.</summary>
        public static int[] LevelExp(int cardId) =>
            Table("SOCardLevelExpTable").ElementAtOrDefault((int?)Card(cardId)?["LevelType"] ?? 0)?["Exp"].AsArray().Select(e => (int)e).ToArray() ?? new[] { 0, 0 };

        /// <summary>The level of an exp total, as the client counts it (CardDatabase.CalcLevelFromExp).</summary>
        public static int Level(int cardId, int exp)
        {
            int[] table = LevelExp(cardId);
            for (int i = 1; i < table.Length; i++) if (exp < table[i]) return i - 1;
            return table.Length - 1;
        }
    }
}
