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
}
