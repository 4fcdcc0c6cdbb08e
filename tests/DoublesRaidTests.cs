using System.Collections.Generic;
using Machikoro.Battle;
using Xunit;

public class DoublesRaidTests : IClassFixture<LinkServerFixture>
{
    [Fact]
    public void APairsLeaderTakesItsPartnerToARankingRoomThatTheOtherPairsLeaderFinds()
    {
        // Started and logged in, this Player opens a partner room for the doubles at random; a partner joins it.
        const int doublesQuestId = 7001001;
        OnlineTests.LogIn();
        ChatTests.RunTask(new WebApi.VariousInfoUpdateApiTask(true));
        ChatTests.RunTask(new WebApi.JoinPartnerRoomTask(doublesQuestId, 0));
        var host = PhotonManager.Instance.Client;
        ulong hostId = Machikoro.MachikoroClient.ViewModel.PlayerInfo.PlayerId;
        // Another device's client: connecting names its player in the shared view model, which goes back to this Player's.
        PhotonClient Device(string name, ulong id)
        {
            var client = OnlineTests.Connect(name, id);
            WebApi.AppWebApi.UpdatePlayerModel(new Machikoro.Model.PlayerStatus { id = hostId, safe_name = "host" });
            return client;
        }
        var partner = Device("partner", 900000501);
        Assert.True(partner.JoinRoom("invalid", 0, doublesQuestId, 2));
        OnlineTests.Run(() => partner.IsJoinedRoom, partner);
        partner.PlayerId = 900000501;
        OnlineTests.Run(() => { host.Service(); return host.CurrentRoom.PlayerCount == 2 && host.GetPlayerId(host.CurrentRoom.Players[partner.PhotonId]) == 900000501; }, partner);

        // The quest room matches as a pair: its master leads, with the other player as its partner.
        var room = new UiScene.BattleRoomViewModel();
        room.Setup(doublesQuestId, UiSceneId.BattleMenuQuestInfo);
        Assert.Equal(UiScene.RoomMode.PartnerMatching, room.RoomMode);
        room.Update();
        Assert.Equal(900000501UL, room.PartnerSlave.Id);

        // The leader leaves for a ranking room; the partner follows it by the leader's id and key and gets ready.
        var task = new WebApi.JoinRandomRankingRoomTask(doublesQuestId, 0, 0, new List<int>(), null, room.PartnerSlave.Id, room.DummyNpcIdList);
        WebApi.WebApiManager.StartTask(task);
        OnlineTests.Run(() => { UnityEngine.PlayerLoop.Frame(); return partner.RoomSearchKey != 0 && host.IsJoinedRoom && host.RoomTeamAKey != 0; }, partner);
        ulong leaderId = partner.RoomSearchPartnerId, key = partner.RoomSearchKey;
        partner.Disconnect();
        partner = Device("partner", 900000501);
        OnlineTests.Run(() => { UnityEngine.PlayerLoop.Frame(); if (partner.IsJoinedLobby) partner.ReunionPartnerRoom(leaderId, key); return partner.IsJoinedRoom; }, partner);
        partner.PartnerId = leaderId;
        var settings = LitJson.JsonMapper.ToObject<BattlePlayerSettings>(host.PlayerSettings);
        settings.PlayerId = 900000501;
        settings.PhotonId = partner.PhotonId;
        partner.PlayerSettings = LitJson.JsonMapper.ToJson(settings);

        // The pair met, the room keeps a seat for the other pair's leader, who finds it in the SQL lobby.
        var rival = Device("rival", 900000502);
        OnlineTests.Run(() => { UnityEngine.PlayerLoop.Frame(); partner.Service(); return host.CurrentRoom.MaxPlayers == 3; }, rival);
        OnlineTests.Run(() => { UnityEngine.PlayerLoop.Frame(); partner.Service(); if (rival.IsJoinedLobby) rival.JoinRoom(PhotonRoom.DoublesPasscode, 0, doublesQuestId, 3, 1, 1); return rival.IsJoinedRoom; }, rival);
        Assert.False(task.IsFinished, task.Error.ToString());

        rival.Disconnect();
        partner.Disconnect();
        host.Disconnect();
        UnityEngine.PlayerLoop.Reset();
    }

    [Fact]
    public void TwoPlayersReadyInARaidRoomStartItsBattleWithTheBossAndSpendTheirTickets()
    {
        // Started and logged in (a new player has one raid ticket), this Player makes a raid room and gets ready in it.
        const int raidQuestId = 10001001;
        OnlineTests.LogIn();
        ChatTests.RunTask(new WebApi.VariousInfoUpdateApiTask(true));
        ChatTests.RunTask(new WebApi.JoinRandomRaidRoomTask(raidQuestId, 0, true));
        var host = PhotonManager.Instance.Client;
        var room = new UiScene.BattleRoomViewModel();
        room.Setup(raidQuestId, UiSceneId.BattleMenuQuestInfo);
        Assert.Equal(3, room.PlayerCount);
        var items = new List<int>();
        Assert.Null(room.ApiTaskStartFriendBattle(0, 0, items, null));

        // Another raider finds the room at random and gets ready: the master seats both and the boss, and the raid starts.
        var guest = OnlineTests.Connect("raider", 900000503);
        Assert.True(guest.JoinRoom("invalid", 0, raidQuestId, 2));
        OnlineTests.Run(() => { UnityEngine.PlayerLoop.Frame(); return guest.IsJoinedRoom && host.CurrentRoom.PlayerCount == 2; }, guest);
        var settings = LitJson.JsonMapper.ToObject<BattlePlayerSettings>(host.PlayerSettings);
        settings.PlayerId = 900000503;
        settings.PhotonId = guest.PhotonId;
        guest.PlayerSettings = LitJson.JsonMapper.ToJson(settings);
        WebApi.WebApiTask task = null;
        OnlineTests.Run(() => { UnityEngine.PlayerLoop.Frame(); return (task = task ?? room.ApiTaskStartFriendBattle(0, 0, items, null)) != null; }, guest);
        Assert.Equal(WebApiErrorCode.OK, ChatTests.RunTask(task).Error);
        BattleSettings battle = Machikoro.MachikoroClient.ViewModel.CurrentMultiBattle.battle_settings;
        Assert.True(battle.IsRaidMode);
        Assert.Equal(new[] { -1, -1, 2 }, host.RoomNpcList);

        // The ticket is spent: a second start finds none left.
        Assert.NotEqual(WebApiErrorCode.OK, ChatTests.RunTask(new WebApi.BattleMultiStartTask(0, items, 0, true)).Error);

        // The raiders beat the boss (the last seat): this Player, the second raider, clears the raid as the first does.
        var result = new WebApi.BattleMultiResult(Machikoro.MachikoroClient.ViewModel.CurrentMultiBattle.id, 1, new List<int> { 1, 0, 2 }, "");
        Assert.Equal(WebApiErrorCode.OK, MenuTests.Call(result).Error);
        MenuTests.Call(new WebApi.Quests());
        Assert.True(Machikoro.MachikoroClient.ViewModel.GetQuestStatus(raidQuestId).IsCleared);
        guest.Disconnect();
        host.Disconnect();
        UnityEngine.PlayerLoop.Reset();
    }
}
