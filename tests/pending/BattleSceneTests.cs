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
        PlayerLoop.Reset();
        SceneManager.sceneLoaded += (scene, mode) => EngineContent.Lay();
        EngineContent.Lay();
        Assert.True(Frames(() => Engine.HasSetup, 100));
        bool ready = false;
        new GameObject("runner").AddComponent<Runner>().StartCoroutine(SetupMasterData(() => ready = true));
        Assert.True(Frames(() => ready, 3000));
        var firstLogin = new LoginApiTask(true);
        WebApiManager.StartTask(firstLogin);
        Assert.True(Frames(() => firstLogin.IsFinished, 3000));
        RunTask(new AssetBundleDownloadManifestTask());
        RunTask(new AssetBundleDownloadAllTask());

        MachikoroViewModel vm = MachikoroClient.ViewModel;
        RunTask(new LoginApiTask(true));
        RunTask(new VariousInfoUpdateApiTask(true));
        RunTask(new MissionListApiTask()); // as Home does
        const int questId = 1001001;
        vm.SetNextQuestId(questId);
        vm.UpdateBattlePlayerSettings(0, 0, new List<int>(), null);
        RunTask(new BattleComStartTask(vm.NextQuestId, 1, 0, null));

        SceneManager.LoadScene(AppScene.Battle);
        BattleScene battleScene = null;
        Assert.True(Frames(() => (battleScene = UnityEngine.Object.FindObjectOfType<BattleScene>()) != null && battleScene.Battle != null, 3000));
        battleScene.StartAutoPlay();
        // The player's turns are played by the auto-play; at the end the player taps to go on, as the game asks.
        int frame = 0;
        Assert.True(Frames(() => {
            if (++frame % 30 == 0 && battleScene.GetCurrentState() >= BattleScene.State.OnPlayerWin) Input.Tap(Vector2.zero);
            return vm.LastQuestResult != null;
        }, 80000));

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
