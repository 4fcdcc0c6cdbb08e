using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests
{
    [Fact]
    public void FirstSceneReachesTitleWithItsMenuScreen()
    {
        PlayerLoop.Reset(); // the program starts with no objects left by other tests
        SceneManager.sceneLoaded += (scene, mode) => EngineContent.Lay();
        SceneManager.LoadScene(AppScene.SplashScreen);

        var scenes = new List<string>();
        for (int frame = 0; frame < 3000; frame++)
        {
            PlayerLoop.Frame();
            string name = SceneManager.GetActiveScene().name;
            if (scenes.LastOrDefault() != name) scenes.Add(name);
            if (UiSceneManager.IsInstanced && UiSceneManager.Instance.TopSceneId == (int)UiSceneId.TitleMenuMain) break;
        }

        Assert.Equal(new[] { AppScene.SplashScreen, AppScene.Title }, scenes);
        Assert.Equal((int)UiSceneId.TitleMenuMain, UiSceneManager.Instance.TopSceneId);
    }

    [Fact]
    public void StateMachineEntersAReservedStateOnTheTickAfterLeavingTheCurrentOne()
    {
        var log = new List<string>();
        var sm = new GameObject("sm").AddComponent<StateMachine>();
        sm.Reset(2);
        sm.RegisterState(0, "A", s => log.Add("enter A"), s => { log.Add("tick A"); s.ReserveState(1); }, s => log.Add("exit A"));
        sm.RegisterState(1, "B", s => log.Add("enter B"), s => log.Add("tick B"), s => log.Add("exit B"));
        Assert.False(sm.RegisterState(1, "A", null, null, null));

        sm.Tick();
        Assert.Equal(-1, sm.CurrentStateId);
        sm.Tick();
        Assert.Equal(1, sm.CurrentStateId);
        Assert.Equal(0, sm.PreviousStateId);
        Assert.Equal(new[] { "enter A", "tick A", "exit A", "enter B", "tick B" }, log);
    }
}
