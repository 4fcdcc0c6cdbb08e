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

    /// <summary>Spends the items and the battle items' prices of a battle start; nothing is spent when one is short.</summary>
    public static void Spend(GameState state, PlayerData me, IEnumerable<int> items, IEnumerable<int> shopItems)
    {
        foreach (var item in items.GroupBy(id => id))
            if (me.Items.GetValueOrDefault(item.Key) < item.Count()) throw new ApiError("ITEM_0001", "no such item left");
        var products = shopItems.Select(id => state.Catalog.Shop.FirstOrDefault(x => x.Id == id && x.Group == "BattleOneTimeItem")
            ?? throw new ApiError("SHOP_0001", "no such battle item")).ToList();
        if (products.Where(x => x.Cost.Type == "Gold").Sum(x => x.Cost.Num) > me.Gold) throw new ApiError("SHOP_0003", "not enough gold");
        foreach (int id in items) me.Items[id]--;
        foreach (var product in products) state.Pay(me, product.Cost);
    }

    /// <summary>A room battle's start: spends what the player's own entry of the members' details takes along.</summary>
    public static void SpendMember(GameState state, PlayerData me, string detailJson)
    {
        var detail = JsonNode.Parse(detailJson ?? "[]").AsArray().FirstOrDefault(d => (string)d["player_id"] == me.Id.ToString());
        if (detail != null) Spend(state, me, Ids(detail["items"]), Ids(detail["battle_shop_items"]));
    }

    /// <summary>The ids of a list as a solo start sends it, a text of ids and commas.</summary>
    public static IEnumerable<int> Csv(string csv) => (csv ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse);

    static IEnumerable<int> Ids(JsonNode list) => list is JsonArray ids ? ids.Select(id => (int)id) : Enumerable.Empty<int>();
}
