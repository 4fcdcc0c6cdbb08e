// Stand-in for the game server's battle loadout: the die a player picks (kept as the player's), and what a battle
// start takes along and spends: the items sent with it (a die past the default is an item, one spent a battle) and
// the battle items chosen in the quest room, each paid at the price of its shop product (the BattleOneTimeItem shop).
using System.Text.Json.Nodes;

namespace GameServer;

public static class Loadout
{
    // A die's item id is its dice id plus this (the client's GameConfig.DiceIdToItemIdOffset).
    public const int DiceItemOffset = 200;

    /// <summary>The die the player picks: the default die (0), or a die of which it holds an item.</summary>
    public static JsonObject PickDice(GameState state, PlayerData me, int diceId)
    {
        if (diceId != 0 && me.Items.GetValueOrDefault(DiceItemOffset + diceId) <= 0) throw new ApiError("ITEM_0001", "no such die left");
        me.DiceId = diceId;
        return new JsonObject { ["player"] = state.Status(me) };
    }

    /// <summary>Starts a battle (start) that takes along the items and battle items, and spends them, the items one each and
    /// the battle items at their prices; when one is short, or the start fails, nothing is spent.</summary>
    public static JsonObject Spend(GameState state, PlayerData me, IEnumerable<int> items, IEnumerable<int> shopItems, Func<JsonObject> start)
    {
        foreach (var item in items.GroupBy(id => id))
            if (me.Items.GetValueOrDefault(item.Key) < item.Count()) throw new ApiError("ITEM_0001", "no such item left");
        var products = shopItems.Select(id => state.Catalog.Shop.FirstOrDefault(x => x.Id == id && x.Group == "BattleOneTimeItem")
            ?? throw new ApiError("SHOP_0001", "no such battle item")).ToList();
        if (products.Where(x => x.Cost.Type == "Gold").Sum(x => x.Cost.Num) > me.Gold) throw new ApiError("SHOP_0003", "not enough gold");
        JsonObject answer = start();
        foreach (int id in items) me.Items[id]--;
        foreach (var product in products) state.Pay(me, product.Cost);
        return answer;
    }

    /// <summary>A room battle's start: what the player's own entry of the members' details takes along is spent.</summary>
    public static JsonObject SpendMember(GameState state, PlayerData me, string detailJson, Func<JsonObject> start)
    {
        var detail = JsonNode.Parse(detailJson ?? "[]").AsArray().FirstOrDefault(d => (string)d["player_id"] == me.Id.ToString());
        return Spend(state, me, Ids(detail?["items"]), Ids(detail?["battle_shop_items"]), start);
    }

    /// <summary>The ids of a list as a solo start sends it, a text of ids and commas.</summary>
    public static IEnumerable<int> Csv(string csv) => (csv ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse);

    static IEnumerable<int> Ids(JsonNode list) => list is JsonArray ids ? ids.Select(id => (int)id) : Enumerable.Empty<int>();
}
