using System.Linq;
using System.Text.Json.Nodes;
using Machikoro;
using WebApi;
using Xunit;

/// <summary>A mission reached on the client is cleared on the server stand-in, and its tickets buy in the ticket shop.</summary>
public class SrvTests : IClassFixture<LinkServerFixture>, System.IDisposable
{
    private readonly LinkServerFixture server;

    public SrvTests(LinkServerFixture server)
    {
        this.server = server;
    }

    // The run's other tests have the catalog's one mission.
    public void Dispose()
    {
        TestData.EndProgram();
        server.SetCatalog("Missions", JsonNode.Parse("[{\"Id\":1,\"Reward\":{\"Type\":\"Gold\",\"Num\":100}}]"));
    }

    [Fact]
    public void AMissionReachedIsClearedBeforeItsProgressAndItsTicketsBuyACharacterOnce()
    {
        server.SetCatalog("Missions", JsonNode.Parse("[{\"Id\":3,\"Reward\":{\"Type\":\"Ticket\",\"Num\":3}}]"));
        MachikoroViewModel vm = MenuTests.LogIn();
        ChatTests.RunTask(new MissionListApiTask());
        // The ranking's rewards opened once (as their screen counts it) reach the mission on the client alone;
        // Home sends its clear before any progress.
        vm.UpdateMissionViewModel(MissionType.OpenRankingRewardCount, -1, 1);
        vm.UpdateMissions();
        Assert.Equal(new[] { 3 }, vm.ClearedMissions);
        Assert.False(ChatTests.RunTask(new MissionClearApiTask(3)).IsFailed);
        Assert.Equal(3, vm.PlayerInfo.Ticket);
        Assert.Equal(WebApiErrorCode.MISSION_0002, MenuTests.Call(new MissionsMissionIdClear(3)).Error);

        // The ticket shop's character costs the three tickets: bought, it is among the player's cards; a second is refused.
        Assert.Equal(WebApiErrorCode.OK, MenuTests.Call(new ShopList(ShopType.TicketChara)).Error);
        ShopProductViewModel chara = vm.GetShopProducts(ShopType.TicketChara).Single();
        int owned = vm.ServerModel.player_cards.Count(c => c.card_id == 302);
        Assert.Equal(WebApiErrorCode.OK, MenuTests.Call(new ShopBuy(chara.ProductId)).Error);
        Assert.Equal((0, owned + 1), (vm.PlayerInfo.Ticket, vm.ServerModel.player_cards.Count(c => c.card_id == 302)));
        Assert.Equal(WebApiErrorCode.SHOP_0003, MenuTests.Call(new ShopBuy(chara.ProductId)).Error);
    }
}
