using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Machikoro;
using Machikoro.Battle;
using UnityEngine;
using Xunit;

// What a player takes into a quest battle: the die picked in Home's dice select (a second die, held as an item)
// and two battle items chosen in the quest room; the server spends them as the battle starts, and the battle plays
// with them.
public class LoadoutTests : IClassFixture<LinkServerFixture>, System.IDisposable
{
    readonly LinkServerFixture server;

    public LoadoutTests(LinkServerFixture server)
    {
        this.server = server;
    }

    public void Dispose()
    {
        TestData.EndProgram();
    }

    /// <summary>The server's saved record of the player.</summary>
    JsonNode Saved(ulong playerId)
    {
        return JsonNode.Parse(File.ReadAllText(Path.Combine(server.DataDir, "state.json")))["Players"].AsArray().Single(p => (ulong)p["Id"] == playerId);
    }

    static UiSceneView Top { get { return UiSceneManager.Instance.TopSceneView; } }

    /// <summary>A finger's down and up on the shown game button of that ID (a die's row: of that die), once the screen has settled.</summary>
    static bool Press(UI.EButtonID id, int dice = -1)
    {
        TownEditTests.Frames(() => false, 100);
        return BattleTurnTests.Tap(Object.FindObjectsOfType<UI.ButtonBase>().LastOrDefault(b => b.ButtonID == id && b.interactable
            && b.isActiveAndEnabled && (dice < 0 || ((UI.DiceListButton)b).DiceId == dice)));
    }

    [Fact]
    public void TheDiePickedAndTwoItemsChosenAreSpentByTheServerAndPlayInTheBattle()
    {
        // A new player here holds one of the second die (item 201, die 1).
        server.SetCatalog("StarterItems", JsonNode.Parse("{\"3\": 1, \"201\": 1}"));
        try {
            TownEditTests.GoHome();
            ulong me = MachikoroClient.ViewModel.PlayerInfo.PlayerId;

            // The dice select's row of die 1, then back and yes: the pick is posted and kept.
            Assert.True(TownEditTests.Press(UI.EButtonID.Home_Dice));
            Assert.True(TestData.Frames(() => Top is UiScene.DiceSelectMenuMainView));
            Assert.True(Press(UI.EButtonID.DiceListButtonId, 1));
            Assert.True(Press(UI.EButtonID.Common_Back));
            Assert.True(Press(UI.EButtonID.Common_Window_Yes));
            Assert.True(TestData.Frames(() => Top is UiScene.HomeMenuMainView));
            Assert.Equal(1, (int)Saved(me)["DiceId"]);

            // The first quest's room, two of its items chosen, and its start.
            Assert.True(Press(UI.EButtonID.Machi_Battle));
            Assert.True(TestData.Frames(() => Top is UiScene.BattleMenuMainView) && !TownEditTests.Frames(() => false, 100));
            BattleSceneTests.Open<UiScene.BattleMenuQuestGroupMapSelectView>(TestData.Button(UI.EButtonID.BattleMenuQuest), 2);
            BattleSceneTests.Open<UiScene.BattleMenuQuestSelectForSingleView>(TestData.Button(UI.EButtonID.BattleMenuQuestModeSelectIcon), 2);
            BattleSceneTests.Open<UiScene.BattleMenuQuestInfoView>(TestData.Button(UI.EButtonID.BattleMenuBattleStart));
            int gold = (int)Saved(me)["Gold"];
            Assert.True(Press(UI.EButtonID.BattleMenuSelectItemButton00));
            Assert.True(Press(UI.EButtonID.BattleMenuSelectItemButton01));
            Assert.True(TownEditTests.Frames(() => false, 100) || BattleTurnTests.Tap(UIManager.Instance.GetBattleMenuUi().QuestInfo.ReadyButton));
            BattleScene scene = null;
            Assert.True(TestData.Frames(() => (scene = Object.FindObjectOfType<BattleScene>()) != null && scene.Battle != null));

            // The server spent the die's item and the two items' prices (100 gold each); the battle has both.
            Assert.Equal(gold - 200, (int)Saved(me)["Gold"]);
            Assert.Equal(0, (int)Saved(me)["Items"]["201"]);
            PlayerViewModel player = scene.Battle.Players[scene.Battle.LocalPlayerIndex];
            Assert.Equal(1, player.DiceId);
            Assert.Equal(new[] { 1, 2 }, player.BattleItems);
            Assert.Equal(20, player.GetItemEffectForType(CardType.Blue));
            MenuTests.Call(new WebApi.BattleComFailResult(MachikoroClient.BattleParams.BattleId)); // given up: the next login finds none to resume
        } finally {
            server.SetCatalog("StarterItems", JsonNode.Parse("{\"3\": 1}"));
        }
    }
}
