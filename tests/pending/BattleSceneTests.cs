// Waits in pending/ until the battle scene's engine content is laid as far as its turns: it gets the scene
// through login, the battle start and the scene's loading to its first turn (Entry), where the placeholder
// widgets stop it (card pop-ups, font digits; see the runbattle report).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Machikoro;
using UnityEngine;
using UnityEngine.SceneManagement;
using WebApi;
using Xunit;

// A quest battle against AI as the program joins it: logged in, the quest's battle is started on the
// server stand-in, the Battle scene plays it with the local seat on auto-play, and the result is posted.
public class BattleSceneTests : IClassFixture<LinkServerFixture>
{
    private class Runner : MonoBehaviour { }

    /// <summary>Runs frames (the server answers in real time) until done, at most the given count.</summary>
    private static bool Frames(Func<bool> done, int max)
    {
        for (int i = 0; i < max && !done(); i++) {
            PlayerLoop.Frame();
            if (i % 4 == 0) Thread.Sleep(1);
        }
        return done();
    }

    private static void RunTask(WebApiTask task)
    {
        WebApiManager.StartTask(task);
        Assert.True(Frames(() => task.IsFinished, 3000));
        Assert.True(task.Error == WebApiErrorCode.OK, task.GetType().Name + ": " + task.Error + " at " + task.CurrentWebApi);
    }

    [Fact]
    public void AQuestBattleAgainstAiPlaysInTheBattleSceneToItsPostedResult()
    {
        SceneManager.sceneLoaded += (scene, mode) => EngineContent.Lay();
        EngineContent.Lay();
        Assert.True(Frames(() => Engine.HasSetup, 100));
        bool ready = false;
        new GameObject("runner").AddComponent<Runner>().StartCoroutine(SetupMasterData(() => ready = true));
        Assert.True(Frames(() => ready, 3000));

        MachikoroViewModel vm = MachikoroClient.ViewModel;
        RunTask(new LoginApiTask(true));
        RunTask(new VariousInfoUpdateApiTask(true));
        const int questId = 1001001;
        vm.SetNextQuestId(questId);
        vm.UpdateBattlePlayerSettings(0, 0, new List<int>(), null);
        RunTask(new BattleComStartTask(vm.NextQuestId, 1, 0, null));

        SceneManager.LoadScene(AppScene.Battle);
        BattleScene battleScene = null;
        Assert.True(Frames(() => (battleScene = UnityEngine.Object.FindObjectOfType<BattleScene>()) != null && battleScene.Battle != null, 3000));
        battleScene.StartAutoPlay();
        Assert.True(Frames(() => vm.LastQuestResult != null, 100000));

        Assert.True(battleScene.Battle.IsEnd);
        Assert.Equal(questId, vm.LastQuestResult.QuestId);
        Assert.Equal(battleScene.Battle.WinnerPlayerIndex == 0, vm.LastQuestResult.IsSucceeded);
    }

    private static IEnumerator SetupMasterData(Action onEnd)
    {
        yield return ResourceManager.Instance.CoSetupBuiltIn();
        yield return ResourceManager.Instance.CoSetupMasterData(false);
        onEnd();
    }
}
