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
        TestData.EndProgram();
        server.Dispose();
        string path = Path.Combine(server.DataDir, "state.json");
        JsonNode state = JsonNode.Parse(File.ReadAllText(path));
        JsonNode player = state["Players"].AsArray().Last();
        for (int i = 0; i < 2; i++)
        {
            player["Cards"].AsArray().Add(new JsonObject { ["Id"] = (ulong)state["NextId"], ["CardId"] = 302 });
            state["NextId"] = (ulong)state["NextId"] + 1;
        }
        File.WriteAllText(path, state.ToJsonString());
        server.Restart();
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
        string Saved() => string.Join(",", JsonNode.Parse(File.ReadAllText(path))["Players"].AsArray().Last()["Decks"][1]["Cards"].AsArray()
            .Select(c => (ulong)c["Id"]).OrderBy(id => id));
        Assert.True(TestData.Frames(() => Saved() == string.Join(",", new[] { wheat, thief }.OrderBy(id => id))), Saved());
    }
}
