using System.Collections.Generic;
using Machikoro;
using Machikoro.Battle;
using UnityEngine;
using UnityEngine.SceneManagement;
using WebApi;
using Xunit;

// An interrupted solo battle as the program joins it: a quest battle started on the server stand-in plays some
// turns and the program stops; started again over the same data, the title's login recalls the battle, asks, and
// Yes loads the Battle scene from the saved model and commands, at the saved turn.
public class ResumeTests : IClassFixture<LinkServerFixture>, System.IDisposable
{
    public void Dispose()
    {
        TestData.EndProgram();
    }

    private static void RunTask(WebApiTask task)
    {
        Assert.True(ChatTests.RunTask(task).Error == WebApiErrorCode.OK, task.GetType().Name + ": " + task.Error);
    }

    private static BattleScene Battle()
    {
        BattleScene scene = Object.FindObjectOfType<BattleScene>();
        return scene != null && scene.Battle != null ? scene : null;
    }

    [Fact]
    public void AnInterruptedQuestBattleResumesFromTheTitleAtItsSavedTurn()
    {
        BattleScene scene = BattleTurnTests.StartQuestBattle(0);
        ulong battleId = MachikoroClient.BattleParams.BattleId;
        scene.StartAutoPlay();
        for (int i = 0; i < 5000 && !(scene.Battle.Round == 2 && scene.GetCurrentState() == BattleScene.State.OnRollDice); i++) PlayerLoop.Frame();
        BattleResumeDataManager.Instance.SaveBattleSetting(scene.Battle.Settings);
        BattleResume saved = BattleResumeDataManager.Instance.LoadBattleResume();
        Assert.Equal(2, saved.Model.Round);
        Assert.Equal(scene.Battle.Settings.QuestId, saved.Settings.QuestId);

        // The program stops mid-battle and starts again over the same data: Start, then Yes to the resume.
        TestData.StartProgram();
        for (int i = 0; i < 300; i++) PlayerLoop.Frame(); // the title's logo and menu, as the Player's Title_Start@300
        Assert.True(TestData.Press(UI.EButtonID.Title_Start));
        Assert.True(TestData.Frames(() => MachikoroClient.ViewModel.RecallComBattle != null && UIManager.Instance.IsShowingPopUpWindow(UI.PopUpWindowType.Normal)));
        Assert.Equal(battleId, MachikoroClient.ViewModel.RecallComBattle.battle.id);
        for (int i = 0; i < 100; i++) PlayerLoop.Frame(); // the pop-up opens
        int replaced = MachikoroClient.ViewModel.Stats.ReplacedCardCount;
        Assert.True(TestData.Press(UI.EButtonID.Common_Window_Yes));
        Assert.True(TestData.Frames(() => (scene = Battle()) != null && scene.GetCurrentState() == BattleScene.State.OnStartPlayerTurn));
        // The saved cards are laid again on empty places: none of them counts as a replaced card.
        Assert.Equal(replaced, MachikoroClient.ViewModel.Stats.ReplacedCardCount);
        Assert.True(scene.Battle.IsResumeMode);
        Assert.Equal(battleId, scene.BattleId);
        Assert.Equal(saved.Model.Round, scene.Battle.Round);
        Assert.Equal(saved.Model.PlayerOrderIndex, scene.Battle.PlayerOrderIndex);
        Assert.Equal(saved.Model.Players[scene.Battle.CurrentPlayerIndex].Coin, scene.Battle.Players[scene.Battle.CurrentPlayerIndex].Coin);

        // Given up as the title's No does: the next test's login finds no battle to resume.
        var giveUp = new BattleComFailResult(battleId);
        WebApiManager.Start(giveUp);
        Assert.True(TestData.Frames(() => giveUp.IsFinished));
        BattleResumeDataManager.Instance.ClearAllSaveData();
    }
}
