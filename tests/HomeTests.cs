using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Machikoro;
using WebApi;
using Xunit;

/// <summary>Home's entry and card screens from the server stand-in's data: the friends' cheers told at a login, the
/// character book's won characters, a mission's shortcut to the ranking's rewards.</summary>
public class HomeTests : IClassFixture<LinkServerFixture>, System.IDisposable
{
    private readonly LinkServerFixture server;

    public HomeTests(LinkServerFixture server)
    {
        this.server = server;
    }

    [Fact]
    public void CheersAreToldAndPaidOnceAndTheBooksCharacterIsWon()
    {
        MachikoroViewModel vm = MenuTests.LogIn();
        int diamonds = vm.PlayerInfo.Diamond;

        // While the server is stopped, its player gets the thief (a character) and two friends' cheers of a diamond
        // each; the catalog lists the mission of ranking points.
        server.Dispose();
        string statePath = Path.Combine(server.DataDir, "state.json");
        var state = JsonNode.Parse(File.ReadAllText(statePath));
        JsonNode player = state["Players"].AsArray().First(p => (ulong)p["Id"] == vm.PlayerInfo.PlayerId);
        player["Cards"].AsArray().Add(new JsonObject { ["Id"] = (ulong)state["NextId"], ["CardId"] = 302 });
        state["NextId"] = (ulong)state["NextId"] + 1;
        player["CheerCount"] = 2;
        player["CheerDiamond"] = 2;
        File.WriteAllText(statePath, state.ToJsonString());
        string catalogPath = Path.Combine(server.DataDir, "catalog.json");
        var catalog = JsonNode.Parse(File.ReadAllText(catalogPath));
        catalog["Missions"].AsArray().Add(JsonNode.Parse("{\"Id\":2,\"Reward\":{\"Type\":\"Gold\",\"Num\":100}}"));
        File.WriteAllText(catalogPath, catalog.ToJsonString());
        server.Restart();

        // The next login tells the cheers (Home's count screen) and pays their diamonds; the one after tells none.
        ChatTests.RunTask(new LoginApiTask(true));
        var cheers = new UiScene.NumOfWareAskedToCheerViewModel();
        cheers.Setup();
        Assert.Equal(2, cheers.Count);
        Assert.Equal(2, cheers.RewardItem.ItemNum);
        Assert.Equal(diamonds + 2, vm.PlayerInfo.Diamond);

        // The character book shows the thief won, the other characters not.
        var book = new UiScene.PictureBookMenuMainViewModel();
        book.Setup(EEtcPictureBookItem.Chara);
        Assert.Equal(new[] { 302 }, book.BookListTable.avatarList.Where(item => item.open).Select(item => item.id));

        // The mission of ranking points leads to the ranking's rewards.
        ChatTests.RunTask(new MissionListApiTask());
        Assert.Equal(ShortcutType.HomeRankingReward, vm.Missions.Single(m => m.Id == 2).ShortcutType);

        ChatTests.RunTask(new LoginApiTask(true));
        Assert.False(vm.PlayerInfo.NeedsToShowHelperCount);
        Assert.Equal(diamonds + 2, vm.PlayerInfo.Diamond);
    }

    // The run's other tests have the catalog's one mission.
    public void Dispose()
    {
        TestData.EndProgram();
        server.SetCatalog("Missions", JsonNode.Parse("[{\"Id\":1,\"Reward\":{\"Type\":\"Gold\",\"Num\":100}}]"));
    }

    [Fact]
    public void TheAvatarWindowClosesOnBackOnceItsOutAnimationHasEnded()
    {
        TownEditTests.GoHome();
        UI.AvatarWindow window = UIManager.Instance.GetHomeMenuUi().AvatarWindow;
        window.ShowMenu(true, new UiScene.LocalAvatarData { avatarImageId = 1, name = "avatar" });
        TownEditTests.Frames(() => false, 60);
        // Back plays the one-second Out animation: the window stays till it ends, then hides.
        window.ButtonClicked(window.BackButton);
        TownEditTests.Frames(() => false, 15);
        Assert.True(window.gameObject.activeSelf);
        Assert.True(TownEditTests.Frames(() => !window.gameObject.activeSelf, 90));
    }
}
