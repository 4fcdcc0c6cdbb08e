using System.Collections.Generic;
using Machikoro.Battle;
using Xunit;

public class TeamDoublesTests : IClassFixture<LinkServerFixture>
{
    [Fact]
    public void TheFirstRankedPlayersPartnerInATwoOnTwoIsPaidTheWin()
    {
        // A battle of the ranking doubles, open on the server for this player.
        const int doublesQuestId = 7001001;
        Machikoro.MachikoroViewModel vm = MenuTests.LogIn();
        MenuTests.Call(new WebApi.BattleComStart(doublesQuestId, new BattleSettings { QuestId = doublesQuestId }, 0, null, 0));

        // Its result as this player's client posts it from seat 2, second after the winner at seat 0, its pair (seats 0 and 2
        // against 1 and 3): the quest's win reward (100 gold; a loss gives none), as the client shows the pair's win.
        var result = MenuTests.Call(new WebApi.BattleMultiResult(vm.CurrentComBattle.id, 1, new List<int> { 0, 2, 1, 3 }, ""));
        Assert.Equal(WebApiErrorCode.OK, result.Error);
        Assert.Equal(100, vm.ServerModel.last_battle_result.gold);
    }
}
