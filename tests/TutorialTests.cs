using System.Linq;
using Machikoro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class TutorialTests : IClassFixture<LinkServerFixture>, System.IDisposable
{
    private readonly LinkServerFixture server;
    private string savedDId, savedSId;

    public TutorialTests(LinkServerFixture server)
    {
        this.server = server;
        server.SetCatalog("TutorialStart", (int)GameProgress.NewPlayerDone); // new players start the tutorial
    }

    [Fact]
    public void TutorialStepPostedIsThePlayersProgressAtTheNextLogin()
    {
        // A new player's title login ends with the tutorial status: the player made (200) enters the prologue.
        LogInAsTitleDoes(newPlayer: true, untilScene: "Prologue");
        Assert.Equal(GameProgress.NewPlayerDone, MachikoroClient.ViewModel.GameProgress);

        // The prologue's step, as PrologueScene posts it.
        var step = new WebApi.TutorialNextStep(GameProgress.PlayerMakingDone);
        UiScene.AppUiSceneView.ExecWebApi(step);
        for (int frame = 0; frame < 3000 && !step.IsSucceeded; frame++) PlayerLoop.Frame();
        Assert.True(step.IsSucceeded);

        // The server (its state file) and the program start again: the login brings the progress back, and the
        // tutorial's first battle is next.
        server.Restart();
        LogInAsTitleDoes(newPlayer: false, untilScene: null);
        Assert.Equal(GameProgress.PlayerMakingDone, MachikoroClient.ViewModel.GameProgress);
        Assert.Equal(TutorialProgress.Tutorial001, EngineSingleton<TutorialManager>.Instance.CurrentProgress);
        Assert.Equal("Battle", EngineSingleton<TutorialManager>.Instance.GetEntryScene());
        // Its quest plays the scripted first battle: one player, with the model cards the script places and draws.
        Machikoro.Battle.BattleSettings battle = WebApi.BattleComStartTask.CreateBattleSettings(EngineSingleton<TutorialManager>.Instance.GetQuestId(), null);
        Assert.Equal(1, battle.TutorialId);
        Assert.Equal(new[] { 1104, 1105, 1101, 1102 }, battle.PlayerSettings.Single().Cards.Select(c => c.Id));
    }

    [Fact]
    public void TheTutorialGachaPostedAgainAfterItsStepGivesNoSecondCard()
    {
        // A new player whose next step is the first gacha (1000).
        server.SetCatalog("TutorialStart", (int)GameProgress.Match4PostDeck);
        LogInAsTitleDoes(newPlayer: true, untilScene: null);
        int before = MachikoroClient.ViewModel.ServerModel.player_cards.Length;

        var draw = PostGacha();
        Assert.True(draw.IsSucceeded);
        Assert.Single(draw.response.product_player_cards);
        Assert.Equal(before + 1, MachikoroClient.ViewModel.ServerModel.player_cards.Length);

        // Posted again, its step past: refused, and the server's player has no second card.
        Assert.True(PostGacha().IsFailed);
        var saved = System.Text.Json.Nodes.JsonNode.Parse(System.IO.File.ReadAllText(System.IO.Path.Combine(server.DataDir, "state.json")));
        var player = saved["Players"].AsArray().Single(p => (string)p["DId"] == MachikoroClient.ViewModel.d_id);
        Assert.Equal((int)GameProgress.Gacha1Done, (int)player["Tutorial"]);
        Assert.Equal(before + 1, player["Cards"].AsArray().Count);
    }

    private static WebApi.TutorialNextGacha PostGacha()
    {
        var gacha = new WebApi.TutorialNextGacha(1, GameProgress.Gacha1Done);
        UiScene.AppUiSceneView.ExecWebApi(gacha);
        for (int frame = 0; frame < 3000 && !gacha.IsFinished; frame++) PlayerLoop.Frame();
        return gacha;
    }

    /// <summary>Starts the program and taps as a player does (Start, OK on the first login's download pop-up) until the
    /// title's login succeeds and, if named, that scene loads.</summary>
    private void LogInAsTitleDoes(bool newPlayer, string untilScene)
    {
        TestData.StartProgram();
        UiSceneView top = null;
        WebApi.LoginApiTask login = null;
        for (int frame = 0, since = 0; frame < 20000; frame++) {
            PlayerLoop.Frame();
            if (login != null && login.IsSucceeded && (untilScene == null || SceneManager.GetActiveScene().name == untilScene)) break;
            UiSceneView now = UiSceneManager.IsInstanced ? UiSceneManager.Instance.TopSceneView : null;
            if (now != top) { top = now; since = frame; }
            if (top is UiScene.TitleMenuMainView) login = UiSceneView.GetViewModel<UiScene.TitleMenuMainViewModel>((int)UiSceneId.TitleMenuMain).LoginWebApiTask;
            if (newPlayer && top is UiScene.TitleMenuMainView) {
                savedDId = savedDId ?? MachikoroClient.ViewModel.d_id ?? "";
                savedSId = savedSId ?? MachikoroClient.ViewModel.s_id ?? "";
                EngineSingleton<MachikoroClient>.Instance.SaveAuthInfo(null, null);
                newPlayer = false;
            }
            if (frame - since == 100) {
                var id = top is UiScene.SystemWebApiErrorView ? UI.EButtonID.Common_Window_Yes : UI.EButtonID.Title_Start;
                foreach (UI.ButtonBase b in Object.FindObjectsOfType<UI.ButtonBase>())
                    if (b.ButtonID == id && b.interactable) { b.onReleased.Invoke(); break; }
            }
        }
        if (untilScene != null) Assert.Equal(untilScene, SceneManager.GetActiveScene().name);
    }


    // The run's other tests go on with the player they had, and new players past the tutorial.
    public void Dispose()
    {
        if (savedDId != null) EngineSingleton<MachikoroClient>.Instance.SaveAuthInfo(savedDId, savedSId);
        PlayerLoop.Reset();
        AssetBundles.AssetBundleManager.ResetAssetBundles(true);
        server.SetCatalog("TutorialStart", (int)GameProgress.TutorialCompleted);
    }
}
