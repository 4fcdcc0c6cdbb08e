using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Machikoro;
using UnityEngine;
using Xunit;

public class TutorialDeckTests : IClassFixture<LinkServerFixture>, System.IDisposable
{
    readonly LinkServerFixture server;

    public TutorialDeckTests(LinkServerFixture server)
    {
        this.server = server;
    }

    public void Dispose()
    {
        TestData.EndProgram();
    }

    /// <summary>Taps the active button of that ID or name, as the Player's --press does, once the screen settled.</summary>
    static bool Press(string name)
    {
        TownEditTests.Frames(() => false, 50);
        UI.ButtonBase button = null;
        bool found = TestData.Frames(() => (button = Object.FindObjectsOfType<UI.ButtonBase>()
            .LastOrDefault(b => (b.ButtonID.ToString() == name || b.name == name) && b.interactable && b.gameObject.activeInHierarchy)) != null);
        if (found) button.onReleased.Invoke();
        return found;
    }

    [Fact]
    public void ACardAddedAndOneRemovedInTheDeckEditorAreSavedAndARefusedCardIsNot()
    {
        // A player made by a first start, given two cards of the same character (as a draw would).
        TownEditTests.GoHome();
        ulong me = MachikoroClient.ViewModel.PlayerInfo.PlayerId;
        TestData.EndProgram();
        server.EditPlayer(me, player => { }, 302, 302);
        TownEditTests.GoHome();

        // The deck editor: the bakery out, a thief in, the second thief refused with its message.
        Assert.True(Press("Machi_Deck_Edit"));
        Assert.True(TestData.Frames(() => UiSceneManager.Instance.TopSceneView is UiScene.UiSceneDeckEdit));
        DeckViewModel deck = MachikoroClient.ViewModel.GetDeck(MachikoroViewModel.MinBattleDeckIndex);
        Assert.True(Press("Deck_Start_Edit"));
        Assert.True(Press("bakery_in_deck"));
        Assert.True(Press("Deck_Remove_Building"));
        Assert.True(Press("CardListTab_BattleChara"));
        Assert.True(Press("thief"));
        Assert.True(Press("Deck_Add_Building"));
        Assert.True(Press("thief"));
        Assert.True(Press("Deck_Add_Building"));
        Assert.True(TestData.Frames(() => UIManager.Instance.IsShowingPopUpWindow(UI.PopUpWindowType.Normal)));
        Assert.True(Press("Common_Window_Yes"));
        Assert.True(Press("Deck_End_Edit"));

        // The server's battle deck: the wheat field and the first thief (its cards are ids of the player's cards).
        ulong wheat = deck.Cards.First(c => MachikoroClient.ViewModel.GetCard(c.id).Bid == "wheat_field").id;
        ulong thief = deck.Cards.First(c => MachikoroClient.ViewModel.GetCard(c.id).Bid == "thief").id;
        string Saved() => string.Join(",", JsonNode.Parse(File.ReadAllText(Path.Combine(server.DataDir, "state.json")))["Players"].AsArray().Single(p => (ulong)p["Id"] == me)["Decks"][1]["Cards"].AsArray()
            .Select(c => (ulong)c["Id"]).OrderBy(id => id));
        Assert.True(TestData.Frames(() => Saved() == string.Join(",", new[] { wheat, thief }.OrderBy(id => id))), Saved());
    }
}

public class TutorialLastStepTests : IClassFixture<LinkServerFixture>, System.IDisposable
{
    readonly LinkServerFixture server;
    string savedDId, savedSId;

    public TutorialLastStepTests(LinkServerFixture server)
    {
        this.server = server;
    }

    public void Dispose()
    {
        if (savedDId != null) EngineSingleton<MachikoroClient>.Instance.SaveAuthInfo(savedDId, savedSId);
        TestData.EndProgram();
        server.SetCatalog("TutorialStart", (int)GameProgress.TutorialCompleted);
    }

    [Fact]
    public void TheTutorialsLastMessagePostsItsEndAndTheNextLoginIsPastTheTutorial()
    {
        // A new player at the character gacha's end, with the tutorial's quests cleared.
        server.SetCatalog("TutorialStart", (int)GameProgress.CharaGacha1Done);
        var http = new System.Net.Http.HttpClient { BaseAddress = new System.Uri(System.Environment.GetEnvironmentVariable("GAMESERVER_URL") + "api/") };
        JsonNode made = JsonNode.Parse(http.PostAsync("player/new", new System.Net.Http.StringContent("{\"d_id\":\"" + System.Guid.NewGuid() + "\",\"platform\":\"android\"}")).Result.Content.ReadAsStringAsync().Result)["body"];
        server.Dispose();
        string path = Path.Combine(server.DataDir, "state.json");
        JsonNode state = JsonNode.Parse(File.ReadAllText(path));
        JsonNode player = state["Players"].AsArray().Single(p => (string)p["DId"] == (string)made["d_id"]);
        // (the tutorial's quests: Q_Tutorial_001 to 004, Q_Quest01_01_0_001 to Q_Quest01_02_0_003)
        var clears = new JsonObject();
        foreach (int quest in new[] { 1001, 1002, 1003, 1004, 1001002, 1001003, 1001004, 1001005, 1001006, 1001007 }) clears[quest.ToString()] = 1;
        player["QuestClears"] = clears;
        File.WriteAllText(path, state.ToJsonString());
        server.Restart();

        // The title logs that player in (the first start's download taken); Home plays the last message, whose tap posts
        // the tutorial's end.
        TestData.StartProgram();
        bool Completed() => (int)JsonNode.Parse(File.ReadAllText(path))["Players"].AsArray().Single(p => (string)p["DId"] == (string)made["d_id"])["Tutorial"] == (int)GameProgress.TutorialCompleted;
        for (int frame = 0; frame < 20000 && !Completed(); frame++)
        {
            PlayerLoop.Frame();
            System.Threading.Thread.Sleep(1);
            UiSceneView top = UiSceneManager.IsInstanced ? UiSceneManager.Instance.TopSceneView : null;
            if (savedDId == null && top is UiScene.TitleMenuMainView)
            {
                savedDId = MachikoroClient.ViewModel.d_id ?? "";
                savedSId = MachikoroClient.ViewModel.s_id ?? "";
                EngineSingleton<MachikoroClient>.Instance.SaveAuthInfo((string)made["d_id"], (string)made["s_id"]);
            }
            if (frame % 150 != 149) continue;
            if (top is UiScene.TitleMenuMainView) TestData.Press(UI.EButtonID.Title_Start);
            else if (top is UiScene.SystemWebApiErrorView) TestData.Press(UI.EButtonID.Common_Window_Yes);
            else if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Home") Input.Tap(Vector2.zero);
        }
        Assert.True(Completed());

        // The next login is past the tutorial: Home with no tutorial step.
        ChatTests.RunTask(new WebApi.LoginApiTask(true));
        Assert.Equal(TutorialProgress.TutorialCompleted, EngineSingleton<TutorialManager>.Instance.CurrentProgress);
        Assert.Equal("Home", EngineSingleton<TutorialManager>.Instance.GetEntryScene());
    }
}
