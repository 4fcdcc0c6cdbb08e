using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Machikoro;
using WebApi;
using Xunit;

/// <summary>The ranking tab's lists from the server stand-in's data: players by their period points with their
/// leagues, teams by their members' points, and a period's close with its league's reward.</summary>
public class ChatRankingTests : IClassFixture<LinkServerFixture>, System.IDisposable
{
    private readonly LinkServerFixture server;

    public ChatRankingTests(LinkServerFixture server)
    {
        this.server = server;
    }

    [Fact]
    public void TheRankingListsPlayersAndTeamsByTheirPeriodPointsAndAClosedPeriodGivesItsReward()
    {
        MachikoroViewModel vm = MenuTests.LogIn();
        int gold = vm.PlayerInfo.Gold;

        // While the server is stopped: the player earned 250 points in the last period, which has closed since; a
        // rival in league C earned 30 in this one; both are in one team.
        server.Dispose();
        string statePath = Path.Combine(server.DataDir, "state.json");
        var state = JsonNode.Parse(File.ReadAllText(statePath));
        JsonNode me = state["Players"].AsArray().First(p => (ulong)p["Id"] == vm.PlayerInfo.PlayerId);
        JsonNode rival = me.DeepClone();
        ulong rivalId = state["Players"].AsArray().Max(p => (ulong)p["Id"]) + 1;
        rival["Id"] = rivalId;
        rival["Name"] = "Rival";
        rival["DId"] = "rival";
        rival["League"] = "C";
        rival["RankingExpStart"] = (int)rival["Exp"] - 30;
        state["Players"].AsArray().Add(rival);
        me["RankingId"] = (ulong)me["RankingId"] - 1;
        me["RankingExpStart"] = (int)me["Exp"] - 250;
        state["Teams"].AsArray().Add(JsonNode.Parse("{\"Id\":900,\"Name\":\"Alpha\",\"Members\":{\"" + me["Id"] + "\":\"leader\",\"" + rivalId + "\":\"member\"}}"));
        File.WriteAllText(statePath, state.ToJsonString());
        server.Restart();

        // The next login closes the player's last period and gives the reward of the league it played in (D: 100 gold).
        ChatTests.RunTask(new LoginApiTask(true));
        Assert.Equal(gold + 100, vm.PlayerInfo.Gold);
        Assert.Equal(WebApiErrorCode.OK, ChatTests.RunTask(new RankingApiTask()).Error);

        // This period: the rival has points, in its league; the player, with none yet, is not listed and is in league S now.
        // (Players of earlier tests may be listed too.)
        var current = vm.RankingIndividual;
        var rivalRow = current.Rankers.Single(r => r.Id == rivalId);
        Assert.DoesNotContain(current.Rankers, r => r.Id == vm.PlayerInfo.PlayerId);
        Assert.Equal(RankingLeagueType.C, rivalRow.Ranking.League);
        Assert.Equal(30, rivalRow.Ranking.Point);
        Assert.Equal(RankingLeagueType.S, current.MyPlayer.Ranking.League);
        Assert.Contains(vm.RankingTeam.Rankers, r => r.Name == "Alpha");
        Assert.Equal(30, vm.RankingTeam.MyTeam.Ranking.Point);

        // The last period: the player first with its 250 points, played in league D; the team plays in league S now.
        Assert.Equal(250, vm.RankingIndividualLast.MyPlayer.Ranking.Point);
        Assert.Equal(1, vm.RankingIndividualLast.MyPlayer.Ranking.Rank);
        Assert.Equal(RankingLeagueType.D, vm.RankingIndividualLast.MyPlayer.Ranking.League);
        Assert.Equal(RankingLeagueType.S, vm.RankingTeam.MyTeam.Ranking.League);
    }

    [Fact]
    public void APeriodsResultOutOfRankIsToldSo()
    {
        ResourceManager.Instance.StartCoroutine(ResourceManager.Instance.CoSetupMasterData());
        Assert.True(UnityEngine.PlayerLoop.RunUntil(() => ResourceManager.IsMasterDataReady, 1000));
        var result = new UnityEngine.GameObject("result").AddComponent<UI.RankingResultMenuRoot>();
        result.RankingInfo = new UnityEngine.GameObject("info").AddComponent<UnityEngine.UI.Text>();
        result.Animator = result.gameObject.AddComponent<UnityEngine.Animator>();

        // Placement 0 is out of rank: the result tells that, not a rank among the top three.
        result.StartRankingResult(RankingType.Individual, RankingLeagueType.D, 0, null);
        Assert.Equal(ResourceManager.CommonTextTable.GetText("RankingResultInfo03"), result.RankingInfo.text);
    }

    public void Dispose()
    {
        TestData.EndProgram();
    }
}
