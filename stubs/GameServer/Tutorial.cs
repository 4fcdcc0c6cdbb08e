// Stand-in for the game server's tutorial steps: a step moves the player on and gives the present of the step it
// reaches (its SOGameProgressData items); the tutorial's gacha draws a card from the tutorial gacha of its step (the
// first gacha's at step 1000, the character gacha's at 3000), the tutorial's build-up levels the chosen card with the
// materials given as cards/buildup does; each moves on as tutorial/next/step does.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json.Nodes;

namespace GameServer;

public static class Tutorial
{
    /// <summary>The tutorial routes (tutorial/next/step, tutorial/next/gacha, tutorial/next/buildup); null for a path that is not one.</summary>
    public static JsonNode Dispatch(GameState state, PlayerData me, Request req, string path)
    {
        int posted = (int)req.Long("status", -1);
        switch (path)
        {
        case "tutorial/next/gacha":
        {
            JsonObject status = state.TutorialNextStep(me, posted);
            int gachaId = me.Tutorial == 3000 ? 2 : 1;
            GachaData gacha = state.TutorialGachas.FirstOrDefault(g => g.Id == gachaId) ?? throw new ApiError("GACHA_0001", "no tutorial gacha " + gachaId);
            var card = new CardData { Id = state.NewCardId(), CardId = gacha.Cards[RandomNumberGenerator.GetInt32(gacha.Cards.Length)] };
            me.Cards.Add(card);
            JsonObject model = state.FullModel(me);
            model["status"] = status["status"].DeepClone();
            model["product_player_cards"] = new JsonArray(state.Card(card));
            return model;
        }
        case "tutorial/next/step":
        {
            // The step reached gives its present: the items of its SOGameProgressData.
            JsonObject status = state.TutorialNextStep(me, posted);
            JsonNode data = Cards.Master.Table("SOGameProgressData").FirstOrDefault(d => (int)d["Id"] == me.Tutorial);
            if (data?["Items"] is not JsonArray items || items.Count == 0) return status;
            foreach (JsonNode item in items)
            {
                if ((int)item["CardId"] > 0) state.Give(me, new ItemAmount { Type = "Card", Id = (int)item["CardId"], Num = 1 });
                foreach (string type in new[] { "Gold", "Diamond", "Ticket" })
                    if ((int?)item[type] > 0) state.Give(me, new ItemAmount { Type = type, Num = (int)item[type] });
            }
            JsonObject model = state.FullModel(me);
            model["status"] = status["status"].DeepClone();
            return model;
        }
        case "tutorial/next/buildup":
        {
            JsonObject model = Cards.Buildup(state, me, req, req.Long("card_id").ToString());
            model["status"] = state.TutorialNextStep(me, posted)["status"].DeepClone();
            return model;
        }
        }
        return null;
    }
}
