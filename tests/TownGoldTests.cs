using Machikoro;
using WebApi;
using Xunit;

/// <summary>Town gold and a gacha draw against the server stand-in, after the title's login.</summary>
public class TownGoldTests : IClassFixture<LinkServerFixture>
{
    static void Run(WebApiTask task)
    {
        Assert.Equal(WebApiErrorCode.OK, ChatTests.RunTask(task).Error);
    }

    [Fact]
    public void CollectedTownGoldIsPostedAndADrawnCardIsOwned()
    {
        // Started as the program starts: master data loaded; the first login sends the title to the
        // download of the bundles, then the title logs in again.
        MachikoroViewModel vm = MenuTests.LogIn();
        int gold = vm.ServerModel.player.gold;
        ulong building = vm.GetCardByIndex(0).UniqueId;

        // The building's coins were last collected ten minutes ago; one coin a minute.
        MachikoroClient.GetTownGoldOfBuilding(building, 1f);
        // The building's first record is saved on the device: a later start counts from it.
        Assert.True(MachikoroClient.Instance.Load());
        Assert.Contains(building, vm.LocalTownIncomeModel.BuildingIds);
        vm.LocalTownIncomeModel.CollectedTimes[vm.LocalTownIncomeModel.BuildingIds.IndexOf(building)] = MachikoroClient.ServerUnixTime - 600;
        int expected = MachikoroClient.GetTownGoldOfBuilding(building, vm.GetMyTownGoldMultiplier());
        Assert.Equal(10, expected);
        MachikoroClient.LocalCollectTownGold(building);
        Assert.Equal(0, MachikoroClient.GetTownGoldOfBuilding(building, 1f));
        // A building whose card is not owned gives nothing.
        MachikoroClient.LocalCollectTownGold(999999UL);
        Assert.True(MachikoroClient.HasGoldCollectReserve());

        int count = MachikoroClient.GetTownGoldCollectCount();
        TownEditTests.Run(new TownGetGold(MachikoroClient.GetCollectedTownGold(), count));
        Assert.Equal(gold + expected, vm.ServerModel.player.gold);
        Assert.False(MachikoroClient.HasGoldCollectReserve());

        int cards = vm.CardCount;
        Run(new GachaApiTask(20001, 1));
        Assert.Equal(cards + 1, vm.CardCount);
        Assert.NotNull(vm.GetCard(vm.ServerModel.gacha_result.cards[0].id));
        // The next test starts with no bundles saved, as a first start does.
        AssetBundles.AssetBundleManager.ResetAssetBundles(true);
    }
}
