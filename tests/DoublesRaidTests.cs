using System.Collections.Generic;
using Machikoro.Battle;
using Xunit;

public class DoublesRaidTests : IClassFixture<LinkServerFixture>
{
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
        guest.Disconnect();
        host.Disconnect();
        UnityEngine.PlayerLoop.Reset();
    }
}
