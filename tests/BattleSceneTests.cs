using System;
using Machikoro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// A solo quest from the battle menu as the Player plays it: the quest room's start asks the server for a battle
// against the computer and loads the Battle scene, which plays it to its end with the player's turns on auto-play
// and the NPC's by its AI; the result is posted and shown, and the result's next button goes back to the battle menu.
public class BattleSceneTests : IClassFixture<LinkServerFixture>, IDisposable
{
    public void Dispose()
    {
        TestData.EndProgram();
    }

    static UiSceneView Top { get { return UiSceneManager.IsInstanced ? UiSceneManager.Instance.TopSceneView : null; } }

    /// <summary>Taps the button, as the Player's --press does, runs frames until the top screen is a T, and taps the
    /// screen as many times as its first-visit help asks.</summary>
    internal static void Open<T>(UI.ButtonBase button, int helpPages = 0) where T : UiSceneView
    {
        Assert.NotNull(button);
        button.onReleased.Invoke();
        Assert.True(TestData.Frames(() => Top is T), Top == null ? "no screen" : Top.GetType().Name);
        for (int page = 0; page <= helpPages; page++)
        {
            PlayerLoop.RunUntil(() => false, 100);
            if (page < helpPages) Input.Tap(Vector2.zero);
        }
    }

    [Fact]
    public void ASoloQuestFromItsRoomPlaysToItsPostedResultAndBackToTheBattleMenu()
    {
        AssetBundles.AssetBundleManager.CleanCache();
        TestData.StartProgram();
        // Home, logged in as the Player does: Start, OK on the first login's pop-up (the download), Start again.
        for (int frame = 0; frame < 20000 && !(Top is UiScene.InformationView); frame++)
        {
            PlayerLoop.Frame();
            if (frame % 300 == 299) TestData.Press(Top is UiScene.SystemWebApiErrorView ? UI.EButtonID.Common_Window_Yes : UI.EButtonID.Title_Start);
        }
        Assert.True(TestData.Frames(() => TestData.Button(UI.EButtonID.Common_Window_Close) != null));
        Open<UiScene.HomeMenuMainView>(TestData.Button(UI.EButtonID.Common_Window_Close));
        Open<UiScene.BattleMenuMainView>(TestData.Button(UI.EButtonID.Machi_Battle));
        Open<UiScene.BattleMenuQuestGroupMapSelectView>(TestData.Button(UI.EButtonID.BattleMenuQuest), 2);
        Open<UiScene.BattleMenuQuestSelectForSingleView>(TestData.Button(UI.EButtonID.BattleMenuQuestModeSelectIcon), 2);
        Open<UiScene.BattleMenuQuestInfoView>(TestData.Button(UI.EButtonID.BattleMenuBattleStart));
        int questId = UiSceneManager.Instance.GetViewModel<UiScene.BattleMenuQuestInfoViewModel>((int)UiSceneId.BattleMenuQuestInfo).Room.QuestId;
        Assert.Equal(UiScene.RoomMode.Offline, UiScene.BattleRoomViewModel.GetRoomMode(ResourceManager.QuestDatabase.GetQuest(questId)));

        // The room's start: the battle against the computer, started on the server, in the Battle scene.
        UIManager.Instance.GetBattleMenuUi().QuestInfo.ReadyButton.onReleased.Invoke();
        BattleScene scene = null;
        Assert.True(TestData.Frames(() => (scene = UnityEngine.Object.FindObjectOfType<BattleScene>()) != null && TestData.Button(UI.EButtonID.Battle_Start_Auto_Play) != null));
        Assert.True(TestData.Press(UI.EButtonID.Battle_Start_Auto_Play));
        // Played at the fastest speed the battle scene's replays play at (the game's own pace, some 20 s a turn,
        // would take 6,000 to 15,000 frames); the game's end sets the speed back.
        Time.timeScale = scene.LocalConfig.ReplayTimeScale[scene.LocalConfig.ReplayTimeScale.Length - 1];

        // Auto-play and the AI play to the game's end, which waits for a tap; the result is posted, then shown
        // until its next button.
        MachikoroViewModel vm = MachikoroClient.ViewModel;
        UI.BattleResult result = null;
        int frames = 0;
        Assert.True(PlayerLoop.RunUntil(() =>
        {
            if (++frames % 30 != 0) return false;
            if (scene.GetCurrentState() == BattleScene.State.OnPlayerWin) Input.Tap(Vector2.zero);
            return (result = UnityEngine.Object.FindObjectOfType<UI.BattleResult>()) != null && result.BottomMenu.ButtonNext.isActiveAndEnabled && result.BottomMenu.ButtonNext.interactable;
        }, 40000), scene.GetCurrentState().ToString());
        Assert.True(scene.Battle.IsEnd);
        Assert.Equal(questId, vm.LastQuestResult.QuestId);
        Assert.Equal(scene.Battle.WinnerPlayerIndex == 0, vm.LastQuestResult.IsSucceeded);
        Assert.Same(vm.LastQuestResult, result.QuestResult);

        // The battle menu loads again with no exception (its lists' rows laid again).
        string thrown = null;
        Application.LogCallback onLog = (message, stack, type) => { if (type == LogType.Exception) thrown = thrown ?? message; };
        Application.logMessageReceived += onLog;
        result.BottomMenu.ButtonNext.onReleased.Invoke();
        Assert.True(TestData.Frames(() => SceneManager.GetActiveScene().name == AppScene.BattleMenu && Top != null));
        Application.logMessageReceived -= onLog;
        Assert.Null(thrown);
    }

    [Fact]
    public void TheAutoPlayWindowOpenedAgainWhileItClosesStaysOpen()
    {
        BattleScene scene = BattleTurnTests.StartQuestBattle(0);
        // Once the battle's first roll is up, as the player's own panel's button opens it.
        Assert.True(TestData.Frames(() => scene.GetCurrentState() == BattleScene.State.OnRollDice));
        UI.BattleAutoPlayWindow window = scene.autoPlayWindow;
        Machikoro.Battle.PlayerViewModel me = scene.Battle.Players[scene.Battle.LocalPlayerIndex];
        window.ShowMenu(me);
        PlayerLoop.RunUntil(() => false, 60);
        window.HideMenu();
        PlayerLoop.RunUntil(() => false, 2);
        window.ShowMenu(me);
        // The close's routine, still waiting on its animation, leaves the window opened again shown.
        PlayerLoop.RunUntil(() => false, 90);
        Assert.True(window.IsShowing && window.gameObject.activeSelf);
        MenuTests.Call(new WebApi.BattleComFailResult(MachikoroClient.BattleParams.BattleId));
    }

    [Fact]
    public void TheBattleMenuClearedHidesItsBackgroundWithItsPanels()
    {
        TownEditTests.GoHome();
        Open<UiScene.BattleMenuMainView>(TestData.Button(UI.EButtonID.Machi_Battle));
        UI.BattleMenuUi menu = UIManager.Instance.GetBattleMenuUi();
        UI.BattleMenuBG background = menu.BG;
        Assert.True(background.gameObject.activeSelf);
        menu.Reset();
        Assert.False(background.gameObject.activeSelf);
    }
}
