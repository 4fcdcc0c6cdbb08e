// Stand-in for the game server's tutorial steps that do more than move the player on: the tutorial's gacha draws a card
// from the tutorial gacha of its step (the first gacha's at step 1000, the character gacha's at 3000), the tutorial's
// build-up levels the chosen card with the materials given as cards/buildup does; each then moves on as tutorial/next/step does.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json.Nodes;

namespace GameServer;

public static class Tutorial
{
    /// <summary>The tutorial routes with a deed (tutorial/next/gacha, tutorial/next/buildup); null for a path that is not one.</summary>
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
