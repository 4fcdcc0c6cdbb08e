using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Machikoro;
using UnityEngine;
using Xunit;

public class TutorialCombinerTests : IClassFixture<LinkServerFixture>, System.IDisposable
{
    readonly LinkServerFixture server;

    public TutorialCombinerTests(LinkServerFixture server)
    {
        this.server = server;
    }

    public void Dispose()
    {
        TestData.EndProgram();
    }

    /// <summary>Taps the talk's pages till the talk ends and the game button of that ID or name is active, then taps it as a finger does.</summary>
    static bool Guide(string name)
    {
        UI.ButtonBase button = null;
        bool found = TownEditTests.Frames(() =>
        {
            if (EngineSingleton<UIManager>.Instance.GetGlobalMenuUi().TalkMessageWindowRoot.IsPlaying())
            {
                if (Time.frameCount % 50 == 0) Input.Tap(Vector2.zero);
                return false;
            }
            button = Object.FindObjectsOfType<UI.ButtonBase>().LastOrDefault(b => (b.ButtonID.ToString() == name || b.name == name) && b.interactable && b.gameObject.activeInHierarchy);
            return button != null && Time.frameCount % 50 == 25;
        });
        return found && BattleTurnTests.Tap(button);
    }

    [Fact]
    public void TheMarketsGuideCombinesTheCardsItNamesAndMovesThePlayerOn()
    {
        // A player past quest 1-2 (step 1405), holding the flower shop and the vacant lot its first clear gives.
        TownEditTests.GoHome();
        ulong me = MachikoroClient.ViewModel.PlayerInfo.PlayerId;
        TestData.EndProgram();
        server.EditPlayer(me, player =>
        {
            player["Tutorial"] = (int)GameProgress.Match6PostDeck;
            player["QuestClears"] = new JsonObject(new[] { 1001, 1002, 1003, 1004, 1001002, 1001003 }.Select(q => new System.Collections.Generic.KeyValuePair<string, JsonNode>(q.ToString(), 1)));
        }, 1107, 1201);

        // Its next start goes Home, where the market's guide asks for the market, the flower shop, the vacant lot, the
        // combine and the back button; then the battle menu opens.
        TestData.StartProgram();
        Assert.True(TownEditTests.Frames(() =>
        {
            if (Time.frameCount % 100 == 0 && UiSceneManager.IsInstanced)
                TestData.Press(UiSceneManager.Instance.TopSceneView is UiScene.SystemWebApiErrorView ? UI.EButtonID.Common_Window_Yes : UI.EButtonID.Title_Start);
            return EngineSingleton<TutorialManager>.Instance.CurrentId == TutorialId.FirstCombiner;
        }, 20000));
        foreach (string step in new[] { "HomeTab_Card", "Combine", "card_1107", "card_1201", "Combiner_Confirm" })
            Assert.True(Guide(step), step);
        MachikoroViewModel vm = MachikoroClient.ViewModel;
        Assert.True(TownEditTests.Frames(() => vm.GameProgress == GameProgress.Combiner1Done)); // the combine is the step's
        Assert.True(Guide("Common_Back"));
        Assert.True(TownEditTests.Frames(() => Engine.SceneBase is BattleMenuScene));
        Assert.Equal(GameProgress.PostCombiner1Done, vm.GameProgress);
        var cards = Enumerable.Range(0, vm.CardCount).Select(vm.GetCardByIndex).ToList();
        Assert.Equal(3, cards.Single(c => c.Id == 1107).Level);
        Assert.DoesNotContain(cards, c => c.Id == 1201);
    }
}
