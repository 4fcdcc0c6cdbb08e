/*
 * Drives the Photon room client and the login-backed friend-room tasks against the fixture's
 * server, checking that two clients in one process meet in a room, pass player state and battle
 * commands, and agree on a battle seed. Connect and Run are the shared helpers: Connect loads
 * master data, sets the player model and pumps a new client into the lobby, and Run polls the
 * listed clients' Service until a condition holds. LogIn, StartFriendBattle, NewBattle and GiveUp
 * build a started friend battle through the app's view models and web API tasks, and GiveUp ends
 * it so the next test's login finds nothing to resume. The tests share static singletons such as
 * PlayerLoop, PhotonManager and MachikoroClient, so several reset the player loop when they
 * finish.
 */
using System;
using System.Security.Cryptography;
using System.Threading;
using Machikoro.Battle;
using Xunit;

public class OnlineTests : IClassFixture<LinkServerFixture>
{
    /// <summary>
    /// Quest id that the raw-client tests pass to both CreateRoom and JoinRoom, so host and guest
    /// ask for the same quest.
    /// </summary>
    private const int QuestId = 3;

    /// <summary>
    /// Each call loads master data again and overwrites the web API's player model, so the model
    /// holds the last connected client's name and id.
    /// </summary>
    internal static PhotonClient Connect(string name, ulong userId)
    {
        // Started and logged in: master data loaded, the login reply's player names the room's master.
        var resources = ResourceManager.Instance;
        resources.StartCoroutine(resources.CoSetupMasterData());
        // Master data must be ready within 1000 frames or the test fails here.
        Assert.True(UnityEngine.PlayerLoop.RunUntil(() => ResourceManager.IsMasterDataReady, 1000));
        WebApi.AppWebApi.UpdatePlayerModel(new Machikoro.Model.PlayerStatus { id = userId, safe_name = name });
        var client = new PhotonClient();
        client.Initialize();
        // Connects over loopback; Run then services only this client until it has joined the
        // lobby.
        client.ConnectPhotonServer("127.0.0.1", "app", "1", name, userId);
        Run(() => client.IsJoinedLobby, client);
        return client;
    }

    /// <summary>
    /// Tries up to 400 times, servicing every listed client and sleeping 5 ms each pass. The
    /// condition is checked before each pass and once more for the assertion, so one that already
    /// holds needs no servicing. Clients that are not listed are not serviced while this waits, so
    /// a caller lists every client whose messages must get through.
    /// </summary>
    internal static void Run(Func<bool> done, params PhotonClient[] clients)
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
        // Six hex digits of a new GUID give each run its own passcode, so rooms left by other runs
        // do not match.
        string passcode = "pc" + Guid.NewGuid().ToString("N").Substring(0, 6);

        Assert.True(host.CreateRoom(true, passcode, 0, QuestId, 2));
        Run(() => host.IsJoinedRoom, host);
        Assert.True(guest.JoinRoom(passcode, 0, QuestId, 2));
        // Both clients are serviced so that the host also sees the guest's join.
        Run(() => guest.IsJoinedRoom && host.CurrentRoom.PlayerCount == 2, host, guest);
        Assert.Equal(host.CurrentRoom.Name, guest.CurrentRoom.Name);
        Assert.Equal(passcode, guest.RoomPasscode);

        Assert.True(host.SetupRoomPlayers());
        // The guest reaching index 1 shows that the host's seating has arrived on the guest's
        // side.
        Run(() => guest.PlayerIndex == 1, host, guest);

        // Nullable, so that no message at all can be told apart from a default command.
        PlayerStateCommand? received = null;
        host.OnPlayerStateCommandAction += command => received = command;
        // The guest sends and the host's handler records the command; the assertions check that
        // the seat and the 7 passed here arrive as PlayerIndex and option0.
        guest.EventPlayerStateCommand(PlayerStateCommand.NetworkCommand(5, 1, 1, 7, 0, 0));
        Run(() => received != null, host, guest);
        Assert.Equal(1, received.Value.PlayerIndex);
        Assert.Equal(7, received.Value.option0);

        guest.Disconnect();
        host.Disconnect();
    }

    /// <summary>The program started and logged in (the version check names the room server).</summary>
    internal static void LogIn()
    {
        // Resets the player loop and initializes the app again before loading master data, so each
        // login starts from the same frame state.
        UnityEngine.PlayerLoop.Reset();
        AppInitializer.Initialize();
        var resources = ResourceManager.Instance;
        resources.StartCoroutine(resources.CoSetupMasterData());
        Assert.True(UnityEngine.PlayerLoop.RunUntil(() => ResourceManager.IsMasterDataReady, 1000));
        // The full login steps must return OK before any web API room task is started.
        Assert.Equal(WebApiErrorCode.OK, ChatTests.RunTask(new ChatTests.LoginSteps()).Error);
    }

    [Fact]
    public void AFriendRoomMadeFromTheBattleMenuIsJoinedByAnotherPlayerWithItsPasscode()
    {
        // Started and logged in (the version check names the room server), as the battle menu's friend match is.
        LogIn();
        // A four-digit passcode from 1000 to 9999.
        string passcode = new Random().Next(1000, 10000).ToString();

        var make = ChatTests.RunTask(new WebApi.MakeFriendRoomTask(1001001, passcode, 0, false));
        // MakeFriendRoomTask creates and joins the room through PhotonManager's client, so the
        // host is taken from there.
        var host = PhotonManager.Instance.Client;
        Assert.True(host.IsJoinedRoom);
        Assert.Equal(passcode, host.RoomPasscode);

        // The friend, on another device, enters the passcode.
        var guest = Connect("friend", 302);
        Assert.True(guest.JoinRoom(passcode, 0, make.QuestId, 2));
        // The host client is not passed to Run, so each poll runs a frame to advance the app's
        // side as well.
        Run(() => { UnityEngine.PlayerLoop.Frame(); return guest.IsJoinedRoom && host.CurrentRoom.PlayerCount == 2; }, guest);
        Assert.Equal(host.CurrentRoom.Name, guest.CurrentRoom.Name);

        guest.Disconnect();
        host.Disconnect();
        UnityEngine.PlayerLoop.Reset();
    }

    [Fact]
    public void AFriendSearchesTheRoomByItsPasscodeFromTheBattleMenuAndJoinsIt()
    {
        // A friend on another device has made a room; this Player, started and logged in, enters the passcode.
        UnityEngine.PlayerLoop.Reset();
        AppInitializer.Initialize();
        // The room holder uses a raw client connected before the login, so the logged-in app gets
        // its own client from PhotonManager.
        var host = Connect("roomholder", 501);
        string passcode = new Random().Next(1000, 10000).ToString();
        Assert.True(host.CreateRoom(true, passcode, 0, 1001001, 2));
        Run(() => host.IsJoinedRoom, host);
        Assert.Equal(WebApiErrorCode.OK, ChatTests.RunTask(new ChatTests.LoginSteps()).Error);

        ChatTests.RunTask(new WebApi.SearchFriendRoomTask(passcode, 0));
        // The search must return exactly one room, and that room must carry the holder's room name
        // and master name.
        var found = Assert.Single(PhotonRoom.Instance.SearchRoomResult);
        Assert.Equal(host.CurrentRoom.Name, found.RoomName);
        Assert.Equal("roomholder", found.MasterName);

        ChatTests.RunTask(new WebApi.JoinFriendRoomTask(passcode, 0, found.RoomName));
        // JoinFriendRoomTask joins with PhotonManager's client, so that client is the guest, and
        // this time the raw host goes to Run.
        var guest = PhotonManager.Instance.Client;
        Run(() => { UnityEngine.PlayerLoop.Frame(); return guest.IsJoinedRoom && host.CurrentRoom.PlayerCount == 2; }, host);
        Assert.Equal(passcode, guest.RoomPasscode);

        guest.Disconnect();
        host.Disconnect();
        UnityEngine.PlayerLoop.Reset();
    }

    /// <summary>Started and logged in, this Player makes a friend room from the battle menu and gets ready in it; a friend
    /// joins from another device and gets ready too: the master seats both and the battle is started on the server.</summary>
    internal static (PhotonClient host, PhotonClient guest, BattleSettings settings) StartFriendBattle()
    {
        const int friendQuestId = 5001001;
        LogIn();
        ChatTests.RunTask(new WebApi.VariousInfoUpdateApiTask(true));
        string passcode = new Random().Next(1000, 10000).ToString();
        ChatTests.RunTask(new WebApi.MakeFriendRoomTask(friendQuestId, passcode, 0, false));
        var host = PhotonManager.Instance.Client;
        var room = new UiScene.BattleRoomViewModel();
        room.Setup(friendQuestId, UiSceneId.BattleMenuQuestInfo);
        var items = new System.Collections.Generic.List<int>();
        // Returns null while the battle cannot start yet, which is the case with only the master
        // in the room.
        Assert.Null(room.ApiTaskStartFriendBattle(0, 0, items, null));

        // The friend joins from another device: the battle waits until it is ready too.
        var guest = Connect("friend", 900000302);
        Assert.True(guest.JoinRoom(passcode, 0, friendQuestId, 2));
        Run(() => { UnityEngine.PlayerLoop.Frame(); return guest.IsJoinedRoom && host.CurrentRoom.PlayerCount == 2; }, guest);
        // Still null right after the friend joins; a task only comes once the guest's player
        // settings below are set.
        Assert.Null(room.ApiTaskStartFriendBattle(0, 0, items, null));
        // The guest's settings are the host's, round-tripped through JSON, with the guest's player
        // id and Photon id put in.
        var settings = LitJson.JsonMapper.ToObject<BattlePlayerSettings>(host.PlayerSettings);
        settings.PlayerId = 900000302;
        settings.PhotonId = guest.PhotonId;
        guest.PlayerSettings = LitJson.JsonMapper.ToJson(settings);
        WebApi.WebApiTask task = null;
        // The ?? keeps the first task returned, so ApiTaskStartFriendBattle is not called again
        // after it has given one.
        Run(() => { UnityEngine.PlayerLoop.Frame(); return (task = task ?? room.ApiTaskStartFriendBattle(0, 0, items, null)) != null; }, guest);
        Assert.Equal(WebApiErrorCode.OK, ChatTests.RunTask(task).Error);
        BattleSettings battleSettings = Machikoro.MachikoroClient.ViewModel.CurrentMultiBattle.battle_settings;
        // Seat 0 is the master and seat 1 is the friend, in this order.
        Assert.Equal(new ulong[] { host.PlayerId, 900000302 }, Array.ConvertAll(battleSettings.PlayerSettings, p => p.PlayerId));
        // Callers get a guest that is already seated at index 1 and holds the room's player
        // settings.
        Run(() => guest.PlayerIndex == 1 && guest.RoomPlayerSettings != null, host, guest);
        return (host, guest, battleSettings);
    }

    /// <summary>The battle of these settings on the device of that client (a rejoined one's from the room's model and commands).</summary>
    internal static BattleContext NewBattle(BattleSettings s, PhotonClient client, BattleResume resume = null)
    {
        var battle = new BattleContext();
        // Each database is picked by the settings' Version, and the client and its ClientIndex are
        // handed to the battle; a null resume starts a fresh battle.
        battle.Setup(s, null, ResourceManager.GetAIDatabase(s.Version), ResourceManager.GetBattleCardDatabase(s.Version),
            ResourceManager.GetBattleDiceDatabase(s.Version), ResourceManager.GetBattleItemDatabase(s.Version),
            ResourceManager.GetBattleChallengeDatabase(s.Version), client.ClientIndex, null, client, resume, null);
        return battle;
    }

    [Fact]
    public void BothPlayersReadyInAFriendRoomStartOneBattleWhoseCommandsCrossTheRoom()
    {
        var (host, guest, battleSettings) = StartFriendBattle();

        // The battle's commands cross the room: the master's own comes back to it, the friend's reaches it.
        var battle = NewBattle(battleSettings, host);
        battle.CommandClientReady();
        // The guest sends its ready straight onto the room, without a battle of its own.
        guest.EventBattleCommand(Machikoro.Battle.Command.ClientReady.Create(guest.ClientIndex, guest.PlayerIndex));
        Run(() => { host.Service(); battle.HandleCommand(); return battle.State == BattleState.DecideStartPlayer; }, guest);
        // Two commands: the master's ready that came back to it and the friend's ready.
        Assert.Equal(2, battle.CommandHistory.Count);

        GiveUp(guest, host);
    }

    /// <summary>Given up as the title's give-up does: the next test's login finds no online battle to resume.</summary>
    internal static void GiveUp(params PhotonClient[] clients)
    {
        // Gives up the multi battle the view model holds as current and waits for the task to
        // finish.
        var giveUp = new WebApi.BattleMultiFailResult(Machikoro.MachikoroClient.ViewModel.CurrentMultiBattle.id);
        WebApi.WebApiManager.Start(giveUp);
        Assert.True(TestData.Frames(() => giveUp.IsFinished));
        foreach (var client in clients) client.Disconnect();
        UnityEngine.PlayerLoop.Reset();
    }

    [Fact]
    public void TwoFriendRoomsBattlesPlayOtherDiceEachTheSameOnBothDevices()
    {
        var seeds = new ulong[2];
        for (int i = 0; i < 2; i++) {
            var (host, guest, battleSettings) = StartFriendBattle();
            seeds[i] = battleSettings.RandomSeed;
            // The guest works out the same seed from its room as the server put in the settings.
            Assert.Equal(seeds[i], Machikoro.MachikoroClient.CreateMultiplayerBattleSetting(guest).RandomSeed);
            GiveUp(guest, host);
        }
        // Two separate rooms must not share a seed.
        Assert.NotEqual(seeds[0], seeds[1]);
    }

    [Fact]
    public void JoinRandomMatchesOnlyRoomsWhoseSqlKeyIsInRangeAndPropertiesEqual()
    {
        var host = Connect("ranked", 201);
        var guest = Connect("seeker", 202);
        string passcode = "rk" + Guid.NewGuid().ToString("N").Substring(0, 6);
        // The room carries 150 as its key, which the guest later reads back as RoomSqlKey.
        Assert.True(host.CreateRoom(true, passcode, 0, QuestId, 2, 150));
        Run(() => host.IsJoinedRoom, host);

        // out of the level range: no room, back in the lobby with Photon's "no match" code
        Assert.True(guest.JoinRoom(passcode, 0, QuestId, 2, 200, 300));
        // The wait ends once the guest is back in the lobby with a non-zero error code.
        Run(() => guest.IsJoinedLobby && guest.LastErrorCode != 0, guest);
        Assert.Equal(32760, guest.LastErrorCode);

        // another team's room with the same passcode does not match
        Assert.True(guest.JoinRoom(passcode, 9, QuestId, 2, 100, 200));
        Run(() => guest.IsJoinedLobby && guest.LastErrorCode != 0, guest);

        // The range 100 to 200 holds the room's 150 and the team matches, so this join succeeds.
        Assert.True(guest.JoinRoom(passcode, 0, QuestId, 2, 100, 200));
        Run(() => guest.IsJoinedRoom, guest);
        Assert.Equal(150, guest.RoomSqlKey);

        guest.Disconnect();
        host.Disconnect();
    }

    [Fact]
    public void CryptRoundTripsAndRefusesTextItDidNotMake()
    {
        // The non-ASCII name checks that text other than ASCII survives the round trip.
        string json = "{\"PlayerId\":42,\"Name\":\"まち\"}";
        string a = Crypt.EncryptString(json);
        Assert.NotEqual(json, a);
        // Encrypting the same text twice gives different output, so the test checks results by
        // decrypting them, not by comparing encrypted text.
        Assert.NotEqual(a, Crypt.EncryptString(json));
        Assert.Equal(json, Crypt.DecryptString(a));
        // Empty text decrypts to empty text and does not throw.
        Assert.Equal(string.Empty, Crypt.DecryptString(string.Empty));
        // Base64 text that Crypt did not make throws a CryptographicException.
        Assert.ThrowsAny<CryptographicException>(() => Crypt.DecryptString(Convert.ToBase64String(new byte[8])));
    }
}
