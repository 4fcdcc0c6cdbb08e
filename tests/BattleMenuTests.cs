using System;
using System.Collections.Generic;
using System.Threading;
using Machikoro.Battle;
using Xunit;

public class BattleMenuTests : IClassFixture<LinkServerFixture>
{
    [Fact]
    public void TwoPlayersMatchedInARankingRoomGetOneBattleStartedOnTheServer()
    {
        // Started and logged in, this Player seeks a one-on-one ranking battle: no room is open, it makes one and waits.
        const int rankingQuestId = 7002001;
        OnlineTests.LogIn();
        ChatTests.RunTask(new WebApi.VariousInfoUpdateApiTask(true));
        var task = new WebApi.JoinRandomRankingRoomTask(rankingQuestId, 0, 0, new List<int>(), null, 0, new int[0]);
        WebApi.WebApiManager.StartTask(task);
        var host = PhotonManager.Instance.Client;
        Assert.True(TestData.Frames(() => host.IsJoinedRoom && host.PlayerSettings != null));

        // A rival on another device finds the room at random and gets ready: the master seats both, and the task
        // starts the room's battle on the server for the matching screen.
        var rival = new PhotonClient();
        rival.Initialize();
        rival.ConnectPhotonServer("127.0.0.1", "app", "1", "rival", 900000401);
        Assert.True(TestData.Frames(() => { rival.Service(); return rival.IsJoinedLobby; }));
        Assert.True(rival.JoinRoom("invalid", 0, rankingQuestId, 2));
        Assert.True(TestData.Frames(() => { rival.Service(); return rival.IsJoinedRoom; }));
        Assert.False(task.IsFinished, task.Error.ToString());
        var settings = LitJson.JsonMapper.ToObject<BattlePlayerSettings>(host.PlayerSettings);
        settings.PlayerId = 900000401;
        settings.PhotonId = rival.PhotonId;
        rival.PlayerSettings = LitJson.JsonMapper.ToJson(settings);
        Assert.True(TestData.Frames(() => { rival.Service(); return task.IsFinished; }));
        Assert.Equal(WebApiErrorCode.OK, task.Error);
        var battle = Machikoro.MachikoroClient.ViewModel.CurrentMultiBattle;
        Assert.Equal(rankingQuestId, battle.battle_settings.QuestId);
        Assert.Equal(new ulong[] { host.PlayerId, 900000401 }, Array.ConvertAll(battle.battle_settings.PlayerSettings, p => p.PlayerId));

        GiveUp(battle.id);
        rival.Disconnect();
        host.Disconnect();
        UnityEngine.PlayerLoop.Reset();
    }

    [Fact]
    public void ALoneRankingPlayerIsSeatedWithTheQuestsNpcWhenTheMatchingWaitRunsOut()
    {
        // No rival comes within the game config's wait (none here): the master seats the quest's NPC in the empty seat,
        // and the room's battle starts on the server with it.
        const int rankingQuestId = 7002001;
        OnlineTests.LogIn();
        ChatTests.RunTask(new WebApi.VariousInfoUpdateApiTask(true));
        var config = ResourceManager.GameDatabase.GameConfig;
        int wait = config.MatchingTimeOutSeconds;
        config.MatchingTimeOutSeconds = 0;
        var task = new WebApi.JoinRandomRankingRoomTask(rankingQuestId, 0, 0, new List<int>(), null, 0, new[] { 1 });
        WebApi.WebApiManager.StartTask(task);
        Assert.True(TestData.Frames(() => task.IsFinished));
        config.MatchingTimeOutSeconds = wait;
        Assert.Equal(WebApiErrorCode.OK, task.Error);
        var battle = Machikoro.MachikoroClient.ViewModel.CurrentMultiBattle;
        var npc = battle.battle_settings.PlayerSettings[1];
        Assert.True(npc.IsNpc);
        Assert.Equal(-1, npc.ClientIndex);
        Assert.NotEmpty(npc.Cards);

        GiveUp(battle.id);
        PhotonManager.Instance.Client.Disconnect();
        UnityEngine.PlayerLoop.Reset();
    }

    /// <summary>Gives the online battle up as the title's give-up does: the next test's login finds none to resume.</summary>
    static void GiveUp(ulong battleId)
    {
        var giveUp = new WebApi.BattleMultiFailResult(battleId);
        WebApi.WebApiManager.Start(giveUp);
        Assert.True(TestData.Frames(() => giveUp.IsFinished));
    }
}
