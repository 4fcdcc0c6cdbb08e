using Machikoro;
using WebApi;
using Xunit;

// A battle's replay: sent with the battle's result, saved (the result screen's save), and listed in the profile's
// replay tab with its battle.
public class ReplayTests : IClassFixture<LinkServerFixture>, System.IDisposable
{
    public void Dispose()
    {
        TestData.EndProgram();
    }

    [Fact]
    public void ABattlesReplaySavedIsListedWithItsBattle()
    {
        BattleScene scene = BattleTurnTests.StartQuestBattle(0);
        // The result (of the battle as it stands) brings its replay: the battle's settings and commands.
        Assert.Equal(WebApiErrorCode.OK, ChatTests.RunTask(new BattleResultTask(scene.BattleId, scene.Battle, 0, null)).Error);
        Assert.Equal(WebApiErrorCode.OK, MenuTests.Call(new BattleBattleIdReplaySave(scene.BattleId)).Error);
        Assert.Equal(WebApiErrorCode.OK, MenuTests.Call(new BattleReplayList()).Error);

        var profile = new UiScene.PlayerProfileViewModel();
        profile.RefreshReplayList();
        Assert.Equal(1, profile.GetReplayCount());
        Assert.Equal(scene.BattleId, profile.GetReplayData(0).battleId);
        Assert.False(profile.GetReplayData(0).isFavorite);
    }

    [Fact]
    public void ThePlayersOwnProfileOpenedInABattleShowsItsPlayerId()
    {
        // The player's own profile, as the battle's player icon opens it: its ID is shown as on Home.
        MenuTests.LogIn();
        Assert.Equal(WebApiErrorCode.OK, MenuTests.Call(new PlayerPlayerId(MachikoroClient.ViewModel.PlayerInfo.PlayerId)).Error);
        var profile = new UiScene.PlayerProfileViewModel();
        profile.Setup(MachikoroClient.ViewModel.PlayerProfile, UiScene.ProfileType.BattleProfile, false, false);
        Assert.True(profile.CanViewPlayerIndex);
    }
}
