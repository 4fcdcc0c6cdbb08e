using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using Xunit;

/// <summary>
/// The game server stand-in (stubs/GameServer) on a free port of the test run's own, with a fresh data folder.
/// The client reaches it as the program does: the run reads its assets from a copy of Resources/ whose
/// hostap text asset names that port (RESOURCES_PATH), and the Photon/Firebase stand-ins read GAMESERVER_URL.
/// </summary>
public class LinkServerFixture : IDisposable
{
    private static string baseUrl;
    private static string dataDir;
    private Process process;

    [ModuleInitializer]
    internal static void UseServerOnFreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        baseUrl = "http://127.0.0.1:" + port + "/";
        string run = Path.Combine(Path.GetTempPath(), "server-tests-" + Guid.NewGuid().ToString("N"));
        dataDir = Path.Combine(run, "data");
        string resources = Path.Combine(run, "Resources");
        string source = Path.Combine(ProjectDir(), "Resources");
        foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories)) {
            string copy = Path.Combine(resources, Path.GetRelativePath(source, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        File.WriteAllText(Path.Combine(resources, "hostap.txt"), baseUrl);
        Environment.SetEnvironmentVariable("RESOURCES_PATH", resources);
        Environment.SetEnvironmentVariable("GAMESERVER_URL", baseUrl);
    }

    private static string ProjectDir()
    {
        string dir = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "Assembly-CSharp.csproj"))) dir = Path.GetDirectoryName(dir);
        return dir;
    }

    /// <summary>The server's data folder: its saved state and its catalog (catalog.json), read when it starts.</summary>
    public string DataDir { get { return dataDir; } }

    public LinkServerFixture()
    {
        // Each test class plays as a new player on a new device: what the class before saved is forgotten.
        string saves = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
        if (Directory.Exists(saves)) Directory.Delete(saves, true);
        Directory.CreateDirectory(saves);
        UnityEngine.PlayerPrefs.DeleteAll();
        Start();
    }

    private void Start()
    {
        string project = Path.Combine(ProjectDir(), "stubs/GameServer/GameServer.csproj");
        process = Process.Start(new ProcessStartInfo("dotnet", "run --project " + project + " -- --urls " + baseUrl.TrimEnd('/') + " --data " + dataDir) { UseShellExecute = false });
        for (int i = 0; i < 600 && !Answers(); i++) Thread.Sleep(200);
        Assert.True(Answers(), "the server stand-in did not start on " + baseUrl);
    }

    /// <summary>Stops the server and starts it again on the same port and data, as after a change to its catalog.</summary>
    public void Restart()
    {
        Dispose();
        Start();
    }

    /// <summary>Sets one entry of the server's catalog and restarts the server, which reads it as it starts.</summary>
    public void SetCatalog(string key, System.Text.Json.Nodes.JsonNode value)
    {
        string path = Path.Combine(dataDir, "catalog.json");
        var catalog = System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(path));
        catalog[key] = value;
        File.WriteAllText(path, catalog.ToJsonString());
        Restart();
    }

    /// <summary>Stops the server, changes its saved player of that id (edit, then the cards given, as a draw gives them)
    /// and starts it again.</summary>
    public void EditPlayer(ulong id, Action<System.Text.Json.Nodes.JsonNode> edit, params int[] cards)
    {
        Dispose();
        string path = Path.Combine(dataDir, "state.json");
        var state = System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(path));
        var player = System.Linq.Enumerable.Single(state["Players"].AsArray(), p => (ulong)p["Id"] == id);
        edit(player);
        foreach (int card in cards)
        {
            player["Cards"].AsArray().Add(new System.Text.Json.Nodes.JsonObject { ["Id"] = (ulong)state["NextId"], ["CardId"] = card });
            state["NextId"] = (ulong)state["NextId"] + 1;
        }
        File.WriteAllText(path, state.ToJsonString());
        Start();
    }

    private static bool Answers()
    {
        try {
            using (var http = new HttpClient { Timeout = TimeSpan.FromSeconds(1) })
                return http.PostAsync(baseUrl + "link/auth/token", new StringContent("{}")).GetAwaiter().GetResult().IsSuccessStatusCode;
        } catch (Exception) {
            return false;
        }
    }

    public void Dispose()
    {
        if (!process.HasExited) process.Kill(true);
        process.WaitForExit();
    }
}
