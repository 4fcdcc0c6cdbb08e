using System.Collections.Generic;
using Xunit;

public class RankTests : IClassFixture<LinkServerFixture>
{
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

        var giveUp = new WebApi.BattleMultiFailResult(battle.id);
        WebApi.WebApiManager.Start(giveUp);
        Assert.True(TestData.Frames(() => giveUp.IsFinished));
        PhotonManager.Instance.Client.Disconnect();
        UnityEngine.PlayerLoop.Reset();
    }
}
