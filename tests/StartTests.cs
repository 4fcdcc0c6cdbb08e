using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests : IClassFixture<LinkServerFixture>, System.IDisposable
{

    // The program ends with the test: its scenes and objects are not left to the next test.
    public void Dispose()
    {
        TestData.EndProgram();
    }

    [Fact]
    public void FirstSceneReachesTitleWithItsMenuScreen()
    {
        TestData.StartProgram(); // the program starts with no objects left by other tests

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
    public void TitleLoginReachesHomeWithItsMenuScreen()
    {
        // As a player does: Start; the first login finds no bundles saved (OK on the error pop-up goes to the
        // download, then back to the title); Start again logs in and goes Home.
        AssetBundles.AssetBundleManager.CleanCache(); // a first start: no bundles saved by an earlier test
        TestData.StartProgram(); // the program starts with no objects left by other tests
        var scenes = new List<string>();
        UiSceneView shown = null;
        int shownSince = 0;
        for (int frame = 0; frame < 20000 && !(shown is UiScene.HomeMenuMainView); frame++)
        {
            PlayerLoop.Frame(); System.Threading.Thread.Sleep(1); // the server answers in real time
            string name = SceneManager.GetActiveScene().name;
            if (scenes.LastOrDefault() != name) scenes.Add(name);
            UiSceneView top = UiSceneManager.IsInstanced ? UiSceneManager.Instance.TopSceneView : null;
            if (top != shown) { shown = top; shownSince = frame; }
            if (frame - shownSince == 100) TestData.Press(top is UiScene.SystemWebApiErrorView ? UI.EButtonID.Common_Window_Yes : UI.EButtonID.Title_Start);
        }

        Assert.Equal(new[] { AppScene.SplashScreen, AppScene.Title, AppScene.Download, AppScene.Title, AppScene.Home }, scenes);
        Assert.IsType<UiScene.HomeMenuMainView>(UiSceneManager.Instance.TopSceneView);
        Assert.NotNull(Machikoro.MachikoroClient.ViewModel.Missions);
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
