using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading;
using Machikoro.Battle;
using Xunit;

/// <summary>The game server stand-in on 127.0.0.1 (GAMESERVER_URL): reused when it answers, else started.</summary>
public class GameServerFixture : IDisposable
{
    private Process process;

    public GameServerFixture()
    {
        string url = Environment.GetEnvironmentVariable("GAMESERVER_URL");
        if (string.IsNullOrEmpty(url)) {
            url = "http://127.0.0.1:18080";
            Environment.SetEnvironmentVariable("GAMESERVER_URL", url);
        }
        if (Answers(url)) return;
        string dir = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "Assembly-CSharp.csproj"))) dir = Path.GetDirectoryName(dir);
        process = Process.Start(new ProcessStartInfo("dotnet", "run --project " + Path.Combine(dir, "stubs/GameServer/GameServer.csproj")) { UseShellExecute = false });
        for (int i = 0; i < 600 && !Answers(url); i++) Thread.Sleep(200);
    }

    private static bool Answers(string url)
    {
        try {
            using (var http = new HttpClient { Timeout = TimeSpan.FromSeconds(1) }) {
                http.PostAsync(url + "/photon/lobby", new StringContent("{}")).GetAwaiter().GetResult();
                return true;
            }
        } catch (Exception) {
            return false;
        }
    }

    public void Dispose()
    {
        if (process != null && !process.HasExited) process.Kill(true);
    }
}

public class OnlineTests : IClassFixture<GameServerFixture>
{
    private const int QuestId = 3;

    private static PhotonClient Connect(string name, ulong userId)
    {
        var client = new PhotonClient();
        client.Initialize();
        client.ConnectPhotonServer("127.0.0.1", "app", "1", name, userId);
        Run(() => client.IsJoinedLobby, client);
        return client;
    }

    private static void Run(Func<bool> done, params PhotonClient[] clients)
    {
        for (int i = 0; i < 400 && !done(); i++) {
            foreach (var c in clients) c.Service();
            Thread.Sleep(5);
        }
        Assert.True(done());
    }

    [Fact]
    public void TwoClientsMeetInAFriendRoomByPasscodeAndExchangeAPlayerStateCommand()
    {
        var host = Connect("host", 101);
        var guest = Connect("guest", 102);
        string passcode = "pc" + Guid.NewGuid().ToString("N").Substring(0, 6);

        Assert.True(host.CreateRoom(true, passcode, 0, QuestId, 2));
        Run(() => host.IsJoinedRoom, host);
        Assert.True(guest.JoinRoom(passcode, 0, QuestId, 2));
        Run(() => guest.IsJoinedRoom && host.CurrentRoom.PlayerCount == 2, host, guest);
        Assert.Equal(host.CurrentRoom.Name, guest.CurrentRoom.Name);
        Assert.Equal(passcode, guest.RoomPasscode);

        Assert.True(host.SetupRoomPlayers());
        Run(() => guest.PlayerIndex == 1, host, guest);

        PlayerStateCommand? received = null;
        host.OnPlayerStateCommandAction += command => received = command;
        guest.EventPlayerStateCommand(PlayerStateCommand.NetworkCommand(5, 1, 1, 7, 0, 0));
        Run(() => received != null, host, guest);
        Assert.Equal(1, received.Value.PlayerIndex);
        Assert.Equal(7, received.Value.option0);

        guest.Disconnect();
        host.Disconnect();
    }

    [Fact]
    public void JoinRandomMatchesOnlyRoomsWhoseSqlKeyIsInRangeAndPropertiesEqual()
    {
        var host = Connect("ranked", 201);
        var guest = Connect("seeker", 202);
        string passcode = "rk" + Guid.NewGuid().ToString("N").Substring(0, 6);
        Assert.True(host.CreateRoom(true, passcode, 0, QuestId, 2, 150));
        Run(() => host.IsJoinedRoom, host);

        // out of the level range: no room, back in the lobby with Photon's "no match" code
        Assert.True(guest.JoinRoom(passcode, 0, QuestId, 2, 200, 300));
        Run(() => guest.IsJoinedLobby && guest.LastErrorCode != 0, guest);
        Assert.Equal(32760, guest.LastErrorCode);

        // another team's room with the same passcode does not match
        Assert.True(guest.JoinRoom(passcode, 9, QuestId, 2, 100, 200));
        Run(() => guest.IsJoinedLobby && guest.LastErrorCode != 0, guest);

        Assert.True(guest.JoinRoom(passcode, 0, QuestId, 2, 100, 200));
        Run(() => guest.IsJoinedRoom, guest);
        Assert.Equal(150, guest.RoomSqlKey);

        guest.Disconnect();
        host.Disconnect();
    }

    [Fact]
    public void CryptRoundTripsAndRefusesTextItDidNotMake()
    {
        string json = "{\"PlayerId\":42,\"Name\":\"まち\"}";
        string a = Crypt.EncryptString(json);
        Assert.NotEqual(json, a);
        Assert.NotEqual(a, Crypt.EncryptString(json));
        Assert.Equal(json, Crypt.DecryptString(a));
        Assert.Equal(string.Empty, Crypt.DecryptString(string.Empty));
        Assert.ThrowsAny<CryptographicException>(() => Crypt.DecryptString(Convert.ToBase64String(new byte[8])));
    }
}
