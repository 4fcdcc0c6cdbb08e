using System.Text.Json.Nodes;
using Machikoro;
using WebApi;
using Xunit;

/// <summary>Home's entry data from the server stand-in: a login bonus of its catalog, at the title's logins.</summary>
public class TownHomeEntryTests : IClassFixture<LinkServerFixture>, System.IDisposable
{
    private readonly LinkServerFixture server;

    public TownHomeEntryTests(LinkServerFixture server)
    {
        this.server = server;
        server.SetCatalog("LoginBonuses", new JsonArray(JsonNode.Parse("{\"Id\":1,\"Rewards\":[{\"Type\":\"Gold\",\"Num\":100},{\"Type\":\"Gold\",\"Num\":200}]}")));
    }

    [Fact]
    public void ALoginBonusIsGivenAndPlayedOnceADay()
    {
        // Started as the program starts; the first login sends the title to the download of the bundles.
        MachikoroViewModel vm = MenuTests.LogIn();

        // The day's bonus is Home's to play: its card shows the first day's 100 gold, given.
        Assert.Equal(1, vm.GetFirstPlayableLoginBonusId());
        var menu = new UiScene.LogInBonusMenuViewModel();
        menu.Setup(1, true, true);
        Assert.Equal(0, menu.RewardIndex);
        Assert.Equal(100, menu.BonusItemList[menu.RewardIndex].ItemNum);
        Assert.Equal(-1, vm.GetFirstPlayableLoginBonusId());

        // Another login the same day gives nothing and plays nothing.
        int gold = vm.ServerModel.player.gold;
        ChatTests.RunTask(new LoginApiTask(true));
        Assert.Equal(-1, vm.GetFirstPlayableLoginBonusId());
        Assert.Equal(gold, vm.ServerModel.player.gold);
    }

    [Fact]
    public void ABonusFlagMissingFromTheMasterDataShowsNoTitleRarity()
    {
        ResourceManager.Instance.StartCoroutine(ResourceManager.Instance.CoSetupMasterData());
        Assert.True(UnityEngine.PlayerLoop.RunUntil(() => ResourceManager.IsMasterDataReady, 1000));
        var item = new UnityEngine.GameObject("item");
        item.SetActive(false);
        var bonus = item.AddComponent<UI.LogInBonusMenuItem>();
        var rarity = new UnityEngine.GameObject("rarity");
        bonus.TitleRarityList = new[] { rarity };

        // A flag id that the master data lacks fills the icon with no title rarity shown.
        bonus.SetLogInBonusItem(ItemType.Flag, 1, 1009999);
        Assert.False(rarity.activeSelf);
    }


    // The run's other tests log in with no login bonus.
    public void Dispose()
    {
        TestData.EndProgram();
        server.SetCatalog("LoginBonuses", new JsonArray());
    }
}
