using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Machikoro;
using WebApi;
using Xunit;

public class CardGrowthTests : IClassFixture<LinkServerFixture>, System.IDisposable
{
    private readonly LinkServerFixture server;

    public CardGrowthTests(LinkServerFixture server)
    {
        this.server = server;
    }

    public void Dispose()
    {
        TestData.EndProgram();
    }

    /// <summary>Cards drawn at once are a card's materials (its level from the master data's exp table), a
    /// protected card is refused for sale, and two sold pay their prices; the card book keeps them all.</summary>
    [Fact]
    public void CardsGrowOnTheServer()
    {
        MachikoroViewModel vm = MenuTests.LogIn();
        GachaGachaIdBuy draw = MenuTests.Call(new GachaGachaIdBuy(20001, 4));
        Assert.Equal(WebApiErrorCode.OK, draw.Error);
        List<ulong> drawn = draw.response.product_player_cards.Select(c => c.id).ToList();
        Assert.Equal(4, drawn.Count);
        ulong baseId = Enumerable.Range(0, vm.CardCount).Select(vm.GetCardByIndex).First(c => c.Id == 103).UniqueId;

        Assert.Equal(WebApiErrorCode.OK, MenuTests.Call(new CardsBuildup(baseId, drawn.Take(2).ToList())).Error);
        Assert.Equal(3, vm.GetCard(baseId).Level);
        Assert.Null(vm.GetCard(drawn[0]));

        Assert.Equal(WebApiErrorCode.OK, MenuTests.Call(new CardsCardIdProtectOn(drawn[2])).Error);
        Assert.True(vm.GetCard(drawn[2]).IsFavorite);
        Assert.Equal(WebApiErrorCode.InvalidCards, MenuTests.Call(new CardsSell(drawn.Skip(2).ToList())).Error);
        Assert.Equal(WebApiErrorCode.OK, MenuTests.Call(new CardsCardIdProtectOff(drawn[2])).Error);
        int gold = vm.PlayerInfo.Gold, price = vm.GetCard(drawn[2]).SellPrice + vm.GetCard(drawn[3]).SellPrice;
        Assert.Equal(WebApiErrorCode.OK, MenuTests.Call(new CardsSell(drawn.Skip(2).ToList())).Error);
        Assert.Equal(gold + price, vm.PlayerInfo.Gold);
        Assert.Null(vm.GetCard(drawn[3]));
        // The card book keeps the cards spent and sold.
        Assert.All(draw.response.product_player_cards, c => Assert.Equal(CardBookStatus.Won, vm.TryGetCardBookStatus(c.card_id)));
    }

    /// <summary>An evolution takes the lowest-level card of the recipe's material, also when all of them stand in decks.</summary>
    [Fact]
    public void AnEvolutionTakesTheLowestLevelMaterial()
    {
        MachikoroViewModel vm = MenuTests.LogIn();
        ulong me = vm.PlayerInfo.PlayerId;
        server.EditPlayer(me, player => { }, 102, 102); // the material of card 103's recipe
        server.EditPlayer(me, player =>
        {
            var materials = player["Cards"].AsArray().Where(c => (int)c["CardId"] == 102).ToList();
            materials[1]["Level"] = 3;
            materials[1]["Exp"] = ResourceManager.CardDatabase.CalcRequiredExp(102, 3);
            for (int i = 0; i < 2; i++) player["Decks"][1]["Cards"].AsArray().Add(new JsonObject { ["Id"] = (ulong)materials[i]["Id"], ["X"] = 2 + i, ["Y"] = 0 });
        });
        ChatTests.RunTask(new LoginApiTask(true));
        ChatTests.RunTask(new VariousInfoUpdateApiTask(true));
        CardViewModel baseCard = Enumerable.Range(0, vm.CardCount).Select(vm.GetCardByIndex).First(c => c.Id == 103);
        Assert.Equal(1, vm.GetEvolveMaterialList(baseCard).Single().Level);
    }

    /// <summary>The first quest costs a heart, spent as its battle starts; the heart item and the shop's hearts restore them.</summary>
    [Fact]
    public void HeartsAreSpentAndRestored()
    {
        MachikoroViewModel vm = MenuTests.LogIn();
        ChatTests.RunTask(new VariousInfoUpdateApiTask(true)); // the decks a battle is set up from
        int hearts = vm.ServerModel.player.heart;
        vm.SetNextQuestId(1001001);
        vm.UpdateBattlePlayerSettings(0, 0, new List<int>(), null);
        Assert.Equal(WebApiErrorCode.OK, ChatTests.RunTask(new BattleComStartTask(vm.NextQuestId, 1, 0, null)).Error);
        MenuTests.Call(new BattleComFailResult(MachikoroClient.BattleParams.BattleId));
        MenuTests.Call(new WebApi.Player(WebApi.Player.Flags.All, true));
        Assert.Equal(hearts - 1, vm.ServerModel.player.heart);

        MenuTests.Call(new PresentList()); // the presents hold two heart items
        if (vm.AdminPresentList.Count > 0) MenuTests.Call(new PresentOpen(vm.AdminPresentList.Select(p => p.Id).ToList()));
        Assert.Equal(WebApiErrorCode.OK, ChatTests.RunTask(new ItemsItemIdUseApiTask(1)).Error);
        Assert.Equal(hearts, vm.ServerModel.player.heart);
        Assert.Equal(WebApiErrorCode.OK, MenuTests.Call(new ShopBuy(3)).Error);
        Assert.Equal(hearts + 6, vm.ServerModel.player.heart);
    }

    /// <summary>A player at 0 hearts gets one back each healing interval since its heal time: the server counts them,
    /// the client shows them and the first quest spends one.</summary>
    [Fact]
    public void HeartsComeBackWithTime()
    {
        MachikoroViewModel vm = MenuTests.LogIn();
        long moved = MachikoroClient.ServerUnixTime - 2 * MachikoroClient.GameConfig.heart_healing_interval - 60;
        server.EditPlayer(vm.PlayerInfo.PlayerId, player => { player["Heart"] = 0; player["LastHealAt"] = moved; });
        ChatTests.RunTask(new LoginApiTask(true));
        Assert.True(TestData.Frames(() => vm.PlayerInfo.Heart == 2));
        ChatTests.RunTask(new VariousInfoUpdateApiTask(true));
        vm.SetNextQuestId(1001001);
        vm.UpdateBattlePlayerSettings(0, 0, new List<int>(), null);
        Assert.Equal(WebApiErrorCode.OK, ChatTests.RunTask(new BattleComStartTask(vm.NextQuestId, 1, 0, null)).Error);
        MenuTests.Call(new WebApi.Player(WebApi.Player.Flags.All, true));
        Assert.Equal(1, vm.ServerModel.player.heart);
    }
}
