using System;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

// The engine stand-in's frame loop, objects and saved preferences are one per process: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class TestData
{
    // Each run saves its data (preferences, local saves) in a new folder of its own.
    [ModuleInitializer]
    internal static void UseFreshDataFolder()
    {
        string dir = Path.Combine(Path.GetTempPath(), "player-data-tests-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dir);
    }

    /// <summary>A program started again in this process starts as a new process does: with no objects left and
    /// the program's process-wide setup flag clear.</summary>
    internal static void NewProgram()
    {
        UnityEngine.PlayerLoop.Reset();
        typeof(AppInitializer).GetProperty(nameof(AppInitializer.HasResourceManagerDependedSetup)).SetValue(null, false);
    }

    static readonly UnityEngine.Events.UnityAction<UnityEngine.SceneManagement.Scene, UnityEngine.SceneManagement.LoadSceneMode> layContent =
        (scene, mode) => EngineContent.Lay();

    /// <summary>Starts the program as the Player does: a new program, the engine content laid as each scene loads, the first scene.</summary>
    internal static void StartProgram()
    {
        NewProgram();
        UnityEngine.SceneManagement.SceneManager.sceneLoaded -= layContent;
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += layContent;
        UnityEngine.SceneManagement.SceneManager.LoadScene(AppScene.SplashScreen);
    }

    /// <summary>Ends the program: its scenes, objects and saved bundles are not left to the next test, which starts
    /// as a first start does.</summary>
    internal static void EndProgram()
    {
        UnityEngine.SceneManagement.SceneManager.sceneLoaded -= layContent;
        UnityEngine.PlayerLoop.Reset();
        AssetBundles.AssetBundleManager.ResetAssetBundles(true);
    }

    /// <summary>The active game button of that ID that the game registered (the last made), as the Player's --press finds it.</summary>
    internal static UI.ButtonBase Button(UI.EButtonID id)
    {
        return System.Linq.Enumerable.LastOrDefault(UnityEngine.Object.FindObjectsOfType<UI.ButtonBase>(), b => b.ButtonID == id && b.interactable);
    }

    /// <summary>Taps that button, as the Player's --press does.</summary>
    internal static bool Press(UI.EButtonID id)
    {
        UI.ButtonBase button = Button(id);
        if (button != null) button.onReleased.Invoke();
        return button != null;
    }

    /// <summary>Runs frames while the server stand-in answers in real time (up to 10 s), until done.</summary>
    internal static bool Frames(System.Func<bool> done)
    {
        for (int i = 0; i < 1000 && !done(); i++) {
            UnityEngine.PlayerLoop.Frame();
            System.Threading.Thread.Sleep(10);
        }
        return done();
    }
}
